/*
 * Input state for the main video menu. Select clicks the focused button; back closes a playing
 * video, or quits the app when no video is playing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MainMenuVideosScrollState : MonoBehaviour, IState {

	public void OnStateExecution () {
		switch(Application.platform){
		case RuntimePlatform.tvOS:
			if(AppleTVInput.HasClickTouch()){
				OkCLick();
			}
			if(AppleTVInput.HasClickMenu()){
				BackClick();
			}
			break;
		
		case RuntimePlatform.Android:
			if(AndroidTVInput.HasClickOK()){
				OkCLick();
			}
			if(AndroidTVInput.HasClickBack()){
				BackClick();
			}
			break;
		}
	}

	public void OnStateEnter () {

		// Null only for the machine's first state, so the parental button gets focus only when
		// entering from another state.
		if(InputStateMachine.Instance.GetCurrentState()!=null){
			// Focus
			MainMenuController.s_instance.parentalButton.Select ();
		}
		
	}
	
	public void OnStateExit () {

	}

	public void OkCLick(){
		if (EventSystem.current.currentSelectedGameObject == null) return;
		Button button = EventSystem.current.currentSelectedGameObject.GetComponent<Button> ();
		
		if (button != null) {
			button.onClick.Invoke ();
		}
	}

	public void BackClick()
	{
		// Back while a video plays only exits the player, so a further back press is needed to
		// quit.
		if (BelvanorVideoPlayer.Instance.isPlaying ()) {
			BelvanorVideoPlayer.Instance.Exit();
			return;
		}

		Application.Quit();
	}
}
