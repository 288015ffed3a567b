/*
 * Builds a channel's video list. Start reads the channel id passed with the scene, shows the
 * loading animation and asks VideoController for the data, which arrives through
 * OnServerDataRetrieved. That handler sets the title, requests the channel avatar and creates one
 * VideoElement per item in the scroll content, either as a full-size row or as small items grouped
 * into containers. The downloaded avatar is then handed to every element.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChannelController : MonoBehaviour, IServerHook, IYoutubePreviewLoader
{
    public ScrollRect scroll = null;
    public Animator loading = null;
    public Text channelTitle = null;
    public GameObject prefabVideoElement = null;
    public GameObject prefabVideoContainer = null;
    public GameObject prefabVideoElementSmall = null;

    /// <summary>
    /// Holds each created element so the avatar can be passed to all of them.
    /// </summary>
    private GameObject[] elements;
    private string channelID = "no-channel";

    /// <summary>
    /// Layout state for AddVideoElement: the count of filled containers in the current run, whether
    /// the next small item joins the open container, and whether a single row is forced.
    /// </summary>
    private int _veContainerCounter = 0;
    private bool _vePutInContainer = false;
    private bool _veForceSingle = true;
    private GameObject _veContainer = null;

    public void Start()
    {
        channelID = RootController.GetSceneData();
        string[] queries = new string[] { channelID };

        loading.SetBool("Show", true);
        VideoController.s_instance.RetrieveData(VideoController.E_SERVER_COMM.CHANNEL, this, queries);
    }

    public void OnClickGoBack()
    {
        RootController.GoBack();
    }

    public void OnServerDataRetrieved()
    {
        Debug.Log("Parsing downloaded data...");

        JSONObject jsonObj = VideoController.s_instance.GetData(VideoController.E_SERVER_COMM.CHANNEL);
        channelTitle.text = jsonObj.GetField("title").str;

        VideoController.s_instance.GetAvatar(jsonObj.GetField("userpic").str, channelID, this);

        jsonObj = jsonObj.GetField("items");
        elements = new GameObject[jsonObj.list.Count];

        for (int i = 0; i < jsonObj.list.Count; i++)
        {
            GameObject go = AddVideoElement();
            go.GetComponent<VideoElement>().Setup(jsonObj.list[i]);
            elements[i] = go;
        }
        loading.SetBool("Show", false);
    }

    public void OnAvatarDownload(Sprite sprite)
    {
        for (int i = 0; i < elements.Length; i++)
            elements[i].GetComponent<VideoElement>().OnAvatarDownload(sprite);
    }

    /// <summary>
    /// Picks the next element's layout. One call opens a container with its first small item, and
    /// the next call adds the second and counts the container. After a single row, a roll of 0
    /// yields another single row. After one container, a second is always opened. After three, a
    /// single row is forced. For example, rolls 1, any, 2 give: single, A, A, B, B, C, C, single.
    /// </summary>
    private GameObject AddVideoElement()
    {
        if (_veForceSingle)
            return AddVideoElementSingle();
        
        if (_vePutInContainer)
        {
            _vePutInContainer = false;
            GameObject go = GameObject.Instantiate(prefabVideoElementSmall);
            go.GetComponent<RectTransform>().SetParent(_veContainer.GetComponent<RectTransform>());
            go.GetComponent<RectTransform>().localScale = Vector3.one;
            go.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

            _veContainerCounter++;
            if (_veContainerCounter >= 3)
                _veForceSingle = true;
        
            return go;
        }

        // The upper bound is exclusive, so the roll is 0, 1 or 2.
        int value = UnityEngine.Random.Range(0, 3);

        if (_veContainerCounter == 1)
            value = 1;

        if (value == 0)
        return AddVideoElementSingle();

        _veContainer = GameObject.Instantiate(prefabVideoContainer);
        _veContainer.GetComponent<RectTransform>().SetParent(scroll.content);
        _veContainer.GetComponent<RectTransform>().localScale = Vector3.one;
        _veContainer.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        _vePutInContainer = true;

        GameObject go2 = GameObject.Instantiate(prefabVideoElementSmall);
        go2.GetComponent<RectTransform>().SetParent(_veContainer.GetComponent<RectTransform>());
        go2.GetComponent<RectTransform>().localScale = Vector3.one;
        go2.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        return go2;
    }

    /// <summary>
    /// Resets the run, so the next call rolls again with no containers counted.
    /// </summary>
    private GameObject AddVideoElementSingle()
    {
        _veForceSingle = false;
        _veContainerCounter = 0;

        GameObject go = GameObject.Instantiate(prefabVideoElement);
        go.GetComponent<RectTransform>().SetParent(scroll.content);
        go.GetComponent<RectTransform>().localScale = Vector3.one;
        go.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        return go;
    }

    public void OnThumbnailDownload(Sprite sprite)

    {
    }

    public void SetTitleAndDuration(string title, string duration)
    {
    }

    public void SetTitleAndNumberOfVideos(string title, string number)
    {
    }

    public void OnServerDataRetrievedForCache()
    {
    }
}
