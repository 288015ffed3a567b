/*
 * Opens a store link chosen at Start by platform when OnClick is invoked. Android gets the Play
 * Store link; every other platform gets the App Store link.
 */
using UnityEngine;

using UnityEngine.UI;

public class ButtonMoreApps : MonoBehaviour {
	
	public string linkAppStore;
	public string linkPlayStore;
	
	private string openURL = string.Empty;
	
	public void Start(){
        
		if (Application.platform == RuntimePlatform.Android) {
			openURL = linkPlayStore;
		} else {
			openURL = linkAppStore;
		}

	}

	public void OnClick(){
		Application.OpenURL(openURL);
	}
}
