/*
 * Drives one tile in a list of videos, channels or playlists. Setup reads a JSON record, picks the
 * element type and sets labels and graphics for it, then fills title and images from the record or
 * asks VideoController for a preview; downloads report back through OnThumbnailDownload and
 * OnAvatarDownload. OnClick plays the video or opens the channel or playlist scene. A hold on the
 * delete button is timed between OnPointerDownDelete and OnPointerUpDelete, shown by Update on a
 * fill spinner, and ends in DeleteElement when long enough.
 */
using UnityEngine;
using UnityEngine.UI;

public class VideoElement : MonoBehaviour, IYoutubePreviewLoader
{
    public enum ELEMENT_TYPE
    {
        VIDEO,
        CHANNEL,
        PLAYLIST
    }
    /// <summary>
    /// Seconds the delete button must be held, and the time the spinner takes to fill.
    /// </summary>
    const float DELETE_SPINNER_TIME = 3f;

    public string youtubeID;
    public string userID = string.Empty;
    public ELEMENT_TYPE elementType;
    public Image thumb;
    public Image avatar;
    public Text description;
    public Text typeName;
    public GameObject durationGraphic;
    public GameObject itemsGraphic;
    public GameObject deleteButton;
    public GameObject owls;

    /// <summary>
    /// Hold state shared by the pointer handlers and Update.
    /// </summary>
    bool isDeleting = false;
    float deleteStartTime = -100f;
    public Image deleteSpinner;
    public Animator deleteMessage;

    public void Setup(JSONObject jsonData)
    {
        // youtube_id is read without a check; the type stays VIDEO when the record has no type
        // field.
        youtubeID = jsonData.GetField("youtube_id").str;

        elementType = ELEMENT_TYPE.VIDEO;

        if (jsonData.HasField("type"))
        {
            elementType = GetElementType ( jsonData.GetField("type").str );
        }

        // The delete button is hidden first and shown again below only for records with a user_id
        // other than "1".
        if (deleteButton)
        {
            deleteButton.SetActive(false);
        }

        // Each type hides the graphic it does not use: videos hide the item count, while channels
        // and playlists hide the duration and show a "- videos" placeholder.
        switch (elementType)
        {
            case ELEMENT_TYPE.VIDEO:
                typeName.text = GameController.textController.GetText("video", true);
                itemsGraphic.SetActive(false);
                break;
            case ELEMENT_TYPE.CHANNEL:
                typeName.text = GameController.textController.GetText("channel", true);
                durationGraphic.SetActive(false);
                itemsGraphic.GetComponentInChildren<Text>().text = "- videos";
                break;
            case ELEMENT_TYPE.PLAYLIST:
                typeName.text = GameController.textController.GetText("playlist", true);
                durationGraphic.SetActive(false);
                itemsGraphic.GetComponentInChildren<Text>().text = "- videos";
                break;
        }

        // A user_id other than "1" is kept for deletion, shows the delete button and hides the
        // owls; any other record shows the owls.
        if (jsonData.HasField("user_id") && jsonData.GetField("user_id").str != "1")
        {
            userID = jsonData.GetField("user_id").str;

            if (deleteButton)
            {
                deleteButton.SetActive(true);
            }

            owls.SetActive(false);
        }
        else
        {
            owls.SetActive(true);
        }

        // Images are reset to white so sprites assigned later show untinted.
        thumb.color = Color.white;
        avatar.color = Color.white;

        // With title, thumb and userImg plus duration or count, the preview is built from this
        // data. Otherwise GetPreview fetches it for the element's type.
        if (jsonData.HasField("title") && jsonData.HasField("thumb") && jsonData.HasField("userImg")) {
            if (jsonData.HasField("duration") || jsonData.HasField("count")) {
                // Regex.Unescape turns escape sequences in the title into the characters they
                // stand for.
                string title = System.Text.RegularExpressions.Regex.Unescape (jsonData.GetField ("title").str);

                // duration wins when both fields exist; count is a JSON number, so 12 becomes "12
                // videos".
                if (jsonData.HasField ("duration")) {
                    SetTitleAndDuration (title, jsonData.GetField ("duration").str);
                } else if (jsonData.HasField ("count")) {
                    SetTitleAndNumberOfVideos (title, jsonData.GetField ("count").n.ToString ());
                }
                // The thumbnail URL is requested with mqdefault in place of maxresdefault.
                string thumbnailUrl = jsonData.GetField("thumb").str.Replace("maxresdefault", "mqdefault");

                VideoController.s_instance.GetThumbnail(thumbnailUrl, this);

                string urlUserAvatar = jsonData.GetField("userImg").str;
                // channelId is the avatar cache key, so tiles from the same channel share one
                // download.
                string key = jsonData.GetField("channelId").str;

                // No download queued for the key starts one, a queued but unfinished one adds this
                // tile as a waiter, and a finished one applies the cached sprite at once.
                if (!VideoController.s_instance.IsAvatarOnQueue (key)) {
                    VideoController.s_instance.GetAvatar (urlUserAvatar, key, this);
                } else if (!VideoController.s_instance.IsAvatarDownloaded (key)) {
                    VideoController.s_instance.AddAvatarWaiting (key, this);
                } else {
                    OnAvatarDownload (VideoController.s_instance.GetCachedAvatar (key));
                }

            } else {
                // The type goes in lower case, so CHANNEL becomes "channel", the same strings
                // GetElementType accepts.
                StartCoroutine (VideoController.s_instance.GetPreview(jsonData.GetField ("youtube_id").str, elementType.ToString().ToLower(), this));


            }
        } else {
            StartCoroutine (VideoController.s_instance.GetPreview(jsonData.GetField ("youtube_id").str, elementType.ToString().ToLower(), this));

        }    
    }

