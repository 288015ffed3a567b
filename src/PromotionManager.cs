using System;
using UnityEngine;

/// <summary>
/// Lazily created singleton that decides, once per run, whether the app is within 72 hours of its
/// first launch.
/// </summary>
public class PromotionManager : MonoBehaviour {

	#region
	private static bool IS_IN_FREE_DAYS = false;
	private static bool ALREADY_INITIALIZED = false;
	private static PromotionManager instance = null;

	private static float HOURS_SINCE_FIRST_OPEN = 0;

	private const float PROMOTIONAL_HOURS_NUMBER = 72;

	private const string KEY_FIRST_APP_TIME = "elvatix_first_time_opening_app";
	private const string KEY_FIRST_TIME_DATE = "elvatix_first_time_date";
	#endregion

	#region PUBLIC_METHODS

	/// <summary>
	/// Retrieves the amount of hours since the first time the application was opened.
	/// </summary>
	/// <returns>The hours since first time opening app.</returns>
	public static float GetHoursSinceFirstTimeOpeningApp(){
		// Creating the instance computes the values before they are read.
		GetInstance();
		return HOURS_SINCE_FIRST_OPEN;
	}

	/// <summary>
	/// Sees if it's inside of promotionals hours. This means the game is free to play.
	/// </summary>
	/// <returns><c>true</c>, if in promo days, <c>false</c> otherwise.</returns>
	public static bool IsInPromoDays(){
		GetInstance();
		return IS_IN_FREE_DAYS;
	}
	#endregion

	#region PRIVATE_METHODS

	/// <summary>
	/// Gets the instance.
	/// </summary>
	/// <returns>The instance.</returns>
	private static PromotionManager GetInstance () {

		// The values are computed only when the instance is created, so the free status doesn't
		// change while the app keeps running.
		if (instance == null) {
			// Create gameObject to store instance:
			GameObject o = new GameObject ("Promotional Manager");
			instance = o.AddComponent<PromotionManager> ();

			instance.Initialize ();
		}

		return instance;
	}

	/// <summary>
	/// Initialize the instance
	/// </summary>
	private void Initialize () {
		//If first time opening ->
		if ( GameController.dataController.GetBool(KEY_FIRST_APP_TIME, true) ) {
			
			// The first-launch date is written only once, so later launches measure from the same
			// moment.
			GameController.dataController.SetBool(KEY_FIRST_APP_TIME, false);

			//Retrieve string value representing the actual date
			string date = System.DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture);

			//Store value in local device
			GameController.dataController.SetString(KEY_FIRST_TIME_DATE, date);
		}

		//Retrieve first time datetime when app was opened
		string storedString = GameController.dataController.GetString(KEY_FIRST_TIME_DATE, "-");

		//Convert string to date
		DateTime firstDatetime = System.Convert.ToDateTime(storedString, System.Globalization.CultureInfo.InvariantCulture);
		// Both times are local. The date is written and parsed with the invariant culture, so a
		// device locale change doesn't break parsing.
		DateTime actualTime = System.DateTime.Now;
		// Example: a first launch 80 hours ago gives 80, which is above 72, so the game is not
		// free. Exactly 72 hours still counts as free.
		HOURS_SINCE_FIRST_OPEN = (float)(actualTime- firstDatetime).TotalHours;

		Debug.Log("Hours is: "+HOURS_SINCE_FIRST_OPEN);

		//Check if actual time is within promotional time 
		if ( HOURS_SINCE_FIRST_OPEN <= PROMOTIONAL_HOURS_NUMBER ) IS_IN_FREE_DAYS = true;
		else IS_IN_FREE_DAYS = false;
	}

	/// <summary>
	/// native
	/// </summary>
	private void Awake(){
		// Keeps the created object across scene loads, so Initialize isn't run again on each
		// scene.
		DontDestroyOnLoad(gameObject);
	}
	#endregion
}
