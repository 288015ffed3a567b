/*
 * Builds a scrolling playlist screen. Start requests the playlist whose ID comes from the scene
 * data and shows a loading animation. When the server hook fires, the retrieved list is turned
 * into video elements. AddVideoElement mixes full-width elements with containers that hold two
 * small elements, and shared fields carry the layout state from one call to the next.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlaylistController : MonoBehaviour, IServerHook
{
	public ScrollRect scroll;
	public Animator loading;
	public Text playlistTitle;
	
	public GameObject prefabVideoElement;
	public GameObject prefabVideoContainer;
	public GameObject prefabVideoElementSmall;
	
	private GameObject[] elements;
	private string playlistID = "no-playlist";
	private int _veContainerCounter = 0;
	/// <summary>
	/// Layout state: _veForceSingle makes the next element full-width, _vePutInContainer means the
	/// current container still has a free slot, and _veContainerCounter counts containers since the
	/// last full-width element.
	/// </summary>
	private bool _veForceSingle = true, _vePutInContainer = false;
	private GameObject _veContainer;

	// Use this for initialization
	public void Start()
	{
		this.playlistID = RootController.GetSceneData();
		string[] p = {this.playlistID};

		// Display Loading
		this.loading.SetBool("Show", true);
		VideoController.s_instance.RetrieveData(VideoController.E_SERVER_COMM.PLAYLIST, this, p);
	}

	public void OnClickGoBack()
	{
		RootController.GoBack();
	}

	/// <summary>
	/// Hook. Called when API comm received. Parses data and builds UI elements with retrieved info
	/// </summary>
	public void OnServerDataRetrieved()
	{
		Debug.Log("Parsing downloaded data...");

		JSONObject data = VideoController.s_instance.GetData(VideoController.E_SERVER_COMM.PLAYLIST);

		this.playlistTitle.text = GameController.textController.GetText("playlist", true);
		// Builds one element per entry; an empty list builds nothing and only hides the loading
		// animation.
		this.elements = new GameObject[data.list.Count];

		for (int i = 0; i < data.list.Count; i++)
		{
			GameObject ve = this.AddVideoElement();

			ve.GetComponent<VideoElement>().Setup(data.list[i]);
			this.elements[i] = ve;

		}

		// Hide Loading
		this.loading.SetBool("Show", false);
	}

	/// <summary>
	/// Adds the video element to container
	/// </summary>
	/// <returns>The video element.</returns>
	private GameObject AddVideoElement()
	{
		if (this._veForceSingle) {
			return this.AddVideoElementSingle();

		} else if (this._vePutInContainer) {
			// Fills the second slot of the open container; a third container in a row forces the
			// next element to be full-width.
			this._vePutInContainer = false;
			GameObject ve2 = Instantiate(this.prefabVideoElementSmall);
			ve2.GetComponent<RectTransform>().SetParent(this._veContainer.GetComponent<RectTransform>());
			ve2.GetComponent<RectTransform>().localScale = Vector3.one;
			ve2.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

			this._veContainerCounter++;
			if (this._veContainerCounter >= 3) this._veForceSingle = true;

			return ve2;

		} else {
			// Gives a two in three chance of a container, but a container is forced right after
			// the first one, so containers come in runs of two or three. For example, after
			// single, container, container (counter 2), a roll of 0 gives a single, and any other
			// roll gives a third container and then a forced single.
			int isContainer = Random.Range(0, 3);
			if (this._veContainerCounter == 1) isContainer = 1;
			if (isContainer == 0) {
				return this.AddVideoElementSingle();

			}else {
				this._veContainer = Instantiate(this.prefabVideoContainer);
				this._veContainer.GetComponent<RectTransform>().SetParent(this.scroll.content);
				this._veContainer.GetComponent<RectTransform>().localScale = Vector3.one;
				this._veContainer.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

				this._vePutInContainer = true;

				GameObject ve = Instantiate(this.prefabVideoElementSmall);
				ve.GetComponent<RectTransform>().SetParent(this._veContainer.GetComponent<RectTransform>());
				ve.GetComponent<RectTransform>().localScale = Vector3.one;
				ve.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

				return ve;
			}
		}
	}

	/// <summary>
	/// Adds a simple video element
	/// </summary>
	/// <returns>The video element single.</returns>
	private GameObject AddVideoElementSingle()
	{
		// A full-width element ends the run of containers.
		this._veForceSingle = false;
		this._veContainerCounter = 0;

		GameObject ve = Instantiate(this.prefabVideoElement);
		ve.GetComponent<RectTransform>().SetParent(this.scroll.content);
		ve.GetComponent<RectTransform>().localScale = Vector3.one;
		ve.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

		return ve;
	}

    public void OnServerDataRetrievedForCache()
    {
    }
}
