// Written from what its implementers and callers use.
using UnityEngine;

public interface ISelectSpyController {
	void SelectVideo(GameObject go);
	void UnSelectVideo(GameObject go);
}
