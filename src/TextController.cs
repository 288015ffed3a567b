/*
 * Looks up UI strings by id in the current language's JSON table from ResourceController. It also
 * maps languages to the two-letter prefixes that name per-language resource folders. GetText
 * unescapes newline markers, can capitalize the first letter, and reverses the whole string when
 * the table sets RightToLeft.
 */
using UnityEngine;

public class TextController : MonoBehaviour {

    /// <summary>
    /// Saved in PlayerPrefs by integer value, so this order fixes the meaning of stored choices:
    /// UNDEFINED is 0, ENGLISH 1, and so on through ARABIC 6.
    /// </summary>
    public enum E_LANGUAGE{
        UNDEFINED,
        ENGLISH,
        DEUTSCH,
        SPANISH,
        CATALAN,
        PORTUGUESE,
        ARABIC
    }

    void Awake () {
        GameController.textController = this;
        Debug.Log ("text controller initialized");
    }

    public string GetText(string textID, bool firstUppercase =false){

        JSONObject texts = GameController.resourceController.GetTexts ();

        if (!texts.HasField (textID)) {
            Debug.LogError("Can't find textID: "+textID);
            // A missing id returns the id itself, so the UI shows the key instead of failing.
            return textID;
        }

        string str = texts.GetField(textID).str;
        // Turns the two-character sequence backslash-n in the stored text into a real line break.
        string parsedStr = str.Replace("\\n", "\n");

        if(firstUppercase){
            // make first letter uppercase
            parsedStr = char.ToUpper(parsedStr[0]) + parsedStr.Substring(1);
        }

        // If the language has Right To Left scrolling, 
        //invert all words and all strings
        if (texts.HasField("RightToLeft") && texts.GetField("RightToLeft").b)
        {
            // Reverses the characters of the whole string, not word by word, so "ab c" becomes "c
            // ba".
            char[] chars = new char[parsedStr.Length];
            int c2 = 0; 
            for(int c = parsedStr.Length-1; c >= 0; c--)
            {
                chars[c2] = parsedStr[c];
                c2++;
            }
            parsedStr = new string(chars);
        }

        return parsedStr;
    }

    public static string GetCurrentLanguagePrefix(){
        TextController.E_LANGUAGE language = GameController.dataController.GetLanguage ();
        return TextController.GetLanguagePrefix(language);
    }

    public static string GetLanguagePrefix(TextController.E_LANGUAGE language){
        
        // Returned for any language without a mapping, including UNDEFINED, after an error is
        // logged.
        string textFiles = "no-prefix";
        switch (language) {
        case TextController.E_LANGUAGE.ENGLISH:
            textFiles = "EN";
            break;
        case TextController.E_LANGUAGE.DEUTSCH:
            textFiles = "DE";
            break;
        case TextController.E_LANGUAGE.SPANISH:
            textFiles = "ES";
            break;
        case TextController.E_LANGUAGE.CATALAN:
            textFiles = "CA";
            break;
        case TextController.E_LANGUAGE.PORTUGUESE:
            textFiles = "PT";
            break;
        case TextController.E_LANGUAGE.ARABIC:
            textFiles = "AR";
            break;
        default:
            Debug.LogError("Language not defined");
            break;
        }
        
        return textFiles;
    }
}
