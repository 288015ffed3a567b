/*
 * Drives the seek slider for one video at a time. Setup fixes the slider range to the duration and
 * remembers the video id. UpdateStatus moves the handle only for that id. While the pointer is
 * over the slider, updates stop so a drag is not overwritten.
 */
using UnityEngine;
using UnityEngine.UI;

public class BelvanorVideoSlider : MonoBehaviour 
{
    private BelvanorVideoPlayer belvanorVideoPlayer;
    private Slider timeSlider;
    private string videoID;
    private bool isMovingSeekHandle = false;
    private float seekHandleValue;

    void Start()
    {
        belvanorVideoPlayer = GetComponentInParent<BelvanorVideoPlayer>();
        timeSlider = GetComponentInChildren<Slider>();
    }

    public void Activate(bool state)
    {
        timeSlider.gameObject.SetActive(state);
    }

    public bool IsSetup(string videoID)
    {
        return this.videoID == videoID;
    }

    public void Setup(string videoID, float duration)
    {
        this.videoID = videoID;

        timeSlider.minValue = 0;
        timeSlider.maxValue = duration;
        timeSlider.value = 0;

        Activate(true);
    }

    public void UpdateStatus(string videoID, float seekPosition)
    {
        if (this.videoID != videoID)
            return;

        if (isMovingSeekHandle)
            return;

        timeSlider.value = seekPosition;
    }

    public void OnPointerEnter()
    {
        isMovingSeekHandle = true;
        seekHandleValue = timeSlider.value;
    }

    /// <summary>
    /// Seeks only if the value moved since the pointer entered, for example from 30 to 45; a plain
    /// tap leaves playback alone.
    /// </summary>
    public void OnPointerExit()
    {
        if (timeSlider.value != seekHandleValue)
            belvanorVideoPlayer.Seek(timeSlider.value);
        isMovingSeekHandle = false;
    }
}
