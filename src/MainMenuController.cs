using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing;

/// <summary>
/// Main screen controller: builds one row of video elements grouped by category, drives the
/// category bar highlight and scroll tweens, and opens the parental menu through the gate.
/// </summary>
public class MainMenuController : MonoBehaviour, IServerHook, IParentalGateCallback, ISelectSpyController
{
	public enum E_CATEGORIES {LEARN, PLAY, SONGS, HANDMADE, FAVORITES}

	/// <summary>
	/// Set in Awake; the last MainMenuController awakened wins.
	/// </summary>
	public static MainMenuController s_instance;
	/// <summary>
	/// Static so the first-interaction event (category tap or swipe, whichever comes first) is
	/// tracked once per app run, not once per scene load.
	/// </summary>
	private static bool ANALYTICS_START_BEHAIVOUR_CHECKED = false;

	public ScrollRect scroll;
	public Animator loading;

	// Video prefabs
	public GameObject prefabVideoEmpty;
	public GameObject prefabVideoElement;
	public GameObject prefabVideoElementSmall;
	public GameObject prefabVideoContainer;

	// Category icons
	public GameObject categoryLearn;
	public GameObject categoryPlay;
	public GameObject categorySong;
	public GameObject categoryHandmade;
	public GameObject categoryFavorites;
	private Image[] categoryIcons;

	// Video elements
	private Dictionary<string, GameObject> videoElements;
	private bool _veForceSingle = true;
	/// <summary>
	/// One empty marker per category, indexed by E_CATEGORIES; a slot becomes null when its
	/// category has no videos, and every reader must skip null slots.
	/// </summary>
	private RectTransform[] firstCategElements;

	private int _veContainerCounter;
	private bool _vePutInContainer;
	private GameObject _veContainer;
	private Selectable _lastVideoElement;

	//ParentalButton
	public Button parentalButton;

	private AdsManager adsManager;

	void Awake()
	{
		s_instance = this;
		adsManager = gameObject.AddComponent<AdsManager>();
	}

	// Use this for initialization
	void Start () 
	{

		// Runs first so the scene stack is reset before anything below opens another scene or
		// menu.
		RootController.ResetScenesStack();

		// Set all the texts from the words
		categoryLearn.GetComponentInChildren<Text>().text = GameController.textController.GetText("learn");
		categoryPlay.GetComponentInChildren<Text>().text = GameController.textController.GetText("play");
		categorySong.GetComponentInChildren<Text>().text = GameController.textController.GetText("songs");
		categoryHandmade.GetComponentInChildren<Text>().text = GameController.textController.GetText("handmade");
		categoryFavorites.GetComponentInChildren<Text>().text = GameController.textController.GetText("favorites");
		
		// Get category icons
		categoryIcons = new Image[5];
		// Index 1 skips the first Image found, which with GetComponentsInChildren is the button's
		// own Image when it has one; the icon must stay the second Image in the hierarchy.
		categoryIcons[(int)E_CATEGORIES.LEARN] = categoryLearn.GetComponentsInChildren<Image>()[1];
		categoryIcons[(int)E_CATEGORIES.PLAY] = categoryPlay.GetComponentsInChildren<Image>()[1];
		categoryIcons[(int)E_CATEGORIES.SONGS] = categorySong.GetComponentsInChildren<Image>()[1];
		categoryIcons[(int)E_CATEGORIES.HANDMADE] = categoryHandmade.GetComponentsInChildren<Image>()[1];
		categoryIcons[(int)E_CATEGORIES.FAVORITES] = categoryFavorites.GetComponentsInChildren<Image>()[1];

		// Create a container for every category
		firstCategElements = new RectTransform[Enum.GetNames(typeof(E_CATEGORIES)).Length];
		// Markers are created in enum order, so their sibling order matches category order; videos
		// are later inserted right after their marker.
		for (int i = 0; i < firstCategElements.Length; i++)
		{
			// Create a new game object for the container
			GameObject container = new GameObject("Category-" + i);
			RectTransform rectTransform = container.AddComponent<RectTransform>();
			rectTransform.SetParent(scroll.content);
			rectTransform.localScale = Vector3.one; // scale is being preserved for some reason

			LayoutElement layoutElement = container.AddComponent<LayoutElement>();
			// A small nonzero size keeps the marker in the layout so its anchoredPosition can be
			// used as a scroll target.
			layoutElement.preferredWidth = 10;
			layoutElement.preferredHeight = 10;

			// Store the reference
			firstCategElements[i] = rectTransform;
		}

		// Get and process all the data
		loading.SetBool("Show", true);
		// Answers arrive through OnServerDataRetrieved, which hides the loading animation again.
		VideoController.s_instance.RetrieveData(VideoController.E_SERVER_COMM.ALL, this);

		// Check navigation state
		InputStateMachine.Instance.Init(new MainMenuVideosScrollState());

		OneSignal.UnityBuilder unityBuilder = OneSignal.StartInit("ONESIGNAL_APP_ID");
		// The delegate is kept in a static field so the same callback object is reused on every
		// scene load.
		if (HandleNotificationOpenedCB == null)
		{
			HandleNotificationOpenedCB = new OneSignal.NotificationOpened(HandleNotificationOpened);
		}
		unityBuilder.HandleNotificationOpened(HandleNotificationOpenedCB).EndInit(); // Only storing the reference for IL2CPP

		// Check navigation state
		InputStateMachine.Instance.Init(new MainMenuVideosScrollState());
	}

