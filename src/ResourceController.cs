using UnityEngine;

/// <summary>
/// Loads assets from Resources folders by path. A missing asset yields null.
/// </summary>
public class ResourceController : MonoBehaviour {
    
    private const string PATH_MUSIC = "Audio/Music/";
    private const string PATH_SOUND = "Audio/Sound/";
    private const string PATH_VOICE = "Audio/Voice/";

    private const string PATH_TEXTS = "Texts/";

    private const string PATH_SPRITE = "Sprites/";

    private JSONObject textsCache;
    private const string TEXTS_FILENAME = "texts"; 

    private void Awake() {
        GameController.resourceController = this;
    }

    public AudioClip GetMusicAsset(string fileName){
        AudioClip resource = Resources.Load(PATH_MUSIC + fileName) as AudioClip;
        return resource;
    }
    
    public AudioClip GetVoiceAsset(string fileName, string languagePrefix) {
        // Voices live in a per-language subfolder, e.g. prefix "EN" with name "hello" loads
        // "Audio/Voice/EN/hello".
        string path = PATH_VOICE + languagePrefix + "/";

        AudioClip resource = Resources.Load(path + fileName) as AudioClip;
        return resource;
    }

    public AudioClip GetSoundAsset(string fileName){
        AudioClip resource = Resources.Load (PATH_SOUND + fileName) as AudioClip;
        return resource;
    }
    
    public AudioClip GetSoundAssetLocalized(string fileName, string languagePrefix){
        string character_audio = "KnowMoreAboutCharacters/";
        string path = PATH_SOUND + character_audio + languagePrefix + "/";
        AudioClip resource = Resources.Load (path + fileName) as AudioClip;
        return resource;
    }
    
    public JSONObject GetTexts(){
        // Texts are parsed once for the language current at the first call. Later calls return the
        // same object whatever the language is then.
        if (textsCache==null){
            string path = PATH_TEXTS + TextController.GetLanguagePrefix(GameController.dataController.GetLanguage()) + "/" + TEXTS_FILENAME;
            TextAsset txt = Resources.Load(path) as TextAsset;
            // The texts file must exist for the current language.
            string str = txt.text;
            textsCache = new JSONObject(str);
        }
        return textsCache;
    }

    public Sprite GetSprite(string path){
        Sprite resource = Resources.Load<Sprite>(path);
        return resource;
    }

    public Sprite GetSpriteLegacy(string fileName){
        Sprite resource = Resources.Load<Sprite>(PATH_SPRITE + fileName);
        return resource;
    }

    public string GetTextFile(string path){
        TextAsset txt = Resources.Load(path) as TextAsset;
        return txt == null ? null : txt.text;
    }

    public Texture2D GetTexture(string path){
        Texture2D texture = Resources.Load<Texture2D>(path);
        return texture;
    }
    
    /// <summary>
    /// Parses on every call; nothing is cached.
    /// </summary>
    public JSONObject GetJSON(string path){
        TextAsset txt = Resources.Load(path) as TextAsset;
        string str = txt.text;
        return new JSONObject(str);
    }
}
