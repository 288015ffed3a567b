/*
 * Each frame, a confirm press on tvOS or Android loads the configured main menu scene;
 * ClickPlayButton can also be called directly.
 */
using UnityEngine;

public class PlatformDetector : MonoBehaviour {

    public string mainMenuScene = "MainMenu";

	// Update is called once per frame
	public void Update () {
		if(Application.platform == RuntimePlatform.tvOS)
		{
			if (AppleTVInput.HasClickTouch()) 
			{
				ClickPlayButton();
			}
		}
		else if(Application.platform == RuntimePlatform.Android)
        {
			if (AndroidTVInput.HasClickOK())
			{
				// Marks the confirm as coming from the Android TV remote before the scene loads.
				InputStateMachine.ANDROID_TV_CONFIRMATION = true;
                ClickPlayButton();
            }
        }
	}

	public void ClickPlayButton()
	{
        BelvanorLoader.LoadScene(mainMenuScene, false);
	}
}
