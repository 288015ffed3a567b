/*
 * Sets the colour of the Image on the same GameObject, which must carry one.
 */
using UnityEngine;
using UnityEngine.UI;

public class RateusImageThemeColor : MonoBehaviour
{
    public void UpdateColor(Color color)
    {
        GetComponent<Image>().color = color;
    }
}
