/*
 * Drives the main menu. Start finds the menu, settings and store roots by name and shows only the
 * menu, and the button handlers swap which of them is active. Update applies the saved mute
 * setting every frame and maps Escape to Back.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class MenuMain : MonoBehaviour
{
	GameObject mUI, sUI, stUI, RD;
	public Text start, st, s;
	AudioSource click;
	GameObject AG;
	bool dm = true;
	void Start()
	{
		// Defaults Muted to 0, so OnOff's first toggle mutes.
		if (!PlayerPrefs.HasKey("Muted")) PlayerPrefs.SetInt("Muted", 0);
		mUI = GameObject.Find("MenuUI");
		sUI = GameObject.Find("SettingsUI");
		stUI = GameObject.Find("StoreUI");
		AG = mUI.transform.GetChild(4).gameObject;
		RD = sUI.transform.GetChild(7).gameObject;
		mUI.SetActive(true);
		sUI.SetActive(false);
		stUI.SetActive(false);
		RD.SetActive(false);
		start = mUI.transform.GetChild(2).GetChild(1).GetChild(0).GetComponent<Text>();
		st = mUI.transform.GetChild(2).GetChild(2).GetChild(0).GetComponent<Text>();
		s = mUI.transform.GetChild(2).GetChild(3).GetChild(0).GetComponent<Text>();
		// Overwrites the default, so the cash grant in Restore works only in development builds or
		// with the "Cheater" key.
		dm = Debug.isDebugBuild;
		click = GetComponent<AudioSource>();
	}

	void Update()
	{
		if (PlayerPrefs.GetInt("Muted") == 1) AudioListener.volume = 0;
		else AudioListener.volume = 1;
		if (Input.GetKeyDown(KeyCode.Escape)) Back();
	}

    public void StartGame()
	{
		start.text = "Loading...";
		Application.LoadLevel(2);
	}

	public void Settings()
	{
		mUI.SetActive(false);
		sUI.SetActive(true);
	}

	public void Yay()
	{
		AG.SetActive(false);
	}

	public void Store()
	{
		mUI.SetActive(false);
		stUI.SetActive(true);
		// With the "Cheater" key, each visit to the store flips the collision state.
		if (PlayerPrefs.HasKey("Cheater")) ToggleGodMode();
		Debug.Log(PlayerPrefs.GetInt("GM"));
	}

	public void Back()
	{
		sUI.SetActive(false);
		stUI.SetActive(false);
		mUI.SetActive(true);
		RD.SetActive(false);
	}

	/// <summary>
	/// The label under child 3 shows the new setting, "OFF" when muted.
	/// </summary>
	public void OnOff() {
		if (PlayerPrefs.GetInt("Muted") == 0)
		{
			PlayerPrefs.SetInt("Muted", 1);
			sUI.transform.GetChild(3).GetChild(0).GetChild(0).GetComponent<Text>().text = "OFF";
		}
		else
		{
			PlayerPrefs.SetInt("Muted", 0);
			sUI.transform.GetChild(3).GetChild(0).GetChild(0).GetComponent<Text>().text = "ON";
		}
	}

	public void Reset()
	{
		RD.SetActive(true);
	}

	public void Restore()
	{
		if (dm || PlayerPrefs.HasKey("Cheater"))
			PlayerPrefs.SetInt("Cash", PlayerPrefs.GetInt("Cash") + 100000);
	}

	/// <summary>
	/// Wipes every saved preference, including cash, high score and the tutorial flag, then sets CC
	/// and reloads scene 0.
	/// </summary>
	public void OnOk()
	{
		PlayerPrefs.DeleteAll();
		PlayerPrefs.SetInt("CC", 1);
		Application.LoadLevel(0);
	}

	public void OnCancel()
	{
		RD.SetActive(false);
	}

	public void Quit()
	{
		Application.Quit();
	}

	public void ToggleGodMode()
	{
		if (PlayerPrefs.GetInt("GM") == 0)
		{
			// Stops collisions between layer 16 and four other layers; GM stores the state so the
			// next call reverses it.
			Physics.IgnoreLayerCollision(16, 10, true);
			Physics.IgnoreLayerCollision(16, 11, true);
			Physics.IgnoreLayerCollision(16, 18, true);
			Physics.IgnoreLayerCollision(16, 21, true);
			PlayerPrefs.SetInt("GM", 1);
		}
		else
		{
			Physics.IgnoreLayerCollision(16, 10, false);
			Physics.IgnoreLayerCollision(16, 11, false);
			Physics.IgnoreLayerCollision(16, 18, false);
			Physics.IgnoreLayerCollision(16, 21, false);
			PlayerPrefs.SetInt("GM", 0);
		}
	}

	public int TimeInSeconds()
	{
		return (int)System.DateTime.Now.TimeOfDay.TotalSeconds;
	}

	public void Click()
	{
		click.Play();
	}
}
