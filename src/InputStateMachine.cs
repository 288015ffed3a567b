/*
 * Runs one IState at a time for TV remote navigation, calling its OnStateExecution every frame
 * from a lazily created singleton that persists across scenes. Init must be called once with the
 * first state. It adds the platform's input component, loads the cursor settings asset and spawns
 * the cursor. ChangeState exits the old state before entering the new one, and the states
 * themselves call it to move between menus.
 */
using UnityEngine;
using System.Collections;

public interface IState {
	void OnStateExecution();
	void OnStateEnter();
	void OnStateExit();
};

public class InputStateMachine : MonoBehaviour {
	/// <summary>
	/// Android counts as a TV target in Compatible only when this flag is set.
	/// </summary>
	public static bool ANDROID_TV_CONFIRMATION = false;
	
	private IState currentState = null;
	private static InputStateMachine _instance;

	private GameObject cursor;
	private InputStateMachineData data;

	public static InputStateMachine Instance
	{
		get
		{
			InstanceRequired();
			return _instance;
		}
	}

	public void Init(IState state)
	{
		if(Application.platform == RuntimePlatform.tvOS){
			this.gameObject.AddComponent<AppleTVInput>();
		}
		if (Application.platform == RuntimePlatform.Android) {
			this.gameObject.AddComponent<AndroidTVInput>();
		}

		// Loaded from Resources; if the asset is absent, no cursor is created and the cursor
		// methods do nothing.
		data = Resources.Load<InputStateMachineData>("InputStateMachineData");
		
		if(data != null){
			cursor = Instantiate(data.cursor);
			// The cursor's root object survives scene loads, like the machine itself.
			DontDestroyOnLoad(cursor.transform.root.gameObject);
		}

		ChangeState (state);
	}

	private void Update () {	
		if (currentState != null) 
		{
			currentState.OnStateExecution();
		}
	}
	
	public void ChangeState(IState nextState)
	{
		if(currentState != null)
			currentState.OnStateExit();
		
		// The new state's OnStateEnter runs while currentState still holds the old state, so
		// GetCurrentState returns non-null there except for the very first state.
		nextState.OnStateEnter();
		currentState = nextState;
	}
	
	static void InstanceRequired(){
		// Unity's bool test on objects also treats a destroyed instance as missing, so a fresh one
		// is created in that case.
		if(!_instance){
			GameObject instanceObject = new GameObject("InputStateMachine");
			_instance = instanceObject.AddComponent<InputStateMachine>();
			DontDestroyOnLoad(instanceObject);
		}
	}
	
	public static bool Compatible(){
		if (Application.platform == RuntimePlatform.tvOS)
			return true;

		if (Application.platform == RuntimePlatform.Android && ANDROID_TV_CONFIRMATION)
			return true;

		return false;
	}

	// State handler

	public IState GetCurrentState(){
		return this.currentState;
	}
	
	// Cursor Handler

	public void MoveCursor(GameObject target){
		StartCoroutine (MoveCursorCoroutine (target));
	}
	
	private IEnumerator MoveCursorCoroutine(GameObject target)
	{	
		if(cursor!=null && data!=null && data.cursorActive){
		
			RectTransform targetRect = target.GetComponent<RectTransform>();

			InputCursor inputCursor = cursor.GetComponent<InputCursor>();

			inputCursor.SetParent(target);

			// Reads the target's rect 0.1 s after reparenting, then aims at (-width/2, height/2);
			// a 200×80 target gives (-100, 40).
			yield return new WaitForSeconds(0.1f);

			Vector2 dest = new Vector2(-targetRect.rect.width/2, targetRect.rect.height/2);
			inputCursor.SetDestination(dest);
		}
	}

	public void ShowCursor(){
		if(cursor!=null && data!=null && data.cursorActive){
			cursor.SetActive(true);
		}
	}

	public void HideCursor(){
		if(cursor!=null){
			cursor.SetActive(false);
		}
	}
}
