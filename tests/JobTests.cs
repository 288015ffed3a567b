// One short test a job, J01 to J25, named after the job, through the scenes as host/ builds them, against the backend stand-in.
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using E = VideoController.E_SERVER_COMM;

/// <summary>
/// Each case drives the app through World's helpers and checks it by paths in the scene hierarchy,
/// so a renamed object or a moved child breaks the path strings here.
/// </summary>
public class JobTests : World
{
	/// <summary>
	/// Prefix of the main row's item objects; items are named by their ids, such as vidLearn001, so
	/// Content plus an id reaches one element.
	/// </summary>
	const string Content = "MainMenu/Scroll/Content/";
	/// <summary>
	/// Prefix of the parental menu panel's children; Menu.TrimEnd('/') gives the panel itself,
	/// whose x is 0 when open and 1200 when closed in J09, J10 and J21.
	/// </summary>
	const string Menu = "ParentalMenu/Container/";

	[Fact]
	public void J01_SplashTimesOutIntoTheMainMenuOrTheRemoteConfirmsTV()
	{
		Load("Splash");
		// The splash must still show after 5 s and be gone after 6.5 s, which pins its timeout
		// between those two points.
		Wait(5);
		Assert.Equal("Splash", Scene);
		Wait(1.5f);
		Assert.Equal("MainMenu", Scene);
		// The single loader in the scene must have been sent the Hide trigger last.
		Assert.Equal("Hide", Object.FindObjectsOfType<BelvanorLoader>().Single().GetComponentInChildren<Animator>().lastTrigger);

		// Second case: a key press during the splash must leave it within 0.2 s and set the TV
		// confirmation flag.
		Start();
		Load("Splash");
		Engine.PressKey((KeyCode)10);
		Wait(0.2f);
		Assert.Equal("MainMenu", Scene);
		Assert.True(InputStateMachine.ANDROID_TV_CONFIRMATION);
	}

	[Fact]
	public void J02_MainMenuRowComesFromTheServerSortedAndCached()
	{
		Load("MainMenu");
		// Exactly one list request goes out, carrying the language and this device's id.
		Assert.Single(Got("/api/videos/allv2 lang=EN&device_id=" + SystemInfo.deviceUniqueIdentifier));
		// Category-N markers, each followed by that category's items; the order inside a category
		// is not id order (vidLearn002 before vidLearn001), so this checks the sort.
		Assert.Equal("Category-0,vidLearn002,vidLearn001,Category-1,UChappyPlaytimeFriends01,vidPlay0002,vidPlay0001,Category-2,PLsingAlongSongs01,vidSongs001,"
			+ "Category-3,UCcraftyHandsWorkshop001,vidCraft001,Category-4,vidFavor001", Row());
		Assert.Contains("vidFavor001", PlayerPrefs.GetString("cache-json-all-data"));
		// Read with a default of 1, so the key must exist and hold 0 right after the list was
		// cached.
		Assert.Equal(0, PlayerPrefs.GetInt("cache-json-all-dirt", 1));
		Assert.Equal("Learn", Txt("MainMenu/Categories/Learn/Text"));
		// Of an item's owls, the green one shows and the red one stays hidden.
		Assert.True(On(Content + "vidLearn001/Owls/green"));
		Assert.False(On(Content + "vidLearn001/Owls/red"));
	}

	[Fact]
	public void J03_ElementsShowTheirPreviewFromTheListOrTheYouTubeApi()
	{
		// Besides listed and user-added items, the raw JSON adds a channel with its own title,
		// avatar and count of 4, a video with neither title nor thumb, and one titled x.
		Seed(V("vidLearn001", "learn"), V("vidLearn002", "learn"), U("vidUserAdd1", "play"), U("UCpenguinParadeTv0000001", "songs", "channel"), U("PLsingAlongSongs01", "handmade", "playlist"),
			"{\"youtube_id\":\"UChappyPlaytimeFriends01\",\"user_id\":\"1\",\"weight\":\"3\",\"category\":\"play\",\"type\":\"channel\",\"title\":\"Happy Playtime Friends\","
			+ "\"thumb\":\"http://img.example/thumb/v.png\",\"userImg\":\"http://img.example/avatar/UChappyPlaytimeFriends01.png\",\"channelId\":\"UChappyPlaytimeFriends01\",\"count\":4}",
			"{\"youtube_id\":\"vidPlay0002\",\"user_id\":\"1\",\"weight\":\"5\",\"category\":\"play\"}",
			"{\"youtube_id\":\"vidCraft001\",\"user_id\":\"1\",\"weight\":\"1\",\"category\":\"handmade\",\"title\":\"x\",\"thumb\":\"http://img.example/thumb/x.png\",\"userImg\":\"http://img.example/avatar/x.png\"}");
		Load("MainMenu", 1);
		var a = Get<VideoElement>(Content + "vidLearn001");
		// 0:03:20 is a 200 s duration; the same video's slider reaches 200000 in J05.
		Assert.Equal("0:03:20", Txt(Content + "vidLearn001/Mask/Thumbnail/Information/Duration/Text"));
		Assert.Equal("Video", a.typeName.text);
		Assert.Equal(320, a.thumb.sprite.rect.width);
		Assert.NotNull(a.avatar.sprite);
		// Two videos share one avatar sprite object and only one request for that avatar goes out,
		// so the picture is fetched once and reused.
		Assert.Same(a.avatar.sprite, Get<VideoElement>(Content + "vidLearn002").avatar.sprite);
		Assert.Single(Got("avatar/UCsunnyLearningClub00001"));
		Assert.Equal("Dancing Penguins: One Hour of Fun", Txt(Content + "vidUserAdd1/Mask/Thumbnail/Information/Title"));
		// Only the hours and minutes of the user-added video's duration are fixed; its seconds are
		// not checked.
		Assert.StartsWith("1:02:", Txt(Content + "vidUserAdd1/Mask/Thumbnail/Information/Duration/Text"));
		Assert.NotNull(Get<VideoElement>(Content + "vidUserAdd1").avatar.sprite);
		Assert.Equal("Penguin Parade TV", Txt(Content + "UCpenguinParadeTv0000001/Mask/Thumbnail/Information/Title"));
		// The count text reads 1 videos, with no singular form.
		Assert.Equal("1 videos", Txt(Content + "UCpenguinParadeTv0000001/Mask/Thumbnail/Information/Items/Text"));
		Assert.NotNull(Get<VideoElement>(Content + "UCpenguinParadeTv0000001").thumb.sprite);
		Assert.Equal("2 videos", Txt(Content + "PLsingAlongSongs01/Mask/Thumbnail/Information/Items/Text"));
		// 4 is the count field written into the seeded JSON for this channel.
		Assert.Equal("4 videos", Txt(Content + "UChappyPlaytimeFriends01/Mask/Thumbnail/Information/Items/Text"));
		Assert.Equal("Happy Playtime Friends", Txt(Content + "UChappyPlaytimeFriends01/Mask/Thumbnail/Information/Title"));
		// This item was seeded with no title, so its title has to come from elsewhere.
		Assert.Equal("Building a Big Block Tower", Txt(Content + "vidPlay0002/Mask/Thumbnail/Information/Title"));
		// Seeded with the title x, yet another title must show, so the seeded title does not win
		// for this item.
		Assert.Equal("Paper Boats for Rainy Days", Txt(Content + "vidCraft001/Mask/Thumbnail/Information/Title"));
	}

