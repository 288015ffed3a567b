/*
 * Static helpers that poll Unity's key input for remote-control presses. Each returns true only on
 * the frame its key goes down, and the input states call them every frame on Android.
 */
using UnityEngine;

public class AndroidTVInput : MonoBehaviour {	
	
	/// <summary>
	/// Casts the raw value 10 to KeyCode instead of using a named constant.
	/// </summary>
	public static bool HasClickOK()			{ if (Input.GetKeyDown((KeyCode)10)) return true; return false; }
    
	public static bool HasClickLeft()		{ if (Input.GetKeyDown(KeyCode.LeftArrow)) return true; return false; }
	
	public static bool HasClickRight()		{ if (Input.GetKeyDown(KeyCode.RightArrow)) return true; return false; }

	public static bool HasClickUp()			{ if (Input.GetKeyDown(KeyCode.UpArrow)) return true; return false; }
	
	public static bool HasClickDown()		{ if (Input.GetKeyDown(KeyCode.DownArrow)) return true; return false; }
	
	public static bool HasClickBack()		{ if (Input.GetKeyDown(KeyCode.Escape)) return true; return false; }
}
