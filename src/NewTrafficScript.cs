/*
 * A pooled traffic car waits kinematic, with all its children off, until it is first seen. It then
 * drives at spdlock and steers from its two side rays. Impacts lower hp. When hp drops below zero
 * outside level 1, it adds score and cash, explodes once and burns. It goes back to the pool when
 * its squared horizontal distance from the player passes dd squared. In level 1 it goes back when
 * it leaves view.
 */
using UnityEngine;
using MarchingBytes;
using System;

	public class NewTrafficScript : MonoBehaviour {
		public bool stop;
		public bool unmoved;
		public float length = 3;
		public float spdlock = 20;
		public float lray, rray;
		public float hp = 50;
		public float distance;
		/// <summary>
		/// The despawn radius, compared against a squared distance. It is 170 after a spawn and 70
		/// after the first sighting or any collision with something not tagged Ground.
		/// </summary>
		float dd = 170;

		Rigidbody rb;
		Vector3 angvel;
		Transform player;
		bool ChildEnabled;
		Main main;
		int i;
		bool beenvisible;
		float starthp;
		bool died;
		MeshRenderer mesh;
		MeshRenderer exploded;
		GameObject explosion;
		GameObject smoke;
		GameObject fire;
		Renderer renderr;

		/// <summary>
		/// Any collision with something not tagged Ground stops driving and shrinks the despawn
		/// radius.
		/// </summary>
		void OnCollisionEnter(Collision col) {
			if (!col.gameObject.CompareTag("Ground")) {
				unmoved = true;
				dd = 70;
			}
			// hp of -228 marks a car that has exploded, so it takes no more damage. A non-ground
			// hit at 20 with no spin costs 20 * 0.07 = 1.4. A ground hit counts only once the car
			// is unmoved, and costs 20 * 0.12 = 2.4.
			if (col.relativeVelocity.magnitude > 6.5f && hp > -228) {
				if (unmoved || !col.gameObject.CompareTag("Ground")) {
					if (!col.gameObject.CompareTag("Ground")) {
						hp -= col.relativeVelocity.magnitude * 0.07f + rb.angularVelocity.magnitude * 0.07f;
					} else {
						hp -= col.relativeVelocity.magnitude * 0.12f + rb.angularVelocity.magnitude * 0.12f;
					}
					smoke.SetActive(true);
				}
			}
		}
		void Start () {
			main = GameObject.FindGameObjectWithTag ("MainCamera").GetComponent<Main>();
			starthp = hp;
			mesh = GetComponent<MeshRenderer>();
			// The exploded mesh, explosion, smoke and fire are found at fixed child positions 3 to
			// 6.
			exploded = transform.GetChild(3).GetComponent<MeshRenderer>();
			explosion = transform.GetChild(4).gameObject;
			smoke = transform.GetChild(5).gameObject;
			fire = transform.GetChild(6).gameObject;
			// In level 1 no player is looked up. All code that uses the player is guarded by the
			// same level check.
			if (Application.loadedLevel != 1) {
				player = GameObject.FindGameObjectWithTag ("Player").transform;
			}
			renderr = GetComponent<Renderer>();
		}
		void OnBecameVisible() {
			// Runs once per spawn: it turns on children 0 to 3, releases physics and starts
			// driving.
			if (!beenvisible) {
				beenvisible = true;
				unmoved = false; 
				dd = 70;
				for (i = 0; i < 4; i++) {
					transform.GetChild(i).gameObject.SetActive(true);
				}
				rb.isKinematic = false;
			}
		}
		void OnBecameInvisible() {
			if (beenvisible && Application.loadedLevel == 1) {
				EasyObjectPool.instance.ReturnObjectToPool (gameObject);
			}
		}
		void OnEnable() {
			stop = false;
			died = false;
			// On the first activation OnEnable runs before Start, so these references can still be
			// null. This is also why rb is fetched here.
			if (mesh != null) {
				mesh.enabled = true;
			}
			if (exploded != null) {
				exploded.enabled = false;
			}
			if (explosion != null) {
				explosion.SetActive(false);
			}
			if (smoke != null) {
				smoke.SetActive(false);
			}
			if (fire != null) {
				fire.SetActive(false);
			}
			// starthp keeps the inspector hp, so every reuse restores full health.
			if (starthp > 0) {
				hp = starthp;
			} else {
				starthp = hp;
			}
			beenvisible = false;
			transform.localRotation = Quaternion.Euler(0, 0, 0);
			rb = GetComponent<Rigidbody>();
			rb.velocity = new Vector3(0, 0, 0);
			angvel.x = 0;
			angvel.z = 0;
			unmoved = true; 
			spdlock = 17;
			// The integer Random.Range gives -5 to 4, so spdlock is 12 to 21.
			spdlock += UnityEngine.Random.Range(-5, 5);
			dd = 170;
			// Sensors and effects all stay off until the first sighting.
			for (i = 0; i < transform.childCount; i++) {
				transform.GetChild(i).gameObject.SetActive(false);
			}
			rb.isKinematic = true;
		}
		void Update () {
			if (Application.loadedLevel == 1) {
				// Level 1 treats the car as visible every frame, but the beenvisible guard lets it
				// act only once.
				OnBecameVisible();
			} 
			if (stop) {
				// Brakes at 40 per second. Once under 1 the car parks: stop clears and unmoved
				// stays true.
				if (spdlock > 0) {
					spdlock -= Time.deltaTime * 40;
				}
				if (spdlock < 1) {
					stop = false;
					unmoved = true;
				}
			}
			// The range (-228, 0) lets this block run only once, because hp is then set to -228.
			if (hp < 0 && hp > -228 && Application.loadedLevel != 1) {
				main.score += 355;
				main.plusCash += main.trafficB;
				died = true;
				smoke.SetActive(false);
				explosion.SetActive(true);
				mesh.enabled = false;
				exploded.enabled = true;
				// A body with mass over 100 gets a stronger blast.
				if (rb.mass <= 100) {
					Explode(8, 1500, 850, 70);
				} else {
					Explode(8, 2300, 1400, 100);
				}
				hp = -228;
				fire.SetActive(true);
			}
			if (Application.loadedLevel != 1) {
				distance = GetDistance (transform.position, player.position);
			}
			// The distance is squared, so a radius of 170 means 28900.
			if (distance > dd*dd && Application.loadedLevel != 1) {
				EasyObjectPool.instance.ReturnObjectToPool(gameObject);
			}
			if (!unmoved) {
				// Steers by 0.5 * (lray - rray). With length 3, lray 1 and rray 2, the result is
				// -0.5. A ray that misses this frame reads as 0 because of the reset below.
				angvel.y = (-(length - lray) + (length - rray)) * 0.5f;
				rb.angularVelocity = angvel;
				rb.velocity = transform.forward * spdlock;
				
				rray = 0;
				lray = 0;
			}
		}
		float GetDistance(Vector3 a, Vector3 b) {
			// Squared distance on the ground plane only, with y ignored.
			return new Vector3(a.x - b.x, 0, a.z - b.z).sqrMagnitude;
		}
		void Explode(float radius, float force, float upmod, float rotating) {
			force /= 2;
			Collider[] counts = Physics.OverlapSphere(transform.position, radius);
			foreach (Collider hit in counts) {
				Rigidbody rg = hit.GetComponent<Rigidbody>();
				
				if (rg != null)
				{
					rg.isKinematic = false;
					// Other traffic cars are stopped and get a third of the push. Other bodies get
					// the full push. The car's own body gets a fifth, in a random direction with
					// each part from -1 to 1. Every body gets the same torque range.
					if(hit.GetComponent<NewTrafficScript>() != null && rg != GetComponent<Rigidbody>()) {
						hit.GetComponent<NewTrafficScript>().unmoved = true;
						rg.AddForce(rg.transform.up * upmod/3, ForceMode.Impulse);
						rg.AddForce((rg.transform.position- transform.position).normalized * force/3, ForceMode.Impulse);
						rg.AddTorque(UnityEngine.Random.Range(-force*rotating, force*rotating),UnityEngine.Random.Range(-force*rotating, force*rotating),UnityEngine.Random.Range(-force*rotating, force*rotating));
					} else if (rg != GetComponent<Rigidbody>()) {
						rg.AddForce(rg.transform.up * upmod, ForceMode.Impulse);
						rg.AddForce((rg.transform.position- transform.position).normalized * force, ForceMode.Impulse);
						rg.AddTorque(UnityEngine.Random.Range(-force*rotating, force*rotating),UnityEngine.Random.Range(-force*rotating, force*rotating),UnityEngine.Random.Range(-force*rotating, force*rotating));
					} else {
						rg.AddForce(rg.transform.up * upmod/5, ForceMode.Impulse);
						rg.AddForce((new Vector3(UnityEngine.Random.Range(-1, 2), UnityEngine.Random.Range(-1, 2), UnityEngine.Random.Range(-1, 2))).normalized* force/5, ForceMode.Impulse);
						rg.AddTorque(UnityEngine.Random.Range(-force*rotating, force*rotating),UnityEngine.Random.Range(-force*rotating, force*rotating),UnityEngine.Random.Range(-force*rotating, force*rotating));
					}
				}
			}
		}
	}
