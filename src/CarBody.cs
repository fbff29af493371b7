/*
 * Sets the body's centre of mass 0.07 up and, while Left Alt is held, puts it back at (0,7,0),
 * upright and motionless, every physics step.
 */
using UnityEngine;
using UnityEngine.UI;

public class CarBody : MonoBehaviour
{
    Rigidbody rb;
    // Use this for initialization
    void Start()
    {
        rb = GetComponent<Rigidbody>();
        rb.centerOfMass = new Vector3(0, 0.07f, 0);
    }
    void FixedUpdate()
    {
        if (Input.GetKey(KeyCode.LeftAlt))
        {
            rb.velocity = new Vector3(0, 0, 0);
            transform.position = new Vector3(0, 7, 0);
            rb.velocity = new Vector3(0, 0, 0);
            rb.rotation = Quaternion.Euler(0, 0, 0);
        }
    }
}
