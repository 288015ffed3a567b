/*
 * Makes a vertical ScrollRect settle on one of its content's children, treating them as equal
 * sections of the normalized position, with section 0 at 0 and the last at 1. Ending a drag picks
 * a target section, and Update eases the scroll toward it whenever no drag is in progress.
 */
using UnityEngine;
using UnityEngine.UI;

public class StickyScrollRect : ScrollRect {

	public float swipeSensibility = 6.5f;

	private int size;
	private bool dragging;
	private float desiredPosition = 1f;
	public int currentSection;

	void Start()
	{
		size = content.transform.childCount;
		SetDesiredPositionToSection (currentSection, true);
	}
	
	void Update()
	{
		float verticalPosition = verticalNormalizedPosition;
		if (!dragging && desiredPosition != verticalPosition) {

			// Each frame moves a fifth of the remaining gap, then snaps to the target once that
			// step drops below 0.0005.
			float speed = (desiredPosition - verticalPosition)/5;
			if(Mathf.Abs(speed) < 0.0005){
				verticalNormalizedPosition = desiredPosition;
			}else{
				verticalNormalizedPosition += (desiredPosition - verticalPosition)/5;
			}
		}
	}
	
	public override void OnBeginDrag(UnityEngine.EventSystems.PointerEventData eventData)
	{
		dragging = true;
		base.OnBeginDrag(eventData);
	}
	
	
	public override void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
	{
		dragging = false;
		// With five children each section spans 0.25 of the range.
		float sectionSize = 1f / (size -1);

		float verticalPosition = verticalNormalizedPosition;
		// A flick of at least 650 at the default sensitivity moves one section: downward velocity
		// goes to the next section, upward to the previous one.
		if (Mathf.Abs (velocity.y) >= swipeSensibility * 100) {
			if (velocity.y < 0) {
				SetDesiredPositionToSection (currentSection + 1, false);
			} else {
				SetDesiredPositionToSection (currentSection - 1, false);
			}
		} else if (verticalPosition < sectionSize / 2) {
			SetDesiredPositionToSection(0, false);
		} else if (verticalPosition > 1 - sectionSize / 2) {
			SetDesiredPositionToSection(size - 1, false);
		} else {
			// Otherwise snaps to the nearest section. For example, 0.6 with five children gives 1
			// + (int)(0.475 / 0.25) = 2, so the target is 0.5.
			int section = 1 + (int)((verticalPosition - sectionSize / 2) / sectionSize);
			SetDesiredPositionToSection(section, false);
		}


		
		base.OnEndDrag(eventData);
	}
	
	private void SetDesiredPositionToSection(int section, bool instant)
	{
		float sectionSize = 1f / (size - 1);
		// A flick past either end is clamped to the first or last section.
		section = Mathf.Clamp (section, 0, size - 1);
		
		if (section == 0) {
			desiredPosition = 0;
		} else if (section == size-1) {
			desiredPosition = 1;
		}else{
			desiredPosition = section*sectionSize;
		}
		
		if (instant) {
			verticalNormalizedPosition = desiredPosition;
		}
		currentSection = section;
	}
}
