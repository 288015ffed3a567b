/*
 * Stores child profiles through GameController.dataController and shows one prefab element per
 * stored profile inside a container. Every static operation parses the whole stored array afresh,
 * changes it and writes it back, so no copy is kept between calls. Start lays out the elements
 * once, AddProfile appends a profile with the next free id and opens its element for editing, and
 * the other statics edit, delete or query stored entries. CURRENT_PROFILE lives in memory only;
 * CanSeeBelvanorVideos reads it and DeleteProfile resets it.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Profiles are kept as one JSON array under KEY_PROFILES:
/// [{"id":1,"name":"..","age":5,"avatar":0,"belvanor":true,"videos":["youtubeId"]}].
/// </summary>
public class ProfilesController : MonoBehaviour
{
	private const string KEY_PROFILES = "profiles-json";

	/// <summary>
	/// 0 is no profile: the parent. Set for this run only.
	/// </summary>
	public static int CURRENT_PROFILE = 0;

	public GameObject prefabProfile;
	public RectTransform container;

	/// <summary>
	/// Every element this controller created, in creation order; StartEdit walks it and skips
	/// entries whose objects Unity has destroyed, since those compare equal to null.
	/// </summary>
	private List<ProfilesElement> elements = new List<ProfilesElement>();

	public void Start()
	{
		JSONObject profiles = LoadProfiles();
		// One element per stored entry, in stored order; with nothing stored the array is empty
		// and no element is built.
		for (int i = 0; i < profiles.list.Count; i++)
		{
			AddElement(profiles.list[i]);
		}
	}

	public void StartEdit()
	{
		for (int i = 0; i < elements.Count; i++)
		{
			if (elements[i] != null) elements[i].OnStartEdit();
		}
	}

	public void AddProfile()
	{
		JSONObject profiles = LoadProfiles();
		int id = 1;
		for (int i = 0; i < profiles.list.Count; i++)
		{
			// The new id is one above the largest stored id and at least 1: ids 1 and 4 give 5,
			// and an empty list gives 1. Only the maximum counts, so with ids 1 and 2, deleting 2
			// makes the next new profile get 2 again.
			id = Mathf.Max(id, (int)profiles.list[i].GetField("id").n + 1);
		}
		// New profiles start with age 0, avatar 0, belvanor allowed, no videos and the text for
		// the "new-profile" key as their name.
		JSONObject profile = NewProfile(id, GameController.textController.GetText("new-profile"), 0, 0, true, new JSONObject("[]"));
		profiles.list.Add(profile);
		SaveProfiles(profiles);
		AddElement(profile).OnStartEdit();
	}

	private ProfilesElement AddElement(JSONObject profile)
	{
		GameObject go = Instantiate(prefabProfile);
		// SetParent keeps the world position by default, which can leave the instance rescaled to
		// the canvas, so the local scale is reset to one afterwards.
		go.GetComponent<RectTransform>().SetParent(container);
		go.GetComponent<RectTransform>().localScale = Vector3.one;
		ProfilesElement element = go.GetComponent<ProfilesElement>();
		element.Setup(true, profile);
		elements.Add(element);
		return element;
	}

	/// <summary>
	/// Parses storage afresh on each call and gives null for an unknown id; the result is that
	/// fresh parse, so changing it stores nothing.
	/// </summary>
	public static JSONObject GetProfile(int id)
	{
		JSONObject profiles = LoadProfiles();
		int index = IndexOf(profiles, id);
		return index < 0 ? null : profiles.list[index];
	}

	public static void EditProfile(int id, string name, int age, int avatar)
	{
		JSONObject profiles = LoadProfiles();
		int index = IndexOf(profiles, id);
		if (index < 0) return;
		JSONObject old = profiles.list[index];
		// Only name, age and avatar change; the stored belvanor flag and video list are carried
		// into the rebuilt entry, which keeps its place in the array.
		profiles.list[index] = NewProfile(id, name, age, avatar, old.GetField("belvanor").b, old.GetField("videos"));
		SaveProfiles(profiles);
	}

	public static void DeleteProfile(int id)
	{
		JSONObject profiles = LoadProfiles();
		int index = IndexOf(profiles, id);
		if (index < 0) return;
		profiles.list.RemoveAt(index);
		SaveProfiles(profiles);
		// Deleting the profile in use falls back to 0, the parent, so CURRENT_PROFILE never names
		// a deleted profile.
		if (CURRENT_PROFILE == id) CURRENT_PROFILE = 0;
	}

	public static void SetTemporalCurrentProfile(int id)
	{
		CURRENT_PROFILE = id;
	}

	/// <summary>
	/// For profile 0 (the parent) every video added on this device counts.
	/// </summary>
	public static bool IsVideoAddedByProfile(int id, string youtubeID)
	{
		// Ids below 1, 0 and negatives alike, count as the parent. An unknown positive id gives
		// false, as does a youtubeID with no exact, case-sensitive match.
		if (id < 1) return true;
		JSONObject profile = GetProfile(id);
		if (profile == null) return false;
		List<JSONObject> videos = profile.GetField("videos").list;
		for (int i = 0; i < videos.Count; i++)
		{
			if (videos[i].str == youtubeID) return true;
		}
		return false;
	}

	/// <summary>
	/// For profile 0 the video is dropped from every profile.
	/// </summary>
	public static void RemoveVideo(int id, string youtubeID)
	{
		JSONObject profiles = LoadProfiles();
		for (int i = 0; i < profiles.list.Count; i++)
		{
			// A positive id limits the removal to that profile; 0 or below strips the video from
			// every profile. Storage is rewritten even when nothing matched.
			if (id > 0 && (int)profiles.list[i].GetField("id").n != id) continue;
			profiles.list[i].GetField("videos").list.RemoveAll(delegate(JSONObject v) { return v.str == youtubeID; });
		}
		SaveProfiles(profiles);
	}

	public static bool CanSeeBelvanorVideos()
	{
		if (CURRENT_PROFILE < 1) return true;
		JSONObject profile = GetProfile(CURRENT_PROFILE);
		// A stored profile decides by its belvanor flag; a current id missing from storage, such
		// as one set through SetTemporalCurrentProfile but never saved, is allowed like the
		// parent.
		return profile == null || profile.GetField("belvanor").b;
	}

	private static JSONObject NewProfile(int id, string name, int age, int avatar, bool belvanor, JSONObject videos)
	{
		JSONObject profile = new JSONObject();
		profile.AddField("id", id);
		profile.AddField("name", name);
		profile.AddField("age", age);
		profile.AddField("avatar", avatar);
		profile.AddField("belvanor", belvanor);
		profile.AddField("videos", videos);
		return profile;
	}

	private static int IndexOf(JSONObject profiles, int id)
	{
		for (int i = 0; i < profiles.list.Count; i++)
		{
			// Ids are stored as JSON numbers and truncated to int before comparing; with duplicate
			// ids the first match wins.
			if ((int)profiles.list[i].GetField("id").n == id) return i;
		}
		return -1;
	}

	private static JSONObject LoadProfiles()
	{
		// A missing key reads as "[]", so a first run starts with an empty profile list.
		return new JSONObject(GameController.dataController.GetString(KEY_PROFILES, "[]"));
	}

	private static void SaveProfiles(JSONObject profiles)
	{
		GameController.dataController.SetString(KEY_PROFILES, profiles.ToString());
	}
}
