// The rules the jobs rest on: caches, the row's order and filters, clock text, the gate, the library, input, audio, promotion, purchase, language.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using E = VideoController.E_SERVER_COMM;

public class VideoRuleTests : World
{
	/// <summary>
	/// Reads the youtube_id of the first entry in the ALL list that VideoController holds; it
	/// throws if that list is empty.
	/// </summary>
	static string First() => VideoController.s_instance.GetData(E.ALL).list[0].GetField("youtube_id").str;

	[Theory]
	[InlineData(1.5, 0, true)]
	[InlineData(2.5, 0, false)]
	[InlineData(0, 1, false)]
	public void AllListIsAnsweredFromAFreshCleanCacheThenRefreshed(double age, int dirty, bool cached)
	{
		Load("Splash", 0.1f);
		// Seeds the three cache keys the controller reads: the JSON body, its timestamp and its
		// dirty flag.
		PlayerPrefs.SetString("cache-json-all-data", "[{\"youtube_id\":\"old\"}]");
		PlayerPrefs.SetString("cache-json-all-time", Ago(age));
		PlayerPrefs.SetInt("cache-json-all-dirt", dirty);
		var hook = new Hook();
		VideoController.s_instance.RetrieveData(E.ALL, hook);
		// Before any wait, the data callback has fired only when the request was answered from
		// cache right away.
		Assert.Equal(cached ? 1 : 0, hook.data);
		if (cached) Assert.Equal("old", First());
		// After the wait, every case has made exactly one allv2 request, so a cache hit still
		// refreshes. The server list (first id vidLearn001) then replaces the data, is written
		// back to the cache, and clears the dirty flag.
		Wait(0.1f);
		Assert.Equal(1, hook.data);
		Assert.Equal(cached ? 1 : 0, hook.cache);
		Assert.Single(Got("/api/videos/allv2"));
		Assert.Equal("vidLearn001", First());
		Assert.Contains("vidLearn001", PlayerPrefs.GetString("cache-json-all-data"));
		Assert.Equal(0, PlayerPrefs.GetInt("cache-json-all-dirt"));
	}

	[Theory]
	[InlineData("UCsunnyLearningClub00001", "Cached title", 0)]
	[InlineData("UChappyPlaytimeFriends01", "Happy Playtime Friends", 1)]
	public void ChannelCacheServesOnlyTheIdItWasStoredFor(string id, string title, int requests)
	{
		Load("Splash", 0.1f);
		PlayerPrefs.SetString("cache-json-channel-data", "{\"title\":\"Cached title\",\"items\":[]}");
		PlayerPrefs.SetString("cache-json-channel-daID", "UCsunnyLearningClub00001");
		PlayerPrefs.SetString("cache-json-channel-time", Ago(0.5));
		PlayerPrefs.SetInt("cache-json-channel-dirt", 0);
		var hook = new Hook();
		VideoController.s_instance.RetrieveData(E.CHANNEL, hook, new[] { id });
		Wait(0.1f);
		Assert.Equal(1, hook.data);
		Assert.Equal(title, VideoController.s_instance.GetData(E.CHANNEL).GetField("title").str);
		Assert.Equal(requests, Got("/api/videos/channelv2/").Count);
	}

	[Fact]
	public void RowSortsByCategoryUserThenWeightAsTextEachAfterItsMarker()
	{
		// Expected order: d comes first in its category because it has a user value. a (weight
		// "9") comes before c (weight "10"). e, whose category is unknown, lands under Category-0
		// after the learn items. b sits under its own Category-1 marker.
		Seed(V("b", "play"), V("a", "learn", weight: "9"), V("c", "learn", weight: "10"), V("d", "learn", user: "7"), V("e", "unknown"));
		Load("MainMenu");
		Assert.Equal("Category-0,d,a,c,e,Category-1,b", Row());
	}

