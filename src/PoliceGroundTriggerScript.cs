/*
 * While anything stays in this trigger, marks the parent PoliceScript as on the ground.
 */
using UnityEngine;

public class PoliceGroundTriggerScript : MonoBehaviour {

	private PoliceScript script;

	void Start(){
		script = transform.parent.GetComponent<PoliceScript>();
	}

	void Update(){
	
	}

	void OnTriggerStay(){
		script.onGround = true;
	}
}
