/*
 * Gives any Animator on this object a random playback speed between 0.8 and 1.2.
 */
using UnityEngine;

public class AnimatorSetRandomOffset : MonoBehaviour {

	// Use this for initialization
	private void Awake () {
		Animator anim = gameObject.GetComponent<Animator>();
		if(anim != null)
			anim.speed = Random.Range(0.8f,1.2f);
	}
}
