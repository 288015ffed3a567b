// Written from what its implementers and callers use.
using UnityEngine;

public interface IServerHook {
	void OnServerDataRetrieved();
	void OnServerDataRetrievedForCache();
}
