/*
 * Input state while the parental gate is open, written as a plain class rather than a component.
 * Select clicks the focused button, and back closes the gate and returns to the main video menu
 * state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ParentalGateState : IState {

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

	}
	
	public void OnStateExit () {

	}

	public void OkCLick(){
		if (EventSystem.current.currentSelectedGameObject == null) return;
		Button button = EventSystem.current.currentSelectedGameObject.GetComponent<Button> ();

		button.onClick.Invoke ();
	}

	public void BackClick()
	{
		ParentalGateController.s_instance.CloseParentalGate ();
		// The gate is closed first, then control passes to the main video menu state.
		InputStateMachine.Instance.ChangeState (new MainMenuVideosScrollState ());
	}
}
