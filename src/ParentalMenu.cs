/*
 * Shows one content panel at a time and logs an analytics event for each panel chosen. It slides
 * its container sideways into and out of view, and also handles the timer, the email sign-up and
 * scene changes. Start reads two RootController flags: one decides whether the parental gate
 * reopens at once, the other whether the menu starts open or pushed off screen. Show and Hide
 * tween the container's x between the menu's own width and 0 through the ITweenUpdate callbacks.
 * SelectContent assumes the contents array follows the enum order.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Text;

public class ParentalMenu : MonoBehaviour
{
	/// <summary>
	/// Each names its slot in contents; DIGITALIB has no slot and only hides everything.
	/// </summary>
	private enum E_CONTENTS {TIMER, RATEUS, EMAIL, MOREAPPS, LANGUAGE, DIGITALIB};

	public static ParentalMenu s_instance;

	public RectTransform container;

	/// <summary>
	/// Indexed by E_CONTENTS value, TIMER through LANGUAGE as 0 to 4; SelectContent hides every
	/// entry and then activates the one at the enum index, so the array order must match the enum.
	/// </summary>
	public GameObject[] contents;
	public Button[] buttons;

	public Transform options;

	public GameObject emailThanks;
	public Text timerValue;

	public Text profileTextName;

	void Awake()
	{
		s_instance = this;
		emailThanks.SetActive(false);
	}
	
	void Start()
	{
		DigitalLibrary.s_instance.AddOnOpenDL(OnDigitalLibraryOpen);

		// Both flags are cleared before the gate opens, so the check below finds the on-menu flag
		// false and the menu starts off screen behind the gate.
		if(RootController.GetMainMenuOpenParentalMenu())
		{
			RootController.SetMainMenuOpenParentalMenu(false);
			RootController.SetMainMenuOnParentalMenu(false);
			ParentalGateController.s_instance.OpenParentalGate(MainMenuController.s_instance, true);
		}
		
		// Check if the menu shooudl start closed
		if(!RootController.GetMainMenuOnParentalMenu())
		{
			// Shifting by the menu's own width hides the container to the right; with a width of
			// 1024 it sits at x = 1024 until Show tweens it back to 0.
			container.anchoredPosition = Vector2.right * GetComponent<RectTransform>().sizeDelta.x;
		}
		else
		{
			// Consumed here so the open state is restored only on this one load.
			RootController.SetMainMenuOnParentalMenu(false);
		}

		// Set the profile name
		if (ProfilesController.CURRENT_PROFILE < 1)
		{
			// no profile
			profileTextName.text = "Belvanor Apps";
		}
		else
		{
			string name = ProfilesController.GetProfile(ProfilesController.CURRENT_PROFILE).GetField("name").str;
			profileTextName.text = name;
		}

		// Runs on every Start, so each scene load also records a more-apps event.
		SelectContent((int)E_CONTENTS.MOREAPPS); // default promotion features
	}

	public void Show()
	{
		// Switching to rate-us first also records that event. The tween always starts from the
		// full width, whatever the container's current position.
		SelectContent((int)E_CONTENTS.RATEUS);
		// Do iTween to show menu
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", GetComponent<RectTransform>().sizeDelta.x,
			"to", 0.0f,
			"time", 0.75f,
			"easetype", iTween.EaseType.easeInOutQuad,
			"onupdatetarget", gameObject,
			"onupdate", "ITweenUpdateShow"
			));
	}
	
	public void Hide()
	{
		// Do iTween to hide menu
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 0.0f,
			"to", GetComponent<RectTransform>().sizeDelta.x,
			"time", 0.75f,
			"easetype", iTween.EaseType.easeInOutQuad,
			"onupdatetarget", gameObject,
			"onupdate", "ITweenUpdateHide"
			));
	}

	private void OnDigitalLibraryOpen()
	{
		AnalyticsController.TrackEvent(AnalyticsController.TRACK_EVENT.BUTTON_DIGITAL_LIBRARY, 1);
	}

	/// <summary>
	/// Any value with no case, DIGITALIB included, leaves every panel hidden and records no event.
	/// </summary>
	public void SelectContent(int content)
	{
		E_CONTENTS contentEnum = (E_CONTENTS)content;

		// Disable all contents
		for(int i = 0; i < contents.Length; i++)
		{
			contents[i].SetActive(false);
		}

		// Enable content selected and trackk
		switch (contentEnum)
		{
			case E_CONTENTS.TIMER:
				AnalyticsController.TrackEvent(AnalyticsController.TRACK_EVENT.BUTTON_TIMER, 1);
				contents[(int)E_CONTENTS.TIMER].SetActive(true);
				break;
			
			case E_CONTENTS.LANGUAGE:
				AnalyticsController.TrackEvent(AnalyticsController.TRACK_EVENT.BUTTON_LANGUAGES, 1);
				contents[(int)E_CONTENTS.LANGUAGE].SetActive(true);
				// With controller input, the first language button is focused and input passes to
				// the language-choice state.
				if (InputStateMachine.Compatible() && InputStateMachine.Instance != null)
				{
					GetComponentInChildren<LanguageMenu>().gameObject.GetComponentsInChildren<Button>()[0].Select();
					InputStateMachine.Instance.ChangeState(new LanguageChoiceState());
				}
				break;
			
			case E_CONTENTS.RATEUS:
				AnalyticsController.TrackEvent(AnalyticsController.TRACK_EVENT.BUTTON_RATE_US, 1);
				contents[(int)E_CONTENTS.RATEUS].SetActive(true);
				break;
			
			case E_CONTENTS.EMAIL:
				AnalyticsController.TrackEvent(AnalyticsController.TRACK_EVENT.BUTTON_SUBSCRIBE, 1);
				contents[(int)E_CONTENTS.EMAIL].SetActive(true);
				break;
			
			case E_CONTENTS.MOREAPPS:
				AnalyticsController.TrackEvent(AnalyticsController.TRACK_EVENT.BUTTON_MORE_APPS, 1);
				contents[(int)E_CONTENTS.MOREAPPS].SetActive(true);
				break;
		}
	}
	
	public void SetTimer()
	{
		AnalyticsController.TrackEvent(AnalyticsController.TRACK_EVENT.BUTTON_TIMER_START, 1);
		// Get value of the slider
		float time = GetComponentInChildren<Slider>().value;
		Debug.LogWarning("time value: "+time);
		TimerController.s_instance.SetTimer(time);
		
		// Reloading the main menu scene runs Start again, which keeps the menu closed because the
		// on-menu flag is false.
		RootController.GoToScene("MainMenu");
	}
	
	public void UpdateTimerValue()
	{
		timerValue.text = GetComponentInChildren<Slider>().value.ToString();
	}
	
	public void GotoSearch()
	{
		AnalyticsController.TrackEvent(AnalyticsController.TRACK_EVENT.BUTTON_SEARCH, 1);

		// On return to the main menu, Start sees this flag and leaves the menu open; the other
		// navigation methods clear it so the menu starts closed.
		RootController.SetMainMenuOnParentalMenu(true);						// Keep track that we are on the parental menu
		BelvanorLoader.LoadScene("Search");
	}
	
	public void GotoSearchNormal()
	{
		// Here we press normaly, no need to keep parental menu
		RootController.SetMainMenuOnParentalMenu(false);
		BelvanorLoader.LoadScene("Search");
	}

	public void GotoProfiles()
	{
		RootController.SetMainMenuOnParentalMenu(false);
		BelvanorLoader.LoadScene("Profiles");
	}
	
	public void EmailUs()
	{
		string email = GetComponentInChildren<InputField>().text;
		StartCoroutine(EmailUsCoroutine(email));
	}
	
	public void OpenURL(string url)
	{
		Application.OpenURL(url);
	}

	public void StartTimer()
	{
	}

	public void ITweenUpdateShow(float value)
	{
		container.anchoredPosition = Vector2.right * value;
	}

	public void ITweenUpdateHide(float value)
	{
		container.anchoredPosition = Vector2.right * value;
	}

	private IEnumerator EmailUsCoroutine(string text)
	{
		string appId = "com.elvatix.kidssafevideoplayer";
		string url = "http://admin.example/api/users/email";

		JSONObject json = new JSONObject();
		json.AddField("appId", appId);
		json.AddField("email", text);
		json.AddField("times", "1");

		string jsonString = json.ToString();
		// Passing post data to WWW makes the request a POST.
		byte[] jsonByte = Encoding.ASCII.GetBytes(jsonString);

		WWW www = new WWW(url, jsonByte);
		yield return www;

		// Thanks is shown once the request has succeeded.
		if (!string.IsNullOrEmpty(www.error))
		{
			// On failure it only logs; the thanks stays hidden and the current panel is unchanged.
			Debug.LogError("Connection failed: " + www.error);
			yield break;
		}
		emailThanks.SetActive(true);
		// Also records a more-apps analytics event through SelectContent.
		SelectContent((int)E_CONTENTS.MOREAPPS);
	}

	public void FocusContent(int button)
	{
		buttons[button].Select();
	}
}
