/*
 * Runs the settings screen: keeps the Muted key (0 or 1, default 0) in sync with an ON/OFF label,
 * returns to scene 0 on Escape or OnBack, and Reset clears every PlayerPrefs key.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsMain : MonoBehaviour {
    GameObject UI;
	// Use this for initialization
	void Start () {
        UI = GameObject.FindGameObjectWithTag("UI");
        if (!PlayerPrefs.HasKey("Muted"))
        {
            PlayerPrefs.SetInt("Muted", 0);
        }
        if (PlayerPrefs.GetInt("Muted") == 0)
        {
            UI.transform.GetChild(3).GetChild(0).GetChild(0).GetComponent<Text>().text = "ON";
        }
        else
        {
            UI.transform.GetChild(3).GetChild(0).GetChild(0).GetComponent<Text>().text = "OFF";
        }
    }
	
	// Update is called once per frame
	void Update () {
		if(Input.GetKeyDown(KeyCode.Escape))
        {
            OnBack();
        }
	}
    public void OnBack()
    {
        Application.LoadLevel(0);
        UI.transform.GetChild(5).GetChild(0).GetComponent<Text>().text = "Loading...";
    }
    public void OnOff()
    {
        // Toggles between 0 and 1; ParkingMain.OnStart reads this key to silence the
        // AudioListener.
        if (PlayerPrefs.GetInt("Muted")==0)
        {
            PlayerPrefs.SetInt("Muted", 1);
            UI.transform.GetChild(3).GetChild(0).GetChild(0).GetComponent<Text>().text = "OFF";
        }
        else
        {
            PlayerPrefs.SetInt("Muted", 0);
            UI.transform.GetChild(3).GetChild(0).GetChild(0).GetComponent<Text>().text = "ON";
        }
    }
    public void Reset()
    {
        // Removes every saved key, including cash, unlocked cars and upgrades, which ParkingMain
        // recreates with defaults on its next Update.
        PlayerPrefs.DeleteAll();
    }
}
