/*
 * Cursor that eases its anchored position toward a destination, covering 20% of the remaining
 * distance each frame. SetParent reattaches it to the focused element, so the destination is
 * expressed in that element's space.
 */
using UnityEngine;

public class InputCursor : MonoBehaviour {

	private Vector2 destination;
	
	private void Update () {
		this.gameObject.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp (this.gameObject.GetComponent<RectTransform>().anchoredPosition, destination, 0.2f);
	}

	public void SetDestination(Vector2 destination){
		this.destination = destination;
	}
	
	public void SetParent(GameObject target){

		RectTransform cursor = this.gameObject.GetComponent<RectTransform> ();

		cursor.SetParent (target.transform);
		// SetParent keeps world scale by default, so localScale is reset to keep the cursor at its
		// own size.
		cursor.localScale = Vector3.one;
	}
}
