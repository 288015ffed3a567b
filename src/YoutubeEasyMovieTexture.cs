using UnityEngine;

public class YoutubeEasyMovieTexture : MonoBehaviour
{
    public string youtubeVideoIdOrUrl;
    public bool playLowQualityAudioInBackground;

    /// <summary>
    /// Calls LoadYoutubeInTexture once, when the component starts.
    /// </summary>
    private void Start()
    {
        LoadYoutubeInTexture();
    }

    public void LoadYoutubeInTexture()
    {
    }
}