	[Theory]
	[InlineData(0, "Category-0,x,Category-1,u1,Category-2,u2")]
	[InlineData(1, "Category-1,u1")]
	[InlineData(2, "Category-0,x")]
	[InlineData(3, "EmptyVideoElement(Clone)")]
	public void RowDropsDuplicatesAndShowsWhatTheProfileMaySee(int profile, string row)
	{
		Profiles("[" + P(1, "A", false, "\"u1\",\"x\"") + "," + P(2, "B") + "," + P(3, "C", false) + "]");
		ProfilesController.CURRENT_PROFILE = profile;
		Seed(V("x", "learn"), V("x", "play"), V("u1", "play", "7"), V("u2", "songs", "8"), V("x", "songs", "7"));
		Load("MainMenu");
		Assert.Equal(row, Row());
	}

	[Theory]
	[InlineData("PT4M13S", "0:04:13")]
	[InlineData("PT45S", "0:00:45")]
	[InlineData("PT1H2M30S", "1:02:30")]
	[InlineData("PT1H5S", "1:00:05")]
	[InlineData("PT12M", "0:12:00")]
	[InlineData("PT1H", "1:00:00")]
	[InlineData("P1D", "")]
	public void YoutubeDurationsBecomeClockText(string iso, string clock)
	{
		Assert.Equal(clock, VideoController.YoutubeTimeToString(iso));
	}
}

public class RuleTests : World
{
	[Fact]
	public void GateNeedsTheWholeSequenceAndAWrongTapStartsOver()
	{
		Load("MainMenu");
		var gate = ParentalGateController.s_instance;
		var hook = new Hook();
		// Opening the gate with true hides the Close button.
		gate.OpenParentalGate(hook, true);
		Assert.False(On("ParentalGate/Canvas/Gate/Close"));
		int[] seq = Sequence();
		Press(seq[0]);
		// A correct press tints that button. The first index from 0 to 8 that is not in the
		// sequence is a wrong press, and it turns every button white again.
		Assert.NotEqual(Color.white, gate.buttonImages[seq[0]].color);
		Press(Enumerable.Range(0, 9).First(i => !seq.Contains(i)));
		Assert.All(gate.buttonImages, i => Assert.Equal(Color.white, i.color));
		// Because the wrong tap reset progress, pressing the remaining two steps neither calls the
		// hook nor closes the gate.
		Press(seq[1]);
		Press(seq[2]);
		Assert.Equal(0, hook.gate);
		Assert.True(On("ParentalGate/Canvas/Gate"));
		foreach (int i in seq) Press(i);
		Assert.Equal(1, hook.gate);
		Assert.False(On("ParentalGate/Canvas/Gate"));
	}

	/// <summary>
	/// Counts library elements on each of the three book shelves, including inactive ones.
	/// </summary>
	static string Shelves() => string.Join(",", new[] { "Shelf1", "Shelf2", "Shelf3" }.Select(s =>
		Go("DigitalLibrary/ShelvesCanvas/ScrollView/Content/Books/" + s).GetComponentsInChildren<DigitalLibraryElement>(true).Length));

	/// <summary>
	/// Lists app titles from each app element's Text child, in hierarchy order.
	/// </summary>
	static string Apps() => string.Join(",", Go("DigitalLibrary/ShelvesCanvas/ScrollView/Content/Apps/Shelf").GetComponentsInChildren<DigitalLibraryElement>(true)
		.Select(a => a.transform.Find("Text").GetComponent<Text>().text));

	[Fact]
	public void LibraryGroupsBooksBySevenAndUsesTheCachedListOnlyWithAllItsCovers()
	{
		// With no stored library, the first load shows shelves of 2, 3 and 2 books and three apps,
		// and the Books group comes first.
		Load("MainMenu", 1);
		Assert.Equal("2,3,2", Shelves());
		Assert.Equal("Owl Puzzles,Draw with Me,Sing Along", Apps());
		Assert.Equal("Books", Go("DigitalLibrary/ShelvesCanvas/ScrollView/Content").transform.GetChild(0).name);
		// The restart keeps stored data, so the second load uses the cached list: 6, 8 and 4 books
		// and four apps.
		Start(keep: true);
		Load("MainMenu", 1);
		Assert.Equal("6,8,4", Shelves());
		Assert.Equal("Paint Pals,Puzzle Garden,Animal Sounds,Star Counting", Apps());
		string cover = Path.Combine(Application.persistentDataPath, "DigitalLibrary", "app01.png");
		// Once one app cover is deleted, the apps fall back to the three-app list while the
		// shelves keep the cached counts, and the missing cover file is written again.
		File.Delete(cover);
		Start(keep: true);
		Load("MainMenu", 1);
		Assert.Equal("6,8,4", Shelves());
		Assert.Equal("Owl Puzzles,Draw with Me,Sing Along", Apps());
		Assert.True(File.Exists(cover));
	}

