/*
 * Plays a video in a singleton overlay built from a prefab named by a BelvanorVideoPlayerDatabase
 * asset in Resources. LoadMovie creates the overlay on first use and resolves a YouTube id through
 * YoutubeVideo or passes a local stream path through, then loads and plays it via MediaPlayerCtrl.
 * While the player reports PLAYING, Update fits the screen to the video, shows or hides the
 * controls after touches or clicks, sets up the seek slider and feeds it the position. When the
 * video ends, Exit runs the stored callback, unloads the media and hides the overlay.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

/*
 * Video Player
 * Video Player able to play YouTube videos
 * */
public class BelvanorVideoPlayer : MonoBehaviour
{
    public enum VIDEO_TYPE
    {
        UNDEFINED,
        LOCAL_STREAM,
        YOUTUBE
    }

    /// <summary>
    /// Set by RequireInstance and cleared in OnDestroy, so the next call after destruction builds a
    /// new player.
    /// </summary>
    public static BelvanorVideoPlayer Instance;

    // Data Load
    private const string DATABASE_PATH = "BelvanorVideoPlayerDatabase";
    private BelvanorVideoPlayerDatabase database;

	// MediaPlayer
	private MediaPlayerCtrl mediaPlayer; 
    public RectTransform videoScreen;

    // Inner Elements
    public CanvasGroup videoControlsPanel;
    private BelvanorVideoSlider videoSlider;
    private float currentScale;
    private System.Action callback;

    private Sprite spritePlay;
    private Sprite spritePause;
    private Image buttonPlayPause;

    // Console
    private Text consoleText;
    private List<string> consoleLog = new List<string>();

    // States
    private bool playing = false;
    /// <summary>
    /// Tells the slider which video it belongs to: a YouTube id or the local stream path. A change
    /// of value makes the slider be set up again.
    /// </summary>
    private string currentVideo = string.Empty;
    /// <summary>
    /// Starts far in the past, so the controls count as idle until a touch or click is seen.
    /// </summary>
    private float lastInteractionTime = -100f;
    private const float MAX_HEIGHT = 10f;
    private const float KEEP_CONTROLS_ONSCREEN_TIME = 3f;
    /// <summary>
    /// Request template where {0} is the API key and {1} the video id. The response supplies the
    /// duration when the media player reports none.
    /// </summary>
    private const string VIDEO_DATA_URL = "https://www.googleapis.com/youtube/v3/videos?key={0}&part=contentDetails,statistics&id={1}";

    /// <summary>
    /// Builds the player on first use. It instantiates the prefab from the database asset, caches
    /// the child media player and slider, wires the end and error events and skins the controls
    /// from the asset.
    /// </summary>
    private static void RequireInstance()
    {
        if (Instance != null)
            return;

        BelvanorVideoPlayerDatabase dataFile = Resources.Load<BelvanorVideoPlayerDatabase>(DATABASE_PATH);
        GameObject prefab = Instantiate(dataFile.videoPlayer);
        Instance = prefab.GetComponent<BelvanorVideoPlayer>();
        Instance.database = dataFile;
        Instance.mediaPlayer = prefab.GetComponentInChildren<MediaPlayerCtrl>();
        Instance.videoSlider = prefab.GetComponentInChildren<BelvanorVideoSlider>();

        // Setup events
        Instance.mediaPlayer.OnEnd -= Instance.OnVideoEnd;
        Instance.mediaPlayer.OnEnd += Instance.OnVideoEnd;

        Instance.mediaPlayer.OnVideoError -= Instance.OnVideoError;
        Instance.mediaPlayer.OnVideoError += Instance.OnVideoError;

        // Init console, hidden unless debug mode is active
        Instance.consoleLog = new List<string>();
        // Requires the prefab to contain a Console/Text child. The Console object is then hidden
        // unless DEBUG_MODE is set.
        Instance.consoleText = Instance.transform.Find("Console/Text").GetComponent<Text>();
        if (!dataFile.DEBUG_MODE)
            Instance.transform.Find("Console").gameObject.SetActive(false);

        // Setup Splash screen
        Instance.SetSplash();
        
        // Setup control skins
        if (dataFile.close != null)
        {
            Image closeImage = Instance.transform.Find("Controls/Panel/Close").GetComponent<Image>();
            closeImage.sprite = dataFile.close;
        }

        // The play/pause image and both sprites are cached only when the asset supplies both
        // sprites; Play and Pause swap between them.
        if (dataFile.play != null && dataFile.pause != null)
        {
            Image playImage = Instance.transform.Find("Controls/Panel/PlayPause").GetComponent<Image>();
            Instance.buttonPlayPause = playImage;
            Instance.spritePlay = dataFile.play;
            Instance.spritePause = dataFile.pause;
        }

        if (dataFile.seekHandle != null)
        {
            Image handleImage = Instance.transform.Find("Controls/Panel/Slider/Slider/HandleSlideArea/Handle").GetComponent<Image>();
            handleImage.sprite = dataFile.seekHandle;
        }
        Image fillImage = Instance.transform.Find("Controls/Panel/Slider/Slider/FillArea/Fill").GetComponent<Image>();
        fillImage.color = dataFile.seekBarColor;

        // Setup canvas sorting for all elements
        int counter = dataFile.SORTING_ORDER;
        // Canvases get consecutive sorting orders counting up from SORTING_ORDER in the order
        // returned, so later canvases draw above earlier ones. For example, three canvases with
        // the default get 999, 1000 and 1001.
        var canvases = prefab.GetComponentsInChildren<Canvas>();
        foreach (Canvas canvas in canvases)
        {
            canvas.sortingOrder = counter++;
        }
    }

