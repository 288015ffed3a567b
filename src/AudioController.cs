/*
 * Plays music, voice lines and pooled sound effects through assigned AudioSources, loading clips
 * by name through GameController.resourceController. It registers itself on GameController in
 * Awake so other code reaches it statically. Every play call first reapplies the stored master
 * volume from GameController.dataController, so a volume change takes effect on the next thing
 * played.
 */
using UnityEngine;

public class AudioController : MonoBehaviour {
    private const float SOUND_EFFECTS_MAX_VOLUME = 0.4f;
    public AudioSource musicAudioSource;
    public AudioSource voiceAudioSource;
    public AudioSource[] soundAudioSource;
    /// <summary>
    /// Next slot in soundAudioSource. It cycles round-robin, so up to Length effects overlap before
    /// the oldest slot is reused and cut off.
    /// </summary>
    int soundAudioSourceIndex;

    public void Awake()
    {
        GameController.audioController = this;
    }

    public void PlayMusic(string musicName)
    {
        updateVolume();

        AudioClip musicClip = GameController.resourceController.GetMusicAsset(musicName);

        musicAudioSource.clip = musicClip;
        musicAudioSource.Play();
    }

    public void StopMusic() {
        musicAudioSource.Stop();
        musicAudioSource.clip = null;
    }

    public void PlaySound(string soundName)
    {
        updateVolume();

        AudioClip soundClip = GameController.resourceController.GetSoundAsset(soundName);

        soundAudioSource[soundAudioSourceIndex].clip = soundClip;
        soundAudioSource[soundAudioSourceIndex].Play();
        
        // Wraps after the last source; with 3 sources the index runs 0, 1, 2, 0.
        soundAudioSourceIndex++;
        
        if (soundAudioSourceIndex >= soundAudioSource.Length){
            soundAudioSourceIndex=0;
        }
    }
    
    public void PlaySoundLocalized(string soundName)
    {
        updateVolume();
        
        // Localized effects load from a per-language folder named by the current language prefix.
        string languagePrefix = TextController.GetLanguagePrefix(GameController.dataController.GetLanguage());
        
        AudioClip soundClip = GameController.resourceController.GetSoundAssetLocalized(soundName,languagePrefix);
        
        soundAudioSource[soundAudioSourceIndex].clip = soundClip;
        soundAudioSource[soundAudioSourceIndex].Play();
        
        soundAudioSourceIndex++;
        
        if (soundAudioSourceIndex >= soundAudioSource.Length){
            soundAudioSourceIndex=0;
        }
    }
    
    public void PlayVoice(string voiceName) {
        updateVolume();
        
        string languagePrefix = TextController.GetLanguagePrefix(GameController.dataController.GetLanguage());
        AudioClip voiceClip = GameController.resourceController.GetVoiceAsset(voiceName, languagePrefix);

        // Delegates to the clip overload, which applies the volume again before playing.
        PlayVoice(voiceClip);
    }

    public void PlayVoice(AudioClip voiceClip) {
        updateVolume();

        voiceAudioSource.clip = voiceClip;
        voiceAudioSource.Play();
    }

    public void StopVoice() {
        voiceAudioSource.Stop();
        voiceAudioSource.clip = null;
    }

    /// <summary>
    /// Music and voice take the master volume directly, while effects are scaled into 0 to 0.4; for
    /// example, master 0.5 gives 0.2. Mathf.Lerp clamps the master value to 0..1.
    /// </summary>
    void updateVolume() {
        float masterVolume = GameController.dataController.GetVolume();

        voiceAudioSource.volume = masterVolume;
        musicAudioSource.volume = masterVolume;

        for (int i = 0; i < soundAudioSource.Length; i++) {
            float volume = Mathf.Lerp(0f, SOUND_EFFECTS_MAX_VOLUME, masterVolume);
            soundAudioSource[i].volume = volume;
        }
    }
}
