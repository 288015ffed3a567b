/*
 * Shuffles the icon sprites once, then switches the Image to the next one every two seconds,
 * wrapping back to the start.
 */
using UnityEngine;
using UnityEngine.UI;

public class DigitalLibraryIcon : MonoBehaviour
{
	public Sprite[] icons;
	
	private const float TIMEOUT = 2;
	private float lastTimeoutTime;
	private int iconsIndex = 0;
	
	public void Start ()	{
		for (int x = 0; x < icons.Length; x++) {
			int rand = Random.Range (0, icons.Length);
			var aux = icons [x];
			icons [x] = icons [rand];
			icons [rand] = aux;
		}
		
		SetIconImage ();
	}
	
	public void Update () {
		if(lastTimeoutTime + TIMEOUT < Time.time){
			lastTimeoutTime = Time.time;
			SetIconImage();
		}
	}
	
	private void SetIconImage(){
		// Advances before assigning, so the first icon shown is at index 1; with three icons the
		// order is 1, 2, 0, 1.
		iconsIndex = (iconsIndex + 1 < icons.Length)? iconsIndex + 1: 0;
		GetComponent<Image> ().sprite = icons [iconsIndex];
	}
}
