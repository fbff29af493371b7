/*
 * Logs this object's own tag whenever another collider enters its trigger.
 */
using UnityEngine;

public class TriggerScript : MonoBehaviour
{
    void OnTriggerEnter(Collider col)
    {
        Debug.Log(tag);
    }
    void Start ()
    {
		
	}
	
	void Update ()
    {
		
	}
}
