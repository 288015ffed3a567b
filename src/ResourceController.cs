/*
 * Loads assets from Unity Resources folders by path, combining fixed folder prefixes with a
 * language prefix such as EN for localized audio and texts. It registers itself on GameController
 * in Awake. The text table is parsed once and cached, and the audio and sprite getters pass on the
 * null that Resources.Load returns for a missing asset.
 */
using UnityEngine;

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
        return Resources.Load(PATH_MUSIC + fileName) as AudioClip;
    }
    
    public AudioClip GetVoiceAsset(string fileName, string languagePrefix) {
        // Voice "hello" in Spanish, for example, loads Audio/Voice/ES/hello.
        string path = PATH_VOICE + languagePrefix + "/";

        return Resources.Load(path + fileName) as AudioClip;
    }

    public AudioClip GetSoundAsset(string fileName){
        return Resources.Load (PATH_SOUND + fileName) as AudioClip;
    }
    
    public AudioClip GetSoundAssetLocalized(string fileName, string languagePrefix){
        string character_audio = "KnowMoreAboutCharacters/";
        // Localized effects live under Audio/Sound/KnowMoreAboutCharacters/ followed by the prefix
        // folder.
        string path = PATH_SOUND + character_audio + languagePrefix + "/";
        return Resources.Load (path + fileName) as AudioClip;
    }
    
    public JSONObject GetTexts(){
        // Built with the language stored at the first call; later calls return the same table
        // regardless of the stored language.
        if (textsCache==null){
            string path = PATH_TEXTS + TextController.GetLanguagePrefix(GameController.dataController.GetLanguage()) + "/" + TEXTS_FILENAME;
            TextAsset txt = Resources.Load(path) as TextAsset;
            textsCache = new JSONObject(txt.text);
        }
        return textsCache;
    }

    public Sprite GetSprite(string path){
        return Resources.Load<Sprite>(path);
    }

    public Sprite GetSpriteLegacy(string fileName){
        return Resources.Load<Sprite>(PATH_SPRITE + fileName);
    }

    public string GetTextFile(string path){
        TextAsset txt = Resources.Load(path) as TextAsset;
        // Returns null when no text asset exists at the path.
        return txt == null ? null : txt.text;
    }

    public Texture2D GetTexture(string path){
        Texture2D texture = Resources.Load<Texture2D>(path);
        return texture;
    }
    
    public JSONObject GetJSON(string path){
        TextAsset txt = Resources.Load(path) as TextAsset;
        return new JSONObject(txt.text);
    }
}