    /// <summary>
    /// Titles over 75 characters are cut to 75 plus "...", so an 80-character title shows as 78.
    /// The first child Text named Title gets the title after its TextTranslator is disabled; an
    /// empty duration hides the duration graphic instead of showing a blank label.
    /// </summary>
    public void SetTitleAndDuration(string title, string duration)
    {
        if (title.Length > 75)
        {
            title = title.Substring(0, 75) + "...";
        }

        description.text = title;

        Text[] texts = transform.GetComponentsInChildren<Text>();

        foreach (Text text in texts)
        {
            if ( text.transform.name == "Title" )
            {
                text.GetComponent<TextTranslator>().enabled = false;
                text.text = description.text;
                break;
            }
        }

        if (!string.IsNullOrEmpty(duration))
        {
            durationGraphic.GetComponentInChildren<Text>().text = duration;
        }
        else
        {
            durationGraphic.SetActive(false);
        }
    }

    /// <summary>
    /// Same truncation, but with no break every child named Title gets the title and every child
    /// named Text gets the count plus " videos".
    /// </summary>
    public void SetTitleAndNumberOfVideos(string title, string number)
    {
        if (title.Length > 75)
        {
            title = title.Substring(0, 75) + "...";
        }

        description.text = title;

        Text[] texts = transform.GetComponentsInChildren<Text>();

        foreach (Text text in texts)
        {
            if ( text.transform.name == "Title")
            {
                text.GetComponent<TextTranslator>().enabled = false;
                text.text = description.text;
            }
            else if ( text.transform.name == "Text")
            {
                text.text = number + " videos";
            }
        }
    }

    public void OnClick()
    {
        switch (elementType)
        {
            case ELEMENT_TYPE.VIDEO:
                // For videos the view is reported and the loading overlay is shown around
                // LoadMovie, then hidden as soon as that call returns; channels and playlists open
                // their scene with the element's id.
                StartCoroutine(VideoController.s_instance.SendVideoView(youtubeID));
                VideoWaiterController.s_instance.ShowLoading(true);
                System.Action endVideoCallback = null;
               
                // The main menu, when present, is told when the video starts and called back when it ends.
                if (MainMenuController.s_instance != null)
                {
                    endVideoCallback = MainMenuController.s_instance.Callback_FinishBelvanorVideo;
                    MainMenuController.s_instance.OnStartBelvanorVideo();
                }
                BelvanorVideoPlayer.LoadMovie(youtubeID, BelvanorVideoPlayer.VIDEO_TYPE.YOUTUBE, endVideoCallback);
                VideoWaiterController.s_instance.ShowLoading(false);
                break;
            case ELEMENT_TYPE.CHANNEL:
                RootController.GoToScene("Channel", youtubeID);
                break;
            case ELEMENT_TYPE.PLAYLIST:
                RootController.GoToScene("Playlist", youtubeID);
                break;
        }
    }

