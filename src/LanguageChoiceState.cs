/*
 * Input state for the language screen. The remote's select button clicks the focused UI button,
 * and back returns to the parental menu state with content index 2 focused.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class LanguageChoiceState : MonoBehaviour, IState {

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
		// With nothing focused the press is ignored, and a focused object without a Button is
		// ignored too.
		if (EventSystem.current.currentSelectedGameObject == null) return;
		Button button = EventSystem.current.currentSelectedGameObject.GetComponent<Button> ();

		if (button != null) {
			button.onClick.Invoke ();
		}
	}

	public void BackClick()
	{
		InputStateMachine.Instance.ChangeState (new ParentalMenuState ());
		ParentalMenu.s_instance.FocusContent (2);
	}
}
