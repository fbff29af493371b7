using UnityEngine;

public class CubeBehaviour : MonoBehaviour {

	/// <summary>
	/// OnEnable runs on each reuse; this throws if no Rigidbody is attached.
	/// </summary>
	private void OnEnable () {
		//Reset the velocity of the Rigidbody attached
		// so that new spawned GameObject do not inherit 
		// the velocity of the previous GameObject with the same name
		GetComponent<Rigidbody>().velocity = Vector3.zero;
		GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
	}
}
