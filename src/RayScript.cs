/*
 * Casts a ray forward from this object each frame against RailsMask, up to the parent
 * TrafficBody's length. It writes the hit distance, or the full length on a miss, into that body.
 * A ray tagged ray1 fills distance2 and one tagged ray2 fills distance1.
 */
using UnityEngine;

public class RayScript : MonoBehaviour
{
    public LayerMask RailsMask;
    private Vector3 fwd;
    private Vector3 pos;
    RaycastHit rh;
    TrafficBody trafficbody;
    float length;

    // Use this for initialization
    void Start()
    {
        trafficbody = transform.parent.GetComponent<TrafficBody>();
        length = trafficbody.length;
    }

    // Update is called once per frame
    void Update()
    {
        fwd = transform.TransformDirection(Vector3.forward);
        pos = transform.position;
        if (Physics.Raycast(pos, fwd, out rh, length, RailsMask))
        {
            if(tag == "ray1") trafficbody.distance2 = rh.distance;
            if (tag == "ray2") trafficbody.distance1 = rh.distance;
        }
        else
        {
            if (tag == "ray1") trafficbody.distance2 = length;
            if (tag == "ray2") trafficbody.distance1 = length;
        }
        Debug.DrawRay(transform.position, transform.forward*length, Color.white);
    }
}
