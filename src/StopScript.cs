using UnityEngine;

/// <summary>
/// Adds no behaviour. Both methods are empty.
/// </summary>
public class StopScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}



}