	[Fact]
	public void J04_CategoryTapTweensTheRowAndColoursTheCategoryReached()
	{
		Load("MainMenu");
		Tap("MainMenu/Categories/Songs");
		// After 2 s the row content has been tweened so the Songs marker Category-2 sits at x 0:
		// content x equals minus the marker's x, to one decimal.
		Wait(2);
		Assert.Equal(-Get<RectTransform>(Content + "Category-2").anchoredPosition.x, Get<RectTransform>("MainMenu/Scroll/Content").anchoredPosition.x, 1);
		// The reached category turns red in icon and text while the others, Learn among them, stay
		// white.
		Assert.Equal(Color.red, Get<Image>("MainMenu/Categories/Songs/Icon").color);
		Assert.Equal(Color.red, Get<Text>("MainMenu/Categories/Songs/Text").color);
		Assert.Equal(Color.white, Get<Image>("MainMenu/Categories/Learn/Icon").color);
		// Exactly one CATEGORY analytics event, carrying SONGS in capitals.
		Assert.Equal("SONGS", Analytics.events.Single(e => e.Key == "CATEGORY").Value["CATEGORY"]);

		// Second case, with only a songs and a handmade item seeded: tapping Handmade must still
		// colour it red.
		Start();
		Seed(V("vidSongs001", "songs"), V("vidCraft001", "handmade"));
		Load("MainMenu");
		Tap("MainMenu/Categories/Handmade");
		Wait(2);
		Assert.Equal(Color.red, Get<Image>("MainMenu/Categories/Handmade/Icon").color);
	}

	[Fact]
	public void J05_AVideoPlaysWithItsControlsAndEndsWithTheCallback()
	{
		Load("MainMenu");
		Wait(31);
		Tap(Content + "vidSongs001");
		var player = BelvanorVideoPlayer.Instance;
		Wait(1);
		// A touch frame brings up the controls so Close can be tapped; closing this first video
		// counts no ad.
		Engine.SetTouches(new Touch());
		Engine.Frame();
		Tap(player.transform.Find("Controls/Panel/Close").gameObject);
		Assert.False(player.gameObject.activeSelf);
		Assert.Equal(0, UnityEngine.Advertisements.Advertisement.shownCount);
		Tap(Content + "vidLearn001");
		Assert.True(player.isPlaying());
		// Opening a video posts exactly one view request with its id.
		Assert.Single(Got("POST admin.videoserver.example /api/videos/viewvideo id=vidLearn001"));
		// The controls start hidden, show after a touch frame and are hidden again 3.2 s later.
		Assert.Equal(0, player.videoControlsPanel.alpha);
		Engine.SetTouches(new Touch());
		Engine.Frame();
		Assert.Equal(1, player.videoControlsPanel.alpha);
		Wait(3.2f);
		Assert.Equal(0, player.videoControlsPanel.alpha);
		var slider = player.GetComponentInChildren<Slider>();
		Assert.Equal(200000, slider.maxValue);
		// 3000 to 4000 brackets the roughly 3.2 s played so far, so the slider counts milliseconds
		// and maxValue 200000 is the 200 s video.
		Assert.InRange(slider.value, 3000, 4000);
		// Another touch frame first so PlayPause is on screen; while paused the slider must not
		// move over 1 s.
		Engine.SetTouches(new Touch());
		Engine.Frame();
		Tap(player.transform.Find("Controls/Panel/PlayPause").gameObject);
		float paused = slider.value;
		Wait(1);
		Assert.Equal(paused, slider.value);
		Tap(player.transform.Find("Controls/Panel/PlayPause").gameObject);
		// Held for 2 s then released, the value must end more than 1500 above where the hold
		// began, so the position still advances while the slider is held.
		Down(slider.gameObject);
		float held = slider.value;
		Wait(2);
		Up(slider.gameObject);
		Wait(0.1f);
		Assert.True(slider.value > held + 1500);
		Wait(27);
		Down(slider.gameObject);
		// Moved to 199000, 1 s before the end: the player is still open 0.5 s later and closed 1.5
		// s later.
		slider.value = 199000;
		Up(slider.gameObject);
		Wait(0.5f);
		Assert.True(player.gameObject.activeSelf);
		Wait(1);
		Assert.False(player.gameObject.activeSelf);
		// The ad count rises to 1 after this natural end, where closing the first video left it at
		// 0.
		Assert.Equal(1, UnityEngine.Advertisements.Advertisement.shownCount);
	}

