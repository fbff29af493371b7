using UnityEngine;
using UnityEngine.UI;

public class SplashScript : MonoBehaviour {
    float az;
	// Use this for initialization
	void Start () {
        
	
	}
	
	// Update is called once per frame
	void Update () {
        az += Time.deltaTime;
        // Moves to scene 1 after 1.2 seconds.
        if (az>1.2f)
        {
            Application.LoadLevel(1);
        }
    }
}
