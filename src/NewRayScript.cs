/*
 * Each of the two child sensors of a traffic car casts forward to the car's length against
 * RailsMask. It writes the hit distance to the parent's rray if tagged "r", otherwise to lray.
 */
using UnityEngine;

public class NewRayScript : MonoBehaviour {
	NewTrafficScript par;
	public LayerMask RailsMask;
	RaycastHit rh;
	float length;
	bool isright;
	
	void Start () {
		par = transform.parent.GetComponent<NewTrafficScript> ();
		
		// Copied once at Start, so later changes to the parent's length are not seen.
		length = par.length;
		isright = CompareTag ("r") ? true : false;
	}

	void Update () {
		// A miss leaves the parent's value untouched.
		if (Physics.Raycast (transform.position, transform.TransformDirection (Vector3.forward), out rh, length, RailsMask)) {
			if (isright) {
				par.rray = rh.distance;
			} else {
				par.lray = rh.distance;
			}
		}
		Debug.DrawRay (transform.position, transform.forward * length, Color.white);
	}
}