	[Fact]
	public void J06_HoldingDeleteRemovesAUsersVideoAShortPressShowsTheHint()
	{
		Profiles("[" + P(1, "Mia", true, "\"vidUserAdd1\"") + "]");
		Seed(V("vidLearn001", "learn"), U("vidUserAdd1", "play"));
		Load("MainMenu");
		var delete = Go(Content + "vidUserAdd1/Delete");
		// Only the user-added item has a Delete button.
		Assert.False(On(Content + "vidLearn001/Delete"));
		// A 1 s press is short: it triggers the hint and sends no remove request.
		Down(delete);
		Wait(1);
		Up(delete);
		Assert.Equal("Show", Get<Animator>(Content + "vidUserAdd1/Hint").lastTrigger);
		Assert.Empty(Got("/api/videos/remove"));
		Down(delete);
		Wait(1.5f);
		// At 1.5 s the spinner is about half full, so a full hold takes about 3 s; the hold here
		// ends at 3.1 s.
		Assert.InRange(Get<Image>(Content + "vidUserAdd1/Delete/Spinner").fillAmount, 0.45f, 0.55f);
		Wait(1.6f);
		Up(delete);
		// One more frame after release before the removal is checked.
		Engine.Frame();
		// One remove request, the item gone from the row, the list cache flag set to 1 and the
		// video no longer among profile 1's additions.
		Assert.Single(Got("/api/videos/remove youtube_id=vidUserAdd1&device_id="));
		Assert.Null(Go(Content + "vidUserAdd1"));
		Assert.Equal(1, PlayerPrefs.GetInt("cache-json-all-dirt"));
		Assert.False(ProfilesController.IsVideoAddedByProfile(1, "vidUserAdd1"));
	}

	[Fact]
	public void J07_ChannelScreenListsTheChannelsVideosAndGoesBack()
	{
		Load("MainMenu");
		Tap(Content + "UChappyPlaytimeFriends01");
		Wait(1);
		Assert.Equal("Channel", Scene);
		Assert.Single(Got("GET admin.videoserver.example /api/videos/channelv2/UChappyPlaytimeFriends01"));
		Assert.Equal("Happy Playtime Friends", Txt("Channel/Title"));
		var videos = Go("Channel/Scroll/Content").GetComponentsInChildren<VideoElement>();
		// Exactly these ids in this order, each with an avatar sprite.
		Assert.Equal(new[] { "vidPlay0001", "vidPlay0002", "vidSongs001", "vidSongs002" }, videos.Select(v => v.youtubeID));
		Assert.All(videos, v => Assert.NotNull(v.avatar.sprite));
		Tap("Channel/Back");
		// Back returns to MainMenu within 0.5 s.
		Wait(0.5f);
		Assert.Equal("MainMenu", Scene);
	}

	[Fact]
	public void J08_PlaylistScreenListsThePlaylistsVideosAndGoesBack()
	{
		Load("MainMenu");
		Tap(Content + "PLsingAlongSongs01");
		Wait(1);
		Assert.Equal("Playlist", Scene);
		// The title is the fixed word Playlist, not the playlist's own name.
		Assert.Equal("Playlist", Txt("Playlist/Title"));
		var videos = Go("Playlist/Scroll/Content").GetComponentsInChildren<VideoElement>();
		Assert.Equal(new[] { "The Happy Frog Song", "Twinkle Little Firefly" }, videos.Select(v => v.description.text));
		Tap("Playlist/Back");
		Wait(0.5f);
		Assert.Equal("MainMenu", Scene);
	}

	[Fact]
	public void J09_ParentalGateAsksThreeWordsAndTracksItsClosing()
	{
		Load("MainMenu");
		Tap("MainMenu/Parental");
		var gate = ParentalGateController.s_instance;
		Assert.True(On("ParentalGate/Canvas/Gate/Close"));
		// Words holds three distinct comma-separated words, and all nine buttons carry different
		// sprites.
		Assert.Equal(3, Txt("ParentalGate/Canvas/Gate/Words").Split(", ").Distinct().Count());
		Assert.Equal(9, gate.buttonImages.Select(i => i.sprite).Distinct().Count());
		Solve();
		Assert.False(On("ParentalGate/Canvas/Gate"));
		Wait(1);
		// After solving, the parental menu has slid in to x 0 within 1 s, to one decimal.
		Assert.Equal(0, Get<RectTransform>(Menu.TrimEnd('/')).anchoredPosition.x, 1);
		Tap("MainMenu/Parental");
		// The second gate is left by its Close button instead of being solved.
		Tap("ParentalGate/Canvas/Gate/Close");
		Assert.Equal(new[] { "OPEN_PARENTAL_GATE", "OPEN_PARENTAL_GATE", "CLOSE_PARENTAL_GATE", "FAST_CLOSE_PARENTAL_GATE" }, Events.Where(e => e.Contains("PARENTAL_GATE")));
	}

