/*
 * A child trigger of a traffic car. A collider tagged Stops makes the car brake. Any other
 * collider sets the car's speed to that collider's forward velocity.
 */
using UnityEngine;

public class StopTriggerScript : MonoBehaviour {
	NewTrafficScript script;
	
	void OnTriggerEnter(Collider col) {
		if (col.gameObject.tag == "Stops") {
			script.stop = true;
		} else {
			// Reads the other collider's Rigidbody velocity in that collider's local space and
			// takes its forward part.
			script.spdlock = col.transform.InverseTransformDirection(col.GetComponent<Rigidbody>().velocity).z;
		}
	}	
	void Start () {
		script = transform.parent.GetComponent<NewTrafficScript>();
	}
	void Update () {
	}
}
