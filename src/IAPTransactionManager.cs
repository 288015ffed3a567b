using UnityEngine;
using UnityEngine.Purchasing;
using Samis.Analytics;

/// <summary>
/// Unity IAP listener for one non-consumable unlock product. The controller and extensions are
/// static, so later instances reuse an earlier initialization.
/// </summary>
public class IAPTransactionManager : MonoBehaviour, IStoreListener  {

	/// <summary>
	/// Debug mode variable
	/// </summary>
	private const bool DEBUG_MODE = false;

	/// <summary>
	/// Identifier of the product that unlocks the app
	/// </summary>
	private const string UNLOCK_APP_PRODUCT_ID2_ANDROID = "com.elvatix.ksvp299";
	private const string UNLOCK_APP_PRODUCT_ID2_IOS = "com.elvatix.ksvp299";
	
	/// <summary>
	/// The android key.
	/// </summary>
	private const string ANDROID_KEY =
		"";

	#region PUBLIC_VARIABLES
	public bool IS_INITIALIZED = false;
	public static string LOCALIZED_TEXT;

	#endregion

	#region PRIVATE_VARIABLES
	private static IStoreController controller;
	private static IExtensionProvider extensions;
	#endregion
	
	#region 'STANDARD' UNITY FUNCTIONS
	public void Awake() {
        // A static controller means an earlier instance already initialized the store, so this one
        // is marked ready and doesn't initialize again.
        if (controller != null) {
  			IS_INITIALIZED = true;
  			return;
  		}
        var module = StandardPurchasingModule.Instance();

        ConfigurationBuilder builder = null;
        builder = ConfigurationBuilder.Instance(module);

        builder.Configure<IGooglePlayConfiguration>().SetPublicKey(string.Empty);

		// The same ID is mapped for both Google Play and the App Store, so one product definition
		// serves both platforms.
		builder.AddProduct(UNLOCK_APP_PRODUCT_ID2_ANDROID, ProductType.NonConsumable, new IDs
		{
			{ UNLOCK_APP_PRODUCT_ID2_ANDROID, GooglePlay.Name },
			{ UNLOCK_APP_PRODUCT_ID2_IOS, AppleAppStore.Name }
		});


        UnityPurchasing.Initialize(this, builder);
	}
	#endregion
	
	#region UNITY STORE
	/// <summary>
	/// Called when Unity IAP is ready to make purchases.
	/// </summary>
	/// <param name="controller">Controller.</param>
	/// <param name="extensions">Extensions.</param>
	public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
		// The parameters hide the static fields, so the statics are assigned through the class
		// name.
		IAPTransactionManager.controller = controller;
		IAPTransactionManager.extensions = extensions;
		this.IS_INITIALIZED = true;
		
		Debug.Log("IAPController: Initialized");
		
		// Only the unlock product's localized price is cached, under "key_price_normal".
		// Unavailable products are only logged.
		foreach (var item in controller.products.all) {
			if (item.availableToPurchase) {
				var price = item.metadata.localizedPriceString;
				var id = item.definition.id;

				switch (id) {
					case UNLOCK_APP_PRODUCT_ID2_ANDROID:
						if (GameController.dataController != null) GameController.dataController.SetString("key_price_normal", price);
						break;
				}
			}
			else
			{
				Debug.Log("Item not available to purchase");
			}
		}
		// Purchase texts are refreshed only when the purchasing UI exists and has already drawn
		// its texts, so they pick up the new price.
		if (PurchasingController.s_instance && PurchasingController.s_instance.textsUpdated && GameController.textController){
			PurchasingController.s_instance.UpdateTexts();
		}
	}
	
	/// <summary>
	/// Raises the initialize failed event.
	/// </summary>
	/// <param name="error">Error.</param>
	public void OnInitializeFailed(InitializationFailureReason error) {
		this.IS_INITIALIZED = false;
		
		Debug.Log("IAPController: Billing failed to initialize!");
		switch (error)
		{
			case InitializationFailureReason.AppNotKnown:
				Debug.LogError("Is your App correctly uploaded on the relevant publisher console?");
				break;
			case InitializationFailureReason.PurchasingUnavailable:
				Debug.Log("Billing disabled!");
				break;
			case InitializationFailureReason.NoProductsAvailable:
				Debug.Log("No products available for purchase!");
				break;
		}
	}
	
	/// <summary>
	/// Process the purchase.
	/// </summary>
	/// <returns>The purchase.</returns>
	/// <param name="e">Purchase event arguments.</param>
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e) {
		Debug.Log("IAPController: Purchase OK: " + e.purchasedProduct.definition.id);
		Debug.Log("IAPController: Receipt: " + e.purchasedProduct.receipt);

		// Every purchase, whatever its product ID, finishes the transaction and then unlocks the
		// app. Returning Complete tells Unity IAP that the purchase needs no further delivery.
		PurchasingController.s_instance.FinishTransaction();
		PurchasingController.s_instance.AppUnlockCallback();

        return PurchaseProcessingResult.Complete;

	}

	/// <summary>
	/// Raises the purchase failed event.
	/// </summary>
	/// <param name="i">The item.</param>
	/// <param name="p">P.</param>
	public void OnPurchaseFailed(Product i, PurchaseFailureReason p) {
		Debug.Log("IAPController: Purchase failed.");
		Debug.Log("Failure definition: " + p);

		// A failure also ends the pending transaction, but nothing is unlocked.
		PurchasingController.s_instance.FinishTransaction();

		// A product purchase attempt did not succeed. Check PurchaseFailureReason for more detail. Consider sharing 
		// this reason with the user to guide their troubleshooting actions.
	}

	/// <summary>
	/// Raises the transactions restored event. Used to allow restore of lost product
	/// </summary>
	/// <param name="success">If set to <c>true</c> success.</param>
	public void OnTransactionsRestored(bool success) {
		if (!success) {
			Debug.LogWarning("IAPController: Purchase restoration failed");
		}
		Debug.Log("IAPController: Purchase restoration OK");
		
		// This is called when Restore() returns. Returns success=true if the restore was successful; otherwise false.
	}
	
	/// <summary>
	/// Raises the deferred event.
	/// </summary>
	/// <param name="item">Item.</param>
	public void OnDeferred(Product item) {
		Debug.Log("Purchase deferred: " + item.definition.id);
	}
	#endregion

	#region IAP PURCHASES

	public void PurchaseFullProduct(){
		Debug.Log("Purchasing product...");
		Debug.Log("store is initialized? " + (IS_INITIALIZED ? "yes" : "no"));
		// Requires OnInitialized to have run first, because the static controller is null until
		// then.
		IAPTransactionManager.controller.InitiatePurchase(UNLOCK_APP_PRODUCT_ID2_ANDROID);
		Debug.Log("End of development purchase method");
	}
	#endregion

	#region CALLBACK BUTTONS
	public void SetCallbackButton_RestorePurchases()
	{
	}
	
	public void SetCallbackButton_DeferredBuy()
	{
	}
	#endregion
}
