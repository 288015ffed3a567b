using UnityEngine;

/// <summary>
/// The end time is static on game time, so the countdown survives the scene loads; it fires from
/// whichever TimerController is in the active scene.
/// </summary>
public class TimerController : MonoBehaviour {

    public static TimerController s_instance;

    private static float END_TIME = -1f;

    void Awake () {
        s_instance = this;
    }

    public void SetTimer(float minutes){
        END_TIME = Time.time + minutes * 60f;
    }

    void Update () {
        if (END_TIME < 0 || Time.time < END_TIME)
            return;
        END_TIME = -1f;

        if (BelvanorVideoPlayer.Instance != null && BelvanorVideoPlayer.Instance.isPlaying())
            BelvanorVideoPlayer.Instance.Exit();

        // ParentalMenu consumes this flag and opens the gate that can't be closed.
        RootController.SetMainMenuOpenParentalMenu(true);
        RootController.GoToScene("MainMenu");
    }
}
