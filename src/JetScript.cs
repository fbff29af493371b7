/*
 * A pooled aircraft flies in phases, each with a target pitch: a landing descent, then level
 * flight, then a climb-out. Each frame it eases its pitch toward the current target and moves
 * forward. Its height changes only by a lift rate taken from its pitch. Touching a police car or
 * the player's car costs that car 200 hp. It goes back to the pool when it is more than 550 units
 * from the player or leaves view after having been seen.
 */
using UnityEngine;
using MarchingBytes;

public class JetScript : MonoBehaviour {
	
	public bool takeoff;
	public bool landing;
	/// <summary>
	/// Set once the renderer has been seen, so an aircraft that leaves view before it was ever seen
	/// stays out of the pool.
	/// </summary>
	bool bv;
	public int hit;
	
	public float speed = 15;
	float lift;
	float prevy;
	float tng;
	float curtng;
	
	Rigidbody rb;
	
	float distance;
	Transform player;
	
	void OnCollisionEnter(Collision col) {
		if (col.gameObject.GetComponent<PoliceScript>() != null) {
			col.gameObject.GetComponent<PoliceScript>().hp -= 200;
			col.gameObject.GetComponent<PoliceScript>().dontPay = true;
		}
		if (col.gameObject.GetComponent<PlayerCarScript>() != null) {
			col.gameObject.GetComponent<PlayerCarScript>().hp -= 200;
		}
	}
	void Start () {
		rb = GetComponent<Rigidbody> ();
		player = GameObject.FindGameObjectWithTag ("Player").transform;
	}
	/// <summary>
	/// Each reuse from the pool starts again in the landing phase with no hits.
	/// </summary>
	void OnEnable () {
		bv = false;
		hit = 0;
		takeoff = false;
		landing = true;
	}
	void OnBecameVisible() {
		bv = true;
	}
	void OnBecameInvisible() {
		if (bv) {
			EasyObjectPool.instance.ReturnObjectToPool (gameObject);
		}
	}
	void Update () {
		distance = Vector3.Distance (transform.position, player.position);
		if (distance > 550) {
			EasyObjectPool.instance.ReturnObjectToPool (gameObject);		
		}
		
		prevy = transform.position.y;
		// Landing ends when the height is strictly between 1.2 and 1.7.
		if (transform.position.y > 1.2) {
			if (transform.position.y < 1.7) {
				landing = false;				
			}
		}
		if (hit > 2) {
			takeoff = true;
		}
		
		// The lift uses last frame's curtng, because curtng is only updated below. Climbing at -20
		// gives a lift of -20 / -2 = 10 per second. Landing at -10 gives -10 per second.
		if (takeoff) {
			tng = -20; //tangent
			lift = curtng / -2f;
		} else {	
			if (landing) {
				tng = -10;
				lift = curtng;
			} else {
				tng = 0;
				lift = 0;
			}
		}
		
		// Maps localEulerAngles.x from 0..360 to a signed angle, so 350 becomes -10.
		if (transform.localEulerAngles.x > 180) {
			curtng = -360 + transform.localEulerAngles.x; 
		} else {
			curtng = transform.localEulerAngles.x;
		}
		// The dead band of 25 per second is wider than the turn step of 20 per second, so one step
		// cannot jump across the band and swing back and forth.
		if (curtng < tng - 25 * Time.deltaTime || curtng > tng + 25 * Time.deltaTime) {
			if (curtng < tng) {
				transform.localEulerAngles = new Vector3 (transform.localEulerAngles.x + 20 * Time.deltaTime, transform.localEulerAngles.y, transform.localEulerAngles.z);
			} else if (curtng > tng) {
				transform.localEulerAngles = new Vector3 (transform.localEulerAngles.x - 20 * Time.deltaTime, transform.localEulerAngles.y, transform.localEulerAngles.z);
			}
		}
		
		transform.Translate (transform.InverseTransformDirection (transform.forward).x * speed * Time.deltaTime, 0, transform.InverseTransformDirection (transform.forward).z * speed * Time.deltaTime);
		// Overwrites the height, so the vertical part of the forward move is lost and only the
		// lift changes the height.
		transform.position = new Vector3(transform.position.x, prevy + lift * Time.deltaTime, transform.position.z);
	}
	void FixedUpdate() {
		// Sets the rigidbody velocity to 70 along world z on every physics step.
		rb.velocity = new Vector3(0, 0, 70);
	}
}
