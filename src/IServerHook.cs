/*
 * Declares two notifications for retrieved server data, the second tied to caching.
 */
using UnityEngine;

public interface IServerHook {
	void OnServerDataRetrieved();
	void OnServerDataRetrievedForCache();
}
