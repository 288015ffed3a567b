/*
 * Drives one shelf item. DigitalLibrary calls Setup for each entry; Setup picks the store link for
 * the running platform, marks unavailable items, shows the name only for apps and sizes the item
 * to its sprite. A tap calls GoToStore, which opens the parental gate, and a correct answer there
 * opens the store link.
 */
using UnityEngine;
using UnityEngine.UI;

public class DigitalLibraryElement : MonoBehaviour, IParentalGateCallback
{
	private DigitalLibrary library;
	private float defaultWidth;
	private float defaultHeight;
	private string storeLink = string.Empty;
	private bool isAvailable = true;

	public void Setup (DigitalLibrary.DataInfo dataInfo, DigitalLibrary library, bool showName)
	{
		// Read before SetSprite changes preferredWidth, so these hold the prefab's layout size.
		defaultWidth = GetComponent<LayoutElement> ().preferredWidth;
		defaultHeight = GetComponent<LayoutElement> ().preferredHeight;
		isAvailable = dataInfo.available;

		// Every platform other than Android, including the editor, uses the iOS link.
		if (Application.platform == RuntimePlatform.Android) {
			storeLink = dataInfo.link_android.Replace ("\\", string.Empty);
		} else {
			storeLink = dataInfo.link_ios.Replace ("\\", string.Empty);
		}

		if(isAvailable){
			GetComponent<RectTransform> ().Find ("comingsoon").gameObject.SetActive (false);
		}else{
			// Unavailable items keep the coming-soon child visible and are drawn grey and half
			// transparent.
			GetComponent<Image> ().color = new Color (0.8f, 0.8f, 0.8f, 0.5f);
		}

		GameObject text = GetComponent<RectTransform> ().Find ("Text").gameObject;
		if (showName) {
			text.SetActive (true);
			text.GetComponent<Text>().text = dataInfo.name;
		} else {
			text.SetActive (false);
		}
		SetSprite (dataInfo.sprite);
		this.library = library;
	}

	public void GoToStore ()
	{
		// On iPhone an unavailable item does nothing; on other platforms it still goes through the
		// gate.
		if (!isAvailable && Application.platform == RuntimePlatform.IPhonePlayer) {
			return;
		}
		ParentalGateController.s_instance.OpenParentalGate (this);
	}

	public void ParentalGateCallback_Correct ()
	{
		Debug.Log (storeLink);
		Application.OpenURL (storeLink);
	}

	private void SetSprite (Sprite sprite)
	{
		LayoutElement layoutElement = GetComponent<LayoutElement> ();

		// Width follows the sprite's aspect ratio at a fixed height; a 200×300 sprite with
		// preferred height 150 gets width 100.
		float ratio = sprite.rect.width / sprite.rect.height;
		layoutElement.preferredWidth = layoutElement.preferredHeight * ratio;
		GetComponent<Image> ().sprite = sprite;
	}
}
