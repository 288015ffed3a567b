/*
 * Turns Apple TV remote touches into discrete swipe events and button presses. Update records the
 * Horizontal and Vertical axis values when a touch begins, and the static HasSwiped methods
 * compare the current axis against that stored baseline. Because the fields are static, the
 * baseline only exists while an instance of this component is updated each frame;
 * InputStateMachine adds one on tvOS.
 */
using UnityEngine;

public class AppleTVInput : MonoBehaviour {

	/// <summary>
	/// Axis distance a touch must travel from its baseline before a swipe counts.
	/// </summary>
	public static float sensibilityH = 0.3f;
	public static float sensibilityV = 0.3f;

	private static float touchStartH;
	private static float touchStartV;
	private static bool touchStarted;

	public void Update() {
		// Only the first frame of a touch sets the baseline, and it is cleared again when all
		// touches end.
		if(Input.touchCount > 0 && !touchStarted){
			touchStarted = true;
			touchStartH = Input.GetAxis ("Horizontal");
			touchStartV = Input.GetAxis ("Vertical");
		}else if (Input.touchCount == 0) {
			touchStarted = false;
		}
	}

	public static bool HasSwipedRight(){
		// Moving right raises the axis: from a baseline of 0.1, a reading of 0.5 gives 0.1-0.5 =
		// -0.4, below -0.3, so a swipe fires. Resetting the baseline to the current reading means
		// one long drag fires again only after another 0.3 of travel. A reading of exactly 0 never
		// counts.
		if(touchStarted && touchStartH-Input.GetAxis("Horizontal") < -sensibilityH && Input.GetAxis("Horizontal")!=0){
			touchStartH = Input.GetAxis ("Horizontal");
			return true;
		}
		return false;
	}
	
	public static bool HasSwipedLeft(){
		if(touchStarted && touchStartH-Input.GetAxis("Horizontal") > sensibilityH && Input.GetAxis("Horizontal")!=0){
			touchStartH = Input.GetAxis ("Horizontal");
			return true;
		}
		return false;
	}

	public static bool HasSwipedUp(){
		if(touchStarted && touchStartV-Input.GetAxis("Vertical") < -sensibilityV && Input.GetAxis("Vertical")!=0){
			touchStartV = Input.GetAxis ("Vertical");
			return true;
		}
		return false;
	}
	
	public static bool HasSwipedDown(){
		if(touchStarted && touchStartV-Input.GetAxis("Vertical") > sensibilityV && Input.GetAxis("Vertical")!=0){
			touchStartV = Input.GetAxis ("Vertical");
			return true;
		}
		return false;
	}

	public static bool HasClickTouch() 		{ if (Input.GetKeyDown(KeyCode.JoystickButton14)) return true; return false; }
	
	public static bool HasClickMenu() 		{ if (Input.GetKeyDown(KeyCode.JoystickButton0)) return true; return false; }
}