	[Fact]
	public void J10_ParentalMenuTabsAreTrackedAndItsButtonsLeave()
	{
		Load("MainMenu");
		OpenMenu();
		// RateUs is the content showing when the menu opens.
		Assert.True(On(Menu + "Contents/RateUs"));
		Assert.Equal("Belvanor Apps", Txt(Menu + "ProfileName"));
		string[] tabs = { "Timer", "RateUs", "Email", "MoreApps", "Language" };
		string[] events = { "BUTTON_TIMER", "BUTTON_RATE_US", "BUTTON_SUBSCRIBE", "BUTTON_MORE_APPS", "BUTTON_LANGUAGES" };
		// Per tab: the log is cleared, exactly one child of Contents is active and carries the
		// tab's name, and exactly that tab's event is logged; the Email tab logs BUTTON_SUBSCRIBE.
		for (int i = 0; i < 5; i++)
		{
			Analytics.events.Clear();
			Tap(Menu + "Tabs/" + tabs[i]);
			Assert.Equal(tabs[i], Go(Menu + "Contents").transform.Cast<Transform>().Single(t => t.gameObject.activeSelf).name);
			Assert.Equal(new[] { events[i] }, Events);
		}
		Tap(Menu + "Search");
		Wait(0.2f);
		// Search is loaded by a scene name missing from the build settings, so the load fails with
		// Unity's message and MainMenu stays.
		Assert.True(Said("Scene 'Search' couldn't be loaded because it has not been added to the build settings"));
		Assert.Equal("MainMenu", Scene);
		Tap(Menu + "Close");
		Wait(1);
		// Closed, the panel rests at x 1200.
		Assert.Equal(1200, Get<RectTransform>(Menu.TrimEnd('/')).anchoredPosition.x, 1);
		Tap(Menu + "Profiles");
		Wait(0.5f);
		Assert.Equal("Profiles", Scene);
	}

	[Fact]
	public void J11_TimerRunsOnThroughTheReloadAndEndsBehindAGateThatCantClose()
	{
		Load("MainMenu");
		OpenMenu();
		Tap(Menu + "Tabs/Timer");
		// The slider set to 1 shows 1.
		Slide(Menu + "Contents/Timer/Slider", 1);
		Assert.Equal("1", Txt(Menu + "Contents/Timer/Value"));
		var before = MainMenuController.s_instance;
		Tap(Menu + "Contents/Timer/Start");
		Wait(1);
		// Start reloads MainMenu: a new controller instance, and no gate yet.
		Assert.NotSame(before, MainMenuController.s_instance);
		Assert.False(On("ParentalGate/Canvas/Gate"));
		Tap(Content + "UChappyPlaytimeFriends01");
		Wait(1);
		Tap(Go("Channel/Scroll/Content").GetComponentsInChildren<VideoElement>().First(v => v.youtubeID == "vidPlay0001").gameObject);
		var media = BelvanorVideoPlayer.Instance.GetComponentInChildren<MediaPlayerCtrl>();
		// Since Start was tapped, 59 s have passed at the first state check and 61 s at the
		// second, so the timer set to 1 ends between them and stops the video.
		Wait(57);
		Assert.Equal(MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING, media.GetCurrentState());
		Wait(2);
		Assert.Equal(MediaPlayerCtrl.MEDIAPLAYER_STATE.NOT_READY, media.GetCurrentState());
		Assert.Equal("MainMenu", Scene);
		Assert.True(On("ParentalGate/Canvas/Gate"));
		// The gate shown at the end has its Close hidden.
		Assert.False(On("ParentalGate/Canvas/Gate/Close"));
	}

	[Fact]
	public void J12_EmailIsPostedAndThanked()
	{
		Load("MainMenu");
		OpenMenu();
		Tap(Menu + "Tabs/Email");
		Get<InputField>(Menu + "Contents/Email/Input").text = "parent@example.com";
		Tap(Menu + "Contents/Email/Send");
		Wait(0.1f);
		// One POST whose JSON body carries the typed address.
		Assert.Contains("\"email\":\"parent@example.com\"", Got("POST admin.example /api/users/email").Single());
		Assert.True(On(Menu + "Thanks"));
		// The Thanks note shows and the menu moves on to MoreApps.
		Assert.True(On(Menu + "Contents/MoreApps"));
	}

	[Fact]
	public void J13_APickedLanguageIsSavedAndTheMainMenuReloadsInIt()
	{
		Load("MainMenu");
		OpenMenu();
		Tap(Menu + "Tabs/Language");
		Tap(Menu + "Contents/Language/DE");
		Wait(1);
		// The choice is saved as the enum's int under key_language.
		Assert.Equal((int)TextController.E_LANGUAGE.DEUTSCH, PlayerPrefs.GetInt("key_language"));
		Assert.Equal("Lernen", Txt("MainMenu/Categories/Learn/Text"));
		// An unknown key comes back unchanged.
		Assert.Equal("no-such-text", GameController.textController.GetText("no-such-text"));
		// The reloaded menu asks for the list again in German, and the channel and playlist cache
		// flags are set to 1 as well.
		Assert.Single(Got("/api/videos/allv2 lang=DE"));
		Assert.Equal(1, PlayerPrefs.GetInt("cache-json-channel-dirt"));
		Assert.Equal(1, PlayerPrefs.GetInt("cache-json-playlist-dirt"));
	}

