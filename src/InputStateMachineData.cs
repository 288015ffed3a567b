/*
 * Settings asset holding the cursor prefab and whether the cursor is shown.
 */
using UnityEngine;

public class InputStateMachineData : ScriptableObject {

	public GameObject cursor;
	public bool cursorActive;

}
