/*
 * Sets inPlayer on a Police-tagged object's PoliceScript while its collider is inside this
 * trigger, and clears it on exit.
 */
using UnityEngine;

public class PoliceTriggerScript : MonoBehaviour {

	void OnTriggerEnter(Collider col){
		if(col.gameObject.CompareTag("Police")) col.gameObject.GetComponent<PoliceScript>().inPlayer = true;
	}

	void OnTriggerExit(Collider col){
		if(col.gameObject.CompareTag("Police")) col.gameObject.GetComponent<PoliceScript>().inPlayer = false;
	}

	void Start(){
	
	}

	void Update(){
	
	}
}
