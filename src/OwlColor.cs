/*
 * Recolours an owl graphic: ChangeColor stores the given colour and applies it to the Image
 * components on the Wing1, Wing2 and Detail/Color children, which are found by path under this
 * object.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class OwlColor : MonoBehaviour {

    [HideInInspector]
    public Color color;

    public void ChangeColor(Color color)
    {
        this.color = color;

        Image wing1 = transform.Find("Wing1").GetComponent<Image>();
        Image wing2 = transform.Find("Wing2").GetComponent<Image>();
        Image detailColor = transform.Find("Detail/Color").GetComponent<Image>();

        wing1.color = color;
        wing2.color = color;
        detailColor.color = color;
    }
}
