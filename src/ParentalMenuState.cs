/*
 * Input state for the parental menu, which selects the menu's first button on entry. Select, a
 * downward swipe or a down press clicks the focused button; back hides the menu and returns to the
 * main video menu state.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ParentalMenuState : MonoBehaviour, IState {

	public void OnStateExecution () {
		switch(Application.platform){
		case RuntimePlatform.tvOS:
			// A downward move is treated the same as a confirm press.
			if(AppleTVInput.HasSwipedDown() || AppleTVInput.HasClickTouch()){
				OkCLick();
			}
			if(AppleTVInput.HasClickMenu()){
				BackClick();
			}
			break;
		case RuntimePlatform.Android:
			if(AndroidTVInput.HasClickDown() || AndroidTVInput.HasClickOK()){
				OkCLick();
			}
			if(AndroidTVInput.HasClickBack()){
				BackClick();
			}
			break;
		}
	}
	
	public void OnStateEnter () {
		ParentalMenu.s_instance.buttons[0].Select();
	}
	
	public void OnStateExit () {

	}

	public void OkCLick(){
		GameObject currSelected = EventSystem.current.currentSelectedGameObject;
		if (currSelected == null) return;
		Button button = currSelected.GetComponent<Button> ();

		button.onClick.Invoke ();
	}

	public void BackClick()
	{
		ParentalMenu.s_instance.Hide ();
		InputStateMachine.Instance.ChangeState (new MainMenuVideosScrollState ());
	}
}
