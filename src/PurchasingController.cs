/*
 * Tracks whether the full app was bought, starts the purchase through the IAPTransactionManager on
 * the same GameObject and fills the price labels from the stored price, or "--" before one is
 * stored. Awake must run before Buy, since it sets the instance and fetches the manager. On a
 * completed unlock the purchase flag is stored and the lock objects in the loaded scenes are
 * removed.
 */
using UnityEngine;
using UnityEngine.UI;

public class PurchasingController : MonoBehaviour {

	public static PurchasingController s_instance;

	private const string KEY_APP_PURCHASED = "key_app_purchased";

	public Text[] priceTexts;

	/// <summary>
	/// Set once Start has written the texts, so the store's later price updates them again.
	/// </summary>
	[HideInInspector]
	public bool textsUpdated = false;

	private IAPTransactionManager transactionManager;

	private void Awake(){
		s_instance = this;
		transactionManager = GetComponent<IAPTransactionManager>();
	}

	private void Start(){
		UpdateTexts();
		textsUpdated = true;
	}

	public static bool IsAppPurchased(){
		return GameController.dataController.GetBool(KEY_APP_PURCHASED, false);
	}

	public void Buy(bool fromPopup){
		transactionManager.PurchaseFullProduct();
	}

	public void AppUnlockCallback(){
		GameController.dataController.SetBool(KEY_APP_PURCHASED, true);

		// The flag is stored before the lock objects go; FindObjectsOfType returns only active
		// objects, so inactive ones keep their locks.
		foreach (ProfilesUnlock unlock in FindObjectsOfType<ProfilesUnlock>()) {
			Destroy(unlock.gameObject);
		}
		foreach (ProfilesElement element in FindObjectsOfType<ProfilesElement>()) {
			if (element.lockButton != null) Destroy(element.lockButton);
		}
	}

	public void FinishTransaction(){
		if (PopupBuyController.instance != null) PopupBuyController.instance.OnClickClose();
	}

	public void ShowPurchaseMenu(){
		PopupBuyController.instance.ShowPopup();
	}

	public void UpdateTexts(){
		string price = GameController.dataController.GetString("key_price_normal", "--");
		for (int i = 0; i < priceTexts.Length; i++) {
			priceTexts[i].text = price;
		}
	}
}
