/*
 * Drives pursuing cops and tanks toward the player with forces and torque, and handles their
 * damage, scoring and pooling. Update reads body and player velocities, picks a lead point and a
 * target speed, and sets a steering rate; FixedUpdate turns those cached values into sideways
 * friction, drive force and yaw torque. Each instance adds itself to Main's TankCount, BigCopCount
 * or CopCount on enable and removes itself on disable, or earlier when long airborne or dead.
 * Update returns it to the pool when its count exceeds Main's matching need or it is more than 120
 * units from the player. onGround and withPlayer are cleared after every physics step and must be
 * raised again.
 */
using UnityEngine;

public class PoliceScript : MonoBehaviour
{
	private float smspd;
	private float starthp;
	private int lr;
	/// <summary>
	/// Set once this car has left Main's counters early, so OnDisable does not subtract again and
	/// Update stops its over-count pool checks.
	/// </summary>
	private bool q;

	public bool isTank;

	public float spdk = 0.72f;

	public float rotspd = 5f;

	public bool withPlayer;
	public bool inPlayer;

	public float friction = 17000f;

	public float frc = 6000f;

	public float rotating = 15000f;

	public int wait = 15;

	public int ride = 43;
	private int encount;

	/// <summary>
	/// c counts consecutive physics steps with forward speed between -1 and 1; k counts the
	/// remaining steps of a reversing manoeuvre.
	/// </summary>
	private int c;

	private int k;

	public float ignoreDistance = 7f;

	private float kk;

	public bool onGround;

	public bool unmoved;
	public bool left;
	public bool right;

	public float minSpeed = 10f;

	public float minDistance = 4f;

	public float maxSpeed = 50f;

	public float maxDistance = 50f;

	public float backSpeed = 20f;

	public float hp = 100f;

	/// <summary>
	/// Airborne countdown: -1 while grounded, otherwise counting down from 500 physics steps.
	/// </summary>
	private int tm = -1;

	public Vector3 perp;

	public Vector3 targpos;

	public float targspd = 1f;

	private float dir;

	private Vector3 transformright;

	private Vector3 transformforward;

	private Vector3 transformup;

	private Vector3 transformpos;

	private float spdx;

	private float spdz;

	private float speed;

	private float angspeed;

	private float sign;

	private float starttargspd;

	private float sstartrotspd;

	private float distance;

	private float basespd = 28f;

	private float rotlock = 10f;

	private Rigidbody rb;

	private float startrotating;

	private float directorangle;

	private float angle;

	private float pspdz;

	private Transform player;

	private Rigidbody prb;

	private Main main;

	private Transform body;

	public float startrotspd;

	private PlayerCarScript pcs;

	private MeshRenderer Exploded;

	private MeshRenderer mesh;

	private GameObject Smoke;

	private GameObject Explosion;

	private GameObject fire;

	public bool died;

	public bool dontPay;

	public bool sea;


