/*
 * Displays one stored profile and relays edits, avatar changes, deletion and selection to
 * ProfilesController by profile id. Setup must run first to load id, name, age and avatar from
 * JSON. OnStartEdit fills the edit fields, and OnEndEdit writes them back and saves.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProfilesElement : MonoBehaviour
{
	private int avatar = 0;

	public Text textName;
	public Text textAge;

	public InputField editName;
	public InputField editAge;

	public GameObject selectButton;
	public GameObject lockButton;

	public GameObject[] editorAvatarImages;
	public GameObject[] normalAvatarImages;

	private bool canBeEdited = true;
	private int id = -1;
	private string name = string.Empty;
	private int age = -1;

    public string nextScene = string.Empty;

    /// <summary>
    /// Initialize the class
    /// </summary>
    /// <param name="canBeEdited">Whether the profile can be edited.</param>
    /// <param name="profile">Profile data.</param>
    public void Setup(bool canBeEdited, JSONObject profile)
	{
		this.canBeEdited = canBeEdited;
		this.id = (int)profile.GetField("id").n;
		this.name = profile.GetField("name").str;
		this.age = (int)profile.GetField("age").n;
		// Profiles without an avatar field use avatar 0.
		this.avatar = !profile.HasField("avatar")
			? 0 : (int)profile.GetField("avatar").n;

		this.UpdateAvatars();

		this.textName.text = this.name;
		this.textAge.text = this.age.ToString();

		// Removes the lock button while free promotional hours last or after a purchase.
		if(PromotionManager.IsInPromoDays() || PurchasingController.IsAppPurchased()){
			Destroy(lockButton);
		}
	}

	/// <summary>
	/// Deletes this profile
	/// </summary>
	public void DeleteProfile()
	{
		ProfilesController.DeleteProfile(this.id);
		Destroy(gameObject);
	}

	/// <summary>
	/// Callbacks from the ProfilesManager
	/// </summary>
	public void OnStartEdit()
	{
		this.editName.text = this.name;
		this.editAge.text = this.age.ToString();
	}

	public void ChangeAvatar()
	{
		// Cycles through the avatars, e.g. with three images, avatar 2 wraps to 0.
		this.avatar = (++this.avatar) < this.editorAvatarImages.Length ? this.avatar : 0;
		this.UpdateAvatars();
		// Saving also takes the name and age from the edit fields, so these should already hold
		// the profile's values.
		this.OnEndEdit();
	}

	private void UpdateAvatars()
	{
		var i = 0;
		// normalAvatarImages is indexed alongside, so it needs at least as many entries as
		// editorAvatarImages.
		for(; i < this.editorAvatarImages.Length; i++)
		{
			if(this.avatar == i)
			{
				// Avatar is active
				this.editorAvatarImages[i].SetActive(true);
				this.normalAvatarImages[i].SetActive(true);
			}
			else
			{
				// Avatar hidden
				this.editorAvatarImages[i].SetActive(false);
				this.normalAvatarImages[i].SetActive(false);
			}
		}
	}

	public void OnEndEdit()
	{
		this.name = this.editName.text;
		int parsedAge;
		// Unparsable age text such as "ten" leaves the previous age unchanged, while the name is
		// taken exactly as typed.
		if (int.TryParse(this.editAge.text, out parsedAge)) this.age = parsedAge;

		this.textName.text = this.name;
		this.textAge.text = this.age.ToString();

		ProfilesController.EditProfile(this.id, this.name, this.age, this.avatar);
	}

	public void SelectProfile()
	{
		// Without a promotion or purchase, selecting shows the purchase menu instead of loading
		// the next scene.
		if(!PromotionManager.IsInPromoDays() && !PurchasingController.IsAppPurchased()){
			PurchasingController.s_instance.ShowPurchaseMenu();
			return;
		}
		ProfilesController.SetTemporalCurrentProfile(this.id);
		BelvanorLoader.LoadScene(this.nextScene, true);
	}

	public void ClickLock(){
		PopupBuyController.instance.ShowPopup();
	}
}
