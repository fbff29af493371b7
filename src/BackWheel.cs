/*
 * Pushes this wheel's rigidbody along its own axes while it touches something: arrow keys drive
 * forward, brake or reverse under a speed cap, and a sideways force resists lateral sliding.
 * FixedUpdate applies the forces first and only then recomputes friction and spdlock from the
 * steering keys, so those values take effect on the next physics step.
 */
using UnityEngine;
using UnityEngine.UI;

public class BackWheel : MonoBehaviour
{
    private Rigidbody rb;
    private float frc = 2000;
    private float stablefriction = 1300;
    private float friction;
    private float spdlock = 10;
    private float braking = 1200;
    /// <summary>
    /// Set by OnCollisionStay and cleared at the end of each FixedUpdate, so forces are applied
    /// only on a step that follows a reported contact.
    /// </summary>
    private bool onGround;
    void OnCollisionStay(Collision col)
    {
        onGround = true;
    }
    void Start()
    {
        rb = GetComponent<Rigidbody>();
        rb.centerOfMass = new Vector3(0, 0, 0);
    }

    void FixedUpdate()
    {
        if (onGround == true)
        {
            if (Input.GetKey(KeyCode.UpArrow))
            {
                if (transform.InverseTransformDirection(rb.velocity).z < spdlock)
                {
                    rb.AddForce(transform.forward * frc);
                }
            }
            if (Input.GetKey(KeyCode.DownArrow))
            {
                if (transform.InverseTransformDirection(rb.velocity).z > -spdlock)
                {
                    // Below 0.5 forward speed the wheel reverses with the full drive force; moving
                    // forward faster than that, it brakes with the weaker braking force.
                    if (transform.InverseTransformDirection(rb.velocity).z < 0.5)
                    {
                        rb.AddForce(-transform.forward * frc);
                    }
                    else
                    {
                        rb.AddForce(-transform.forward * braking);
                    }
                }
            }
            // Sideways speed above 0.7 gets the full opposing friction, between 0.1 and 0.7 a
            // tenth of it, below 0.1 none. Friction starts at 0, so the first grounded step adds
            // no sideways push.
            if (transform.InverseTransformDirection(rb.velocity).x > 0.7)
            {
                rb.AddForce(-transform.right * friction);
            }
            if (transform.InverseTransformDirection(rb.velocity).x < -0.7)
            {
                rb.AddForce(transform.right * friction);
            }
            if (transform.InverseTransformDirection(rb.velocity).x < 0.7)
            {
                if (transform.InverseTransformDirection(rb.velocity).x > 0.1)
                {
                    rb.AddForce(-transform.right * friction / 10);
                }
            }
            if (transform.InverseTransformDirection(rb.velocity).x > -0.7)
            {
                if (transform.InverseTransformDirection(rb.velocity).x < -0.1)
                {
                    rb.AddForce(transform.right * friction / 10);
                }
            }
        }
        if ((Input.GetKey(KeyCode.RightArrow) == true) || (Input.GetKey(KeyCode.LeftArrow) == true))
        {
            // Example: a sideways speed of 2 gives 530 + 104 = 634 while steering and 1300 + 80 =
            // 1380 otherwise, so steering lets the wheel slide more and caps speed at 27 instead
            // of 31.
            friction = 530 + Mathf.Abs(transform.InverseTransformDirection(rb.velocity).x * 52);
            spdlock = 27;
        }
        else
        {
            friction = stablefriction + Mathf.Abs(transform.InverseTransformDirection(rb.velocity).x * 40);
            spdlock = 31;
        }
        onGround = false;
    }
}
