/*
 * Fills a UI Text from a JSON table for the current language under Resources, looked up by
 * textKey. The table is cached statically along with its language prefix and reloaded only when
 * the current language differs. A missing table falls back to EN.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class RateusStarTextTranslation : MonoBehaviour {

    public string textKey = string.Empty;

    private static string JSON_PREFIX;
    private static JSONObject JSON_TEXT;

    void Start()
    {
        string lang = TextController.GetCurrentLanguagePrefix();
        if (JSON_TEXT == null || lang != JSON_PREFIX)
            LoadJsonText(lang);

        if (!JSON_TEXT.HasField(textKey))
        {
            Debug.LogErrorFormat(
                "RATE US STAR Error: No key '{0}' found in language prefix '{1}'", textKey, JSON_PREFIX);
            return;
        }

        var uiText = gameObject.GetComponent<Text>();
        uiText.text = JSON_TEXT.GetField(textKey).str;
    }

    private void LoadJsonText(string currLangPrefix)
    {
        // Looks for a TextAsset named texts in a folder named after the language prefix under
        // RateusStarTexts.
        string path = System.IO.Path.Combine("RateusStarTexts/", currLangPrefix);
        TextAsset jsonTextAsset = Resources.Load<TextAsset>(System.IO.Path.Combine(path, "texts"));

        if (jsonTextAsset == null && currLangPrefix != "EN")
        {
            LoadJsonText("EN");
            return;
        }

        JSON_TEXT = new JSONObject(jsonTextAsset.text);
        JSON_PREFIX = currLangPrefix;
    }
}
