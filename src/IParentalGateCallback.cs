// Written from what its implementers and callers use.
using UnityEngine;

public interface IParentalGateCallback {
	void ParentalGateCallback_Correct();
}
