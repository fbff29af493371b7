/*
 * Raises a side flag on the parent's PoliceScript while anything is inside this trigger; the "r"
 * tag selects which flag.
 */
using UnityEngine;

public class ObjectDetectorScript : MonoBehaviour {

	private PoliceScript script;

	void Start(){
		script = transform.parent.GetComponent<PoliceScript>();
	}

	void Update(){
	
	}

	void OnTriggerEnter(){
		if(CompareTag("r")) script.left = true;
		else script.right = true;
	}

	void OnTriggerExit(){
		if(CompareTag("r")) script.left = false;
		else script.right = false;
	}
}
