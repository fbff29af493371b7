/*
 * Store screen that returns to scene 0 on Escape or OnBack; leaving through OnBack shows a loading
 * label and adds 100000 to the saved Cash value.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoreScrpit : MonoBehaviour {
    GameObject UI;
	// Use this for initialization
	void Start () {
        UI = GameObject.FindGameObjectWithTag("UI");
    }
	
	// Update is called once per frame
	void Update () {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnBack();
        }
    }
    public void OnBack()
    {
        Application.LoadLevel(0);
        UI.transform.GetChild(3).GetChild(0).GetComponent<Text>().text = "Loading...";
        PlayerPrefs.SetInt("Cash", PlayerPrefs.GetInt("Cash") + 100000);
    }
}
