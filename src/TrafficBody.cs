/*
 * Holds the driving state of one traffic car. RayScript writes distance1 and distance2 into it,
 * and TrafficWheel copies the speed cap, braking, steering and direction flags from it. A
 * collision, or braking while forward speed is between -0.7 and 0.7, marks the car unmoved, stops
 * forward driving and assigns a loaded physic material.
 */
using UnityEngine;

public class TrafficBody : MonoBehaviour
{
    public bool forward = true;
    public bool backward;
    public bool brake;
    public bool stopped;
    public bool unmoved;
    public float braking = 30;
    public float spdlock = 13;
    private float DestroyDistance = 360;
    public float length = 4;
    public float distance1, distance2;
    private float sensivity = 10;
    public float rotation;
    private float distance;
    private GameObject player;
    private float startspdlock;
    private float stoplength = 20;
    public LayerMask StopsMask;
    public LayerMask TrafficMask;
    private RaycastHit stp;
    private RaycastHit trf;
    private Vector3 pos;
    private Vector3 dir;

    private void OnCollisionEnter(Collision col)
    {
        unmoved = true;
        forward = false;
        GetComponent<Collider>().material = Resources.Load("Materials/TrafficMaterial") as PhysicMaterial;
    }

    void Start()
    {
        forward = true;
        // With int arguments Random.Range returns -4 to 3, so the default cap of 13 becomes 9 to
        // 16.
        spdlock += Random.Range(-4, 4);
        startspdlock = spdlock;
        player = GameObject.FindGameObjectWithTag("Player");
    }
    private void Update()
    {
        pos = transform.position;
        dir = transform.TransformDirection(Vector3.forward);
        distance = Vector3.Distance(pos, player.transform.position);
        
            if (distance > DestroyDistance)
        {
            brake = false;
        }
        // Steering angle from the two ray readings. With length 4, distance1 = 1 and distance2 = 4
        // give (-(0) + 3) * 10 = 30 degrees, and equal readings give 0.
        rotation = ( - (length - distance2) + (length - distance1)) * sensivity;
        if (brake)
        {
            if (transform.InverseTransformDirection(GetComponent<Rigidbody>().velocity).z < 0.7 && transform.InverseTransformDirection(GetComponent<Rigidbody>().velocity).z > -0.7)
            {
                unmoved = true;
                forward = false;
                GetComponent<Collider>().material = Resources.Load("Materials/TrafficMaterial") as PhysicMaterial;
            }
        }
    }
}
