/*
 * While a collider stays inside, sets sea on its PlayerCarScript or PoliceScript.
 */
using UnityEngine;

public class SeaTriggerScript : MonoBehaviour {


	void OnTriggerStay( Collider col){

		if (col.GetComponent<PlayerCarScript> ())
			col.GetComponent<PlayerCarScript> ().sea = true;

		if (col.GetComponent<PoliceScript> ())
			col.GetComponent<PoliceScript> ().sea = true;
	}
		
}
