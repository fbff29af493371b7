/*
 * Aims a turret each frame at the nearest collider on the police layer within 90 units, turning
 * only about its local y axis, and on a fixed interval fires a pooled shell from a point 10 units
 * ahead of it.
 */
using UnityEngine;

public class PlayerTurretScript : MonoBehaviour {

	public float sps = 0.45f;
	private float time;
	private Transform player;
	private Vector3 shellpos;
	private Main pcs;
	private Vector3 targpos;
	public LayerMask police;
	private Collider[] polices;
	private Collider nearestCop;
	private float mindist;

	void Start(){
		player = GameObject.FindGameObjectWithTag("Player").transform;
		pcs = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Main>();
		shellpos = new Vector3(0, 0, 10);
	}

	void Update(){
		// 20000 exceeds 90 squared (8100), so any collider the sphere returns can become nearest;
		// with none, the previous target is kept.
		mindist = 20000;
		nearestCop = null;
		polices = Physics.OverlapSphere(transform.position, 90, police);
		foreach(Collider col in polices){
			if((col.transform.position-transform.position).sqrMagnitude<mindist){
				mindist = (col.transform.position-transform.position).sqrMagnitude;
				nearestCop = col;
			}
		}
		if(nearestCop!=null) targpos = nearestCop.transform.position;
		// Slerping and then zeroing local x and z keeps only yaw.
		transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(targpos-transform.position), Time.deltaTime*4);
		transform.localRotation = Quaternion.Euler(0, transform.localEulerAngles.y, 0);
		time+=Time.deltaTime;
		// With sps 0.45, a shot fires about every 2.2 s.
		if(time>1/sps){
			Shoot();
			time = 0;
		}
	}

	void Shoot(){
		GameObject shell = MarchingBytes.EasyObjectPool.instance.GetObjectFromPool("ShellPrefab", transform.TransformPoint(shellpos), Quaternion.Euler(0, 0, 0));
		shell.transform.LookAt(player.position);
		// Pitch toward the player (up or down) is damped to 20% and yaw follows the turret.
		shell.transform.rotation = Quaternion.Euler(Mathf.DeltaAngle(0, shell.transform.eulerAngles.x)*0.2f, transform.eulerAngles.y, 0);
	}

}
