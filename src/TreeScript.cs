/*
 * The first enable records the local pose. Any later enable restores that pose, marks the object
 * static, and destroys its Rigidbody and this component, so the reset happens only once.
 */
using UnityEngine;

public class TreeScript : MonoBehaviour {
	Vector3 pos;
	Quaternion rot;
	bool first = true;

	void OnEnable() {
		if (first) {
			pos = transform.localPosition;
			rot = transform.localRotation;
			first = false;
		} else {
			transform.localPosition = pos;
			transform.localRotation = rot;
			gameObject.isStatic = true;
			Destroy(GetComponent<Rigidbody>());
			Destroy(GetComponent<TreeScript>());
		}
	}
}
