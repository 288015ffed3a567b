/*
 * Store button that, at Start, picks its Image sprite and a store address by platform. Android
 * gets the Play Store pair and every other platform the App Store pair; OnClick then opens the
 * chosen address.
 */
using UnityEngine;

using UnityEngine.UI;

public class ButtonStore : MonoBehaviour {

    public Sprite playStore;
    public Sprite appStore;

	public void Start () {
        
		if (Application.platform == RuntimePlatform.Android) {
			this.GetComponent<Image>().sprite = playStore;
			openURL = "market://search?q=pub:ExamplePublisher";
		} else {
			this.GetComponent<Image>().sprite = appStore;
			openURL = "itms-apps://itunes.apple.com/es/developer/example-developer/id0000000000";
		}
	}

	string openURL = string.Empty;

	public void OnClick(){
		Application.OpenURL(openURL);
	}
}