	private static OneSignal.NotificationOpened HandleNotificationOpenedCB;
	private static void HandleNotificationOpened(OSNotificationOpenedResult result)
	{

	}

	public void OnServerDataRetrievedForCache()
	{
		// Do nothing
	}

	public void OnServerDataRetrieved()
	{
		Debug.Log("on server data retrieved");
		JSONObject json = VideoController.s_instance.GetData(VideoController.E_SERVER_COMM.ALL);

		// Create video elements
		videoElements = new Dictionary<string, GameObject>();
		
		// Sorting mutates json.list in place; the loop below reads json.list, so it sees the
		// sorted order.
		// Order is category, then user_id, then weight; user_id and weight are compared as
		// strings, so "10" sorts before "9".
		json.list.Sort(delegate(JSONObject p1, JSONObject p2) {
			int cat1 = (int)GetCategory(p1.GetField("category").str);
			int cat2 = (int)GetCategory(p2.GetField("category").str);
			if(cat1 != cat2)
				return cat1.CompareTo(cat2);
			string user1 = p1.GetField("user_id").str;
			string user2 = p2.GetField("user_id").str;
			if(user1 != user2)
				return user1.CompareTo(user2);
			string weight1 = p1.GetField("weight").str;
			string weight2 = p2.GetField("weight").str;
			if(weight1 != weight2)
				return weight1.CompareTo(weight2);
			return 0;
		});
		
		// Put all the videos inside its category
		string youtubeID = string.Empty;
		// Starts all false; a category stays false unless at least one accepted video lands in it,
		// and its marker is then destroyed.
		bool[] foundAnyVideo = new bool[firstCategElements.Length];
		for(int i = 0; i < foundAnyVideo.Length; i++)
		{
			foundAnyVideo[i] = false;
		}
		List<string> ytIds = new List<string>();
		Debug.Log("DATA LIST COUNT: " + json.list.Count);
		bool foundAnyCorrectVideo = false;
		for(int i = 0; i < json.list.Count; i++)
		{
			youtubeID = json.list[i].GetField("youtube_id").str;
			// Videos with user_id "1" are shown by profile permission; all others only if the
			// current profile added them.
			bool isBelvanorVideo = json.list[i].GetField("user_id").str == "1";

			bool theVideoIsGood = true;
			if (isBelvanorVideo)
			{
				if (!ProfilesController.CanSeeBelvanorVideos())
				{
					theVideoIsGood = false;
				}
			}
			else
			{
				Debug.LogFormat("- i: {0}, youtubeID = {1}", i, youtubeID);
				if (!ProfilesController.IsVideoAddedByProfile(ProfilesController.CURRENT_PROFILE, youtubeID))
				{
					// Skipped before the duplicate check, so an unlisted video does not claim its
					// id.
					continue;
				}
			}

			// Any id seen before is dropped, even when the earlier copy was itself rejected by
			// CanSeeBelvanorVideos.
			if (ytIds.Contains(youtubeID))
			{
				continue;
			}

			ytIds.Add(youtubeID);

			// If the element has not been created
			if(theVideoIsGood && !videoElements.ContainsKey(youtubeID))
			{
				// Unknown category strings map to LEARN, so they never index outside the marker
				// array.
				int index = (int)GetCategory(json.list[i].GetField("category").str);
				foundAnyVideo[index] = true;

				GameObject veMain = AddVideoElementSingle(isBelvanorVideo, index);
				veMain.name = youtubeID;
				veMain.GetComponent<VideoElement>().Setup(json.list[i]);

				if (InputStateMachine.Compatible())
				{
					veMain.GetComponent<VideoSelectSpy>().controller = this;
				}

				videoElements.Add(youtubeID, veMain);

				foundAnyCorrectVideo = true;
			}
		}

		// Shown only when no video at all was accepted; empty single categories just lose their
		// marker.
		if (!foundAnyCorrectVideo)
		{
			GameObject noVideosGo = Instantiate(prefabVideoEmpty);
			noVideosGo.GetComponent<RectTransform>().SetParent(scroll.content);
			noVideosGo.GetComponent<RectTransform>().localScale = Vector3.one;
			noVideosGo.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		}

		for(int i = 0; i < foundAnyVideo.Length; i++)
		{
			if(!foundAnyVideo[i])
			{
				Destroy(firstCategElements[i].gameObject);
				firstCategElements[i] = null;
			}
		}

		loading.SetBool("Show", false);
		if (InputStateMachine.Compatible())
		{
			// Delayed one second, leaving time for layout to place the new elements before the
			// cursor is set.
			Invoke("InitCursor", 1);
		}
	}

