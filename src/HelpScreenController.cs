/*
 * Shows a help panel whose slides sit side by side in one container, scrolling between them by
 * tweening the container's anchored position; Awake records the static instance and hides the
 * panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class HelpScreenController : MonoBehaviour {
    public static HelpScreenController s_instance;
    private static bool ALREADY_OPEN;

    public RectTransform container;

    public void Awake() {
        s_instance = this;
        Close();
    }

    public void ChangeSlide(int i) {
        // Slide i maps to x = 1600 - 800i, so slide 0 sits at 1600 and slide 2 at 0.
        iTween.ValueTo(container.gameObject, iTween.Hash("from", container.anchoredPosition, "to", new Vector2(-800 * i + 1600, 0),
             "time", .5f, "easeType", iTween.EaseType.easeOutExpo, "onupdatetarget", gameObject, "onupdate", "ChangeSlideUpdate"));
    }

    /// <summary>
    /// iTween calls this on each update with the interpolated position.
    /// </summary>
    void ChangeSlideUpdate(Vector2 position) {
        container.anchoredPosition = position;
    }

    public void Open() {
        if (ALREADY_OPEN) return;

        gameObject.SetActive(true);

        ALREADY_OPEN = true;
    }

    public void Close() {
        gameObject.SetActive(false);
    }

}
