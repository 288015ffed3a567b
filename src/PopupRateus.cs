/*
 * Picks a store link by platform at Start and shows the rate prompt only while no rating has been
 * saved. Both Yes and No save that flag and open the parental gate. Once the gate is passed, the
 * callback opens either the store page or a feedback mail, depending on the option stored before
 * the gate opened. Later only hides the prompt, so it can appear again.
 */
using UnityEngine;

public class PopupRateus : MonoBehaviour, IParentalGateCallback
{
	private const string KEY_LAST_CONNECTION = "popup-rate-us-last-connection";
	private const string KEY_NUM_CONNECTION = "popup-rate-us-num-connection";
	private const string KEY_ALREADY_RATED = "popup-rate-us-already-rated";
	private static bool FIRST_TIME_SESSION = false;

	public GameObject popupRateus;
	/// <summary>
	/// 0 for Yes, 1 for No; it must be set before the gate opens because the callback reads it
	/// afterwards.
	/// </summary>
	private int optionClicked;
	private string storeLink = string.Empty;

	public void Start()
	{
		// Get the link of the store
		if (Application.platform == RuntimePlatform.Android)
		{
			storeLink = "https://play.google.com/store/apps/details?id=com.elvatix.ksvp";
		}
		else
		{
			storeLink = "https://itunes.apple.com/us/app/belvanor-apps-video-player-watch/id976236908?mt=8";
		}
	}

	/// <summary>
	/// Returns true only when the popup was activated.
	/// </summary>
	public bool ShowPopup()
	{
		// Check if we have already rated the app
		bool alreadyRated = GameController.dataController.GetBool(KEY_ALREADY_RATED);
		if (!alreadyRated)
		{
			popupRateus.SetActive(true);
			return true;
		}
		return false;
	}
	
	private void HidePopup()
	{
		popupRateus.SetActive(false);
	}
	
	public void ClickYes()
	{
		optionClicked = 0;
		GameController.dataController.SetBool(KEY_ALREADY_RATED, true);
		ParentalGateController.s_instance.OpenParentalGate(this);

		// Close the popup
		HidePopup();
	}
	
	public void ClickNo()
	{
		optionClicked = 1;
		HidePopup();
		GameController.dataController.SetBool(KEY_ALREADY_RATED, true);
		ParentalGateController.s_instance.OpenParentalGate(this);
	}
	
	public void ClickLater()
	{
		HidePopup();
	}
	
	public void ParentalGateCallback_Correct()
	{
		// If no option was ever clicked, the field is still 0, so the store link opens.
		switch (optionClicked)
		{
			case 0: Application.OpenURL(storeLink); break;
			case 1: Application.OpenURL("mailto:feedback@mail.example?subject=Feedback%20Kids%20Safe%20Video%20Player");
				break;
		}
	}
}
