/*
 * Lets a rigidbody simulate only while on screen: it is kinematic when enabled or invisible and
 * dynamic once visible. The first OnEnable caches the local pose and Rigidbody, and each later
 * enable restores that pose so the object starts fresh.
 */
using UnityEngine;

public class PhysObjectScript : MonoBehaviour {

    public Vector3 pos;
    public Quaternion rot;

    Rigidbody rb;
    bool first=true;

    // Use this for initialization
    void Start () {
	}

    void OnBecameVisible()
    {
        rb.isKinematic = false;
    }
    void OnBecameInvisible()
    {
        rb.isKinematic = true;
    }

    void OnEnable()
    {
        if (first)
        {
            pos = transform.localPosition;
            rot = transform.localRotation;
            rb = GetComponent<Rigidbody>();
            first = false;
        }
        else
        {
            transform.localPosition = pos;
            transform.localRotation = rot;
        }

        rb.isKinematic = true;
    }

        
    // Update is called once per frame
    void Update () {
	
	}
}
