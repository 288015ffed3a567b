/*
 * Declares the calls that mark a video's GameObject as selected or unselected.
 */
using UnityEngine;

public interface ISelectSpyController {
	void SelectVideo(GameObject go);
	void UnSelectVideo(GameObject go);
}
