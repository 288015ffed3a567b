using UnityEngine;
using UnityEngine.UI;
using Samis.Analytics;

public class ProfilesUnlock : MonoBehaviour {

	public void Start()
	{
		// Removes the unlock prompt once the app is purchased. This is checked only at start.
		if(PurchasingController.IsAppPurchased())
		{
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Calls on click purchase button
	/// </summary>
	public void ClickPurchase()
	{

		PurchasingController.s_instance.ShowPurchaseMenu();
    }

}
