/*
 * Turns a tank turret about its local Y to face the player and fires a pooled shell from 10 units
 * ahead of it every 1/sps seconds, once per second by default.
 */
using UnityEngine;

public class TankTurretScript : MonoBehaviour 
{
	private float time;

	public float sps = 1f;

	private Transform player;

	private Vector3 shellpos;

	private Main pcs;

	private void Start()
	{
		player = GameObject.FindGameObjectWithTag("Player").transform;
		pcs = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Main>();
		shellpos = new Vector3(0f, 0f, 10f);
	}
	private void Update()
	{
		transform.LookAt(player.position);
		transform.localRotation = Quaternion.Euler(0f, transform.localEulerAngles.y, 0f);
		time += Time.deltaTime;
		if (time > 1f / sps && !pcs.pal)
		{
			Shoot();
			time = 0f;
		}

		// While pcs.pal is set the timer is held at 0, so the first shot after it clears comes a
		// full interval later.
		if(pcs.pal)
		{
			time = 0f;
		}
	}
	private void Shoot()
	{
		GameObject obj = MarchingBytes.EasyObjectPool.instance.GetObjectFromPool("ShellPrefab", transform.TransformPoint(shellpos), Quaternion.Euler(0f, 0f, 0f));
		obj.transform.LookAt(player.position);
		// The shell's pitch toward the player (up or down) is reduced to 70% and its yaw follows
		// the turret.
		obj.transform.rotation = Quaternion.Euler(Mathf.DeltaAngle(0f, obj.transform.eulerAngles.x) * 0.7f, transform.eulerAngles.y, 0f);
	}
}