    void OnDestroy()
    {
        Instance = null;
    }

    void Update()
    {
        if (mediaPlayer == null)
            return;

        MediaPlayerCtrl.MEDIAPLAYER_STATE state = mediaPlayer.GetCurrentState();
        ConsoleLog("state: " + state.ToString());

        switch (state)
        {
            // The slider counts as set up for currentVideo only after SetupControls finishes, so
            // the IsSetup check below keeps returning false until then.
            case MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING:
                
                // Handle player size changes
                UpdatePlayerSize();
                
                // Check for touch interactions to activate/hide menu controls
				if (Input.touchCount > 0 || Input.GetMouseButtonDown(0))
					lastInteractionTime = Time.time;
					
                // Automatically hide controls
                if (lastInteractionTime + KEEP_CONTROLS_ONSCREEN_TIME < Time.time)
                {
                    // Alpha 0.5 is the visible/hidden threshold, so ActivateControls runs only on
                    // a change. For example, with the last touch at 10 s, the panel is hidden at
                    // 13.1 s and the next touch shows it again.
                    if (videoControlsPanel.alpha > 0.5f)
                        ActivateControls(false);
                }
                // Show controls again naturally
                else if (videoControlsPanel.alpha < 0.5f)
                    ActivateControls(true);

                // Setup controls if not done so yet
                if (!videoSlider.IsSetup(currentVideo))
                    StartCoroutine(SetupControls(currentVideo));

                // Update status
                videoSlider.UpdateStatus(currentVideo, mediaPlayer.GetSeekPosition());
                break;

            default: 
                break;
        }

    }

    /// <summary>
    /// For YOUTUBE, movie is an id that is resolved at the configured quality. For LOCAL_STREAM, it
    /// is a direct path. UNDEFINED logs an error and loads the literal 'unknown'. The overlay is
    /// activated and the callback stored before loading.
    /// </summary>
    public static void LoadMovie(string movie, VIDEO_TYPE videoType, System.Action callback = null)
    {
        RequireInstance();
        Instance.SetSplash();
        Instance.UpdatePlayerSize();
        Instance.callback = callback;
        Instance.gameObject.SetActive(true);

        string loadMovie = "unknown";
        switch (videoType)
        {
            case VIDEO_TYPE.YOUTUBE: 
				Instance.currentVideo = movie;
                loadMovie = YoutubeVideo.Instance.RequestVideo(Instance.currentVideo, Instance.database.quality); break;
            case VIDEO_TYPE.LOCAL_STREAM: 
                loadMovie = movie;
                Instance.currentVideo = movie;
                break;
            default: Debug.LogErrorFormat("ERROR: Unknown video type '{0}' from path '{1}'", videoType.ToString(), movie); break;
        }

		Instance.mediaPlayer.Load(loadMovie);

        Instance.lastInteractionTime = -100f;
        Instance.ActivateControls(false);
        Instance.Play();
    }

    public void Play()
    {
        RequireInstance();
        buttonPlayPause.sprite = spritePause;

        mediaPlayer.Play();
        playing = true;
    }