	/// <summary>
	/// Inserts one element right after its category's marker and chains left/right navigation to
	/// the previous element created, across categories.
	/// </summary>
	private GameObject AddVideoElementSingle(bool isBelvanorVideo, int categoryIndex)
	{
		Debug.Log("ADDING INDIVIDIAL SINGLE VIDEO ELEMENT");
		_veForceSingle = false;
		_veContainerCounter = 0;
		
		int siblingIndex = firstCategElements[categoryIndex].GetSiblingIndex();
		GameObject go = Instantiate(prefabVideoElement);
		go.GetComponent<RectTransform>().SetParent(scroll.content);
		// Each new element goes directly after the marker, so within a category later videos
		// appear before earlier ones; e.g. A then B gives marker, B, A.
		go.GetComponent<RectTransform>().SetSiblingIndex(siblingIndex+1);
		go.GetComponent<RectTransform>().localScale = Vector3.one; // scale is being preserved for some reason
		go.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

		// Show the owl depending on the user
		if (!isBelvanorVideo) go.transform.Find("Owls/green").gameObject.SetActive(false);
		go.transform.Find("Owls/red").gameObject.SetActive(false);
		go.transform.Find("Owls/purple").gameObject.SetActive(false);


		Selectable goSelectable = go.GetComponent<Selectable>();
		// Set the navigation up to the corresponding element on top
		Selectable selectableUp = null;
		// Any other index leaves selectOnUp null.
		switch (categoryIndex)
		{
			case (int)E_CATEGORIES.LEARN: selectableUp = categoryLearn.GetComponent<Selectable>(); break;
			case (int)E_CATEGORIES.PLAY: selectableUp = categoryPlay.GetComponent<Selectable>(); break;
			case (int)E_CATEGORIES.SONGS: selectableUp = categorySong.GetComponent<Selectable>(); break;
			case (int)E_CATEGORIES.HANDMADE: selectableUp = categoryHandmade.GetComponent<Selectable>(); break;
			case (int)E_CATEGORIES.FAVORITES: selectableUp = categoryFavorites.GetComponent<Selectable>(); break;
		}

		// Change the navigation up settings for this selectable
		Navigation nav = goSelectable.navigation;
		// Navigation is a struct, so it must be copied, changed and assigned back.
		nav.selectOnUp = selectableUp;
		goSelectable.navigation = nav;

		// Set the navigation left/right
		if (_lastVideoElement != null)
		{
			// Set the right navigation for hte new element
			nav = goSelectable.navigation;
			nav.selectOnLeft = _lastVideoElement;
			goSelectable.navigation = nav;

			// Set the left navigation for the last element
			nav = _lastVideoElement.navigation;
			nav.selectOnRight = goSelectable;
			_lastVideoElement.navigation = nav;
		}
		// Store the latest element added for the next time
		_lastVideoElement = goSelectable;

		return go;
	}

	// - Delete ----------------------------------------------------

	public void DeleteVideo(string youtubeID, GameObject video)
	{
		videoElements.Remove(youtubeID);

		Destroy(video);
	}

	// - Samividentro ----------------------------------------------

	public void OnStartBelvanorVideo()
	{
		adsManager.StartBelvanorVideo();
	}

