/*
 * Applies a chosen language. It saves the language, marks the cached video data dirty for the all,
 * playlist and channel requests, then reloads MainMenu from an emptied scene stack.
 */
using UnityEngine;

public class LanguageMenu : MonoBehaviour {

	public void ChangeLanguage(int languageID){

        // languageID is the enum's integer value, so 3 is SPANISH. A value of 0 means UNDEFINED,
        // which GetLanguage replaces by device detection on its next read.
        TextController.E_LANGUAGE language = (TextController.E_LANGUAGE)languageID;

	    AnalyticsController.TrackEvent(AnalyticsController.TRACK_EVENT.SELECT_LANGUAGE,language.ToString());
		GameController.dataController.SetLanguage (language);
		VideoController.s_instance.SetCacheDataDirty (VideoController.E_SERVER_COMM.ALL);
		VideoController.s_instance.SetCacheDataDirty (VideoController.E_SERVER_COMM.PLAYLIST);
		VideoController.s_instance.SetCacheDataDirty (VideoController.E_SERVER_COMM.CHANNEL);
		
		// exit MainMenu
		RootController.SetMainMenuOnParentalMenu(false);
		
		// Reset and reload 
		RootController.ResetScenesStack();
		RootController.GoToScene("MainMenu", null);
	}
	
}