    /// <summary>
    /// Runs the LoadMovie callback before stopping. The callback is not cleared, so a later Stop
    /// invokes it again.
    /// </summary>
    public void Stop()
    {
        RequireInstance();

        if (callback != null)
            callback();
        mediaPlayer.Stop();
    }

    public void Pause()
    {
        RequireInstance();
        buttonPlayPause.sprite = spritePlay;

        mediaPlayer.Pause();
    }

    public void TogglePlayPause()
    {
        if (mediaPlayer.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.PAUSED)
            Play();
        else
            Pause();
    }

    public void Exit()
    {
        RequireInstance();
        Stop();
        mediaPlayer.UnLoad();
        this.gameObject.SetActive(false);
        playing = false;
    }

    public void Seek(float seek)
    {
        RequireInstance();
        // The value is truncated to an int before seeking, for example 12.7 becomes 12, in the
        // same units GetSeekPosition feeds the slider.
        mediaPlayer.SeekTo((int)seek);
    }

    public static void ConsoleLog(string text)
    {
        if (Instance == null)
            return;

        if (!Instance.database.DEBUG_MODE)
            return;

        Instance.consoleLog.Add(text);

        while (Instance.consoleLog.Count > 10)
            Instance.consoleLog.RemoveAt(0);

        string logText = string.Empty;
        for (int i = 0; i < Instance.consoleLog.Count; i++)
            logText += "\n" + Instance.consoleLog[i];

        Instance.consoleText.text = logText + "\n" + "> ...";
    }

    public bool isPlaying()
    {
        return playing;
    }

    private void UpdatePlayerSize()
    {
        // Update video dimensions based on the movie size related to the game screen

		Vector2 videoDimension = new Vector2(mediaPlayer.GetVideoWidth (), mediaPlayer.GetVideoHeight ());
		// The screen is treated as 1200 units tall, with width scaled by aspect ratio. For
		// example, 1920x1080 gives about 2133x1200.
		Vector2 screenDimension = new Vector2(Screen.width / (float)Screen.height * 1200, 1200);

		if (videoDimension.x <= 0 || videoDimension.y <= 0)
			return;

		// Uses the smaller scale so the whole video fits. A 640x360 video gets 3.33 and fills
		// 2133x1200. A 480x360 video gets min(4.44, 3.33) = 3.33, giving 1600x1200.
		float ratio = Mathf.Min (screenDimension.x / videoDimension.x, screenDimension.y / videoDimension.y);
		videoScreen.sizeDelta = new Vector2 (videoDimension.x * ratio, videoDimension.y * ratio);
    }

    /// <summary>
    /// Gets the slider range. It uses the media player's duration when that is above 0.01;
    /// otherwise it queries the YouTube Data API with the configured key and reads
    /// contentDetails.duration of the first item.
    /// </summary>
    IEnumerator SetupControls(string videoID)
    {   
        float duration = mediaPlayer.GetDuration();
        if (duration <= 0.01f)
        {
            string requestURL = string.Format(VIDEO_DATA_URL, database.youtubeAPIKey, videoID);
			WWW www = new WWW(requestURL);
            yield return www;

			SimpleJSON.JSONNode youtubeNewReturn = SimpleJSON.JSON.Parse(www.text);

            SimpleJSON.JSONNode data = SimpleJSON.JSON.Parse(youtubeNewReturn["items"][0].ToString());
            duration = float.Parse((string)data["contentDetails"]["duration"]);
        }

        videoSlider.Setup(currentVideo, duration); 
    }

    private void ActivateControls(bool visible)
    {
        if (visible == true)
        {
            videoControlsPanel.alpha = 1;
            videoControlsPanel.blocksRaycasts = true;
            videoControlsPanel.interactable = true;
        }
        else
        {
            videoControlsPanel.alpha = 0;
            videoControlsPanel.blocksRaycasts = false;
            videoControlsPanel.interactable = false;
        }
    }

    private void SetSplash()
    {
        if (database.splashTexture != null)
            mediaPlayer.GetComponentInChildren<RawImage>().texture = database.splashTexture;
    }

    private void OnVideoError(MediaPlayerCtrl.MEDIAPLAYER_ERROR code, MediaPlayerCtrl.MEDIAPLAYER_ERROR extra)
    {
        Debug.LogErrorFormat("{0} - EXTRA: {1}", code.ToString(), extra.ToString());
    }

    private void OnVideoEnd()
    {
        Exit();
    }
}
