/*
 * Runs one play session from the camera object. OnEnable instantiates the car prefab named by the
 * "CN" preference, and Start then caches its components and UI children found by fixed index under
 * the "UI" tag, so that hierarchy order must stay as it is. Update drives the tutorial, floating
 * cash text, camera follow, the busted timer, high score and star tiers, and the tier sets how
 * many of each pursuer type is needed. FixedUpdate adds timed score, zooms with speed and plays
 * the busted sequence. OnBusted pays out cash, saves high score and play counts, and may show a
 * Chartboost interstitial.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using System;
using Random = UnityEngine.Random;

public class Main : MonoBehaviour
{
	public bool playerLocked, pal;
	public GameObject car;
	public TilesInfo tls;
	/// <summary>
	/// r counts down from 0 after each lock frame; sit is the countdown to the next timed score
	/// award.
	/// </summary>
	private float r = 0, sit;
	public TilesBase tiles;
	/// <summary>
	/// Targets per pursuer type, rewritten from the star tier in Update while the stars are shown.
	/// </summary>
	public int CopNeed, BigCopNeed, TankNeed;
	[HideInInspector] public int CopCount, BigCopCount, TankCount;
	/// <summary>
	/// Steps left in the star blink; it is set to flc on a tier rise and decremented every fixed
	/// step.
	/// </summary>
	public int fl;
	private bool showStars;
	public int score, highscore, stars;
	private Text scoretext, starstext, hstext, aystext, bustedtext, bscoretext, cashtext, pcashtext;
	private GameObject pausePanel, bustedPanel;
	private GameObject pause;
	private GameObject ays;
	/// <summary>
	/// Score frozen when the car is first seen dead; dss marks that it has been captured.
	/// </summary>
	private int diedScore;
	private bool dss;

	/// <summary>
	/// Camera offset from the car; with the defaults the camera sits 320 units off on x, 421.8 high
	/// and 420 off on z.
	/// </summary>
	public float up = 100, side = 100, distance = 320;
	/// <summary>
	/// -10 marks the lock timer as idle; any other value is the seconds left before a bust can
	/// trigger.
	/// </summary>
	private float lt = -10;
	public float speedS = 17;
	public int flc = 75;
	/// <summary>
	/// Time scale used whenever play runs; it is restored on resume, on reload and while tutorial
	/// input is held.
	/// </summary>
	public float sts = 1.1f;
	public float baseCamSize = 23;
	public int copB = 200;
	public int explodeB = 75, trafficB = 75, coinB = 100;
	/// <summary>
	/// Fraction of the final score paid as cash; Start shifts it by -0.02 to +0.03.
	/// </summary>
	public float scoreB = 0.05f;
	public bool playerSet;
	public Vector3 ppos = Vector3.zero;
	public int prot;

	/// <summary>
	/// Runs before Start, so the car exists when Start reads its components; the handler is removed
	/// again in OnDisable.
	/// </summary>
	void OnEnable()
	{
		// The name must match a prefab under Resources/Player Cars.
		car = (GameObject)Resources.Load("Player Cars/" + PlayerPrefs.GetString("CN"));
		car = Instantiate<GameObject>(car);

		ChartboostSDK.Chartboost.didCompleteRewardedVideo += didCompleteRewardedVideo;
	}

	void Start()
	{
		Time.timeScale = sts;
		showStars = true;
		ppos = Vector3.zero;
		tiles = new TilesBase();
		tls = new TilesInfo();
		EText = GameObject.FindGameObjectWithTag("UI").transform.GetChild(12).gameObject;
		pcs = car.GetComponent<PlayerCarScript>();
		carrb = car.GetComponent<Rigidbody>();
		cmr = GetComponent<Camera>(); 
		scoretext = GameObject.FindGameObjectWithTag("UI").transform.GetChild(1).GetComponent<Text>();
		starstext = GameObject.FindGameObjectWithTag("UI").transform.GetChild(2).GetChild(0).GetChild(0).GetComponent<Text>();
		pausePanel = GameObject.FindGameObjectWithTag("UI").transform.GetChild(4).gameObject; bustedPanel = GameObject.FindGameObjectWithTag("UI").transform.GetChild(5).gameObject;
		BHSText = bustedPanel.transform.GetChild(6).gameObject;
		lb = GameObject.FindGameObjectWithTag("UI").transform.GetChild(11).GetChild(0).gameObject;
		rb = GameObject.FindGameObjectWithTag("UI").transform.GetChild(11).GetChild(1).gameObject;
		bscoretext = bustedPanel.transform.GetChild(1).GetComponent<Text>();
		pause = pausePanel.transform.GetChild(0).gameObject; ays = pausePanel.transform.GetChild(1).gameObject;
		aystext = ays.transform.GetChild(0).GetComponent<Text>(); hstext = pausePanel.transform.GetChild(2).GetComponent<Text>(); bustedtext = bustedPanel.transform.GetChild(0).GetComponent<Text>();
		cashtext = GameObject.FindGameObjectWithTag("UI").transform.GetChild(6).gameObject.GetComponent<Text>();
		pcashtext = GameObject.FindGameObjectWithTag("UI").transform.GetChild(5).transform.GetChild(4).GetComponent<Text>();
		t1 = GameObject.FindGameObjectWithTag("UI").transform.GetChild(8).gameObject;
		t2 = GameObject.FindGameObjectWithTag("UI").transform.GetChild(9).gameObject;
		t3 = GameObject.FindGameObjectWithTag("UI").transform.GetChild(10).gameObject;
		VideoButton = bustedPanel.transform.GetChild(5).gameObject;
		t1.SetActive(false); t2.SetActive(false); t3.SetActive(false);
		bustedtext.text = "Busted!";
		music = GameObject.FindGameObjectWithTag("Music").GetComponent<AudioSource>();
		smv = music.volume;
		if (PlayerPrefs.GetInt("Muted") == 1)  AudioListener.volume = 0;
		cash = PlayerPrefs.GetInt("Cash");
		if (PlayerPrefs.HasKey("HS")) highscore = PlayerPrefs.GetInt("HS");
		// Integer Random.Range excludes the upper bound, so the first tile is named "1", "2" or
		// "3".
		tiles.SpawnTile(Random.Range(1, 4).ToString(), 0, 0);
		// The car starts at a random x and z in [-100, 100) until ppos moves it, and the camera's
		// initial size becomes the zoom base.
		car.transform.position = new Vector3(Random.Range(-100, 100), 2, Random.Range(-100, 100)); baseCamSize = GetComponent<Camera>().orthographicSize;
		scoreB += Random.Range(-2, 4) * 0.01f;
		ChartboostSDK.Chartboost.cacheRewardedVideo(ChartboostSDK.CBLocation.MainMenu);
		ChartboostSDK.Chartboost.cacheInterstitial(ChartboostSDK.CBLocation.MainMenu);
	}

	public Rigidbody carrb;
	private Camera cmr;
	public bool busted = false;
	private int tab = 0;
	AudioSource music;
	float smv;
	private int finalScore = 0;
	public int cash, plusCash;
	public Color yellow;
	private float starty;
	private bool fadeButtons;
	GameObject lb, rb;
	public float ttf = 1f;
	GameObject t1, t2, t3;
	/// <summary>
	/// Seconds each tutorial step needs its input held: left, right, then both.
	/// </summary>
	float lbn = 0.7f, rbn = 0.7f, bbn = 1f;
	/// <summary>
	/// Tutorial stage: 0 is none or done, 1 left, 2 right, 3 both, 4 finished.
	/// </summary>
	int ttt;
	GameObject VideoButton;
	bool canShowAd;
	public bool calledOB;
	int sinceAd;
	bool rewarded;
	GameObject EText;
	int ppcash;
	float ehei = 50;
	float lbt, rbt, bbt;
	public PlayerCarScript pcs;
	public LayerMask buildings;
	GameObject BHSText;
	void Update()
	{
		// plusCash grew since last frame, so the increase shows as floating text; going from 40 to
		// 65 shows "+25".
		if (plusCash != ppcash)
        {
			string n = "+";
			int g = plusCash - ppcash;
			GetEText(n + g.ToString());
		}
		// During tutorial stages time runs only while the required input is held, and the hold is
		// tallied in unscaled time so the tally does not depend on the time scale.
		if (ttt == 1)
		{
			if (pcs.left)
			{
				lbt += Time.unscaledDeltaTime;
				Time.timeScale = sts;
			}
			else
            {
				Time.timeScale = 0;
			}
		}
		if (ttt == 2)
		{
			if (pcs.right)
			{
				rbt += Time.unscaledDeltaTime;
				Time.timeScale = sts;
			}
			else
			{
				Time.timeScale = 0;
			}
		}
		if (ttt == 3)
		{
			if (pcs.right && pcs.left)
			{
				bbt += Time.unscaledDeltaTime;
				Time.timeScale = sts;
			}
			else
			{
				Time.timeScale = 0;
			}
		}
		// Only players without the saved flag enter the tutorial; stage 4 writes the flag.
		if (!PlayerPrefs.HasKey("PassedTutorial") && ttt == 0)
		{
			ttt = 1;
		}
		switch (ttt)
		{
			case 1:
				t1.SetActive(true);
				if (lbt > lbn)
				{
					ttt++;
				}
				break;
			case 2:
				t1.SetActive(false);
				t2.SetActive(true);
				if (rbt > rbn)
				{
					ttt++;
				}
				break;
			case 3:
				t2.SetActive(false);
				t3.SetActive(true);
				if (bbt > bbn)
				{
					ttt++;
				}
				break;
			case 4:
				t3.SetActive(false);
				PlayerPrefs.SetInt("PassedTutorial", 1);
				break;
		}
		// Returning players get a one second delay before the on-screen button images fade;
		// tutorial players get the fade once stage 4 is reached.
		ttf -= Time.deltaTime;
		if (ttf < 0 && PlayerPrefs.HasKey("PassedTutorial"))
		{
			fadeButtons = true;
		}
		else if (ttt > 3)
		{
			fadeButtons = true;
		}
		if (fadeButtons)
		{
			// Alpha falls by 1 per scaled second.
			lb.GetComponent<RawImage>().color = new Color(lb.GetComponent<RawImage>().color.r, lb.GetComponent<RawImage>().color.g, lb.GetComponent<RawImage>().color.b, lb.GetComponent<RawImage>().color.a - Time.deltaTime * 1);

			rb.GetComponent<RawImage>().color = new Color(rb.GetComponent<RawImage>().color.r, rb.GetComponent<RawImage>().color.g, rb.GetComponent<RawImage>().color.b, rb.GetComponent<RawImage>().color.a - Time.deltaTime * 1);
		
		}
		// Escape toggles: at time scale 0 it resumes, otherwise it pauses.
		if (Input.GetKeyDown(KeyCode.Escape))
			(Time.timeScale == 0 ? (Action)OnResume : OnPause)();

		if (pcs.died && !dss)
		{
			diedScore = score;
			dss = true;
		}
		// Keeps the score at its death value while FixedUpdate keeps adding timed awards.
		if (pcs.died) score = diedScore;

		// Once ppos has a height above 1, the car is placed there once, turned to prot degrees and
		// stopped.
		if (ppos.y > 1 && !playerSet)
		{
			car.transform.position = new Vector3(ppos.x, 1.8f, ppos.z);
			car.transform.eulerAngles = new Vector3(0, prot, 0);
			playerSet = true;
			car.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
			car.GetComponent<Rigidbody>().velocity = Vector3.zero;
		}
		if (score > highscore && !pcs.died && !busted)
        {
			highscore = score;
			scoretext.color = yellow;
        }
		// Camera follows the car at a fixed offset and looks at the car's ground-level point,
		// ignoring the car's height.
		transform.position = new Vector3(car.transform.position.x + distance, 1.8f + distance + up, car.transform.position.z + distance + side);
		transform.LookAt(new Vector3 (car.transform.position.x, 1.8f, car.transform.position.z));

		// playerLocked must be set true every frame to hold r at 0, because it is cleared at the
		// end of Update.
		if (playerLocked) r = 0;
		// pal stays true for 0.3 s after the last lock; the first pal frame starts a 2 second lt
		// countdown, and losing pal resets it. If the countdown ends while still locked and the
		// car's speed is under 3 (squared under 9), the player is busted. calledOB stops repeats
		// unless pcs.fb is set, in which case OnBusted clears the timer instead.
		r -= Time.deltaTime; if (r <= -0.3f) pal = false; else pal = true; if (pal) { if (lt == -10) lt = 2; } else lt = -10; if (lt > 0) lt -= Time.deltaTime;
		else { if (lt != -10) { if (car.GetComponent<Rigidbody>().velocity.sqrMagnitude < 9 && !calledOB) { bustedtext.text = "Busted!";
						if (!pcs.fb)
						{
								calledOB = true;
						}
						OnBusted();
						} } }
		playerLocked = false;
		scoretext.text = "Score: " + score.ToString();
		// Star tier from score thresholds; fl restarts the blink only when the tier rises by
		// exactly one, so 3200 after stars 2 gives stars 3 and a blink.
		if (score > 20525) { if (stars == 5) { fl = flc; } stars = 6; }
		else { if (score > 14025) { if (stars == 4) { fl = flc; } stars = 5; }
			else { if (score > 7205) { if (stars == 3) { fl = flc; } stars = 4; }
					else { if (score > 3155) { if (stars == 2) { fl = flc; } stars = 3; }
							else { if (score > 1475) { if (stars == 1) { fl = flc; } stars = 2; }
									else { if (score >= 0) stars = 1; }
}}}}

		if (showStars)
		{
			switch (stars)
			{
				case 1: { starstext.text = "★ "; CopNeed = 2; BigCopNeed = 0; TankNeed = 0; break; }
				case 2: { starstext.text = "★ ★ "; CopNeed = 2; BigCopNeed = 2; TankNeed = 0; break; }
				case 3: { starstext.text = "★ ★ ★ "; CopNeed = 3; BigCopNeed = 3; TankNeed = 0; break; }
				case 4: { starstext.text = "★ ★ ★ ★ "; CopNeed = 4; BigCopNeed = 4; TankNeed = 0; break; }
				case 5: { starstext.text = "★ ★ ★ ★ ★ "; CopNeed = 4; BigCopNeed = 5; TankNeed = 1; break; }
				case 6: { starstext.text = "★ ★ ★ ★ ★ ★ "; CopNeed = 5; BigCopNeed = 5; TankNeed = 2; break; }
				default: { CopNeed = 0; BigCopNeed = 0; TankNeed = 0; break; }
			}
		}
		else starstext.text = " ";
		// Shows stored cash plus this session's earnings; ppcash keeps plusCash for the next
		// frame's comparison.
		cashtext.text = "Cash: " + (cash + plusCash);
		ppcash = plusCash;
	}


	void FixedUpdate()
	{
		// Zoom eases 40% per step toward base size plus speed / speedS; at speed 34 with speedS 17
		// the target is base + 2.
		cmr.orthographicSize = Mathf.Lerp(cmr.orthographicSize, baseCamSize + carrb.velocity.magnitude / speedS, 0.4f);
		sit -= Time.deltaTime;
		// Each scaled second adds 30 + 5 per star, so three stars give 45.
		if (sit < 0)
		{
			sit = 1;
			score += 30 + stars * 5;
		}
		fl--;
		// With flc 75 the stars are hidden for fl 75 to 51, shown for 50 to 25, hidden for 24 to
		// 0, then shown for good, giving one blink.
		if (fl < 0 || (fl >= 25 && fl <= 50)) showStars = true; else showStars = false;
		// Each busted step shrinks the camera by 1 and freezes the car; after 60 steps the panel
		// appears and volume eases toward 0.4.
		if (busted) { pcs.unmoved = true; tab++; cmr.orthographicSize -= 1; if (tab >= 60) { bustedPanel.SetActive(true); AudioListener.volume = Mathf.Lerp(AudioListener.volume, 0.4f, 0.2f); } }

		if (PlayerPrefs.GetInt("Muted") == 1) AudioListener.volume = 0;
		else if (Time.timeScale != 0 && !busted) AudioListener.volume = 1;
	}

	public void OnBusted()
	{
		// With pcs.fb the bust is handed to fbBusted and the lock timer is cleared, so play
		// continues.
		if (pcs.fb)
		{
			playerLocked = false;
			pal = false;
			lt = -10;
			pcs.fbBusted();
		}
        else
        {
			if (!ChartboostSDK.Chartboost.hasRewardedVideo(ChartboostSDK.CBLocation.MainMenu)) VideoButton.SetActive(false);
			if (highscore > PlayerPrefs.GetInt("HS"))
				PlayerPrefs.SetInt("HS", highscore);
			
			GameObject.FindGameObjectWithTag("UI").transform.GetChild(0).gameObject.SetActive(false);
			GameObject.FindGameObjectWithTag("UI").transform.GetChild(1).gameObject.SetActive(false);
			GameObject.FindGameObjectWithTag("UI").transform.GetChild(2).gameObject.SetActive(false);
			GameObject.FindGameObjectWithTag("UI").transform.GetChild(3).gameObject.SetActive(false);
			GameObject.FindGameObjectWithTag("UI").transform.GetChild(4).gameObject.SetActive(false);
			GameObject.FindGameObjectWithTag("UI").transform.GetChild(6).gameObject.SetActive(false);
			busted = true;
			// Payout is computed only from the first final score and floored to a multiple of 5:
			// 0.05 × 3000 gives 150, and a bus multiplies it by 5.
			if (finalScore == 0) { finalScore = score; scoreB *= finalScore; scoreB = (int)(scoreB / 5) * 5; }
			if (pcs.isBus)
			{
				scoreB *= 5;
				pcs.isBus = false;
			}
			if (scoreB > 2500)
				pcashtext.text = "+" + scoreB.ToString() + " Cash!!!";
			else if (scoreB > 500)
				pcashtext.text = "+" + scoreB.ToString() + " Cash!";
			else
				pcashtext.text = "+" + scoreB.ToString() + " Cash";
			// Saves start cash, in-game earnings and payout together.
			PlayerPrefs.SetInt("Cash", cash + plusCash + (int)scoreB);
			if (finalScore == highscore) bscoretext.text = "New High Score! " + finalScore.ToString();
			else bscoretext.text = "Score: " + finalScore.ToString();
			BHSText.GetComponent<Text>().text = "High score: " + highscore.ToString();
			// The first game records LastAd, so the interstitial gap is measured from the first
			// bust.
			if (PlayerPrefs.HasKey("GamesPlayed"))
				PlayerPrefs.SetInt("GamesPlayed", PlayerPrefs.GetInt("GamesPlayed") + 1);
			else
			{
				PlayerPrefs.SetInt("GamesPlayed", 1);
				PlayerPrefs.SetInt("LastAd", TimeInSeconds());
			}
			Debug.Log(PlayerPrefs.GetInt("GamesPlayed"));

			// Without "AF", every second game may show an interstitial if more than 160 s passed
			// since the last one; a gap below -5 occurs when the time of day has wrapped past
			// midnight.
			if (!PlayerPrefs.HasKey("AF") && PlayerPrefs.GetInt("GamesPlayed") % 2 == 0)
			{
				sinceAd = TimeInSeconds() - PlayerPrefs.GetInt("LastAd");
				if (sinceAd > 160 || sinceAd < -5)
				{
					if (ChartboostSDK.Chartboost.hasInterstitial(ChartboostSDK.CBLocation.MainMenu))
						StartCoroutine(showInt(0.5f));
					else
						ChartboostSDK.Chartboost.cacheInterstitial(ChartboostSDK.CBLocation.MainMenu);
				}
			}
		}
	}

	/// <summary>
	/// Waits in scaled time, then shows the ad and restarts the gap timer.
	/// </summary>
	IEnumerator showInt(float time)
    {
		yield return new WaitForSeconds(time);
		ChartboostSDK.Chartboost.showInterstitial(ChartboostSDK.CBLocation.MainMenu);
		PlayerPrefs.SetInt("LastAd", TimeInSeconds());
	}
	/// <summary>
	/// Toggling off then on re-runs OnEnable on the object's components, so the floating text
	/// restarts even while it is still shown.
	/// </summary>
	void GetEText(string s)
    {
		EText.SetActive(false);
		EText.GetComponent<Text>().text = s;
		EText.SetActive(true);
	}

	public void OnPause()
	{
		PlayerPrefs.SetInt("HS", highscore);
		aystext.text = "Are you sure?";
		hstext.text = "High Score: " + highscore.ToString();
		Time.timeScale = 0;
		pausePanel.SetActive(true);
		pause.SetActive(true);
		ays.SetActive(false);
		AudioListener.volume = 0;
	}

	public void OnResume()
	{
		Time.timeScale = sts;
		pausePanel.SetActive(false);
		music.volume = smv;
		if (PlayerPrefs.GetInt("Muted") != 1)  AudioListener.volume = 1;
	}

	public void OnQuit()
	{
		ays.SetActive(true);
		pause.SetActive(false);
	}

	public void OnNo()
	{
		pause.SetActive(true);
		ays.SetActive(false);
	}

	public void OnYes()
	{
		aystext.text = "Loading...";
		bustedtext.text = "Loading...";
		Time.timeScale = sts;
		// Loads by build index; both panels show "Loading..." in the meantime.
		Application.LoadLevel(1);
	}

	public void OnRestart()
	{
		bustedtext.text = "Loading...";
		if (PlayerPrefs.GetInt("Muted") != 1) AudioListener.volume = 1;
		Application.LoadLevel(3);
	}

	/// <summary>
	/// rewarded allows one rewarded video per session; if none is ready, it requests one instead.
	/// </summary>
	public void OnVideoButton()
	{
		if (ChartboostSDK.Chartboost.hasRewardedVideo(ChartboostSDK.CBLocation.MainMenu) && !rewarded)
		{
			ChartboostSDK.Chartboost.showRewardedVideo(ChartboostSDK.CBLocation.MainMenu);
			rewarded = true;
		}
		else ChartboostSDK.Chartboost.cacheRewardedVideo(ChartboostSDK.CBLocation.MainMenu);
	}

	void OnDisable()
	{
		ChartboostSDK.Chartboost.didCompleteRewardedVideo -= didCompleteRewardedVideo;
	}

	/// <summary>
	/// Seconds since local midnight, from 0 to 86399, so differences taken across midnight go
	/// negative.
	/// </summary>
	public int TimeInSeconds()
	{
		return (int)System.DateTime.Now.TimeOfDay.TotalSeconds;
	}

	/// <summary>
	/// Adds the reward straight to saved cash, on top of the payout OnBusted already stored, then
	/// turns the video button into a confirmation.
	/// </summary>
	private void didCompleteRewardedVideo(ChartboostSDK.CBLocation location, int reward)
	{
		PlayerPrefs.SetInt("Cash", PlayerPrefs.GetInt("Cash") + reward);
		VideoButton.transform.GetChild(0).GetComponent<RectTransform>().offsetMin = new Vector2(0, VideoButton.transform.GetChild(0).GetComponent<RectTransform>().offsetMin.y);
		VideoButton.transform.GetChild(0).GetComponent<Text>().text = reward.ToString() + " cash earned!";
		VideoButton.transform.GetChild(1).gameObject.SetActive(false);
	}
}
