/*
 * Adds one to hit on each Jet-tagged object entering.
 */
using UnityEngine;

public class TakeoffTriggerScript : MonoBehaviour {


	void OnTriggerEnter(Collider col){
		if (col.gameObject.CompareTag ("Jet")) {
			col.gameObject.GetComponent<JetScript> ().hit += 1;
		}
	}
}
