/*
 * Declares one callback, named for a passed parental gate, for implementers to receive.
 */
using UnityEngine;

public interface IParentalGateCallback {
	void ParentalGateCallback_Correct();
}