	[Theory]
	[InlineData(2, 0.45f, 0f, 0.5f)]
	[InlineData(2, 0.1f, 0f, 0f)]
	[InlineData(2, 0.9f, 0f, 1f)]
	[InlineData(2, 0.5f, -700f, 0.75f)]
	[InlineData(2, 0.5f, 700f, 0.25f)]
	[InlineData(4, 1f, -700f, 1f)]
	public void StickyScrollSnapsToTheNearestSectionOrFlingsOne(int from, float at, float speed, float section)
	{
		var view = new GameObject("View");
		((RectTransform)view.transform).sizeDelta = new Vector2(100, 100);
		var scroll = view.AddComponent<StickyScrollRect>();
		var content = new GameObject("Content").GetComponent<RectTransform>();
		content.SetParent(view.transform, false);
		content.sizeDelta = new Vector2(100, 500);
		for (int i = 0; i < 5; i++) new GameObject("Section" + i).transform.SetParent(content, false);
		scroll.content = content;
		scroll.currentSection = from;
		Engine.Frame();
		Assert.Equal(from / 4f, scroll.verticalNormalizedPosition, 3);
		var drag = new PointerEventData(null);
		scroll.OnBeginDrag(drag);
		scroll.verticalNormalizedPosition = at;
		scroll.velocity = new Vector2(0, speed);
		Wait(0.5f);
		// While the drag is held, the position is not snapped even after half a second.
		Assert.Equal(at, scroll.verticalNormalizedPosition, 3);
		scroll.OnEndDrag(drag);
		Wait(1.5f);
		Assert.Equal(section, scroll.verticalNormalizedPosition, 3);
	}

	[Fact]
	public void AppleTVSwipesNeedMoreThanTheSensibilityFromWhereTheTouchBegan()
	{
		Start("tvOS");
		new GameObject("Remote").AddComponent<AppleTVInput>();
		// The touch fixes the starting axis values. A move of 0.2 from there is below the
		// threshold, while 0.4 is a right swipe.
		Engine.SetTouches(new Touch());
		Engine.Frame();
		Engine.SetAxis("Horizontal", 0.2f);
		Assert.False(AppleTVInput.HasSwipedRight());
		Engine.SetAxis("Horizontal", 0.4f);
		Assert.True(AppleTVInput.HasSwipedRight());
		// A swipe is reported once, so an immediate second query is false.
		Assert.False(AppleTVInput.HasSwipedRight());
		Engine.SetAxis("Horizontal", 0.05f);
		Assert.True(AppleTVInput.HasSwipedLeft());
		Engine.SetAxis("Vertical", 0.35f);
		Assert.True(AppleTVInput.HasSwipedUp());
		Engine.SetAxis("Vertical", 0f);
		Assert.False(AppleTVInput.HasSwipedDown());
		Engine.Frame();
		Engine.SetAxis("Horizontal", 0.9f);
		Assert.False(AppleTVInput.HasSwipedRight());
	}

	[Fact]
	public void SoundEffectsRotateTheirSourcesAtUpToFourTenthsOfTheVolume()
	{
		var clips = "abcd".Select(n =>
		{
			var clip = new AudioClip();
			Engine.RegisterAsset("Audio/Sound/" + n, clip);
			return clip;
		}).ToArray();
		Load("Splash", 0.1f);
		var audio = GameController.audioController;
		foreach (char n in "abcd") audio.PlaySound(n.ToString());
		// Four sounds on three sources rotate: d overwrites source 0 and leaves b and c in place.
		// The next sound, a, then goes to source 1.
		Assert.Equal(new[] { clips[3], clips[1], clips[2] }, audio.soundAudioSource.Select(s => s.clip));
		Assert.All(audio.soundAudioSource, s => Assert.Equal(0.4f, s.volume, 4));
		GameController.dataController.SetVolume(0.25f);
		audio.PlaySound("a");
		Assert.Same(clips[0], audio.soundAudioSource[1].clip);
		// Sound volume is 0.4 times the set volume, so 0.25 gives 0.1, while music takes the set
		// volume of 0.25 directly.
		Assert.All(audio.soundAudioSource, s => Assert.Equal(0.1f, s.volume, 4));
		Assert.Equal(0.25f, audio.musicAudioSource.volume);
	}