	[Fact]
	public void J14_ProfileCardsAreEditedDeletedAndSelected()
	{
		Profiles("[" + P(1, "Mia") + "," + P(2, "Leo") + "]");
		Load("Profiles");
		var cards = Go("Profiles/List/Content").GetComponentsInChildren<ProfilesElement>();
		Assert.Equal(new[] { "Mia", "Leo" }, cards.Select(c => c.textName.text));
		Tap("Profiles/Edit");
		// Edit mode fills the name field with the current name.
		Assert.Equal("Mia", cards[0].editName.text);
		cards[0].editName.text = "Ana";
		// The InputField shown here sets text without firing any event, so onEndEdit is invoked by
		// hand as a finished edit would.
		cards[0].editName.onEndEdit.Invoke("Ana");
		Tap(cards[0].transform.Find("Edit/Avatar").gameObject);
		// One avatar tap moves the shown avatar from 0 to 1.
		Assert.True(cards[0].normalAvatarImages[1].activeSelf);
		Assert.False(cards[0].normalAvatarImages[0].activeSelf);
		Tap(cards[1].transform.Find("Edit/Delete").gameObject);
		// Deleting Leo leaves one card; ProfilesController then holds Mia's changes as name Ana
		// and avatar 1, and no profile 2.
		Assert.Single(Go("Profiles/List/Content").GetComponentsInChildren<ProfilesElement>());
		var saved = ProfilesController.GetProfile(1);
		Assert.Equal("Ana", saved.GetField("name").str);
		Assert.Equal(1, saved.GetField("avatar").n);
		Assert.Null(ProfilesController.GetProfile(2));
		Tap(cards[0].selectButton);
		Wait(1);
		Assert.Equal("MainMenu", Scene);
		// Picking a card opens MainMenu with that name in the parental menu.
		Assert.Equal("Ana", Txt(Menu + "ProfileName"));
		Load("Profiles");
		Tap("Profiles/Back");
		Wait(0.5f);
		Assert.Equal("MainMenu", Scene);
	}

	[Fact]
	public void J15_BuyPopupShowsThePriceBuyIsUnpaidAndAnApprovedPurchaseIsSaved()
	{
		FirstStart(60);
		Load("MainMenu");
		Assert.Equal("$2.99", Txt("PopupManager/PopupBuy/Price"));
		// Without approval, Buy closes the popup but buys nothing.
		Tap("PopupManager/PopupBuy/Buy");
		Assert.False(On("PopupManager/PopupBuy"));
		Assert.False(PurchasingController.IsAppPurchased());
		// ShowPurchaseMenu is called before the approved second Buy, which must mark the app
		// bought.
		PurchasingController.s_instance.ShowPurchaseMenu();
		StandardPurchasingModule.ApproveNextPurchase();
		Tap("PopupManager/PopupBuy/Buy");
		Assert.True(PurchasingController.IsAppPurchased());
		// After Start(keep: true) and a new Splash, the purchase must still be known.
		Start(keep: true);
		Load("Splash", 0.1f);
		Assert.True(PurchasingController.IsAppPurchased());
	}

	[Fact]
	public void J16_HelpScreensOpenOnceARunOnAFirstDay()
	{
		Load("MainMenu");
		Assert.True(On("PopupManager/HelpScreens"));
		Tap("PopupManager/HelpScreens/Buttons/Slide0");
		Wait(1);
		// Tapping the first slide button moves the slides to x 1600 within 1 s.
		Assert.Equal(1600, Get<RectTransform>("PopupManager/HelpScreens/Slides").anchoredPosition.x, 1);
		Tap("PopupManager/HelpScreens/Close");
		Assert.False(On("PopupManager/HelpScreens"));
		// A second MainMenu load, and an explicit Open, both leave the help screens shut in this
		// run.
		Load("MainMenu");
		Assert.False(On("PopupManager/HelpScreens"));
		Get<HelpScreenController>("PopupManager/HelpScreens").Open();
		Assert.False(On("PopupManager/HelpScreens"));
	}

	[Theory]
	[InlineData("Yes", "OpenURL: https://play.google.com/store/apps/details?id=com.elvatix.ksvp")]
	[InlineData("No", "OpenURL: mailto:feedback@mail.example?subject=Feedback%20Kids%20Safe%20Video%20Player")]
	[InlineData("Later", null)]
	public void J17_RateUsChoiceGoesThroughTheGateAndStopsThePopup(string choice, string url)
	{
		FirstStart(30);
		Load("MainMenu");
		Assert.True(On("PopupManager/PopupRateus"));
		Tap("PopupManager/PopupRateus/" + choice);
		Assert.False(On("PopupManager/PopupRateus"));
		// Only Yes and No lead through the parental gate; Later opens no gate and no link.
		Assert.Equal(url != null, On("ParentalGate/Canvas/Gate"));
		if (url != null)
		{
			Solve();
			Assert.True(Said(url));
		}
		// ShowPopup must still answer true after Later and false after Yes or No.
		Assert.Equal(url == null, Get<PopupRateus>("PopupManager/PopupRateus").ShowPopup());
	}

	[Fact]
	public void J18_StarRatingOpensAfterItsHeadstartAndSendsToStoreOrMail()
	{
		// The star popup's first date is set back before loading; with it the popup opens on this
		// load.
		PlayerPrefs.SetString("rateus-star-first-date", InvariantAgo(30));
		Load("MainMenu");
		Assert.True(On("RateusStar/Popup"));
		// The header takes the controller's themeColor.
		Assert.Equal(RateusStarController.Instance.themeColor, Get<Image>("RateusStar/Popup/Header").color);
		Assert.Equal("Do you enjoy the app?", Txt("RateusStar/Popup/Title"));
		Tap("RateusStar/Popup/Later");
		// Later, then a restart with prefs kept: the popup stays shut.
		Start(keep: true);
		Load("MainMenu");
		Assert.False(On("RateusStar/Popup"));
		RateusStarController.Instance.OpenRateus();
		var animator = Get<Animator>("RateusStar/Popup");
		Tap("RateusStar/Popup/Stars/Star1");
		// One star counts as low and four as high, each with its own animator trigger.
		Assert.Equal("RateLow", animator.lastTrigger);
		Tap("RateusStar/Popup/Low/Email");
		// The mail link waits for the gate; nothing opens until it is solved.
		Assert.False(Said("OpenURL"));
		Solve();
		Assert.True(Said("OpenURL: mailto:feedback@studio.example?subject=App"));
		Assert.False(On("RateusStar/Popup"));
		RateusStarController.Instance.OpenRateus();
		Tap("RateusStar/Popup/Stars/Star4");
		Assert.Equal("RateHigh", animator.lastTrigger);
		Tap("RateusStar/Popup/High/Rate");
		Solve();
		Assert.True(Said("OpenURL: www.google.com"));
		// With the last-time key set back by 100 and a restart, the popup still stays shut.
		PlayerPrefs.SetString("rateus-star-last-time", InvariantAgo(100));
		Start(keep: true);
		Load("MainMenu");
		Assert.False(On("RateusStar/Popup"));
	}

