using UnityEngine;

/// <summary>
/// Marks the parent PlayerCarScript as grounded while anything stays inside this trigger.
/// </summary>
public class GroundTriggerScript : MonoBehaviour
{
    PlayerCarScript script;
    void OnTriggerStay()
    {
        script.onGround = true;
    }
    // Use this for initialization
    void Start()
    {
        script = transform.parent.GetComponent<PlayerCarScript>();
    }

    // Update is called once per frame
    void Update()
    {
    }
}
