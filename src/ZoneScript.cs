/*
 * While a collider is inside this trigger, collisions between it and the grandparent's collider
 * are ignored. They are turned back on when it leaves.
 */
using UnityEngine;

public class ZoneScript : MonoBehaviour {
	Collider GroundCollider;
	
	void OnTriggerEnter(Collider col) {
		Physics.IgnoreCollision (col, GroundCollider, true);
	}
	void OnTriggerExit(Collider col) {
		Physics.IgnoreCollision (col, GroundCollider, false);
	}

	void Start () {
		GroundCollider = transform.parent.parent.GetComponent<Collider> ();
	}
	void Update () {
	}
}
