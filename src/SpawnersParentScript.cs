/*
 * Shows six child spawn points only while the player is between 90 and 110 units away, and rolls
 * once per enable for a pooled coin. Until playerSet is true, it offers random child poses as
 * start values.
 */
using UnityEngine;

public class SpawnersParentScript : MonoBehaviour {


	GameObject player;

	int i;
	bool ChildsEnabled=true;
	
	Main main;

	bool coinSpawned;

	void Start () {
		main =  GameObject.FindGameObjectWithTag ("MainCamera").GetComponent<Main>();
		player = GameObject.FindGameObjectWithTag ("Player");
	}

	void OnEnable(){
		// The coin is parented after the six fixed children, so index 6 is taken as the coin and
		// returned to the pool.
		if (coinSpawned && transform.childCount>6)
		{
			MarchingBytes.EasyObjectPool.instance.ReturnObjectToPool(transform.GetChild(6).gameObject);
		}
		coinSpawned = false;
		ChildsEnabled = true;
	}

	int coinChance =60;

	void Update () {

		if (Vector3.Distance (transform.position, player.transform.position) < 110 && Vector3.Distance (transform.position, player.transform.position)>90) {
			EnableChilds ();
			SpawnCoin ();

		} else {
			DisableChilds ();

		}
		if (!main.playerSet && Random.Range(0,5)==0) {
			main.ppos = transform.GetChild(Random.Range(0,6)).position;
			main.prot = (int)transform.GetChild (Random.Range (0, 6)).eulerAngles.y;
		}
	}
	void EnableChilds(){
		if (!ChildsEnabled) {
			for (i = 0; i < 6; i++)
				transform.GetChild (i).gameObject.SetActive (true);
			ChildsEnabled = true;
		}
	}
	void DisableChilds(){
		if (ChildsEnabled) {
			for (i = 0; i < 6; i++)
				transform.GetChild (i).gameObject.SetActive (false);
			ChildsEnabled = false;
		}
	}


	void SpawnCoin(){
		// Random.Range(0, 101) yields 0 to 100, so 60 of 101 values pass. coinSpawned is set even
		// on a miss, which allows only one roll per enable.
		if (!coinSpawned && Random.Range (0, 101) < coinChance) {
		
			GameObject temp = MarchingBytes.EasyObjectPool.instance.GetObjectFromPool("Coin", new Vector3(0,0,0), Quaternion.Euler(0,0,0));
			temp.transform.parent = transform;
			temp.transform.localPosition = new Vector3(12.5f-5*Random.Range(0,6), 3.5f, Random.Range(-13,13));
		}
		coinSpawned = true;
	}

}
