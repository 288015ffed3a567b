/*
 * Tracks how long videos have played and shows a Unity Ads advertisement once the accumulated
 * playing time reaches 30 seconds. StartBelvanorVideo must run before HeuristicallyShowVideo for
 * each video, because the elapsed span is measured from the stored start time.
 */
using UnityEngine;

public class AdsManager : MonoBehaviour {

    private const float MAX_TIME_UNTIL_AD = 30f;

	private float accumulatedVideoTime;
    private float videoStartTime;

    void Start () {
        
    }

    public void StartBelvanorVideo(){
        videoStartTime = Time.time;
	}

    public void HeuristicallyShowVideo(){
        // Adds the span since the last StartBelvanorVideo call. For example, three 12-second
        // videos reach 36 s on the third call, which shows the ad and resets the total to 0.
        accumulatedVideoTime += Time.time - videoStartTime;
        if (accumulatedVideoTime >= MAX_TIME_UNTIL_AD) {
            UnityEngine.Advertisements.Advertisement.Show();
            accumulatedVideoTime = 0f;
        }
    }
}
