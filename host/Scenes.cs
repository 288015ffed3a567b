// Does Unity's part of loading: registers the scenes in build order, builds their objects, and the prefabs and Resources assets.
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public static partial class Scenes
{
	/// <summary>
	/// Filled once by RegisterAll and shared by every scene built afterwards; a scene built before
	/// it would get null prefabs.
	/// </summary>
	static GameObject videoElement, videoElementSmall, videoContainer, videoEmpty, libraryElement, librarySpacer, profileCard;

	public static void RegisterAll()
	{
		// Full elements are 400 by 300 and small ones 300 by 100.
		videoElement = VideoElementPrefab("VideoElement", 400, 300);
		videoElementSmall = VideoElementPrefab("VideoElementSmall", 300, 100);
		videoContainer = Prefab("VideoContainer", 300, 300);
		// The preferred width repeats the 300 set as its size, for the layout groups it is placed
		// in.
		videoContainer.AddComponent<LayoutElement>().preferredWidth = 300;
		videoEmpty = EmptyElementPrefab();
		libraryElement = LibraryElementPrefab();
		// A 20-wide spacer, as high as a shelf.
		librarySpacer = Prefab("ShelfEmpty", 20, 200);
		librarySpacer.AddComponent<LayoutElement>().preferredWidth = 20;
		profileCard = ProfileCardPrefab();
		// Assets registers the Resources entries before any scene is registered or loaded.
		Assets();

		Engine.RegisterScene("Splash", Splash);
		Engine.RegisterScene("MainMenu", MainMenu);
		// Channel and Playlist share one builder, told apart by the flag.
		Engine.RegisterScene("Channel", () => List(true));
		Engine.RegisterScene("Playlist", () => List(false));
		Engine.RegisterScene("Profiles", Profiles);
	}

	// The objects every scene holds; the controllers whose Awake fills GameController's statics come first.
	static void Common()
	{
		// EventSystem.current, which Program's selection and pointer code reads, comes from this
		// object.
		Go(null, "EventSystem").AddComponent<EventSystem>();
		Go(null, "DataController").AddComponent<DataController>();
		Go(null, "ResourceController").AddComponent<ResourceController>();
		Go(null, "TextController").AddComponent<TextController>();
		Go(null, "BelvanorAPIController").AddComponent<BelvanorAPIController>();
		var audio = Go(null, "AudioController").AddComponent<AudioController>();
		audio.musicAudioSource = Go(audio, "Music").AddComponent<AudioSource>();
		audio.voiceAudioSource = Go(audio, "Voice").AddComponent<AudioSource>();
		audio.soundAudioSource = new AudioSource[3];
		for (int i = 0; i < 3; i++) audio.soundAudioSource[i] = Go(audio, "Sound" + i).AddComponent<AudioSource>();
		var game = Go(null, "GameController");
		var canvas = Go(game, "Canvas").AddComponent<Canvas>();
		// The toast text is built inactive.
		Txt(canvas, "Toast", "exit-toast").gameObject.SetActive(false);
		game.AddComponent<GameController>();
		Go(null, "VideoController").AddComponent<VideoController>();
		Go(null, "TimerController").AddComponent<TimerController>();
		// FindObjectOfType finds only active objects; when a waiter is found it is kept and no
		// second one is built.
		if (Object.FindObjectOfType<VideoWaiterController>() != null) return;
		var waiter = Root("VideoWaiterController");
		var w = waiter.gameObject.AddComponent<VideoWaiterController>();
		w.loading = Txt(waiter, "Loading", "loading").gameObject;
	}

	static void Splash()
	{
		Common();
		var root = Root("Splash");
		Img(root, "Logo", Spr("logo", 512, 256));
		// Splash is set to lead to MainMenu.
		root.gameObject.AddComponent<SplashscreenController>().nextScene = "MainMenu";
		var detector = root.gameObject.AddComponent<PlatformDetector>();
		Btn(root, "Play", detector.ClickPlayButton, "play");
	}

	// Channel and Playlist: a row of the channel's or playlist's videos, a title and a back button.
	static void List(bool channel)
	{
		Common();
		var root = Root(channel ? "Channel" : "Playlist");
		var scroll = Row(root);
		var loading = Anim(root, "Loading");
		var title = Txt(root, "Title");
		// Both controllers take the same fields; only the title field and the root name differ.
		if (channel)
		{
			var c = root.gameObject.AddComponent<ChannelController>();
			c.scroll = scroll; c.loading = loading; c.channelTitle = title;
			c.prefabVideoElement = videoElement; c.prefabVideoElementSmall = videoElementSmall; c.prefabVideoContainer = videoContainer;
			Btn(root, "Back", c.OnClickGoBack, "back");
		}
		else
		{
			var c = root.gameObject.AddComponent<PlaylistController>();
			c.scroll = scroll; c.loading = loading; c.playlistTitle = title;
			c.prefabVideoElement = videoElement; c.prefabVideoElementSmall = videoElementSmall; c.prefabVideoContainer = videoContainer;
			Btn(root, "Back", c.OnClickGoBack, "back");
		}
	}

	static void Profiles()
	{
		Common();
		var root = Root("Profiles");
		Txt(root, "Title", "profiles-title");
		var list = Row(root, "List");
		// The controller sits on the scroll view and gets the row's Content as its container.
		var profiles = list.gameObject.AddComponent<ProfilesController>();
		profiles.prefabProfile = profileCard;
		profiles.container = list.content;
		Btn(root, "Add", profiles.AddProfile, "add-profile");
		Btn(root, "Edit", profiles.StartEdit, "edit");
		var unlock = Btn(root, "Unlock", null, "unlock");
		// The component is added inside the AddListener call, so it exists before its method is
		// bound.
		unlock.onClick.AddListener(unlock.gameObject.AddComponent<ProfilesUnlock>().ClickPurchase);
		var back = Btn(root, "Back", null, "back");
		back.onClick.AddListener(back.gameObject.AddComponent<PorfilesBack>().BackButton);
		// No PopupManager is built in this scene, so StartHidden is what hides the buy popup.
		var buy = BuyPopup(Root("Popups"));
		buy.gameObject.AddComponent<StartHidden>();
		// The purchasing controller gets this scene's price text.
		Purchasing(buy);
	}

	static PopupBuyController BuyPopup(Component parent)
	{
		var go = Go(parent, "PopupBuy");
		var buy = go.AddComponent<PopupBuyController>();
		Txt(go, "Title", "unlock");
		// The price text is kept on the controller and also handed to the purchasing controller by
		// Purchasing.
		buy.priceText = Txt(go, "Price");
		Btn(go, "Buy", buy.OnClickBuy, "buy");
		Btn(go, "Close", buy.OnClickClose, "close");
		return buy;
	}

	static void Purchasing(PopupBuyController buy)
	{
		var go = Go(null, "PurchasingController");
		// A one-element array holding the given popup's price text.
		go.AddComponent<PurchasingController>().priceTexts = new[] { buy.priceText };
		go.AddComponent<IAPTransactionManager>();
	}

	// The video element: title, type, avatar, duration or count, owls, the delete button with its spinner and hint.
	static GameObject VideoElementPrefab(string name, float w, float h)
	{
		// The root carries an Image, a Button and the element's components, and its LayoutElement
		// prefers w by h.
		var go = Prefab(name, w, h);
		go.AddComponent<Image>();
		var button = go.AddComponent<Button>();
		var ve = go.AddComponent<VideoElement>();
		go.AddComponent<VideoSelectSpy>();
		var layout = go.AddComponent<LayoutElement>();
		layout.preferredWidth = w;
		layout.preferredHeight = h;
		// A click on the element goes to VideoElement.OnClick.
		button.onClick.AddListener(ve.OnClick);
		Img(go, "Background");
		// The thumbnail sits under an object named Mask, and no Mask component is added.
		ve.thumb = Img(Go(go, "Mask"), "Thumbnail");
		var info = Go(ve.thumb, "Information");
		ve.description = Txt(info, "Title", "loading");
		ve.typeName = Txt(info, "Type");
		ve.avatar = Img(info, "Avatar");
		ve.durationGraphic = Img(info, "Duration").gameObject;
		// The duration and item count graphics each carry a Text child and are kept only as
		// GameObjects.
		Txt(ve.durationGraphic.transform, "Text");
		ve.itemsGraphic = Img(info, "Items").gameObject;
		Txt(ve.itemsGraphic.transform, "Text");
		ve.owls = Go(go, "Owls");
		string[] owls = { "green", "red", "purple" };
		// The colours pair with the owl names by index: green, red, purple.
		Color[] colors = { new Color(0f, 0.8f, 0f), Color.red, new Color(0.5f, 0f, 0.5f) };
		for (int i = 0; i < 3; i++)
		{
			var owl = Go(ve.owls, owls[i]);
			owl.AddComponent<Animator>();
			owl.AddComponent<AnimatorSetRandomOffset>();
			Img(owl, "Wing1"); Img(owl, "Wing2"); Img(Go(owl, "Detail"), "Color");
			// Each owl is coloured once its Wing and Color images exist.
			owl.AddComponent<OwlColor>().ChangeColor(colors[i]);
		}
		var delete = Img(go, "Delete", Spr("delete"));
		// Pressing the delete image sends OnPointerDownDelete to the element and lifting it sends
		// OnPointerUpDelete; the spinner's fill starts at 0.
		Pointer(delete.gameObject, ve, "OnPointerDownDelete", "OnPointerUpDelete");
		ve.deleteButton = delete.gameObject;
		ve.deleteSpinner = Img(delete, "Spinner", Spr("spinner"));
		ve.deleteSpinner.fillAmount = 0;
		ve.deleteMessage = Anim(go, "Hint");
		Txt(ve.deleteMessage, "Message", "delete-hint");
		return go;
	}

	static GameObject EmptyElementPrefab()
	{
		var go = Prefab("EmptyVideoElement", 400, 300);
		go.AddComponent<LayoutElement>().preferredWidth = 400;
		go.AddComponent<Image>();
		var button = go.AddComponent<Button>();
		// Clicking the empty slot calls GotoAddMoreVideos.
		button.onClick.AddListener(go.AddComponent<EmptyVideoElement>().GotoAddMoreVideos);
		Txt(go, "Text", "no-videos");
		Txt(go, "Add", "add-videos");
		return go;
	}

	static GameObject LibraryElementPrefab()
	{
		// Library elements prefer 150 by 200, the height of a shelf.
		var go = Prefab("DigitalLibraryElement", 150, 200);
		var layout = go.AddComponent<LayoutElement>();
		layout.preferredWidth = 150;
		layout.preferredHeight = 200;
		go.AddComponent<Image>();
		var button = go.AddComponent<Button>();
		// Clicking an element calls GoToStore.
		button.onClick.AddListener(go.AddComponent<DigitalLibraryElement>().GoToStore);
		Txt(go, "comingsoon", "coming-soon");
		Txt(go, "Text");
		return go;
	}

	// A profile card: shown name, age and avatar; edit fields, avatar, delete; select and lock.
	static GameObject ProfileCardPrefab()
	{
		var go = Prefab("ProfilesElement", 300, 500);
		go.AddComponent<LayoutElement>().preferredWidth = 300;
		var card = go.AddComponent<ProfilesElement>();
		// The card's next scene is MainMenu.
		card.nextScene = "MainMenu";
		var normal = Go(go, "Normal");
		card.textName = Txt(normal, "Name");
		card.textAge = Txt(normal, "Age");
		var edit = Go(go, "Edit");
		card.editName = Input(edit, "Name", "name");
		card.editAge = Input(edit, "Age", "age");
		// Both fields call OnEndEdit when editing ends, discarding the text they pass.
		card.editName.onEndEdit.AddListener(s => card.OnEndEdit());
		card.editAge.onEndEdit.AddListener(s => card.OnEndEdit());
		var avatar = Btn(edit, "Avatar", card.ChangeAvatar);
		Btn(edit, "Delete", card.DeleteProfile, "delete");
		card.normalAvatarImages = new GameObject[4];
		card.editorAvatarImages = new GameObject[4];
		// Four avatars in each view with the same order and sprites, so index i means the same
		// avatar in both; the editor ones are children of the Avatar button.
		for (int i = 0; i < 4; i++)
		{
			card.normalAvatarImages[i] = Img(normal, "Avatar" + i, Spr("avatar-" + i)).gameObject;
			card.editorAvatarImages[i] = Img(avatar, "Avatar" + i, Spr("avatar-" + i)).gameObject;
		}
		card.selectButton = Btn(go, "Select", card.SelectProfile, "watch").gameObject;
		card.lockButton = Btn(go, "Lock", card.ClickLock).gameObject;
		return go;
	}

	// Resources assets: the loader, the video player and the remote's cursor.
	static void Assets()
	{
		// Each asset is registered under its name so it can be loaded as a Resources asset.
		var loader = Prefab("BelvanorLoader");
		loader.AddComponent<Canvas>();
		loader.AddComponent<BelvanorLoader>();
		Anim(loader, "Indicator").gameObject.AddComponent<Image>().sprite = Spr("spinner");
		var loaderData = Asset<BelvanorLoaderDatabase>();
		loaderData.prefabLoader = loader;
		Engine.RegisterAsset("BelvanorLoaderDatabase", loaderData);

		var player = Prefab("BelvanorVideoPlayer");
		player.AddComponent<Canvas>();
		var bvp = player.AddComponent<BelvanorVideoPlayer>();
		var screen = Go(player, "Screen", 1280, 720);
		screen.AddComponent<RawImage>();
		// The Screen carries the RawImage and the media control component.
		screen.AddComponent<MediaPlayerCtrl>();
		bvp.videoScreen = screen.GetComponent<RectTransform>();
		var controls = Go(player, "Controls");
		controls.AddComponent<Canvas>();
		var panel = Go(controls, "Panel");
		bvp.videoControlsPanel = panel.AddComponent<CanvasGroup>();
		Btn(panel, "Close", bvp.Exit);
		Btn(panel, "PlayPause", bvp.TogglePlayPause);
		var bar = Go(panel, "Slider");
		var bvs = bar.AddComponent<BelvanorVideoSlider>();
		var slider = Go(bar, "Slider").AddComponent<Slider>();
		// Pressing and releasing the slider send OnPointerEnter and OnPointerExit to the slider
		// bar's component.
		Pointer(slider.gameObject, bvs, "OnPointerEnter", "OnPointerExit");
		Img(slider, "Background");
		Img(Go(slider, "FillArea"), "Fill");
		Img(Go(slider, "HandleSlideArea"), "Handle");
		Txt(Go(player, "Console"), "Text");
		var playerData = Asset<BelvanorVideoPlayerDatabase>();
		playerData.videoPlayer = player;
		playerData.DEBUG_MODE = false;
		// The splash texture matches the 1280 by 720 screen.
		playerData.splashTexture = new Texture2D(1280, 720);
		playerData.play = Spr("play");
		playerData.pause = Spr("pause");
		playerData.close = Spr("close");
		playerData.seekHandle = Spr("handle");
		Engine.RegisterAsset("BelvanorVideoPlayerDatabase", playerData);

		// The cursor prefab is 40 by 40, and its data below marks the cursor active.
		var cursor = Prefab("Cursor", 40, 40);
		cursor.AddComponent<Image>().sprite = Spr("cursor");
		cursor.AddComponent<InputCursor>();
		var inputData = Asset<InputStateMachineData>();
		inputData.cursor = cursor;
		inputData.cursorActive = true;
		Engine.RegisterAsset("InputStateMachineData", inputData);
	}
}

// Stands in for a popup saved hidden after its controller registered itself: it hides its object in Awake.
public class StartHidden : MonoBehaviour
{
	void Awake() { gameObject.SetActive(false); }
}
