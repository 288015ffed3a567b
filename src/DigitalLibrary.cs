/*
 * Builds a shelf screen of books and apps from JSON, opened and closed through a toggle icon. On
 * Start it prefers the cached server JSON. For each section it falls back to the bundled resource
 * JSON while any of that section's images is still missing on disk. It then creates one prefab
 * element per entry. Cover images are stored under the persistent data path as a PNG plus a .conf
 * file holding the image size; SaveImage writes these and GetImage reads them back. Once the
 * shelves are built it fetches fresh JSON from the server, caches it and downloads missing images
 * for later launches, leaving the shelves already shown unchanged.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine.UI;

public class DigitalLibrary : MonoBehaviour
{
	/// <summary>
	/// Set in Awake to the most recently awakened instance.
	/// </summary>
	public static DigitalLibrary s_instance;

	private const string DIGITALLIBRARY_SERVER_URL = "http://admin.example/api/biblio";
	private const string DIGITALLIBRARY_DEFAULT_DATA = "DigitalLibrary/digitallibrary";
	private const string KEY_DIGITALLIBRARY_JSONDATA = "digitallibrary-jsondata-key";
	private const string PATH_ASSETSDATABASE_RESOURCES = "Assets/DigitalLibrary/Resources/DigitalLibrary/";
	/// <summary>
	/// Not const because Awake fills the placeholder with the persistent data path; every image
	/// path built later depends on Awake having run first.
	/// </summary>
	private static string DIGITALLIBRARY_IMAGE_PATH = "{0}/DigitalLibrary/";


	#region Delegates

	public delegate void Delegate_OnCloseDL ();
	/// <summary>
	/// Fired by HideShelve after the shelves are hidden; null until a method is added.
	/// </summary>
	private Delegate_OnCloseDL onCloseDL;
	public delegate void Delegate_OnOpenDL ();
	/// <summary>
	/// Fired by ShowShelve after the shelves are shown.
	/// </summary>
	private Delegate_OnOpenDL onOpenDL;
	#endregion



	public enum DIGITAL_LIBRARY_ORDER
	{
		BOOKS_THEN_APPS, APPS_THEN_BOOKS
	}

	/// <summary>
	/// One book or app entry. image holds only the file name taken from the JSON image URL, and
	/// sprite is that image loaded from disk or resources, or null when neither has it.
	/// </summary>
	public class DataInfo
	{
		public string name;
		public string link_ios;
		public string link_android;
		public Sprite sprite;
		public string image;
		/// <summary>
		/// False only when the entry's published field is the string "0".
		/// </summary>
		public bool available;
	}

	public GameObject shelveElementPrefab;
	public GameObject shelfEmpty;
	/// <summary>
	/// When true, Start disables the icon canvas, and ShowIcon and HideIcon do nothing.
	/// </summary>
	public bool hideDigitalLibraryButton = false;

	[Header("Book Shelfs")]
	public RectTransform shelf1;
	public RectTransform shelf2;
	public RectTransform shelf3;
	public RectTransform shelfApps;
	public DIGITAL_LIBRARY_ORDER order = DIGITAL_LIBRARY_ORDER.BOOKS_THEN_APPS;

	private GameObject iconCanvas;
	private GameObject shelvesCanvas;
	private GameObject icon;

	/// <summary>
	/// Keyed by entry name; Dictionary.Add throws if two entries in a section share a name.
	/// </summary>
	private Dictionary<string, DataInfo> books;
	private Dictionary<string, DataInfo> apps;

	public void Awake ()
	{
		s_instance = this;
		// Once formatted the string has no placeholder left, so a later Awake leaves it unchanged.
		DIGITALLIBRARY_IMAGE_PATH = string.Format (DIGITALLIBRARY_IMAGE_PATH, Application.persistentDataPath);
	}


	public void Start ()
	{
		// The children IconCanvas, ShelvesCanvas and IconCanvas/Icon must exist, or the
		// .gameObject access throws.
		iconCanvas = transform.Find ("IconCanvas").gameObject;
		shelvesCanvas = transform.Find ("ShelvesCanvas").gameObject;
		icon = transform.Find ("IconCanvas/Icon").gameObject;
		books = new Dictionary<string, DataInfo> ();
		apps = new Dictionary<string, DataInfo> ();

		if (hideDigitalLibraryButton) {
			iconCanvas.SetActive (false);
		}
		shelvesCanvas.SetActive (false);
		CreateShelveElements ();
	}

	public void AddOnOpenDL (Delegate_OnOpenDL method)
	{
		// Removing first keeps a method from being registered twice, so it runs once per event;
		// removing a method that is not registered has no effect.
		RemoveOnOpenDL (method);
		onOpenDL += method;
	}

	public void RemoveOnOpenDL (Delegate_OnOpenDL method)
	{
		onOpenDL -= method;
	}


	public void AddOnCloseDL (Delegate_OnCloseDL method)
	{
		// Same add-once rule as AddOnOpenDL.
		RemoveOnCloseDL (method);
		onCloseDL += method;
	}

	public void RemoveOnCloseDL (Delegate_OnCloseDL method)
	{
		onCloseDL -= method;
	}


	public void ShowIcon ()
	{
		if(hideDigitalLibraryButton){
			return;
		}
		icon.SetActive (true);
	}

	public void HideIcon ()
	{
		if(hideDigitalLibraryButton){
			return;
		}
		icon.SetActive (false);
	}

	public void ShowShelve ()
	{
		HideIcon ();
		shelvesCanvas.SetActive (true);

		// Listeners run after the canvas is active, so they see the shelves already open.
		if (onOpenDL != null) {
			onOpenDL ();
		}
	}

	public void HideShelve ()
	{
		ShowIcon ();
		shelvesCanvas.SetActive (false);

		if (onCloseDL != null) {
			onCloseDL ();
		}
	}

	private void CreateShelveElements ()
	{
		// The bundled JSON is always loaded, as the fallback for the whole data or for any section
		// whose images are not all on disk.
		JSONObject resourceJson = GameController.resourceController.GetJSON (DIGITALLIBRARY_DEFAULT_DATA);
		JSONObject digitalLibraryJson;
		string dataString = GameController.dataController.GetString (KEY_DIGITALLIBRARY_JSONDATA);
		// An empty stored string means no server response has been cached yet.
		if(dataString == string.Empty){
			digitalLibraryJson = resourceJson.Copy ();
		}else{
			digitalLibraryJson = new JSONObject (dataString);
			JSONObject appsJson = digitalLibraryJson.GetField ("apps");
			// If even one app image is missing, the download starts in the background and this
			// session shows the bundled apps instead. The cached section is used on a later launch
			// once the files exist.
			if(!AllImagesDownloadedForJSON(appsJson)){
				StartCoroutine(AsyncDownloadDLImages (appsJson));
				digitalLibraryJson.SetField("apps", resourceJson.GetField("apps"));
			}

			// Books follow the same rule independently, so apps can come from the cache while
			// books come from resources.
			JSONObject booksJson = digitalLibraryJson.GetField ("books");
			if(!AllImagesDownloadedForJSON(booksJson)){
				StartCoroutine(AsyncDownloadDLImages (booksJson));
				digitalLibraryJson.SetField("books", resourceJson.GetField("books"));
			}
		}

		DataInfo[] appsInfo = GetAppInfoFromJSON (digitalLibraryJson.GetField("apps"));
		DataInfo[] booksInfo = GetAppInfoFromJSON (digitalLibraryJson.GetField("books"));

		CreateBooks (booksInfo);
		CreateApps (appsInfo);

		// The Books and Apps shelves sit under the scroll content; moving one to first sibling
		// puts it first in the layout.
		var scrollContent = transform.Find ("ShelvesCanvas/ScrollView").GetComponent<ScrollRect> ().content;
		var booksShelf = scrollContent.Find ("Books");
		var appsShelf = scrollContent.Find ("Apps");
		switch (order) {
		case DIGITAL_LIBRARY_ORDER.BOOKS_THEN_APPS:
			booksShelf.SetAsFirstSibling ();
			break;
		case DIGITAL_LIBRARY_ORDER.APPS_THEN_BOOKS:
			appsShelf.SetAsFirstSibling();
			// With apps first, the Arrows object moves under the apps shelf and gets its old local
			// position back, keeping the same offset from its new parent.
			var arrows = booksShelf.Find("Arrows");
			var arrowsPosition = arrows.localPosition;
			arrows.parent = appsShelf;
			arrows.localPosition = arrowsPosition;
			break;
		}
		
		// Runs last, so the server data only updates the cache and image files; the shelves built
		// above are not rebuilt.
		DownloadServerData ();


	}

	/// <summary>
	/// Converts a JSON array into entries in list order. Sprites load right away, so images
	/// downloaded later appear only when the shelves are built again.
	/// </summary>
	private DataInfo[] GetAppInfoFromJSON (JSONObject json)
	{
		DataInfo[] dataInfos = new DataInfo[json.list.Count];

		for (int x = 0; x < json.list.Count; x++) {
			dataInfos [x] = new DataInfo { name = json.list [x].GetField ("name").str,
				link_ios = json.list [x].GetField ("link_ios").str,
				link_android = json.list [x].GetField ("link_android").str,
				available = json.list [x].GetField ("published").str != "0"
			};
			string image = GetImageIDFromURL (json.list [x].GetField ("image").str);
			dataInfos [x].image = image;
			dataInfos [x].sprite = GetImage (image);
		}

		return dataInfos;
	}

	private void CreateBooks (DataInfo[] booksInfo)
	{
		for (int x = 0; x < booksInfo.Length; x++) {
			books.Add (booksInfo[x].name, booksInfo [x]);
			GameObject shelvElement = Instantiate (shelveElementPrefab);
			// Entries cycle through the three shelves in groups of seven: remainders 0–1 go to
			// shelf1, 2–4 to shelf2 and 5–6 to shelf3. For example, x = 9 gives 9 % 7 = 2, so
			// shelf2. Each entry also adds a shelfEmpty spacer to the same shelf; it comes before
			// the element on shelf1 and shelf3 but after it on shelf2.
			if (x % 7 < 2) {
				InstantiateNewShelfEmpty (shelf1);
				shelvElement.transform.SetParent (shelf1);
			} else if (x % 7 < 5) {
				shelvElement.transform.SetParent (shelf2);
				InstantiateNewShelfEmpty (shelf2);
			} else if (x % 7 < 7) {
				InstantiateNewShelfEmpty (shelf3);
				shelvElement.transform.SetParent (shelf3);
			}

			shelvElement.GetComponent<DigitalLibraryElement> ().Setup (booksInfo [x], this, false);
			// Scale is reset after parenting because SetParent keeps world scale by default.
			shelvElement.transform.localScale = new Vector3 (1, 1, 1);
		}
	}

	private void CreateApps (DataInfo[] appsInfo)
	{
		for (int x = 0; x < appsInfo.Length; x++) {
			apps.Add (appsInfo[x].name, appsInfo [x]);
			GameObject shelvElement = Instantiate (shelveElementPrefab);
			// All apps share one shelf and, unlike books, show their names.
			shelvElement.transform.SetParent (shelfApps);
			shelvElement.GetComponent<DigitalLibraryElement> ().Setup (appsInfo [x], this, true);
			shelvElement.transform.localScale = new Vector3 (1, 1, 1);
		}
	}




	private void InstantiateNewShelfEmpty (Transform shelf)
	{
		var go = Instantiate (shelfEmpty);
		go.transform.SetParent (shelf);
		go.transform.localScale = new Vector3 (1, 1, 1);
	}


	private void DownloadServerData ()
	{
		// Without a network connection the stored JSON and images stay as they are.
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			return;
		}
		GameController.belvanorAPIController.GetDigitalLibrary(OnCompleteRetrieveDL, OnErrorRetrieveDL);
	}
	
	private void OnCompleteRetrieveDL(JSONObject jsonData){
		// The whole response is stored and becomes the preferred source the next time
		// CreateShelveElements runs.
		GameController.dataController.SetString (KEY_DIGITALLIBRARY_JSONDATA, jsonData.ToString ());
		JSONObject appsJson = jsonData.GetField ("apps");
		JSONObject booksJson = jsonData.GetField ("books");
		StartCoroutine (AsyncDownloadDLImages (booksJson));
		StartCoroutine (AsyncDownloadDLImages (appsJson));
	}

	private void OnErrorRetrieveDL(string error){
		Debug.LogError (error);
	}

	private bool AllImagesDownloadedForJSON(JSONObject json){
		for (int x = 0; x < json.list.Count; x++) {
			string imagePath = json.list [x].GetField ("image").str;
			// Backslashes are stripped so an escaped URL such as a\/b.png becomes a/b.png before
			// the file name is taken.
			imagePath = imagePath.Replace ("\\", string.Empty);
			string imageID = GetImageIDFromURL (imagePath);
			if (!File.Exists (DIGITALLIBRARY_IMAGE_PATH + imageID)) {
				// Stops at the first missing file; an empty list counts as fully downloaded.
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Downloads missing images one at a time, waiting for each request before starting the next. A
	/// failed request is logged and skipped, so that file stays missing and is tried again on a
	/// later launch.
	/// </summary>
	private IEnumerator AsyncDownloadDLImages (JSONObject appsJson)
	{
		for (int x = 0; x < appsJson.list.Count; x++) {
			string imagePath = appsJson.list [x].GetField ("image").str;
			imagePath = imagePath.Replace ("\\", string.Empty);
			string imageID = GetImageIDFromURL (imagePath);
			if (!File.Exists (DIGITALLIBRARY_IMAGE_PATH + imageID)) {
				WWW www = new WWW (imagePath);
				yield return www;
				if (www.error != null) {
					Debug.LogError (imagePath);
					Debug.LogError (www.error);
				} else {
					SaveImage (imageID, www.texture);
				}
			}
		}
	}

	/// <summary>
	/// Returns the text after the last '/'. For example, "covers/tale.png" gives "tale.png"; a path
	/// without a slash comes back whole, and one ending in a slash gives an empty string.
	/// </summary>
	public static string GetImageIDFromURL (string imagePath)
	{
		var splitPath = imagePath.Split ('/');
		return splitPath [splitPath.Length - 1];
	}

	private void SaveImage (string fileName, Texture2D texture)
	{
		int textureWidth = texture.width;
		int textureHeight = texture.height;
		// For tale.png the pair is data_tale.conf, holding text such as "512 256", and tale.png,
		// holding the PNG bytes.
		string configFilePath = DIGITALLIBRARY_IMAGE_PATH + "data_" + fileName.Replace (".png", string.Empty) + ".conf";
		string textureFilePath = DIGITALLIBRARY_IMAGE_PATH + fileName;
		
		if (!Directory.Exists (DIGITALLIBRARY_IMAGE_PATH)) {
			Directory.CreateDirectory (DIGITALLIBRARY_IMAGE_PATH);
		}
		
		File.WriteAllText (configFilePath, textureWidth + " " + textureHeight);
		File.WriteAllBytes (textureFilePath, texture.EncodeToPNG ());
	}
	
	public Sprite GetImage (string fileName)
	{
		var textureFileName = DIGITALLIBRARY_IMAGE_PATH + fileName;
		var configFileName = DIGITALLIBRARY_IMAGE_PATH + "data_" + fileName.Replace (".png", string.Empty) + ".conf";
		
		// Both files must exist. The .conf values size the texture and the sprite rect; "512 256"
		// gives a 512 by 256 rect.
		if (File.Exists (configFileName) && File.Exists (textureFileName)) {
			var dataFile = File.ReadAllText (configFileName).Split (' ');
			var width = int.Parse (dataFile [0]);
			var height = int.Parse (dataFile [1]);
			var textureBytes = File.ReadAllBytes (textureFileName);
			var texture = new Texture2D (width, height);
			texture.LoadImage (textureBytes);
			
			// A pivot of (0.5, 0) is the bottom centre of the sprite.
			return Sprite.Create (texture, new Rect (0f, 0f, width, height), new Vector2 (0.5f, 0));
		}

		// Falls back to a bundled sprite named after the file without .png, such as
		// DigitalLibrary/tale, and returns null if that is missing too.
		Sprite sprite = GameController.resourceController.GetSprite ("DigitalLibrary/" + fileName.Replace (".png", string.Empty));
		if (sprite) {
			return sprite;
		} else {
			return null;
		}
	}
}
