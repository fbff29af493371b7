/*
 * Drives the player's car: keyboard and touch input set left/right flags, which FixedUpdate turns
 * into thrust, reverse, steering torque and sideways grip on the Rigidbody. Start reads per-car
 * upgrade digits from PlayerPrefs into speed, torque and handling, and fetches the Main camera
 * script, the UI and numbered child objects that later code uses by index. Update also tracks
 * damage, water and explosion, spawns pooled police cars and tanks on a ring around the car when
 * Main's counts fall short, and leans the body mesh into turns. A carried car can be released
 * through fbBusted, after which this car turns itself into ground and hands control over.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerCarScript : MonoBehaviour {


	private Transform body;
	private bool SkiddsAttached = false;

	public bool onGround;
	private Rigidbody rb;
	public bool right;
	public bool left;
	private bool forward;
	private bool back;
	public float skidspeed = 8;

	private float k;
	private float cx;
	private float cy;
	private float pm;
	private float csdist = 100;

	private GameObject skid1;
	private GameObject skid2;
	public bool SpawnCop;
	public bool SpawnBigCop;
	public bool SpawnTank;
	private float startrotating;
	private float startspdlock;
	private float frc = 7500;

	public float okfrc = 9000;
	public float rotatefrc = 4500;
	public float rotating = 5000;
	private float angfriction;
	private Vector3 transformright;
	private Vector3 transformforward;
	private Vector3 transformup;
	private float spdx;
	private float spdz;
	private float angspeed;
	private float speed;
	private float aclx;
	private float prevspdx;
	public float spdlock = 36;
	public float friction = 3000;
	private float scr;
	private int i;
	private float colt;
	private Main main;

	public float hp = 1000f;
	private Text dt;
	private GameObject smoke;
	private GameObject explosion;
	private GameObject fire;
	private MeshRenderer exploded;
	public bool died;
	private float starthp;
	public float mcz;
	public float mcy;
	public Color stripColor;
	public bool unmoved;
	private GameObject fbCar;
	private GameObject bed;
	public bool fb;
	public bool isTank;
	public bool isBus;
	public float speedK = 1;
	public float torqueK = 1;
	public float handlingK = 1;
	public float frictionK = 200;
	private int cc;
	private int sup;
	private int tup;
	private int hup;

	private Rigidbody treeRB;
	private BoxCollider treeLeaves;
	private GameObject locker;
	private Vector3 camRay;
	private float fadedB = 0.5f;
	private RaycastHit hit;
	public LayerMask buildings;
	private float seaDepth = -4;
	private float lakeDepth = 0.4f;
	public bool sea;
	public bool bridge1;
	public bool bridge2;

	void OnCollisionEnter(Collision col){
		// Damage scales with impact speed above 6 units/s, skipping Ground-tagged objects and
		// layer 21; a 20 unit/s hit costs 0.6 hp.
		if((col.relativeVelocity.magnitude>6) && !col.gameObject.CompareTag("Ground") && col.gameObject.layer!=21) hp-=col.relativeVelocity.magnitude*0.03f;
		// colt is a cooldown counted down in Update, so scoring collisions add 15 at most once per
		// 0.3 s.
		if(colt<0){
			if(!col.gameObject.CompareTag("Ground") && !col.gameObject.CompareTag("Building")) main.score+=15;
			colt = 0.3f;
		}
		// Objects are matched by single name characters only; matches are treated as breakable
		// trees.
		if(col.gameObject.name[0]=='T' && col.gameObject.name[2]=='e' || col.gameObject.name[0]=='F' && col.gameObject.name[1]=='i'){
			// Only a tree still without a Rigidbody is knocked over, and only by an impact above
			// 15 units/s; after that it stays dynamic.
			if(!col.gameObject.GetComponent<Rigidbody>()){
				if(col.relativeVelocity.magnitude>15){
					col.gameObject.isStatic = false;
					treeRB = col.gameObject.AddComponent<Rigidbody>();
					// The added box collider sits 10 units up, giving the falling tree a crown
					// that can hit things.
					treeLeaves = col.gameObject.AddComponent<BoxCollider>();
					treeLeaves.center = new Vector3(0,10,0);
					treeLeaves.size = new Vector3(5,2,5);
					treeRB.mass = 228;
					treeRB.interpolation = RigidbodyInterpolation.Interpolate;
					treeRB.gameObject.AddComponent<TreeScript>();
					treeRB.centerOfMass = new Vector3(0, 5, 0);
					// The impulse pushes along the negated relative velocity, scaled by 13.
					treeRB.AddForce(-col.relativeVelocity*13, ForceMode.Impulse);
				}
			}
		}
	}

	void OnEnable(){
		died = false;
		// On the first enable, which runs before Start, starthp is still 0, so it takes the
		// inspector hp; later re-enables restore hp to that starting value.
		if(starthp>hp) hp = starthp;
		else starthp = hp;
		// These references are assigned in Start, so on the first enable they are null and
		// skipped; on later enables they undo the wrecked look.
		if(exploded!=null) exploded.enabled = false;
		if(explosion!=null) explosion.SetActive(false);
		if(smoke!=null)	smoke.SetActive(false);
		if(body!=null)	body.gameObject.SetActive(true);
		if(fire!=null)	fire.gameObject.SetActive(false);
	}

	void Start(){
		cc = PlayerPrefs.GetInt("CC");
		// The upgrade string holds three digit characters per car starting at (cc-1)*3;
		// subtracting 48 turns an ASCII digit into its value. With cc 2 and "120340", sup, tup and
		// hup become 3, 4 and 0.
		sup = PlayerPrefs.GetString("CarsUpgradesSet")[(cc-1)*3]-48;
		tup = PlayerPrefs.GetString("CarsUpgradesSet")[(cc-1)*3+1]-48;
		hup = PlayerPrefs.GetString("CarsUpgradesSet")[(cc-1)*3+2]-48;
		// Each upgrade level adds its K factor: with sup 3 and speedK 1, spdlock goes from 36 to
		// 39.
		spdlock += sup*speedK;
		// rotatefrc grows in proportion to okfrc, so it must be computed before okfrc changes;
		// with defaults and tup 4 it gains 4500/9000*4 = 2.
		rotatefrc += (rotatefrc/okfrc)*tup*torqueK;
		okfrc += tup*torqueK;
		rotating += hup*handlingK;
		friction += hup*frictionK;
		GameObject.FindGameObjectWithTag("UI").transform.GetChild(0).GetComponent<Image>().color = stripColor;
		starthp = hp;
		dt = GameObject.FindGameObjectWithTag("UI").transform.GetChild(5).GetComponent<Text>();
		if(!isTank){
			// Child indices follow the prefab layout: 1 body mesh, 7 smoke, 8 explosion, 9 wrecked
			// mesh, 10 fire. Tanks skip them, and their uses in Update check !isTank.
			body = transform.GetChild(1);
			smoke = transform.GetChild(7).gameObject;
			explosion = transform.GetChild(8).gameObject;
			exploded = transform.GetChild(9).GetComponent<MeshRenderer>();
			fire = transform.GetChild(10).gameObject;
		}
		main = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Main>();
		// Touches left of this x count as left, right of it as right; a touch exactly on it sets
		// neither.
		scr = Screen.width/2;
		startrotating = rotating;
		// Saved before any runtime change, so Update can rescale rotating from this base each
		// frame.
		startspdlock = spdlock;
		rb = GetComponent<Rigidbody>();
		rb.centerOfMass = new Vector3(0, mcy, mcz);
		// In fb mode a second player car, named by the "fbN" preference, is loaded and carried
		// kinematically at local (0, 1.45, -2) with its own script disabled until released.
		if(fb){
			bed = transform.GetChild (11).gameObject;
			fbCar = (GameObject)Resources.Load("Player Cars/" + PlayerPrefs.GetString("fbN"));
			fbCar = Instantiate(fbCar);
			fbCar.transform.parent = transform;
			fbCar.GetComponent<Rigidbody>().isKinematic = true;
			fbCar.transform.localPosition = new Vector3(0,1.45f,-2);
			fbCar.GetComponent<PlayerCarScript>().onGround = true;
			fbCar.GetComponent<PlayerCarScript>().enabled = false;
			fbCar.transform.GetChild(0).gameObject.SetActive(false);
			// Layer 16 objects stop colliding with each other while the car is carried.
			Physics.IgnoreLayerCollision(16, 16, true);
		}
		if(isBus){
			// A bus multiplies Main's coin, traffic, cop and explode values by 5.
			main.coinB*=5;
			main.trafficB*=5;
			main.copB*=5;
			main.explodeB*=5;
		}
		buildings = main.buildings;
	}

	void Update(){
		// Re-pinning every frame keeps the carried car fixed on the bed; fbBusted makes it
		// non-kinematic, which triggers the handover below on the next Update.
		if(fb){
			fbCar.transform.localPosition = new Vector3(0,1.45f,-2);
			fbCar.transform.localEulerAngles = new Vector3(0,0,0);
			if(!fbCar.GetComponent<Rigidbody>().isKinematic){
				fbCar.GetComponent<PlayerCarScript>().enabled = true;
				transform.GetChild(0).gameObject.SetActive(false);
				fbCar.transform.parent = null;
				Physics.IgnoreLayerCollision(16,16,false);
				// After the handover this car and its bed become Ground-tagged on layer 12, Main
				// follows the released car, and this script destroys its Rigidbody and disables
				// itself, so this branch runs once.
				bed.tag = "Ground";
				bed.layer = 12;
				main.car = fbCar;
				main.carrb = fbCar.GetComponent<Rigidbody>();
				tag = "Ground";
				gameObject.layer = 12;
				bed.tag = "Ground";
				bed.gameObject.layer = 12;
				transform.GetChild(3).gameObject.SetActive(false);
				transform.GetChild(4).gameObject.SetActive(false);
				transform.GetChild(5).gameObject.SetActive(false);
				transform.GetChild(6).gameObject.SetActive(false);
				fbCar.transform.GetChild(0).gameObject.SetActive(true);
				Destroy(rb);
				GetComponent<PlayerCarScript>().enabled = false;
			}
		}
		if(!isTank){
			// Smoke shows below a fifth of starting hp; -228 marks an already exploded car, so a
			// wreck stops smoking.
			if(hp<starthp/5 && hp>-228 && !isTank) smoke.SetActive(true);
			else smoke.SetActive(false);
		}
		// hp is set to the -228 marker right after, so the explosion and main.OnBusted run only
		// once per death.
		if(!isTank && hp<0 && hp>-228){
			if(!isTank){
				explosion.SetActive(true);
				smoke.SetActive(false);
				fire.SetActive(true);
				died = true;
				body.gameObject.SetActive(false);
				exploded.enabled = true;
			}
			hp = -228;
			main.OnBusted();
		}

		if(!died && !unmoved){
			// Below the water level, -4 when sea is set and 0.4 otherwise, the car loses 4 hp per
			// frame.
			if(sea){
				if(transform.position.y<=seaDepth) hp-=4;
			} else if(transform.position.y<=lakeDepth) hp-=4;
				colt-=Time.deltaTime;
			// Touch begin and end on either screen half set or clear the matching flag; holding
			// both halves gives reverse in FixedUpdate.
			for(i=0;i<Input.touchCount; i++){
				Touch touch = Input.GetTouch(i);
				Vector2 touchPos = touch.position;
				if(touch.phase == TouchPhase.Began){
					if(touchPos.x<scr) left = true;
					if(touchPos.x>scr) right = true;
				}
				if(touch.phase == TouchPhase.Ended){
					if(touchPos.x<scr) left = false;
					if(touchPos.x>scr) right = false;
				}
			}

			transformright = transform.right;
			transformforward = transform.forward;
			transformup = transform.up;
			spdx = transform.InverseTransformDirection(rb.velocity).x;
			spdz = transform.InverseTransformDirection(rb.velocity).z;
			speed = rb.velocity.magnitude;
			angspeed = rb.angularVelocity.y;
			aclx = (spdx-prevspdx)*Time.deltaTime;
			// Below half of spdlock, steering torque scales with speed, so a stopped car gets
			// none: at speed 9 with spdlock 36, rotating is half of startrotating.
			if(speed<spdlock/2 && !isTank) rotating = startrotating*(speed/(spdlock/2));
			else rotating = startrotating;
			// Drag follows onGround, which FixedUpdate clears after every physics step.
			if(onGround){
				rb.drag = 1;
				rb.angularDrag = 5;
			} else {
				rb.drag = 0;
				rb.angularDrag = 0.06f;
			}
			// The spawn flags are recomputed every frame from Main's counts, so a spawn whose spot
			// is rejected is retried next frame.
			if(main.CopCount<main.CopNeed) SpawnCop = true;
			else SpawnCop = false;
			if(main.BigCopCount<main.BigCopNeed) SpawnBigCop = true;
			else SpawnBigCop = false;
			if(main.TankCount<main.TankNeed) SpawnTank = true;
			else SpawnTank = false;
			if(SpawnCop){
				// pm only supplies a sign: Random.Range(-5, 6) gives -5..5 and Mathf.Sign returns
				// 1 for 0, so the positive side is picked 6 times in 11.
				pm = Random.Range (-5,6);
				if(bridge1){
					// On bridge1 the z offset snaps to the nearest multiple of 45 plus a jitter of
					// -11..10, and x is 60 to 100 units to either side.
					cy = Mathf.RoundToInt(transform.position.z/45)*45-transform.position.z+Random.Range (-11,11);
					cx = Random.Range (60,csdist)*Mathf.Sign(pm);
				} else if(bridge2){
					cx = Mathf.RoundToInt(transform.position.x/45)*45-transform.position.x+Random.Range (-11,11);
					cy = Random.Range (60,csdist)*Mathf.Sign(pm);
				} else {
					// Off bridges the offset lies on a circle of radius csdist (100): cx is
					// -100..100 and cy is ±sqrt(100² − cx²), so cx 60 gives cy ±80.
					cx = Random.Range (-100,101);
					cy = Mathf.Sqrt(csdist*csdist-cx*cx)*Mathf.Sign(pm);
				}
				// Off bridges the spot is accepted only if a radius-5 sphere at height 4.9 touches
				// exactly one collider tagged Ground; the spawned car faces the player.
				if(bridge1 || bridge2 || (Physics.OverlapSphere(new Vector3(transform.position.x+cx, 4.9f, transform.position.z+cy), 5).Length==1 && (Physics.OverlapSphere(new Vector3(transform.position.x+cx, 4.9f, transform.position.z+cy), 5))[0].tag=="Ground")){
					MarchingBytes.EasyObjectPool.instance.GetObjectFromPool("PoliceCar1Prefab", new Vector3(transform.position.x+cx,4f,transform.position.z+cy), Quaternion.LookRotation(transform.position-new Vector3(transform.position.x+cx,5,transform.position.z+cy), transform.up));
					SpawnCop = false;
				}
			}
			if(SpawnBigCop){
				// Same placement and acceptance test as above, with the PoliceCar2 prefab.
				pm = Random.Range (-5,6);
				if(bridge1){
					cy = Mathf.RoundToInt(transform.position.z/45)*45-transform.position.z+Random.Range (-11,11);
					cx = Random.Range (60,csdist)*Mathf.Sign(pm);
				} else if(bridge2){
					cx = Mathf.RoundToInt(transform.position.x/45)*45-transform.position.x+Random.Range (-11,11);
					cy = Random.Range (60,csdist)*Mathf.Sign(pm);
				} else {
					cx = Random.Range (-100,101);
					cy = Mathf.Sqrt(csdist*csdist-cx*cx)*Mathf.Sign(pm);
				}
				if(bridge1 || bridge2 || (Physics.OverlapSphere(new Vector3(transform.position.x+cx, 4.9f, transform.position.z+cy), 5).Length==1 && (Physics.OverlapSphere(new Vector3(transform.position.x+cx, 4.9f, transform.position.z+cy), 5))[0].tag=="Ground")){
					MarchingBytes.EasyObjectPool.instance.GetObjectFromPool("PoliceCar2Prefab", new Vector3(transform.position.x+cx,4f,transform.position.z+cy), Quaternion.LookRotation(transform.position-new Vector3(transform.position.x+cx,5,transform.position.z+cy), transform.up));
					SpawnCop = false;
				}
			}
			if(SpawnTank){
				// Same placement and acceptance test again, with the tank prefab.
				pm = Random.Range (-5,6);
				if(bridge1){
					cy = Mathf.RoundToInt(transform.position.z/45)*45-transform.position.z+Random.Range (-11,11);
					cx = Random.Range (60,csdist)*Mathf.Sign(pm);
				} else if(bridge2){
					cx = Mathf.RoundToInt(transform.position.x/45)*45-transform.position.x+Random.Range (-11,11);
					cy = Random.Range (60,csdist)*Mathf.Sign(pm);
				} else {
					cx = Random.Range (-100,101);
					cy = Mathf.Sqrt(csdist*csdist-cx*cx)*Mathf.Sign(pm);
				}
				if(bridge1 || bridge2 ||(Physics.OverlapSphere(new Vector3(transform.position.x+cx, 4.9f, transform.position.z+cy), 5).Length==1 && (Physics.OverlapSphere(new Vector3(transform.position.x+cx, 4.9f, transform.position.z+cy), 5))[0].tag=="Ground")){
					MarchingBytes.EasyObjectPool.instance.GetObjectFromPool("TankPrefab", new Vector3(transform.position.x+cx,4f,transform.position.z+cy), Quaternion.LookRotation(transform.position-new Vector3(transform.position.x+cx,5,transform.position.z+cy), transform.up));
					SpawnCop = false;
				}
			}
			// Lean target for the body: four times the yaw rate, reduced at low speed the same way
			// as steering.
			if(speed<spdlock/2) k = angspeed*4*(speed/(spdlock/2));
			else k = angspeed*4;
			if(!isTank) RotateBody(21, k);
		}
		// Arrow keys set the same flags as touches and are read even while the car is dead or
		// unmoved.
		if(Input.GetKeyDown(KeyCode.LeftArrow)) left = true;//controls
		if(Input.GetKeyDown(KeyCode.RightArrow)) right = true;
		if(Input.GetKeyUp(KeyCode.LeftArrow)) left = false;
		if(Input.GetKeyUp(KeyCode.RightArrow)) right = false;
		// The water and bridge flags last one frame, so whatever sets them must do so every frame
		// for them to hold.
		sea = false;
		bridge1 = false;
		bridge2 = false;
	}

	void FixedUpdate(){
		if(!died && !unmoved){
			// A living car below starting hp regains 0.05 hp per physics step.
			if(hp>0 && hp<starthp) hp+=0.05f;
			// In the editor forward thrust needs the up arrow; in builds the car always pushes
			// forward unless reversing.
			if(Application.isEditor){
				if(Input.GetKey(KeyCode.UpArrow)) forward = true;
			} else forward = true;
			if(onGround){
				// Both sides held means reverse; one side turns with the lower rotatefrc thrust
				// plus yaw torque; neither uses full okfrc.
				if(left && right){//back
					back = true;
				}else if(left || right){//turn
					frc = rotatefrc;
					if(right){
						rb.AddTorque(transformup*rotating);
					}else if(left){
						rb.AddTorque(transformup*-rotating);
					}
				} else {//forward
					frc = okfrc;
				}
				if(back){
					forward = false;
					// Reverse thrust stops once backward speed reaches spdlock, and forward thrust
					// likewise caps spdz at spdlock.
					if(spdz>-spdlock) rb.AddForce(transformforward*-frc);
				}
				if(forward && spdz<spdlock){
					rb.AddForce(transformforward*frc);
				}
				if(spdx>0.7){
					rb.AddForce(-transformright*friction);
				}else if(spdx<-0.7){
					rb.AddForce(transformright*friction);
				}else if(spdx<0.7 && spdx>0.1){
					rb.AddForce(-transformright*(friction/10));
				}else if(spdx>-0.7 && spdx<-0.1){
					rb.AddForce(transformright*(friction/10));
				}
				// Yaw damping follows the same banded pattern with thresholds 0.1 and 0.03.
				if(angspeed>0.1){
					rb.AddTorque(-transformup*angfriction);
				}else if(angspeed<-0.1){
					rb.AddTorque(transformup*angfriction);
				}else if(angspeed<0.1 && angspeed>0.03){
					rb.AddTorque(-transformup*(angfriction/10));
				}else if(angspeed>-0.1 && angspeed<-0.03){
					rb.AddTorque(transformup*(angfriction/10));
				}
				// Skid trails appear while sideways speed exceeds skidspeed and are dropped
				// otherwise or when airborne.
				if(spdx>skidspeed || spdx<-skidspeed) AttachSkids(); else DeteachSkids();
			} else {
				DeteachSkids();
			}
			forward = false;
			back = false;
			// onGround must be set again before the next physics step, or the car counts as
			// airborne.
			onGround = false;
		}
	}

	private void RotateBody(float maxangle, float k){
		// Converts the body's z angle to -180..180, so 350° becomes -10 and can be compared with
		// k.
		float t = body.localEulerAngles.z;
		if(t>180) t = -(360-t);
		// Near-zero lean targets snap the body upright; otherwise it turns 30°/s toward k and
		// holds still within 40*deltaTime of it.
		if(k<Time.deltaTime*30 && k>-Time.deltaTime*30) body.localEulerAngles = new Vector3(0, 0, 0);
		else {
			if(t<k-Time.deltaTime*40) body.localEulerAngles = new Vector3(0, 0, body.localEulerAngles.z+Time.deltaTime*30);
			if(t>k+Time.deltaTime*40) body.localEulerAngles = new Vector3(0, 0, body.localEulerAngles.z-Time.deltaTime*30);
		}
	}

	private void AttachSkids(){
		// SkiddsAttached keeps one pair attached at a time.
		if(!SkiddsAttached){
			GameObject skid1 = MarchingBytes.EasyObjectPool.instance.GetObjectFromPool("SkidPrefab", Vector3.zero, Quaternion.Euler(0, 0, 0));
			GameObject skid2 = MarchingBytes.EasyObjectPool.instance.GetObjectFromPool("SkidPrefab", Vector3.zero, Quaternion.Euler(0, 0, 0));
			skid1.transform.parent = transform;
			skid2.transform.parent = transform;
			// Skids sit at the rear wheels, 1 unit to each side and 1.8 back.
			skid1.transform.localPosition = new Vector3(1f, -0.2f, -1.8f);
			skid2.transform.localPosition = new Vector3(-1f, -0.2f, -1.8f);
			SkiddsAttached = true;
		}
	}

	private void DeteachSkids(){
		if(SkiddsAttached){
			// Relies on the two skids being the last two children; unparenting leaves their trails
			// in the world.
			transform.GetChild(transform.childCount-2).transform.parent = null;
			transform.GetChild(transform.childCount-1).transform.parent = null;
			SkiddsAttached = false;
		}
	}

	public void fbBusted(){
		// Making the carried car non-kinematic is what the fb branch in Update detects to finish
		// the handover; Main's pcs switches to its script now.
		fbCar.GetComponent<Rigidbody>().isKinematic = false;
		main.pcs = fbCar.GetComponent<PlayerCarScript>();
	}

	private void FadeLocker(){
		if(locker!=null){
			// Sets the alpha of each locker material to fadedB (0.5), keeping the colour channels.
			for(i=0;i<locker.GetComponent<MeshRenderer>().materials.Length; i++){
				Color col = locker.GetComponent<MeshRenderer>().materials[i].color;
				locker.GetComponent<MeshRenderer>().materials[i].color = new Color(col.r, col.g, col.b, fadedB);
			}
		}
	}

	private void UnfadeLocker(){
		if(locker!=null){
		}
	}

}
