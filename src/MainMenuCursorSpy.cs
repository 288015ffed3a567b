/*
 * Reports UI selection of its object to MainMenuController.Select, so focus moves made by the
 * event system reach the main menu; deselection does nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MainMenuCursorSpy : MonoBehaviour, ISelectHandler, IDeselectHandler {
	
	public void OnSelect(BaseEventData eventData) {
		MainMenuController.s_instance.Select(gameObject);
	}
	
	public void OnDeselect(BaseEventData eventData) {
	}
}
