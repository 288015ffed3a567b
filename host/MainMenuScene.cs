// Builds the MainMenu scene: the row and category bar, the parental gate and menu, the digital library, the popups.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	static readonly string[] Words = "cat dog fish bird sun tree car apple star".Split(' ');

	/// <summary>
	/// Needs RegisterAll to have run first, because the four row prefabs below come from the
	/// statics it fills.
	/// </summary>
	static void MainMenu()
	{
		Common();
		var root = Root("MainMenu");
		var menu = root.gameObject.AddComponent<MainMenuController>();
		menu.scroll = Row(root);
		// The listener drops the scroll position it receives and only signals that it changed.
		menu.scroll.onValueChanged.AddListener(v => menu.OnScrollValueChange());
		menu.loading = Anim(root, "Loading");
		menu.prefabVideoElement = videoElement;
		menu.prefabVideoElementSmall = videoElementSmall;
		menu.prefabVideoContainer = videoContainer;
		menu.prefabVideoEmpty = videoEmpty;
		var bar = Go(root, "Categories");
		string[] names = { "Learn", "Play", "Songs", "Handmade", "Favorites" };
		var categories = new GameObject[5];
		for (int i = 0; i < 5; i++)
		{
			// Each lambda captures its own copy; capturing i directly would leave every button
			// with 5, one past the end of the categories.
			int index = i;
			var b = Btn(bar, names[i], () => menu.GotoCategory(index));
			b.gameObject.AddComponent<MainMenuCursorSpy>();
			// Icon sprites are named after the lowercased category, such as learn.
			Img(b, "Icon", Spr(names[i].ToLower()));
			Txt(b, "Text");
			categories[i] = b.gameObject;
		}
		menu.categoryLearn = categories[0];
		menu.categoryPlay = categories[1];
		menu.categorySong = categories[2];
		menu.categoryHandmade = categories[3];
		menu.categoryFavorites = categories[4];
		menu.parentalButton = Btn(root, "Parental", menu.OnClickParentalMenu);
		menu.parentalButton.gameObject.AddComponent<MainMenuCursorSpy>();
		At(menu.scroll, -800, -100);
		At(bar, 0, 420);
		// The five category buttons sit in a row at x -600, -300, 0, 300 and 600.
		Lay(bar, -600, 0, 300, 0);
		At(menu.parentalButton, 850, 420);

		// The star controller is built before the parental menu because that menu's Rate button
		// binds star.OpenRateus; Popups returns the buy popup whose price text Purchasing then
		// registers.
		Gate();
		var star = RateusStar();
		ParentalMenuObject(star);
		Library();
		var buy = Popups();
		Purchasing(buy);
	}

	static void Gate()
	{
		var go = Go(null, "ParentalGate");
		var gate = go.AddComponent<ParentalGateController>();
		var canvas = Go(go, "Canvas");
		canvas.AddComponent<Canvas>();
		var container = Go(canvas, "Gate");
		Txt(container, "Title", "parentgate-title");
		var buttons = Go(container, "Buttons");
		// Both arrays hold nine entries, one per word, and index i of each belongs to Button i.
		gate.sprites = new Sprite[9];
		gate.buttonImages = new Image[9];
		for (int i = 0; i < 9; i++)
		{
			int index = i;
			gate.sprites[i] = Spr(Words[i]);
			gate.buttonImages[i] = Btn(buttons, "Button" + i, () => gate.ClickButton(index)).GetComponent<Image>();
			gate.buttonImages[i].gameObject.AddComponent<MainMenuCursorSpy>();
		}
		// Three columns: Button0 lands at (-300, 200), Button4 at (0, 0) and Button8 at (300,
		// -200).
		Lay(buttons, -300, 200, 300, -200, 3);
		gate.passwordTextUI = Txt(container, "Words");
		gate.parentalGateContainer = container;
		gate.closeButton = Btn(container, "Close", gate.CloseParentalGate, "close").gameObject;
		At(gate.closeButton, 600, 400);
	}

	static void ParentalMenuObject(RateusStarController star)
	{
		var root = Root("ParentalMenu");
		// The root canvas is sized explicitly to match the 1200 by 900 container.
		root.GetComponent<RectTransform>().sizeDelta = new Vector2(1200, 900);
		var menu = root.gameObject.AddComponent<ParentalMenu>();
		var container = Go(root, "Container", 1200, 900);
		menu.container = container.GetComponent<RectTransform>();
		var tabs = Go(container, "Tabs");
		menu.options = tabs.transform;
		var contentsRoot = Go(container, "Contents");
		string[] names = { "Timer", "RateUs", "Email", "MoreApps", "Language" };
		string[] keys = { "timer", "rateus", "email", "moreapps", "language" };
		menu.buttons = new Button[5];
		menu.contents = new GameObject[5];
		for (int i = 0; i < 5; i++)
		{
			int index = i;
			// Tab i calls SelectContent(i) and pairs with contents[i], so the two arrays must keep
			// the same order.
			menu.buttons[i] = Btn(tabs, names[i], () => menu.SelectContent(index), keys[i]);
			menu.buttons[i].gameObject.AddComponent<MainMenuCursorSpy>();
			menu.contents[i] = Go(contentsRoot, names[i]);
		}
		var c = menu.contents;
		// The tabs form a column at x -450, from y 300 down in steps of 120.
		Lay(tabs, -450, 300, 0, -120);
		At(contentsRoot, 150, 0);

		var slider = Go(c[0], "Slider").AddComponent<Slider>();
		// The timer range is 1 to 60 in whole steps; the value text below starts at 15 to match
		// the slider's starting value.
		slider.minValue = 1;
		slider.maxValue = 60;
		slider.wholeNumbers = true;
		slider.value = 15;
		slider.onValueChanged.AddListener(v => menu.UpdateTimerValue());
		menu.timerValue = Txt(c[0], "Value", null, "15");
		Txt(c[0], "Minutes", "minutes");
		Btn(c[0], "Start", menu.SetTimer, "timer-start");
		// Slider at y 100, Value at 0, Minutes at -100 and Start at -200.
		Lay(c[0], 0, 100, 0, -100);

		Txt(c[1], "Question", "rateus-question");
		Btn(c[1], "Rate", star.OpenRateus, "rateus");

		Input(c[2], "Input", "email-hint");
		Btn(c[2], "Send", menu.EmailUs, "email-send");
		Lay(c[2], 0, 100, 0, -200);
		// The thanks text is a child of the container, not of the email content.
		menu.emailThanks = Txt(container, "Thanks", "email-thanks").gameObject;

		var more = Btn(c[3], "MoreApps", null, "moreapps");
		var moreApps = more.gameObject.AddComponent<ButtonMoreApps>();
		moreApps.linkAppStore = "itms-apps://itunes.apple.com/app/id0000000001";
		moreApps.linkPlayStore = "market://details?id=com.example.moreapps";
		// The button is made with no click action and the listener is added once the component
		// exists, since its OnClick is bound to that instance; the store button below follows the
		// same order.
		more.onClick.AddListener(moreApps.OnClick);
		var store = Btn(c[3], "Store", null);
		var storeButton = store.gameObject.AddComponent<ButtonStore>();
		storeButton.playStore = Spr("play-store");
		storeButton.appStore = Spr("app-store");
		store.onClick.AddListener(storeButton.OnClick);
		var links = Go(c[3], "Links");
		Btn(links, "Web", () => menu.OpenURL("https://www.example.com"), null, "www.example.com");
		Btn(links, "Privacy", () => menu.OpenURL("https://www.example.com/privacy"), null, "Privacy");
		// Two columns: MoreApps at (-200, 100), Store at (200, 100) and Links at (-200, -100),
		// whose own two buttons then sit at x 0 and 400 inside it.
		Lay(c[3], -200, 100, 400, -200, 2);
		Lay(links, 0, 0, 400, 0);

		var languages = c[4].AddComponent<LanguageMenu>();
		string[] codes = { "EN", "DE", "ES", "CA", "PT", "AR" };
		for (int i = 0; i < codes.Length; i++)
		{
			// Language ids start at 1, so EN sends 1 and AR sends 6.
			int id = i + 1;
			Btn(c[4], codes[i], () => languages.ChangeLanguage(id), null, codes[i]).gameObject.AddComponent<MainMenuCursorSpy>();
		}
		Lay(c[4], -375, 0, 150, 0);

		Btn(container, "Search", menu.GotoSearch, "search");
		Btn(container, "Profiles", menu.GotoProfiles, "profiles");
		Btn(container, "Close", menu.Hide, "close");
		menu.profileTextName = Txt(container, "ProfileName");
		// Transform.Find looks only at direct children, which these three buttons are.
		At(container.transform.Find("Search"), 250, 400);
		At(container.transform.Find("Profiles"), 400, 400);
		At(container.transform.Find("Close"), 550, 400);
		At(menu.profileTextName, 0, 400);
	}

	static void Library()
	{
		var go = Go(null, "DigitalLibrary");
		var library = go.AddComponent<DigitalLibrary>();
		library.shelveElementPrefab = libraryElement;
		library.shelfEmpty = librarySpacer;
		var iconCanvas = Go(go, "IconCanvas");
		iconCanvas.AddComponent<Canvas>();
		var icon = Btn(iconCanvas, "Icon", library.ShowShelve);
		At(icon, -850, 420);
		icon.gameObject.AddComponent<DigitalLibraryIcon>().icons = new[] { Spr("library-1"), Spr("library-2"), Spr("library-3") };
		var shelves = Go(go, "ShelvesCanvas");
		shelves.AddComponent<Canvas>();
		// Vertical scrolling only; the 1800-high content is twice the 900-high view, leaving room
		// to scroll.
		var scroll = Go(shelves, "ScrollView", 1600, 900).AddComponent<StickyScrollRect>();
		scroll.horizontal = false;
		scroll.vertical = true;
		var content = Go(scroll, "Content", 1600, 1800);
		scroll.content = content.GetComponent<RectTransform>();
		var books = Go(content, "Books");
		Txt(books, "Title", "books");
		// Three book shelves and one app shelf, each a 1600 by 200 horizontal layout.
		library.shelf1 = Shelf(books, "Shelf1");
		library.shelf2 = Shelf(books, "Shelf2");
		library.shelf3 = Shelf(books, "Shelf3");
		Img(books, "Arrows", Spr("arrows"));
		var apps = Go(content, "Apps");
		Txt(apps, "Title", "apps");
		library.shelfApps = Shelf(apps, "Shelf");
		Btn(shelves, "Close", library.HideShelve, "close");
	}

	static RectTransform Shelf(Object parent, string name)
	{
		var go = Go(parent, name, 1600, 200);
		go.AddComponent<HorizontalLayoutGroup>();
		return go.GetComponent<RectTransform>();
	}

	// The start-up popups; their controllers Awake before PopupManager hides them.
	static PopupBuyController Popups()
	{
		var root = Root("PopupManager");
		var rateGo = Go(root, "PopupRateus");
		var rate = rateGo.AddComponent<PopupRateus>();
		rate.popupRateus = rateGo;
		Txt(rateGo, "Question", "rateus-question");
		Btn(rateGo, "Yes", rate.ClickYes, "yes");
		Btn(rateGo, "No", rate.ClickNo, "no");
		Btn(rateGo, "Later", rate.ClickLater, "later");

		var helpGo = Go(root, "HelpScreens");
		var help = helpGo.AddComponent<HelpScreenController>();
		var slides = Go(helpGo, "Slides", 2400, 600);
		help.container = slides.GetComponent<RectTransform>();
		// The 2400-wide strip starts at x 1600, and slide i sits at 800 * i - 1600, so the slides
		// are at -1600, -800 and 0.
		At(slides, 1600, 0);
		var dots = Go(helpGo, "Buttons");
		for (int i = 0; i < 3; i++)
		{
			int index = i;
			Txt(slides, "Slide" + i, "help").GetComponent<RectTransform>().anchoredPosition = new Vector2(800 * i - 1600, 0);
			// The dot buttons are labelled 1 to 3 but call ChangeSlide with 0 to 2.
			Btn(dots, "Slide" + i, () => help.ChangeSlide(index), null, (i + 1).ToString());
		}
		Btn(helpGo, "Close", help.Close, "close");

		var buy = BuyPopup(root);
		// PopupManager is added only after the three popup objects exist, so its fields can be set
		// to them.
		var manager = root.gameObject.AddComponent<PopupManager>();
		manager.popupRateus = rateGo;
		manager.popupHelpScreens = helpGo;
		manager.popupBuyApp = buy.gameObject;
		return buy;
	}

	// The star rating popup: its first child is the popup, with the animator, theme-coloured images and translated texts.
	static RateusStarController RateusStar()
	{
		var root = Root("RateusStar");
		var popup = Go(root, "Popup");
		popup.AddComponent<Animator>();
		// Declared before the buttons so their lambdas can capture the variable; it is read when a
		// button is clicked, after the assignment at the end has run.
		RateusStarController star = null;
		Theme(Img(popup, "Header"));
		StarText(popup, "Title", "title");
		StarText(popup, "Subtitle", "subtitle");
		var stars = Go(popup, "Stars");
		for (int i = 0; i < 5; i++)
		{
			int value = i;
			Theme(Btn(stars, "Star" + i, () => star.OnClick_Star(value)).GetComponent<Image>());
		}
		var high = Go(popup, "High");
		StarText(high, "Title", "high-title");
		StarText(high, "Text", "high-text");
		// The Rate button's image gets the theme colour and its label a star translation; StarText
		// accepts the Image because Tf resolves any Component.
		StarText(Theme(Btn(high, "Rate", () => star.OnClick_Rateus()).GetComponent<Image>()), "Text", "rate");
		var low = Go(popup, "Low");
		StarText(low, "Title", "low-title");
		StarText(low, "Text", "low-text");
		StarText(Theme(Btn(low, "Email", () => star.OnClick_SendEmail()).GetComponent<Image>()), "Text", "email");
		// Later is the one button here without a theme colour.
		StarText(Btn(popup, "Later", () => star.CloseRateus()), "Text", "later");
		star = root.gameObject.AddComponent<RateusStarController>();
		return star;
	}

	static Image Theme(Image image)
	{
		// Returns the same image so the call can wrap a builder expression.
		image.gameObject.AddComponent<RateusImageThemeColor>();
		return image;
	}

	static void StarText(Object parent, string name, string key)
	{
		// Star texts use RateusStarTextTranslation rather than TextTranslator and start with no
		// text.
		Txt(parent, name).gameObject.AddComponent<RateusStarTextTranslation>().textKey = key;
	}
}
