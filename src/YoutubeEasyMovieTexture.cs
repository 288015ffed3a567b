/*
 * On Start, asks YoutubeVideo for a source for the configured id or URL, then loads and plays it
 * on the MediaPlayerCtrl attached to the same object.
 */
using UnityEngine;

public class YoutubeEasyMovieTexture : MonoBehaviour
{
    public string youtubeVideoIdOrUrl;
    public bool playLowQualityAudioInBackground;

    private void Start()
    {
        LoadYoutubeInTexture();
    }

    public void LoadYoutubeInTexture()
    {
        MediaPlayerCtrl mediaPlayer = GetComponent<MediaPlayerCtrl>();
        mediaPlayer.Load(YoutubeVideo.Instance.RequestVideo(youtubeVideoIdOrUrl, 360));
        mediaPlayer.Play();
    }
}
