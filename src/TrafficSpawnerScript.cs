/*
 * Places pooled vehicles at a lane point while no collider stays in its trigger. OnTriggerStay
 * sets kek. FixedUpdate turns kek into filled and clears it. Update then spawns by a weighted roll
 * when filled is false.
 */
using UnityEngine;

public class TrafficSpawnerScript : MonoBehaviour {
	public bool filled;
	private GameObject car;
	bool dontSpawn;
	public bool kek;
	int encount;
	int type, cn, cl;
	/// <summary>
	/// Weights out of the 109 values of Random.Range(1, 110). Rolls 1 to 8 give a gas truck, 9 to
	/// 69 a car, 70 to 77 a bus, and 78 to 109 nothing.
	/// </summary>
	int gtver = 8;
	int trafver = 61;
	int busver = 8;
	int places = 10;
	int border = 7;
	int pos;
	int count;
	string CarName;
	void OnTriggerStay() {
		kek = true;
	}
	void OnEnable () {
		filled = true;
		kek = true;
		dontSpawn = false;
		encount = 0;
	}
	void FixedUpdate () {
		if (kek) {
			filled = true;
		} else {
			filled = false;		
		}
		kek = false;
		// filled is forced true on three physics steps out of every four, so a spawn can only
		// follow the fourth.
		if (encount < 3) {
			filled = true;
			encount++;
		} else {
			encount = 0;		
		}
	}
	void Update () {
		if (!filled) {
			if (!dontSpawn || Application.loadedLevel == 1) {
				
				type = Random.Range (1, 110);
				if (type <= gtver) {
					// pos is 8 to 81, so the local z, (pos - 45) / 90, runs from about -0.41 to
					// 0.40.
					pos = Random.Range (border + 1, 90 - border - 1);
					CarName = "GasTruck1Prefab";
					car = MarchingBytes.EasyObjectPool.instance.GetObjectFromPool (CarName, new Vector3 (0f, 0f, 0f), Quaternion.Euler (0, 0, 0));
					// Parenting and then unparenting turns the local placement into a world
					// position.
					car.transform.parent = transform;
					car.transform.localPosition = new Vector3 (0, -0.2f, (-45 + pos) / 90f);
					car.transform.parent = null;
					// A spawner tagged "r" faces cars along its own yaw, cut to whole degrees. Any
					// other spawner turns them 180 degrees.
					if (CompareTag ("r")) {
						car.transform.rotation = Quaternion.Euler (0, (int)transform.eulerAngles.y, 0);
					} else {
						car.transform.rotation = Quaternion.Euler (0, (int)transform.eulerAngles.y + 180, 0);			
					}
					filled = true;
					// Trucks, buses and empty rolls stop this spawner until it is re-enabled,
					// except in the menu (level 1). Ordinary cars do not.
					dontSpawn = true;
				} else if (type <= gtver + trafver) {
					// cn is 1 to 3 and cl is 1 or 2, giving pool names such as
					// TrafficSedan2Prefab.
					cn = Random.Range (1, 4);
					cl = Random.Range (1, 3);
					pos = Random.Range (border + 1, 90 - border - 1);
					switch (cn) {
					case(1):
						CarName = "Hatchback";
						break;
					case(2):
						CarName = "Truck";
						break;
					case(3):
						CarName = "Sedan";
						break;
					default:
						CarName = "Hatchback";
						break;
					}
					car = MarchingBytes.EasyObjectPool.instance.GetObjectFromPool ("Traffic" + CarName + cl + "Prefab", new Vector3 (0, 0, 0), Quaternion.Euler (0, 0, 0));
					car.transform.parent = transform;
					car.transform.localPosition = new Vector3 (0, -0.2f, (-45 + pos) / 90f);
					car.transform.parent = null;
					if (CompareTag ("r")) {
						car.transform.rotation = Quaternion.Euler (0, (int)transform.eulerAngles.y, 0);
					} else {
						car.transform.rotation = Quaternion.Euler (0, (int)transform.eulerAngles.y + 180, 0);			
					}
					filled = true;
				} else if (type <= gtver + trafver + busver) {
					pos = Random.Range (border + 1, 90 - border - 1);
					CarName = "TrafficBusPrefab";
					car = MarchingBytes.EasyObjectPool.instance.GetObjectFromPool (CarName, new Vector3 (0f, 0f, 0f), Quaternion.Euler (0, 0, 0));
					car.transform.parent = transform;
					car.transform.localPosition = new Vector3 (0, -0.2f, (-45 + pos) / 90f);
					car.transform.parent = null;
					if (CompareTag ("r")) {
						car.transform.rotation = Quaternion.Euler (0, (int)transform.eulerAngles.y, 0);
					} else {
						car.transform.rotation = Quaternion.Euler (0, (int)transform.eulerAngles.y + 180, 0);			
					}
					filled = true;
					dontSpawn = true;
				} else {
					dontSpawn = true;
				}
			}
		}
	}
}
