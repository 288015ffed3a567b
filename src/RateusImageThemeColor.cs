// Written from its caller: an Image tinted with the star popup's theme colour.
using UnityEngine;
using UnityEngine.UI;

public class RateusImageThemeColor : MonoBehaviour
{
    public void UpdateColor(Color color)
    {
        GetComponent<Image>().color = color;
    }
}
