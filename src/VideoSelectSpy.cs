/*
 * Forwards UI select and deselect events for its game object to a controller assigned from
 * outside, and does nothing while none is assigned.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class VideoSelectSpy : MonoBehaviour, ISelectHandler, IDeselectHandler {

    public ISelectSpyController controller;

    public void OnSelect(BaseEventData eventData)
    {
        if (controller != null && this.gameObject != null)
        {
            controller.SelectVideo(this.gameObject);
        }
    }

    public void OnDeselect(BaseEventData eventData)
    {
        if (controller != null && this.gameObject != null)
        {
            controller.UnSelectVideo(this.gameObject);
        }
    }

}
