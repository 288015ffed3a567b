// Working replacement for the YoutubeVideo script: turns a video id or link into its stream URL on the video host.
using UnityEngine;

public class YoutubeVideo : MonoBehaviour
{
    public static YoutubeVideo Instance;

    private void Awake()
    {
        Instance = this;
    }

    public string RequestVideo(string idOrUrl, int quality)
    {
        string id = idOrUrl;
        foreach (string mark in new[] { "v=", "youtu.be/" })
        {
            int i = id.IndexOf(mark, System.StringComparison.Ordinal);
            if (i >= 0)
            {
                id = id.Substring(i + mark.Length);
                id = id.Substring(0, System.Math.Min(11, id.Length));
            }
        }
        return "http://video-host.example/stream/" + id;
    }
}
