/*
 * A pooled shell that travels along its own forward axis every frame and explodes on its first
 * collision. It returns to the pool after desptime physics steps, or about 70 steps after
 * exploding.
 */
using UnityEngine;

public class ShellScript : MonoBehaviour
{
	public float speed = 10f;

	public float force;

	public float radius;

	public float upmod;

	public float rotating;

	public int desptime = 10000;

	private GameObject explosion;

	private int time;

	bool exploded;

	private float startspeed;

	void OnCollisionEnter()
	{
		
		if (!exploded)
		{
			ExplodeShell(radius, force, upmod, rotating);
			exploded = true;
			// Starting the timer 70 below desptime leaves the explosion visible for about 70
			// physics steps before the shell is pooled.
			time = desptime - 70;
			speed = 0f;
			GetComponent<MeshRenderer>().enabled = false;
		}
	}
	private void Start()
	{
		explosion = transform.GetChild(0).gameObject;
		startspeed = speed;
	}
	private void Update()
	{
		transform.Translate(transform.InverseTransformDirection(transform.forward) * speed * Time.deltaTime);
		
	}
	void OnEnable()
	{
		// startspeed is still 0 on the first enable, before Start runs, so the inspector speed is
		// kept; later enables restore it after a hit has set speed to 0.
		if (startspeed != 0f)
		{
			speed = startspeed;
		}

		time = 0;
		exploded = false;

		if (explosion != null)
		{
			explosion.SetActive(value: false);
		}

		GetComponent<MeshRenderer>().enabled = true;
		
	}
	private void FixedUpdate()
	{
		if (time > desptime)
		{
			MarchingBytes.EasyObjectPool.instance.ReturnObjectToPool(gameObject);
		}
		time++;
	}
	/// <summary>
	/// Pushes every other rigidbody within radius up and outward with impulses and random torque,
	/// then shows the explosion child.
	/// </summary>
	private void ExplodeShell(float radius, float force, float upmod, float rotating)
	{
		Collider[] array = Physics.OverlapSphere(transform.position, radius);
		foreach (Collider collider in array)
		{
			Rigidbody rigidbody = collider.GetComponent<Rigidbody>();
			if (rigidbody != null)
			{
				if (rigidbody != GetComponent<Rigidbody>())
				{
					rigidbody.AddForce(rigidbody.transform.up * upmod, ForceMode.Impulse);
					rigidbody.AddForce((rigidbody.transform.position - transform.position).normalized * force, ForceMode.Impulse);
					rigidbody.AddTorque(Random.Range((0f - force) * rotating, force * rotating), Random.Range((0f - force) * rotating, force * rotating), Random.Range((0f - force) * rotating, force * rotating));
				}
			}
		}
		if (explosion != null)
		{
			explosion.SetActive(value: true);
		}
	}
}