    /// <summary>
    /// Marks all cached VideoController data dirty, sends a REMOVE request with the id and user id
    /// as the first two parameters, drops the video from the current profile and lets the main menu
    /// remove this tile.
    /// </summary>
    public void DeleteElement()
    {
        string[] param = new string[3];

        param[0] = youtubeID;
        param[1] = userID;

        VideoController.s_instance.SetCacheDataDirty(VideoController.E_SERVER_COMM.ALL);

        VideoController.s_instance.RetrieveData(VideoController.E_SERVER_COMM.REMOVE, null, param);

        ProfilesController.RemoveVideo(ProfilesController.CURRENT_PROFILE, youtubeID);

        if (MainMenuController.s_instance != null)
        {
            MainMenuController.s_instance.DeleteVideo(youtubeID, gameObject);
        }
    }

    /// <summary>
    /// Start of a hold; Update fills the spinner from this time.
    /// </summary>
    public void OnPointerDownDelete()
    {
        isDeleting = true;
        deleteStartTime = Time.time;
    }

    public void OnPointerUpDelete()
    {
        isDeleting = false;

        float deletingTime = Time.time - deleteStartTime;

        // A hold of at least 3 seconds deletes; a shorter one, such as 1.2 seconds, fires the Show
        // trigger on deleteMessage instead.
        if ( deletingTime >= DELETE_SPINNER_TIME )
        {
            DeleteElement();
        }
        else
        {
            deleteMessage.SetTrigger("Show");
        }
    }

    public void OnThumbnailDownload (Sprite sprite)
    {
        // this != null uses Unity's overloaded equality, so a download that finishes after the
        // tile is destroyed is ignored.
        if (this != null && thumb != null)
        {
            thumb.sprite = sprite;
        }
    }

    public void OnAvatarDownload (Sprite sprite)
    {
        if (this != null && avatar != null)
        {
            avatar.sprite = sprite;
        }
    }

    /// <summary>
    /// Maps the lower-case type strings; anything else, null included, falls back to VIDEO.
    /// </summary>
    public static ELEMENT_TYPE GetElementType(string type)
    {
        switch (type)
        {
            case "video":
                return ELEMENT_TYPE.VIDEO;
            case "channel":
                return ELEMENT_TYPE.CHANNEL;
            case "playlist":
                return ELEMENT_TYPE.PLAYLIST;
        }

        return ELEMENT_TYPE.VIDEO;
    }

    /// <summary>
    /// Copies another tile's shown state: ids, sprites, texts and which graphics and buttons are
    /// active. The title is found by path under the mask, its TextTranslator disabled before the
    /// text is copied.
    /// </summary>
    public void Copy(VideoElement original)
    {
        youtubeID = original.youtubeID;
        userID = original.userID;
        thumb.sprite = original.thumb.sprite;
        avatar.sprite = original.avatar.sprite;
        thumb.color = Color.white;
        avatar.color = Color.white;
        description.text = original.description.text;
        typeName.text = original.typeName.text;
        durationGraphic.GetComponentInChildren<Text>().text = original.durationGraphic.GetComponentInChildren<Text>().text;
        durationGraphic.SetActive(original.durationGraphic.activeSelf);
        itemsGraphic.GetComponentInChildren<Text>().text = original.itemsGraphic.GetComponentInChildren<Text>().text;
        itemsGraphic.SetActive(original.itemsGraphic.activeSelf);
        deleteButton.SetActive(original.deleteButton.activeSelf);
        owls.SetActive(original.owls.activeSelf);
        transform.Find("Mask/Thumbnail/Information/Title").GetComponent<TextTranslator>().enabled = false;
        transform.Find("Mask/Thumbnail/Information/Title").GetComponent<Text>().text = original.transform.Find("Mask/Thumbnail/Information/Title").GetComponent<Text>().text;
    }

    public void Update()
    {
        if (isDeleting)
        {
            float deletingTime = Time.time - deleteStartTime;

            // Fill is held time over 3 seconds, clamped to 0..1: a 1.5-second hold gives 0.5, a
            // 4-second hold stays at 1.
            deleteSpinner.fillAmount = Mathf.Clamp01(deletingTime / DELETE_SPINNER_TIME);
        }
        else
        {
            // The spinner empties as soon as the hold ends.
            deleteSpinner.fillAmount = 0f;
        }
    }
}
