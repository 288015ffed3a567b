/*
 * List entry whose action sends the parental menu to its normal search view.
 */
using UnityEngine;

public class EmptyVideoElement : MonoBehaviour {

	public void GotoAddMoreVideos(){
		ParentalMenu.s_instance.GotoSearchNormal ();
	}

}
