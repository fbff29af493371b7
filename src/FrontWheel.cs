/*
 * Moves one steerable wheel. On each physics step while it is in contact, it opposes sideways slip
 * and applies arrow-key throttle or reverse, then sets its local yaw from the left and right keys.
 * Contact is latched by OnCollisionStay and cleared at the end of every FixedUpdate.
 */
using UnityEngine;

public class FrontWheel : MonoBehaviour
{
    private Rigidbody rb;
    private Rigidbody bodyrb;
    private float frc;
    private float friction = 850f;
    private float spdlock = 40f;
    private float rotation;
    private float angle = 23f;
    private float delta = 250f;
    bool onGround;

    private void OnCollisionStay(Collision col)
    {
        onGround = true;
    }
    void Start()
    {
        rb = GetComponent<Rigidbody>();
        // Puts the centre of mass at the body's local origin rather than at the point Unity
        // derives from the colliders.
        rb.centerOfMass = new Vector3(0,0,0);
    }
    void FixedUpdate()
    {

      

        if (onGround) {
            // Local x is sideways speed. Above 0.7 in either direction the full 850 opposes it,
            // between 0.1 and 0.7 only 85 does, and under 0.1 nothing is applied.
            if (transform.InverseTransformDirection(rb.velocity).x > 0.7)
            rb.AddForce(-transform.right * friction);
            if(transform.InverseTransformDirection(rb.velocity).x < -0.7)
            rb.AddForce(transform.right * friction);
            if (transform.InverseTransformDirection(rb.velocity).x < 0.7)
                if (transform.InverseTransformDirection(rb.velocity).x > 0.1)
                    rb.AddForce(-transform.right * (friction/10));
            if (transform.InverseTransformDirection(rb.velocity).x > -0.7)
                if (transform.InverseTransformDirection(rb.velocity).x < -0.1)
                    rb.AddForce(transform.right * (friction/10));
            // Throttle pushes only while local forward speed is under spdlock. Reverse pushes only
            // while that speed is between -spdlock and 0.5.
            if (Input.GetKey(KeyCode.UpArrow))
                if (transform.InverseTransformDirection(rb.velocity).z < spdlock)
                {
                    rb.AddForce(transform.forward * frc);
                }
            if (Input.GetKey(KeyCode.DownArrow))
                if (transform.InverseTransformDirection(rb.velocity).z > -spdlock)
                    if (transform.InverseTransformDirection(rb.velocity).z < 0.5) 
                        rb.AddForce(-transform.forward * frc);
        }
        spdlock = 40f;
        if (Input.GetKey(KeyCode.LeftArrow))
        {
            // Steering lowers the cap to 35, and the cap is reset to 40 at the start of every
            // step.
            spdlock = 35f;
            if (rotation > -angle)
            rotation -= Time.deltaTime * 250;
        }
        else if (Input.GetKey(KeyCode.RightArrow))
        {
            spdlock = 35f;
            if (rotation < angle)
            rotation += Time.deltaTime * 250;
        }
        else
        {
            if (rotation > 0)
                rotation -= 250;
            if (rotation < 0)
                rotation += 250;
            if (rotation > -1 && rotation < 1)
                rotation = 0;
            rotation = 0;
        }
        transform.localRotation = Quaternion.Euler(0, rotation, 0);
        onGround = false;
        }
}
