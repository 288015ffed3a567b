/*
 * Configuration set in the editor for the video player: its prefab, the base canvas sorting order,
 * the YouTube key and quality, the seek bar colour and optional control sprites.
 */
using UnityEngine;

public class BelvanorVideoPlayerDatabase : ScriptableObject
{
    [Header("Player Settings Settings")]
    public bool DEBUG_MODE = true;
    [Header("Video Settings")]
    public GameObject videoPlayer;
    public int SORTING_ORDER = 999;

    public string youtubeAPIKey = "YOUR_YOUTUBE_API_KEY";
    public int quality = 360;
    public Color seekBarColor = Color.red;

    [Header("Media Player Graphics")]
    public Texture2D splashTexture;
	public Sprite play;
	public Sprite pause;
	public Sprite close;
    public Sprite seekHandle;
}