	[Fact]
	public void J19_DigitalLibraryShowsShelvesRefreshesAndOpensStoreLinksBehindTheGate()
	{
		Load("MainMenu", 1);
		var icon = Get<Image>("DigitalLibrary/IconCanvas/Icon");
		var first = icon.sprite;
		Wait(2);
		// Within 2 s the icon's sprite is replaced by another.
		Assert.NotSame(first, icon.sprite);
		Tap("DigitalLibrary/IconCanvas/Icon");
		Assert.True(On("DigitalLibrary/ShelvesCanvas"));
		Assert.Contains("BUTTON_DIGITAL_LIBRARY", Events);
		const string shelves = "DigitalLibrary/ShelvesCanvas/ScrollView/Content/";
		var apps = Go(shelves + "Apps/Shelf").GetComponentsInChildren<DigitalLibraryElement>();
		// The apps shelf lists three apps by their Text child, in this order.
		Assert.Equal(new[] { "Owl Puzzles", "Draw with Me", "Sing Along" }, apps.Select(a => a.transform.Find("Text").GetComponent<Text>().text));
		var unpublished = Go(shelves + "Books/Shelf3").GetComponentsInChildren<DigitalLibraryElement>().Last();
		// The last book on Shelf3 is greyed and half transparent.
		Assert.Equal(new Color(0.8f, 0.8f, 0.8f, 0.5f), unpublished.GetComponent<Image>().color);
		// One GET for the library data; its JSON is kept in PlayerPrefs and a book image as a file
		// under persistentDataPath.
		Assert.Single(Got("GET admin.api-host.example /api/biblio"));
		Assert.Contains("Paint Pals", PlayerPrefs.GetString("digitallibrary-jsondata-key"));
		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "DigitalLibrary", "book18.png")));
		// An app tap opens its store link only after the gate.
		Tap(apps[0].gameObject);
		Solve();
		Assert.True(Said("OpenURL: https://play.google.com/store/apps/details?id=example.app1"));

		// Second case on IPhonePlayer: the greyed book opens no gate, while a book from Shelf1
		// opens its store link behind the gate.
		Start("IPhonePlayer");
		Load("MainMenu");
		Tap("DigitalLibrary/IconCanvas/Icon");
		Tap(Go(shelves + "Books/Shelf3").GetComponentsInChildren<DigitalLibraryElement>().Last().gameObject);
		Assert.False(On("ParentalGate/Canvas/Gate"));
		Tap(Go(shelves + "Books/Shelf1").GetComponentInChildren<DigitalLibraryElement>().gameObject);
		Solve();
		Assert.True(Said("OpenURL: https://apps.apple.com/app/example-book-1"));
	}

	[Fact]
	public void J20_BackShowsAToastAndASecondPressQuitsElsewhereItGoesBack()
	{
		Load("MainMenu");
		Engine.PressKey(KeyCode.Escape);
		Wait(0.2f);
		// The first Escape shows a toast and does not quit; a second Escape 0.2 s later quits.
		Assert.True(On("GameController/Canvas/Toast"));
		Assert.False(Engine.QuitRequested);
		Engine.PressKey(KeyCode.Escape);
		Wait(0.2f);
		Assert.True(Engine.QuitRequested);

		// Second case: Escape on the channel screen goes back to MainMenu without quitting.
		Start();
		Load("MainMenu");
		Tap(Content + "UChappyPlaytimeFriends01");
		Wait(0.5f);
		Engine.PressKey(KeyCode.Escape);
		Wait(0.5f);
		Assert.Equal("MainMenu", Scene);
		Assert.False(Engine.QuitRequested);
	}

	[Fact]
	public void J21_TheRemoteMovesThroughTheRowGateParentalAndLanguageMenus()
	{
		Start("tvOS");
		Load("MainMenu", 1.5f);
		var state = () => InputStateMachine.Instance.GetCurrentState();
		Wait(1);
		// vidLearn002 is the first item of the row in J02's order, and it is the one selected
		// after load.
		Assert.Same(Go(Content + "vidLearn002"), EventSystem.current.currentSelectedGameObject);
		// With nothing selected, JoystickButton14 must not throw.
		EventSystem.current.SetSelectedGameObject(null);
		Engine.PressKey(KeyCode.JoystickButton14);
		Wait(0.2f);
		Assert.False(Said("Exception"));
		var video = Go(Content + "vidFavor001");
		video.GetComponent<Selectable>().Select();
		Wait(2);
		// vidFavor001, the last item in J02's order, gets a red background when selected and the
		// row scrolls left to it.
		Assert.Equal(Color.red, Get<Image>(Content + "vidFavor001/Background").color);
		Assert.True(Get<RectTransform>("MainMenu/Scroll/Content").anchoredPosition.x < 0);
		// An input cursor is parented to the selected item.
		Assert.Contains(Object.FindObjectsOfType<InputCursor>(), c => c.transform.parent == video.transform);
		// In this test JoystickButton14 plays the selected video and JoystickButton0 stops it.
		Engine.PressKey(KeyCode.JoystickButton14);
		Wait(0.2f);
		Assert.True(BelvanorVideoPlayer.Instance.isPlaying());
		Engine.PressKey(KeyCode.JoystickButton0);
		Wait(0.2f);
		Assert.False(BelvanorVideoPlayer.Instance.isPlaying());
		Go(Content + "vidLearn001").GetComponent<Selectable>().Select();
		// Moving the selection away turns the old item's background white again.
		Assert.Equal(Color.white, Get<Image>(Content + "vidFavor001/Background").color);

		Tap("MainMenu/Parental");
		Wait(0.5f);
		// On the gate, Button0 is selected with the cursor on it; JoystickButton0 then leaves the
		// gate and the state returns to scrolling videos.
		Assert.Same(Go("ParentalGate/Canvas/Gate/Buttons/Button0"), EventSystem.current.currentSelectedGameObject);
		Assert.Contains(Object.FindObjectsOfType<InputCursor>(), c => c.transform.parent == Go("ParentalGate/Canvas/Gate/Buttons/Button0").transform);
		Engine.PressKey(KeyCode.JoystickButton0);
		Wait(0.2f);
		Assert.False(On("ParentalGate/Canvas/Gate"));
		Assert.IsType<MainMenuVideosScrollState>(state());

		Tap("MainMenu/Parental");
		Wait(0.5f);
		Solve();
		Wait(1);
		// Once solved, the menu state takes over with the Timer tab selected.
		Assert.IsType<ParentalMenuState>(state());
		Assert.Same(Go(Menu + "Tabs/Timer"), EventSystem.current.currentSelectedGameObject);
		Assert.Contains(Object.FindObjectsOfType<InputCursor>(), c => c.transform.parent == Go(Menu + "Tabs/Timer").transform);
		// A vertical swipe on the tabs shows the Timer content.
		Swipe("Vertical", -0.5f);
		Assert.True(On(Menu + "Contents/Timer"));
		Go(Menu + "Tabs/Language").GetComponent<Selectable>().Select();
		Engine.PressKey(KeyCode.JoystickButton14);
		Wait(0.2f);
		Assert.IsType<LanguageChoiceState>(state());
		// JoystickButton14 on the Language tab enters the language choice with EN selected.
		Assert.Same(Go(Menu + "Contents/Language/EN"), EventSystem.current.currentSelectedGameObject);
		Engine.PressKey(KeyCode.JoystickButton0);
		Wait(0.2f);
		Assert.IsType<ParentalMenuState>(state());
		// Backing out of the language choice lands the selection on Email, not on Language.
		Assert.Same(Go(Menu + "Tabs/Email"), EventSystem.current.currentSelectedGameObject);
		Engine.PressKey(KeyCode.JoystickButton0);
		Wait(1);
		// A second back closes the menu to x 1200 and returns to scrolling videos.
		Assert.IsType<MainMenuVideosScrollState>(state());
		Assert.Equal(1200, Get<RectTransform>(Menu.TrimEnd('/')).anchoredPosition.x, 1);
	}

	/// <summary>
	/// Three frames: the axis at rest with a touch, at value with a touch, then at rest again with
	/// SetTouches not called, so the input reads one move that starts and ends at zero.
	/// </summary>
	static void Swipe(string axis, float value)
	{
		Engine.SetAxis(axis, 0);
		Engine.SetTouches(new Touch());
		Engine.Frame();
		Engine.SetAxis(axis, value);
		Engine.SetTouches(new Touch());
		Engine.Frame();
		Engine.SetAxis(axis, 0);
		Engine.Frame();
	}

	[Theory]
	[InlineData("Android", "market://details?id=com.example.moreapps", "market://search?q=pub:ExamplePublisher", "play-store")]
	[InlineData("IPhonePlayer", "itms-apps://itunes.apple.com/app/id0000000001", "itms-apps://itunes.apple.com/es/developer/example-developer/id0000000000", "app-store")]
	public void J22_StoreMoreAppsAndLinksOpenThePlatformsUrls(string platform, string moreApps, string store, string sprite)
	{
		Start(platform);
		Load("MainMenu");
		OpenMenu();
		Tap(Menu + "Tabs/MoreApps");
		Tap(Menu + "Contents/MoreApps/MoreApps");
		Tap(Menu + "Contents/MoreApps/Store");
		Tap(Menu + "Contents/MoreApps/Links/Web");
		// The three taps must log these three URLs in this order; Substring(9) cuts the nine
		// characters of the OpenURL: prefix, space included.
		Assert.Equal(new[] { moreApps, store, "https://www.example.com" }, Log.Where(l => l.StartsWith("OpenURL: ")).Select(l => l.Substring(9)));
		// The Store button's sprite name follows the platform.
		Assert.Equal(sprite, Get<Image>(Menu + "Contents/MoreApps/Store").sprite.name);
	}

	[Fact]
	public void J23_AudioPlaysAtTheSavedVolumeInTheCurrentLanguage()
	{
		var music = new AudioClip();
		var voice = new AudioClip();
		var sound = new AudioClip();
		// Assets are registered by path; the voice and the localized sound sit under a DE folder,
		// matching the language saved below.
		Engine.RegisterAsset("Audio/Music/theme", music);
		Engine.RegisterAsset("Audio/Voice/DE/hello", voice);
		Engine.RegisterAsset("Audio/Sound/KnowMoreAboutCharacters/DE/owl", sound);
		PlayerPrefs.SetInt("key_language", (int)TextController.E_LANGUAGE.DEUTSCH);
		PlayerPrefs.SetFloat("key_volume", 0.5f);
		// Both language and volume are saved before Splash loads.
		Load("Splash", 0.1f);
		var audio = GameController.audioController;
		audio.PlayMusic("theme");
		audio.PlayVoice("hello");
		audio.PlaySoundLocalized("owl");
		Assert.Same(music, audio.musicAudioSource.clip);
		Assert.Same(voice, audio.voiceAudioSource.clip);
		Assert.Same(sound, audio.soundAudioSource[0].clip);
		Assert.True(audio.musicAudioSource.isPlaying && audio.voiceAudioSource.isPlaying && audio.soundAudioSource[0].isPlaying);
		Assert.Equal(0.5f, audio.musicAudioSource.volume);
		Assert.Equal(0.5f, audio.voiceAudioSource.volume);
		// Music and voice take the saved 0.5 as is; the localized sound must come out at 0.2, to
		// four decimals.
		Assert.Equal(0.2f, audio.soundAudioSource[0].volume, 4);
	}

	[Fact]
	public void J24_BackendCallsReachTheServer()
	{
		Load("MainMenu");
		// Loading MainMenu must already log the push start and a BUTTON_MORE_APPS analytics line.
		Assert.True(Said("Push service started for app ONESIGNAL_APP_ID"));
		Assert.True(Said("Analytics event: BUTTON_MORE_APPS"));
		GameController.belvanorAPIController.PushRegister("reg-1");
		JSONObject answer = null;
		GameController.belvanorAPIController.RegisterEmail("mum@example.com", j => answer = j, null);
		Wait(0.1f);
		// One push register POST whose JSON holds the id and EN; the email POST goes to the same
		// host, and the callback gets status ok.
		string push = Got("POST admin.api-host.example /api/push/register json=").Single();
		Assert.Contains("\"reg_id\":\"reg-1\"", push);
		Assert.Contains("\"lang\":\"EN\"", push);
		Assert.Contains("mum@example.com", Got("POST admin.api-host.example /api/users/email").Single());
		Assert.Equal("ok", answer.GetField("status").str);

		var videos = VideoController.s_instance;
		var hook = new Hook();
		string device = SystemInfo.deviceUniqueIdentifier;
		videos.RetrieveData(E.SEARCH, hook, new[] { "happy frog" });
		Wait(0.1f);
		// The search happy frog finds exactly one item.
		Assert.Equal("vidSongs001", videos.GetData(E.SEARCH).list.Single().GetField("youtube_id").str);
		videos.RetrieveData(E.SEARCH, hook, new[] { "frog" });
		Wait(0.1f);
		videos.RetrieveData(E.SEARCH, hook, new[] { "frog" });
		// The third search has no Wait after it, yet hook.data is already 3 and only one frog
		// request was sent, so the repeated search is answered without a new request.
		Assert.Equal(3, hook.data);
		Assert.Single(Got("GET admin.videoserver.example /api/videos/searchv2/frog/" + device));
		videos.RetrieveData(E.ADD, hook, new[] { "vidUserAdd1", "video", "songs" });
		Wait(0.1f);
		videos.RetrieveData(E.UPDATE_USR, hook);
		videos.RetrieveData(E.VIDEO, hook);
		Wait(0.1f);
		Assert.Single(Got("/api/videos/updateUserInfo lang=EN&device_id=" + device));
		Assert.Single(Got("GET admin.videoserver.example /api/videos/video/"));
		Assert.Single(Got("/api/videos/add youtube_id=vidUserAdd1&type=video&category=songs&device_id=" + device));
		Assert.Equal(1, PlayerPrefs.GetInt("cache-json-all-dirt"));
		// The three calls ADD, UPDATE_USR and VIDEO take hook.data only from 3 to 5; ADD's request
		// carries id, type and category, and the list cache flag is set to 1.
		Assert.Equal(5, hook.data);
	}

	[Fact]
	public void J25_SmallParts()
	{
		Load("MainMenu");
		var owl = Go(Content + "vidLearn001/Owls/green");
		// The owl's animation speed lies between 0.8 and 1.2.
		Assert.InRange(owl.GetComponent<Animator>().speed, 0.8f, 1.2f);
		var colour = owl.GetComponent<OwlColor>().color;
		Assert.NotEqual(Color.white, colour);
		// The owl colour is not white and is the same on both wings and the detail.
		Assert.All(new[] { "Wing1", "Wing2", "Detail/Color" }, p => Assert.Equal(colour, owl.transform.Find(p).GetComponent<Image>().color));
		// A missing text file gives null.
		Assert.Null(GameController.resourceController.GetTextFile("Texts/none"));
		Tap(Content + "vidLearn001");
		// Right after the tap the loading view is already hidden and the video plays.
		Assert.False(VideoWaiterController.s_instance.loading.activeSelf);
		Assert.True(BelvanorVideoPlayer.Instance.isPlaying());

		var movie = new GameObject("Movie");
		var media = movie.AddComponent<MediaPlayerCtrl>();
		// A fresh object with a media player and a full watch link must play after one frame, with
		// duration 180000.
		movie.AddComponent<YoutubeEasyMovieTexture>().youtubeVideoIdOrUrl = "https://www.youtube.com/watch?v=vidPlay0001";
		Engine.Frame();
		Assert.Equal(MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING, media.GetCurrentState());
		Assert.Equal(180000, media.GetDuration());

		new GameObject("Debug").AddComponent<SceneControl>();
		// Screen coordinates start at the bottom left, so (10, 10) is the bottom-left corner and
		// (10, height - 10) the top-left; each opens a scene missing from the build settings.
		Engine.ClickAt(new Vector2(10, 10));
		Engine.Frame();
		Assert.True(Said("Scene 'VideoSearch' couldn't be loaded"));
		Engine.ClickAt(new Vector2(10, Screen.height - 10));
		Engine.Frame();
		Assert.True(Said("Scene 'ChannelSearch' couldn't be loaded"));
	}
}
