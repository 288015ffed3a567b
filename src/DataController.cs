/*
 * Stores player settings in Unity PlayerPrefs: master volume, language, and typed values under
 * caller-chosen keys. It registers itself on GameController in Awake for static access by the
 * audio, text and resource classes. Values persist between sessions, and bools are kept as the
 * ints 1 and 0.
 */
using UnityEngine;

public class DataController : MonoBehaviour {

    private const string KEY_VOLUME = "key_volume";
    private const string KEY_LANGUAGE = "key_language";

    private void Awake() {
        GameController.dataController = this;
    }

    public float GetVolume() {
        Debug.Log("getting vulme: "+PlayerPrefs.GetFloat(KEY_VOLUME, 1f));
        // Defaults to full volume 1 when nothing is stored.
        return PlayerPrefs.GetFloat(KEY_VOLUME, 1f);
    }

    public void SetVolume(float volume) {
        Debug.Log("setting vulme: "+volume);
        PlayerPrefs.SetFloat(KEY_VOLUME, volume);
    }

    public TextController.E_LANGUAGE GetLanguage() {

        // A missing key reads as UNDEFINED, which triggers detection from the device language.
        int defaultLanguage = PlayerPrefs.GetInt(KEY_LANGUAGE, (int)TextController.E_LANGUAGE.UNDEFINED);

        TextController.E_LANGUAGE language = (TextController.E_LANGUAGE)defaultLanguage;

        // The first read maps the system language to a supported one and saves it, so later reads
        // return the stored choice even if the device language changes. For example, a German
        // device stores DEUTSCH, while any unlisted language such as French stores ENGLISH.
        if (language == TextController.E_LANGUAGE.UNDEFINED)
        {
            switch (Application.systemLanguage)
            {
                case SystemLanguage.Spanish:
                    {
                        language = TextController.E_LANGUAGE.SPANISH;
                        SetLanguage(language);
                        break;
                    }
                case SystemLanguage.German:
                    {
                        language = TextController.E_LANGUAGE.DEUTSCH;
                        SetLanguage(language);
                        break;
                    }
                case SystemLanguage.Catalan:
                    {
                        language = TextController.E_LANGUAGE.CATALAN;
                        SetLanguage(language);
                        break;
                    }
                case SystemLanguage.Portuguese:
                    {
                        language = TextController.E_LANGUAGE.PORTUGUESE;
                        SetLanguage(language);
                        break;
                    }
                default:
                    {
                        language = TextController.E_LANGUAGE.ENGLISH;
                        SetLanguage(language);
                        break;
                    }
            }
        }
        return language;
    }

    public void SetLanguage(TextController.E_LANGUAGE language)
    {
        PlayerPrefs.SetInt(KEY_LANGUAGE, (int)language);
    }
    
    public bool GetBool(string key, bool defaultValue = false)
    {
        // Any nonzero stored int reads as true.
        int val = PlayerPrefs.GetInt (key, defaultValue?1:0);
        return val==0?false:true;
    }
    
    public void SetBool(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value?1:0);
    }
    
    public int GetInt(string key, int defaultValue)
    {
        return PlayerPrefs.GetInt (key, defaultValue);
    }
    
    public void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }
    
    public string GetString(string key, string defaultValue = "")
    {
        return PlayerPrefs.GetString (key, defaultValue);
    }
    
    public void SetString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
    }
}