	/// <summary>
	/// Hits above 6 of relative speed from anything not tagged Ground cost 7% of that speed; for
	/// example, a hit at 20 removes 1.4 hp.
	/// </summary>
	private void OnCollisionEnter(Collision col)
	{
		if (col.relativeVelocity.magnitude > 6f && !col.gameObject.CompareTag("Ground"))
		{
			hp -= col.relativeVelocity.magnitude * 0.07f;
		}
	}
	/// <summary>
	/// Touching the player, or a Bed while the player's body is kinematic, counts as contact.
	/// </summary>
	private void OnCollisionStay(Collision col)
	{
		if (col.gameObject.CompareTag("Player") || (col.gameObject.CompareTag("Bed") && player.GetComponent<Rigidbody>().isKinematic ))
		{
			withPlayer = true;
		}
	}
	private void OnEnable()
	{
		dontPay = false;

		died = false;

		if (mesh != null)
		{
			mesh.enabled = true;
		}

		if (Exploded != null)
		{
			Exploded.enabled = false;
		}

		if (Explosion != null)
		{
			Explosion.SetActive(value: false);
		}

		if (Smoke != null)
		{
			Smoke.SetActive(value: false);
		}
		if (fire != null)
		{
			fire.SetActive(value: false);
		}

		// starthp is still 0 on the very first enable, so it records the inspector hp; later
		// enables restore hp from it.
		if (starthp > 0f)
		{
			hp = starthp;
		}
		else
		{
			starthp = hp;
		}

		q = false;

		main = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Main>();
		rb = GetComponent<Rigidbody>();
		// Mass over 140 marks a big cop; OnDisable and Update use the same test, so each car is
		// added to and removed from the same counter.
		if (isTank)
		{

			main.TankCount++;
		}
		else
		{
			if (rb.mass > 140f)
			{
				main.BigCopCount++;
			}
			else
			{
				main.CopCount++;
			}
		}
		// Keeps only the yaw, so a car taken from the pool after tumbling starts upright.
		transform.eulerAngles = new Vector3(0f, transform.eulerAngles.y, 0f);
		if (transform.GetChild(0).childCount != 0)
		{
			transform.GetChild(0).GetChild(0).gameObject.SetActive(value: true);
		}
	}
	private void OnDisable()
	{
		if (!q)
		{
			if (isTank)
			{
				main.TankCount--;
			}
			else
			{
				if (rb.mass > 140f)
				{
					main.BigCopCount--;
				}
				else
				{
					main.CopCount--;
				}
			}
		}
	}
	private void Start()
	{
		// Non-tank parts are read by fixed child index: 0 body mesh, 5 wrecked mesh, 6 explosion,
		// 7 smoke and the last child as fire. Tanks leave these null, and the hp effects in Update
		// skip tanks.
		if (!isTank)
		{
			mesh = transform.GetChild(0).GetComponent<MeshRenderer>();
			Exploded = transform.GetChild(5).GetComponent<MeshRenderer>();
			Smoke = transform.GetChild(7).gameObject;
			Explosion = transform.GetChild(6).gameObject;
			fire = transform.GetChild(transform.childCount - 1).gameObject;
		}

		body = transform.GetChild(0).transform;

		rb.centerOfMass = new Vector3(0f, 0f, 0f);

		player = GameObject.FindGameObjectWithTag("Player").transform;

		prb = player.GetComponent<Rigidbody>();

		startrotating = rotating;

		startrotspd = rotspd;

		starttargspd = targspd;

		sstartrotspd = startrotspd;

		smspd = minSpeed;

		starthp = hp;

		pcs = player.GetComponent<PlayerCarScript>();

		// basespd is the player's spdlock scaled by spdk (0.72 by default); below half of it the
		// body lean is scaled down.
		basespd = player.GetComponent<PlayerCarScript>().spdlock * spdk;

		onGround = true;

		encount = 0;
	}
	private void Update()
	{
		if (!q)
		{
			if (isTank)
			{
				if (main.TankCount > main.TankNeed)
				{
					MarchingBytes.EasyObjectPool.instance.ReturnObjectToPool(gameObject);
				}
			}
			else if (rb.mass > 140f)
			{
				if (main.BigCopCount > main.BigCopNeed)
				{
					MarchingBytes.EasyObjectPool.instance.ReturnObjectToPool(gameObject);
				}
			}
			else if(main.CopCount > main.CopNeed)
			{
				MarchingBytes.EasyObjectPool.instance.ReturnObjectToPool(gameObject);
			}
		}

		// Setting hp to -228 marks the car as exploded, so this branch runs once; it adds 725
		// score unless sea is set, and copB cash unless the car sank or fell below ground.
		if (hp < 0f && hp > -228f && !isTank)
		{
			if(!sea) main.score+=725;
			if (!dontPay) main.plusCash += main.copB;
			withPlayer = false;
			died = true;
			fire.SetActive(true);

			Exploded.enabled = true;
			mesh.enabled = false;
			Explosion.SetActive(true);

			Smoke.SetActive(false);
			Explode(6f, 1400f, 900f, 70f);
			hp = -228f;
		}
		else if (hp < starthp / 4f && hp > -228f && !isTank)
		{
			// Below a quarter of the starting hp the car smokes.
			Smoke.SetActive(true);
		}
		distance = Vector3.Distance(transform.position, player.position);

		if(distance > 120)
		{
			MarchingBytes.EasyObjectPool.instance.ReturnObjectToPool(gameObject);
		}

		if (!died)
		{
			// A car loses 2 hp per frame below y -5 when sea is set, and below y 0 otherwise; such
			// a death pays no cash. sea is cleared at the end of every Update.
			if (sea)
			{
				if (transform.position.y <= -5f)
				{
					hp -= 2;
					dontPay = true;
				}
			}
			else if (transform.position.y <= 0f)
			{
				hp -= 2;
				dontPay = true;
			}
			
			

			if (inPlayer)
			{
				unmoved = true;
				main.playerLocked = true;
			}
			else
			{
				unmoved = false;
			}

			if (withPlayer)
			{
				main.playerLocked = true;
			}

			// While the player is airborne or main.pal is set, the near-range speed is 10;
			// otherwise the inspector minSpeed is restored.
			if ((pcs != null && !pcs.onGround) || main.pal)
			{
				minSpeed = 10f;
			}
			else
			{
				minSpeed = smspd;
			}

			rotspd = 0f;

			transformpos = transform.position;
			transformright = transform.right;
			transformforward = transform.forward;
			transformup = transform.up;
			spdx = transform.InverseTransformDirection(rb.velocity).x;
			spdz = transform.InverseTransformDirection(rb.velocity).z;
			pspdz = player.InverseTransformDirection(prb.velocity).z;
			speed = rb.velocity.magnitude;
			angspeed = rb.angularVelocity.y;
			// When the player's forward speed is between -2 and 2 the car aims at the player;
			// otherwise it leads the player, e.g. speed 30 at distance 35 aims 30/5 + 35/7 = 11
			// units ahead.
			if (pspdz < 2f && pspdz > -2f)
			{
				targpos = player.position;
			}
			else
			{
				targpos = player.position + player.forward * (pspdz / 5f + distance / 7f);
			}
			// Between minDistance and maxDistance the target speed grows linearly: with defaults
			// 10, 50, 4 and 50, distance 27 gives 10 + 50 * 0.5 = 35.
			if (distance > minDistance)
			{
				if (distance < maxDistance)
				{
					 targspd = minSpeed + maxSpeed * ((distance - minDistance) / (maxDistance - minDistance));
				}
				else
				{
					targspd = maxSpeed;
				}
			}
			else
			{
				targspd = minSpeed;
			}

			// Turning scales with forward speed, so a stopped car barely steers; this overwrites
			// the public startrotspd every frame.
			startrotspd = spdz / 2f;
			// Dir supplies the sign, so the angle is positive when the target lies to the right.
			angle = Vector3.Angle(transform.forward, targpos - transformpos) * Dir(transform.forward, targpos - transformpos, transform.up);
			// Between -0.5 and 0.5 degrees rotspd stays 0; up to 30 degrees it is proportional,
			// e.g. speed 20 and angle 15 give 10 * 0.5 = 5; wider angles use startrotspd / 4.4.
			if (angle < -0.5)
			{
				if (angle > -30f)
				{
					rotspd = startrotspd * (angle / 30f);
				}
				else
				{
					rotspd = (0f - startrotspd) / 4.4f;
				}
			}
			else if (angle > 0.5)
			{
				if (angle < 30f)
				{
					rotspd = startrotspd * (angle / 30f);
					
				}
				else
				{
					rotspd = startrotspd / 4.4f;
					
				}
			}

			// Beyond ignoreDistance, the left and right flags replace the aim and force a turn to
			// that side.
			if(distance > ignoreDistance)
			{
				if (left)
				{
					rotspd = (0f - startrotspd) / 4.4f;
				}
				else if (right)
				{
					rotspd = startrotspd / 4.4f;
				}
			}

			// While k counts down and the player is not being touched, the car backs up at
			// backSpeed, turning to a side chosen once from the angle and held in lr until the
			// manoeuvre ends.
			if (k > 0 && !withPlayer)
			{
				targspd = 0f - backSpeed;
				if (lr == 0)
				{
					if (angle < 0f)
					{
						lr = -1;
					}
					else
					{
						lr = 1;
					}
				}
				if (lr == 1)
				{
					rotspd = startrotspd * 0.6f;
				}
				else
				{
					rotspd = (0f - startrotspd) * 0.6f;
				}
			}
			else
			{
				lr = 0;
			}

			if (spdz < 0f)
			{
				rotspd = 0f - rotspd;
			}

			// kk is the target body lean: four times the yaw rate, scaled down linearly below half
			// of basespd.
			if (speed < basespd / 2f)
			{
				kk = angspeed * 4f * (speed / (basespd / 2f));
			}
			else
			{
				kk = angspeed * 4f;
			}

			if (!isTank)
			{
				RotateBody(21f, kk);
			}
		}
		sea = false;

	}
	private void FixedUpdate()
	{
		if (!onGround)
		{
			if (tm == -1)
			{
				tm = 500;
			}
		}
		else
		{
			tm = -1;
		}
		if (tm != -1)
		{
			tm--;
		}
		if (died)
		{
			tm = 0;
		}
		// After 500 airborne steps, or at once on death, the car leaves Main's counters so another
		// can spawn; q keeps this from happening twice.
		if (tm == 0 && !q)
		{
			OnDisable();
			q = true;
		}
		if (!died)
		{
			if (spdz > -1f && spdz < 1f)
			{
				c++;
			}
			else
			{
				c = 0;
			}

			// After wait (15) steps nearly stopped, the car reverses for ride (43) steps.
			if (c == wait)
			{
				k = ride;
			}
			if (k > 0)
			{
				k--;
			}

			if (onGround && !unmoved)
			{
				// Sideways slip above 0.7 is pushed back with full friction, slip between 0.1 and
				// 0.7 with a tenth of it, and smaller slip is left alone.
				if (spdx > 0.7)
				{
					rb.AddForce(-transformright * friction);
				}
				if (spdx < -0.7)
				{
					rb.AddForce(transformright * friction);
				}
				if (spdx < 0.7 && spdx > 0.1)
				{
					rb.AddForce(-transformright * (friction / 10f));
				}
				if (spdx > -0.7 && spdx < -0.1)
				{
					rb.AddForce(transformright * (friction / 10f));
				}

				// Drive force is all or nothing: full frc until forward speed reaches targspd, in
				// either direction.
				if (targspd > 0f && spdz < targspd)
				{
					rb.AddForce(transformforward * frc);
				}
				if (targspd < 0f && spdz > targspd)
				{
					rb.AddForce(transformforward * (0f - frc));
				}

				// Torque pushes the yaw rate toward rotspd; when rotspd is 0 or negative, any
				// faster yaw rate gets negative torque.
				if (rotspd > 0f)
				{
					if (angspeed < rotspd)
					{
						rb.AddTorque(transform.up * rotating);
					}
				}
				else if (angspeed > rotspd)
				{
					rb.AddTorque(transform.up * (0f - rotating));
				}
			}
		}
		onGround = false;
		withPlayer = false;
	}
	private float Dir(Vector3 fwd, Vector3 targetDir, Vector3 up)
	{
		perp = Vector3.Cross(fwd, targetDir);
		dir = Vector3.Dot(perp, up);
		if (dir > 0f)
		{
			return 1f;
		}
		if (dir < 0f)
		{
			return -1f;
		}
		return 0f;
	}
	/// <summary>
	/// Converts the body's Z angle to the range -180 to 180 and leans it toward k at 20 degrees per
	/// second, snapping upright when k is smaller than 20 * deltaTime either way.
	/// </summary>
	private void RotateBody(float maxangle, float k)
	{
		float x = body.localEulerAngles.z;
		if (x > 180f)
		{
			x = -(360f - x);
		}
		if (k < Time.deltaTime * 20f && k > (0f - Time.deltaTime) * 20f)
		{
			body.localEulerAngles = new Vector3(0f, 0f, 0f);
		}
		else
		{
			if (x < k - Time.deltaTime * 30f)
			{
				body.localEulerAngles = new Vector3(0f, 0f, body.localEulerAngles.z + Time.deltaTime * 20f);
			}
			if (x > k + Time.deltaTime * 30f)
			{
				body.localEulerAngles = new Vector3(0f, 0f, body.localEulerAngles.z - Time.deltaTime * 20f);
			}
		}
	}
	/// <summary>
	/// Rigidbodies within radius get an upward impulse, an outward impulse and random torque on
	/// each axis up to force * rotating; this car gets a fifth of both impulses, the sideways one
	/// in a random direction.
	/// </summary>
	private void Explode(float radius, float force, float upmod, float rotating)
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
				else
				{
					rigidbody.AddForce(rigidbody.transform.up * upmod / 5f, ForceMode.Impulse);
					rigidbody.AddForce(new Vector3(Random.Range(-1, 2), Random.Range(-1, 2), Random.Range(-1, 2)).normalized * force / 5f, ForceMode.Impulse);
					rigidbody.AddTorque(Random.Range((0f - force) * rotating, force * rotating), Random.Range((0f - force) * rotating, force * rotating), Random.Range((0f - force) * rotating, force * rotating));
				}
			}
		}
	}
}
