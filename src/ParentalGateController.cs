/*
 * Shows a parental gate where a three-word password must be entered by tapping nine shuffled
 * picture buttons in order, then notifies a callback. OpenParentalGate shuffles which key each
 * button holds, picks three distinct keys and prints their words. ClickButton advances or resets
 * the progress, and CorrectPassword hides the gate and calls back. Closing sends analytics and
 * flags closes that come within five seconds of opening.
 */
using UnityEngine;
using UnityEngine.UI;

public class ParentalGateController : MonoBehaviour {

	// singleton interface
	public static ParentalGateController s_instance;

	/// <summary>
	/// Maps button position to key value: after shuffling, button i holds key randomIndexTable[i],
	/// and keys 0-8 index both sprites and word texts.
	/// </summary>
	private int[] randomIndexTable = new int[] {0, 1, 2, 3, 4, 5, 6, 7, 8};
	private int[] password = new int[3];
	/// <summary>
	/// Counts the password keys matched so far; once it reaches 3, input is ignored until the gate
	/// is reopened.
	/// </summary>
	private int passwordIndex = 0;
	private string[] passwordWords;

	public Sprite[] sprites;
	public Image[] buttonImages;
	public Text passwordTextUI;
	public GameObject parentalGateContainer;
    /// <summary>
    /// Is used to know if we should call back to something.
    /// </summary>
	private IParentalGateCallback callbackClass;
    public GameObject closeButton;

    /// <summary>
    /// Starts at -100 so no close counts as fast before a closable open sets it; opens with
    /// cantClose leave it unchanged.
    /// </summary>
    private float openGateTime = -100;

	public void Awake() {
		s_instance = this;
		this.parentalGateContainer.SetActive(false);
	}

	/// <summary>
	/// Opens the parental gate and builds a new random password
	/// </summary>
	/// <param name="callback">Object notified when the password is correct.</param>
	/// <param name="cantClose">Hides the close button when true.</param>
    public void OpenParentalGate(IParentalGateCallback callback, bool cantClose = false)
    {
        if (cantClose)
        {
            closeButton.SetActive(false);
        }
        else
        {
            closeButton.SetActive(true);
            openGateTime = Time.time;
            AnalyticsController.TrackEvent(AnalyticsController.TRACK_EVENT.OPEN_PARENTAL_GATE);
        }

		// Save the plugin button's class if exists
		this.callbackClass = callback;

		// Activate the PG
		this.parentalGateContainer.SetActive(true);

		// Randomize keys and password
		this.ShuffleRandomIndexTable();
		this.passwordIndex = 0;
		this.passwordWords = new string[9];
		this.RestoreButtonsColor();

		for (var i = 0; i < 9; i++) {
			this.passwordWords[i] = GameController.textController.GetText("parentgate-word-"+i, true);
			this.buttonImages[i].sprite = this.sprites[this.randomIndexTable[i]];
		}

		var j = 0;
		// Rejection sampling: a drawn key already in an earlier slot is discarded and redrawn, so
		// the three keys are distinct, e.g. draws 4, 4, 7, 1 give 4, 7, 1.
		while (j < this.password.Length) {
			var keyIndex = Random.Range(0, 9);
			var exist = false;
			for (var z = j - 1; z >= 0; z--) {
				if (this.password[z] == keyIndex) {
					exist = true;
				}
			}
			if (!exist) {
				this.password[j] = keyIndex;
				j++;
			}
		}

		this.passwordTextUI.text = this.passwordWords[this.password[0]].ToUpper() + ", " +
			this.passwordWords[this.password[1]].ToUpper() + ", " +
			this.passwordWords[this.password[2]].ToUpper();
	}

	public void ClickButton(int index) {
		if (this.passwordIndex >= this.password.Length) {
			return;
		}

		// Dims each pressed button; a wrong press restores all of them to white.
		this.buttonImages[index].color = new Color(1f, 1f, 1f, 0.2f);

		Debug.Log(this.randomIndexTable[index] + " =?= " + this.password[this.passwordIndex]);
		if (this.randomIndexTable[index] == this.password[this.passwordIndex]) {
			this.passwordIndex++;
			if (this.passwordIndex >= this.password.Length) {
				this.CorrectPassword();
			}
		} else {
			this.passwordIndex = 0;
			this.RestoreButtonsColor();
		}
	}

	public void CloseParentalGate() {
		this.parentalGateContainer.SetActive(false);
        AnalyticsController.TrackEvent(AnalyticsController.TRACK_EVENT.CLOSE_PARENTAL_GATE);

        // A fast close falls within five seconds, e.g. opened at 12.0 s and closed at 16.5 s.
        if(openGateTime + 5 >= Time.time)
        {
            AnalyticsController.TrackEvent(AnalyticsController.TRACK_EVENT.FAST_CLOSE_PARENTAL_GATE);
        }
	}

	private void ShuffleRandomIndexTable() {
		for (var i = 0; i < this.randomIndexTable.Length; i++) {
			var temp = this.randomIndexTable[i];
			// Fisher-Yates shuffle: the integer Range excludes its upper bound, so the swap
			// partner comes from slot i through the last slot.
			var randomIndex = Random.Range(i, this.randomIndexTable.Length);
			this.randomIndexTable[i] = this.randomIndexTable[randomIndex];
			this.randomIndexTable[randomIndex] = temp;
		}
	}

	private void RestoreButtonsColor() {
		for (var i = 0; i < this.buttonImages.Length; i++) {
			this.buttonImages[i].color = Color.white;
		}
	}

	private void CorrectPassword() {
		Debug.Log("Password correct");
		this.parentalGateContainer.SetActive(false);
        callbackClass.ParentalGateCallback_Correct();
	}

}
