/*
 * Awake hides the three popups. The first Start in the process then shows at most one of them,
 * based on hours since the app was first opened: under 24 the help screens, under 48 rate-us,
 * under 72 the buy popup, and none after that. The static flag stops later instances, such as
 * those from scene reloads, from showing popups again.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupManager : MonoBehaviour
{
	private static bool ALREADY_INITIALIZED = false;
	public static PopupManager s_instance;

	public GameObject popupRateus;
	public GameObject popupHelpScreens;
    public GameObject popupBuyApp;

	private void Awake()
	{
		s_instance = this;

		popupRateus.SetActive(false);
		popupHelpScreens.SetActive(false);
        popupBuyApp.SetActive(false);
	}

	private void Start()
	{
		// Get required stuff
		if (!ALREADY_INITIALIZED)
		{
			if (PromotionManager.GetHoursSinceFirstTimeOpeningApp() < 24)
			{
				if (popupHelpScreens != null)
				{
					popupHelpScreens.GetComponentInChildren<HelpScreenController>(true).Open();
				}
			}
			else if (PromotionManager.GetHoursSinceFirstTimeOpeningApp() < 48)
			{
				// At 30 hours this branch runs; PopupRateus may still stay hidden if rating was
				// already recorded.
				if (popupRateus != null)
				{
					popupRateus.GetComponentInChildren<PopupRateus>(true).ShowPopup();
				}
			}
            else if (PromotionManager.GetHoursSinceFirstTimeOpeningApp() < 72)
            {
                PopupBuyController.instance.ShowPopup();
            }
		}

		if (!ALREADY_INITIALIZED)
		{
			ALREADY_INITIALIZED = true;
		}
	}
}