	public void Callback_FinishBelvanorVideo()
	{
		bool isCurrentProfileParent = ProfilesController.CURRENT_PROFILE == 0;

		if (isCurrentProfileParent && !PurchasingController.IsAppPurchased())
		{
			adsManager.HeuristicallyShowVideo();
		}
	}

	public void GotoCategory(int category)
	{
		if (!ANALYTICS_START_BEHAIVOUR_CHECKED)
		{
			AnalyticsController.TrackEvent(AnalyticsController.TRACK_EVENT.INIT_BEHAVIOUR_CATEGORY, 1);
			ANALYTICS_START_BEHAIVOUR_CHECKED = true;
		}
		// Track the action
		string categorySelected = ((E_CATEGORIES) category).ToString();
		AnalyticsController.TrackEvent(AnalyticsController.TRACK_EVENT.CATEGORY, categorySelected);
		// Do the iTween at the new position
		if (firstCategElements[category] == null)
		{
			return;
		}
		
		float elementX = firstCategElements[category].anchoredPosition.x;

		iTween.ValueTo(gameObject, iTween.Hash(
			"from", scroll.content.anchoredPosition.x,
			"to", -elementX,
			"time", 1.5f,
			"easetype", iTween.EaseType.easeInOutSine,
			"onupdate", "UpdateScrollPosition",
			"onupdatetarget", gameObject,
			"oncomplete", "CompleteScrollPosition",
			"oncompletetarget", gameObject
		)
		);
		// Input on the content stays off for the whole 1.5 s tween and is restored in
		// CompleteScrollPosition.
		scroll.content.GetComponent<CanvasGroup>().interactable = false;
	}
	
	private void UpdateScrollPosition(float value)
	{
		scroll.content.anchoredPosition = new Vector2(value, scroll.content.anchoredPosition.y);
	}
	
	private void CompleteScrollPosition()
	{
		scroll.content.GetComponent<CanvasGroup>().interactable = true;
		OnScrollValueChange();
	}
	
	public void OnScrollValueChange()
	{
		if (!ANALYTICS_START_BEHAIVOUR_CHECKED)
		{
			AnalyticsController.TrackEvent(AnalyticsController.TRACK_EVENT.INIT_BEHAVIOUR_SWIPE, 1);
			ANALYTICS_START_BEHAIVOUR_CHECKED = true;
		}

		// Get the position of the scroll
		float posView = Mathf.Abs(scroll.content.anchoredPosition.x);

		// Check in which button it is selected
		int selected = 0; // the last category with videos that the view has reached
		for (int i = 0; i < categoryIcons.Length; i++)
		{
			if (firstCategElements[i] == null)
			{
				continue;
			}

			RectTransform rectTrans = firstCategElements[i];
			float elementTolerance = rectTrans.sizeDelta.x * 0.666f; // 2/3
			// A category counts as reached once the view is within two thirds of the marker width
			// of it; the first marker not yet reached ends the search.
			if (posView <= GetVideoPosition(rectTrans) - elementTolerance)
			{
				break;
			}
			selected = i;
		}

		// Clamp the selected
		if (selected < 0) selected = 0;

		// Check which of them is selected and change the color
		for (int i = 0; i < firstCategElements.Length; i++)
		{
			if (firstCategElements[i] == null)
			{
				continue;
			}

			// Recolor only if necessary
			if (i == selected)
			{
				// Only writes colors on change, since this runs on every scroll value change.
				if (categoryIcons[i].color != Color.red)
				{
					categoryIcons[i].color = Color.red;
					categoryIcons[i].transform.parent.GetComponentInChildren<Text>().color = Color.red;
				}
			}
			else
			{
				if (categoryIcons[i].color != Color.white)
				{
					categoryIcons[i].color = Color.white;
					categoryIcons[i].transform.parent.GetComponentInChildren<Text>().color = Color.white;
				}
			}
		}
	}

	private float GetVideoPosition(RectTransform asset)
	{
		float posView = (asset != null) ? asset.anchoredPosition.x : 0;
		// A zero x, as in a marker or element held inside another parent, falls back to the
		// parent's x; a null asset also lands here and would then throw.
		if(Mathf.Approximately(posView, 0))
		{
			posView = asset.transform.parent.GetComponent<RectTransform>().anchoredPosition.x;
		}
		return posView;
	}

	public void OnClickParentalMenu()
	{
		if (InputStateMachine.Compatible())
		{
			InputStateMachine.Instance.ChangeState(new ParentalGateState());
			// The gate is opened just below; the 0.2 s delay lets its buttons exist before the
			// first one is selected.
			Invoke("InitCursorParentalGate", 0.2f);
		}
		// Check if it has not already been checked
		ParentalGateController.s_instance.OpenParentalGate(this);
	}

