/*
 * On Start, replaces the sibling Text's content with the text stored for textKey.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextTranslator : MonoBehaviour {

    public string textKey = string.Empty;

    void Start () {
        GetComponent<Text>().text = GameController.textController.GetText(textKey);
    }
}