	[Fact]
	public void FirstStartDatesAreKeptByLaterStartsInAnyLanguage()
	{
		Culture("en-US");
		Load("Splash", 0.1f);
		Assert.True(PromotionManager.IsInPromoDays());
		Load("MainMenu");
		Start(keep: true);
		Culture("ar-SA");
		Load("Splash", 0.1f);
		// A first-start date written under en-US is still read correctly under ar-SA, so the hours
		// stay near zero and no rating popup appears yet.
		Assert.InRange(PromotionManager.GetHoursSinceFirstTimeOpeningApp(), 0, 0.1f);
		Load("MainMenu");
		Assert.False(On("RateusStar/Popup"));
		FirstStart(73);
		PlayerPrefs.SetString("rateus-star-first-date", InvariantAgo(30));
		Start(keep: true);
		Culture("de-DE");
		Load("Splash", 0.1f);
		// At 73 hours the promotion is over, the stored date is read back under de-DE, and the
		// rating date set 30 back brings up the popup.
		Assert.False(PromotionManager.IsInPromoDays());
		Assert.InRange(PromotionManager.GetHoursSinceFirstTimeOpeningApp(), 72.9f, 73.1f);
		Load("MainMenu");
		Assert.True(On("RateusStar/Popup"));
	}

	[Theory]
	[InlineData(80, false, true)]
	[InlineData(80, true, false)]
	public void ProfileSelectIsFreeInThePromotionOrWhenBoughtElseLocked(double hours, bool bought, bool locked)
	{
		FirstStart(hours);
		PlayerPrefs.SetInt("key_app_purchased", bought ? 1 : 0);
		Profiles("[" + P(1, "Mia") + "]");
		Load("Profiles");
		var card = Go("Profiles/List/Content").GetComponentInChildren<ProfilesElement>();
		Assert.Equal(locked, card.lockButton != null);
		Assert.Equal(!bought, On("Profiles/Unlock"));
		if (locked)
		{
			Tap(card.lockButton);
			Assert.True(On("Popups/PopupBuy"));
			Tap("Popups/PopupBuy/Close");
		}
		Tap(card.selectButton);
		Wait(0.5f);
		// Selecting a locked profile stays on Profiles and opens the buy popup again. An unlocked
		// profile goes to MainMenu.
		Assert.Equal(locked ? "Profiles" : "MainMenu", Scene);
		if (locked) Assert.True(On("Popups/PopupBuy"));
	}

	[Theory]
	[InlineData("de-DE", "DE")]
	[InlineData("fr-FR", "EN")]
	public void FirstStartTakesTheDeviceLanguageAndKeepsIt(string culture, string prefix)
	{
		Culture(culture);
		Load("Splash", 0.1f);
		Assert.Equal(prefix, TextController.GetCurrentLanguagePrefix());
		Culture("es-ES");
		Assert.Equal(prefix, TextController.GetCurrentLanguagePrefix());
	}

	[Fact]
	public void ArabicTextsReadRightToLeft()
	{
		PlayerPrefs.SetInt("key_language", (int)TextController.E_LANGUAGE.ARABIC);
		Load("Splash", 0.1f);
		var ar = new JSONObject(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources/Texts/AR/texts.json")));
		// The shown text is the Arabic "play" string with its characters reversed. The inequality
		// confirms that the reversal actually changed it.
		Assert.Equal(new string(ar.GetField("play").str.Reverse().ToArray()), Txt("Splash/Play/Text"));
		Assert.NotEqual(ar.GetField("play").str, Txt("Splash/Play/Text"));
	}
}
