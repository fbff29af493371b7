/*
 * Makes an object a one-shot explosive. Any collision except with Ground fires Explode if the
 * other body has no Rigidbody or moves faster than explosionVelocity. Explode adds score, pushes
 * nearby rigidbodies and shows the effect child and alternate mesh. Becoming visible starts a
 * two-step FixedUpdate countdown through f and z that makes the body kinematic unless Explode set
 * mch in between. OnEnable undoes the explosion so the object can be reused.
 */
using UnityEngine;

public class ExplodingObjectScript : MonoBehaviour
{
    //Explos
    public float radius = 5f;
    public float power = 2000f;
    public float upmod = 600f;
    public float rotating = 10f;
    public float explosionVelocity = 7f;
    public bool fxd = true;
    public bool stc = false;
    private bool exploded = false;
    private GameObject explosion;

    private bool f = false;
    private bool z = false;
    private bool aa = false;
    private bool bb = false;
    private bool mch = false;

    private MeshRenderer mmesh;
    private MeshRenderer emesh;

    private Main main;

    void OnBecameVisible()
    {
        // Only an unexploded object with fxd set arms the countdown that FixedUpdate reads.
        if (!exploded)
        {
            if (fxd)
            {
                f = true;
            }
        }
        if (explosion != null)
                explosion.SetActive(false);
    }
    void OnCollisionEnter(Collision col)
    {
        if (!col.gameObject.CompareTag("Ground") && !exploded)
        {
            // A collider without a Rigidbody always triggers; a moving one must exceed
            // explosionVelocity, 7 by default.
            if (col.gameObject.GetComponent<Rigidbody>() == null || col.gameObject.GetComponent<Rigidbody>().velocity.magnitude > explosionVelocity)
            {
                exploded = true;
                Explode(radius, power, upmod, rotating);
            }
        }
    }

    void OnEnable()
    {
        exploded = false;
        // On the first enable OnEnable runs before Start, so explosion and emesh are still null
        // and these checks skip the reset.
        if (explosion != null)
            explosion.SetActive(false);
        if (emesh != null)
        {
            mmesh.enabled = true;
            emesh.enabled = false;
        }
    }

    // Use this for initialization
    void Start()
    {
        main = main = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Main>();
        mmesh = GetComponent<MeshRenderer>();
        // Child 0 is used as the explosion effect, and child 1, if present, supplies the mesh
        // shown after exploding.
        if (transform.childCount != 0)
        {
            explosion = transform.GetChild(0).gameObject;
            if (transform.childCount > 1)
            {
                emesh = transform.GetChild(1).GetComponent<MeshRenderer>();
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
  
    }
    void Explode(float radius, float force, float upmod, float rotating)
    {
        
        // Each explosion adds a fixed 355 to score and explodeB to plusCash on Main.
        main.score += 355;
        main.plusCash+=main.explodeB;
        // Stops the pending FixedUpdate countdown from making this body kinematic again.
        mch = true;
        if (fxd && !stc)
             GetComponent<Rigidbody>().isKinematic = false;
            Collider[] cols = (Physics.OverlapSphere(transform.position, radius));
        
        foreach (Collider col in cols)
        {
            
                Rigidbody rb = col.GetComponent<Rigidbody>();
            if (rb != null)
            {
                // Other bodies get an impulse along their own up axis, an outward impulse and a
                // random torque; with defaults each torque axis is drawn from -20000 to 20000.
                if (rb != GetComponent<Rigidbody>())
                {
                    rb.AddForce(rb.transform.up * upmod, ForceMode.Impulse);
                    rb.AddForce((rb.transform.position - transform.position).normalized * force, ForceMode.Impulse);
                    rb.AddTorque(Random.Range(-force * rotating, force * rotating), Random.Range(-force * rotating, force * rotating), Random.Range(-force * rotating, force * rotating));
                
                
                }
                else
                {
                    if (fxd && !stc)
                        GetComponent<Rigidbody>().isKinematic = false;
                    rb.AddForce(rb.transform.up * upmod/5f, ForceMode.Impulse);
                    // The own body gets a fifth of the impulses. With defaults that is 120 upward
                    // plus 400 in a direction built from integer components -1, 0 or 1, which
                    // comes out zero when all three are 0.
                    rb.AddForce(((new Vector3(Random.Range(-1, 2), Random.Range(-1, 2), Random.Range(-1, 2))).normalized * force/5f), ForceMode.Impulse);
                    rb.AddTorque(Random.Range(-force * rotating, force * rotating), Random.Range(-force * rotating, force * rotating), Random.Range(-force * rotating, force * rotating));
                }
            }
        }
        if (explosion != null)
        {
            explosion.SetActive(true);
        }
        if (emesh != null)
        {
            mmesh.enabled = false;
            emesh.enabled = true;
        }
        if (fxd && !stc)
            GetComponent<Rigidbody>().isKinematic = false;
    }
    void FixedUpdate()
    {
        if (f)
        {
            z = true;
            f = false;
        }
        else
        if (z && !stc)
        {
            if (!mch)
            {
                GetComponent<Rigidbody>().isKinematic = true;
            }
            else
            {
                mch = false;
            }
            z = false;
        }
    }
}
