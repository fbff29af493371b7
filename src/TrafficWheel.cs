/*
 * Applies forces for one traffic car wheel. Update copies driving state and local velocity from
 * the parent TrafficBody, and FixedUpdate uses those copies. Wheels tagged Front resist sideways
 * slip and steer to the body's rotation, while wheels tagged Rear resist slip, brake and drive.
 * Ground contact is latched by OnCollisionStay and cleared at the end of each physics step.
 */
using UnityEngine;

public class TrafficWheel : MonoBehaviour
{
    bool onGround;
    bool left, right, forward, backward, brake, stopped, unmoved;
    private Rigidbody rb;
    private float frc = 1000f;
    private float friction = 1600f;
    private float spdlock = 15f;
    private float rotation;
    private float braking;
    private float spdx, spdz;
    private Vector3 transformforward, transformright;
    private TrafficBody trafficbody;
    void OnCollisionStay(Collision col)
    {
        onGround = true;
    }
    void Start()
    {
        rb = GetComponent<Rigidbody>();
        trafficbody = transform.parent.GetComponent<TrafficBody>();
    }
    void Update()
    {
        spdlock = trafficbody.spdlock;
        braking = trafficbody.braking;
        unmoved = trafficbody.unmoved;
        stopped = trafficbody.stopped;
        rotation = trafficbody.rotation;
        forward = trafficbody.forward;
        backward = trafficbody.backward;
        brake = trafficbody.brake;
        // Local x is sideways speed and local z is forward speed. They are sampled once per frame,
        // so several physics steps within one frame reuse the same values.
        spdx = transform.InverseTransformDirection(rb.velocity).x;
        spdz = transform.InverseTransformDirection(rb.velocity).z;
        transformright = transform.right;
        transformforward = transform.forward;
        if(unmoved) GetComponent<Collider>().material = Resources.Load("Materials/TrafficMaterial") as PhysicMaterial;
    }
    void FixedUpdate()
    {
        if (CompareTag("Front"))
        {
            if(onGround && !unmoved){
                // Slip resistance uses the full 1600 above 0.7 in either direction, 160 between
                // 0.1 and 0.7, and nothing under 0.1.
                if (spdx > 0.7) 
                rb.AddForce(-transformright * friction);
                if (spdx < -0.7)  
                rb.AddForce(transformright * friction);
                if (spdx < 0.7 && spdx > 0.1)  
                rb.AddForce(-transformright * (friction / 10));
                if (spdx > -0.7 && spdx < -0.1)  
                rb.AddForce(transformright * (friction / 10));
            }
            if (!unmoved)
            transform.localRotation = Quaternion.Euler(0, rotation, 0);
            else transform.localRotation = Quaternion.Euler(0, 0, 0);
        }
        if (CompareTag("Rear"))
        {
            if (onGround && !unmoved)
            {
                // Exceeding the cap by more than 0.5 sets brake for this step. Update copies the
                // body's flag over it again on the next frame.
                if(spdz > spdlock+0.5)
                brake = true;
                if (spdx > 0.7)
                rb.AddForce(-transformright * friction);
                if (spdx < -0.7)
                rb.AddForce(transformright * friction);
                if (spdx < 0.7 && spdx > 0.1)
                rb.AddForce(-transformright * (friction / 10));
                if (spdx > -0.7 && spdx < -0.1)
                rb.AddForce(transformright * (friction / 10));
            if (brake && !stopped)
                {
                    // Braking changes velocity directly, ignoring mass, by braking units (30 by
                    // default) against the motion above 0.5. Between 0.1 and 0.5 it uses a tenth
                    // of that.
                    if (spdz > 0.5)
                    rb.AddForce(-transformforward * braking, ForceMode.VelocityChange);
                    if (spdz < -0.5)
                    rb.AddForce(transformforward * braking, ForceMode.VelocityChange);
                    if (spdz < 0.5 && spdz > 0.1)
                    rb.AddForce(-transformforward * (braking / 10), ForceMode.VelocityChange);
                    if (spdz > -0.5 && spdz < -0.1)
                    rb.AddForce(transformforward * (braking / 10), ForceMode.VelocityChange);
                }
                // The drive force of 1000 is added only while not braking and while speed is under
                // the cap in the chosen direction.
                if (forward && !unmoved && !brake && spdz < spdlock)
                {
                    rb.AddForce(transformforward * frc);
                }
                if (backward && !unmoved && !brake && spdz > -spdlock)
                {
                    rb.AddForce(transformforward * -frc);
                }
            }
        }
        onGround = false;
    }
}