	public void InitCursor()
	{
		VideoElement[] allVideos = scroll.content.GetComponentsInChildren<VideoElement>();
		// Selects the first video of the row.
		if (allVideos.Length > 0) allVideos[0].GetComponent<Selectable>().Select();
	}

	public void InitCursorParentalGate()
	{
		Button[] allButtons = ParentalGateController.s_instance.transform.Find("Canvas/Gate/Buttons").GetComponentsInChildren<Button>();
		// Selects the first button found under Canvas/Gate/Buttons; that path must stay as it is.
		allButtons[0].Select();
	}

	public void ParentalGateCallback_Correct()
	{
		ParentalMenu.s_instance.Show();
		if (InputStateMachine.Compatible())
		{
			InputStateMachine.Instance.ChangeState(new ParentalMenuState());
		}
	}

	private static E_CATEGORIES GetCategory(string category)
	{
		switch(category)
		{
		case "learn": return E_CATEGORIES.LEARN;
		case "play": return E_CATEGORIES.PLAY;
		case "songs": return E_CATEGORIES.SONGS;
		case "handmade": return E_CATEGORIES.HANDMADE;
		case "favorites": return E_CATEGORIES.FAVORITES;
		default: return E_CATEGORIES.LEARN;
		}
	}
	
	/// <summary>
	/// Same mapping as GetCategory but logs unknown strings.
	/// </summary>
	private static int GetCategoryIndex(string category)
	{
		switch(category)
		{
		case "learn": return (int)E_CATEGORIES.LEARN;
		case "play": return (int)E_CATEGORIES.PLAY;
		case "songs": return (int)E_CATEGORIES.SONGS;
		case "handmade": return (int)E_CATEGORIES.HANDMADE;
		case "favorites": return (int)E_CATEGORIES.FAVORITES;
		default: Debug.LogError("Unknown category: "+category); return (int)E_CATEGORIES.LEARN;
		}
	}

	public void SelectVideo(GameObject go)
	{
		if (go != null && InputStateMachine.Compatible() && InputStateMachine.Instance != null)
		{
			// And move it to the correct position
			MoveVideoScrollToGameObject(go);

			// And change color of the selected video
			go.transform.Find("Background").GetComponent<Image>().color = Color.red;
			if (InputStateMachine.Compatible() && InputStateMachine.Instance != null)
			{
				InputStateMachine.Instance.MoveCursor(go);
			}
		}
	}
	
	public void UnSelectVideo(GameObject go)
	{
		if (go != null && InputStateMachine.Compatible() && InputStateMachine.Instance != null)
		{
			// And change color of the selected video
			go.transform.Find("Background").GetComponent<Image>().color = Color.white;
		}
	}

	public void Select(GameObject go)
	{
		if (go != null && InputStateMachine.Compatible() && InputStateMachine.Instance != null)
		{
			InputStateMachine.Instance.MoveCursor(go);
		}
	}

	public void MoveVideoScrollToGameObject(GameObject go)
	{
		float pos = go.GetComponent<RectTransform>().anchoredPosition.x;
		if (Mathf.Approximately(pos, 0))
		{
			pos = go.transform.parent.GetComponent<RectTransform>().anchoredPosition.x;
		}
		float width = go.GetComponent<RectTransform>().sizeDelta.x;

		// Elements within one width of the start scroll to 0 instead, so the row never scrolls
		// past its left edge; e.g. pos 300, width 200 gives target -200.
		if (pos > width)
		{
			iTween.ValueTo(gameObject, iTween.Hash(
				"from", scroll.content.anchoredPosition.x,
				"to", -pos + width/2,
				"time", 1.5f,
				"easetype", iTween.EaseType.easeInOutSine,
				"onupdate", "UpdateScrollPosition",
				"onupdatetarget", gameObject,
				"oncomplete", "CompleteScrollPosition",
				"oncompletetarget", gameObject
			)
			);
		}
		else
		{
			iTween.ValueTo(gameObject, iTween.Hash(
				"from", scroll.content.anchoredPosition.x,
				"to", 0,
				"time", 1.5f,
				"easetype", iTween.EaseType.easeInOutSine,
				"onupdate", "UpdateScrollPosition",
				"onupdatetarget", gameObject,
				"oncomplete", "CompleteScrollPosition",
				"oncompletetarget", gameObject
			)
			);
		}
	}
}
