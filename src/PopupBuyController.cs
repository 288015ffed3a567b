/*
 * Shows a purchase popup whose price label is refreshed from the data controller's string each
 * time it opens, and passes the buy button to the purchasing controller.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupBuyController : MonoBehaviour {

    public static PopupBuyController instance;

    public Text priceText;

    public PopupBuyController() { }

    public void Awake() {
        // Each Awake overwrites this static reference, so the most recently awakened popup is the
        // one reached through instance.
        instance = this;
    }

    void UpdateText() {
        priceText.text = GameController.dataController.GetString("key_price_normal", "--");
    }

    #region public method
    public void ShowPopup() {
        this.gameObject.SetActive(true);
        // Runs on every show, so the price label is re-read from the data controller each time the
        // popup opens.
        UpdateText();
    }
    #endregion

    #region on click
    public void OnClickBuy() {
        PurchasingController.s_instance.Buy(false);
    }
    public void OnClickClose() {
        this.gameObject.SetActive(false);
    }
    #endregion
}
