/*
 * Play-tests the chase scene. Each test writes saved keys, loads scene 3 through a text command
 * and takes Main from the object tagged MainCamera. It then drives the car with held keys,
 * touches, clicks, waits and single frames, or sets Main's fields directly. The checks read UI
 * children by their index under the object tagged UI, count active pooled objects by pool name,
 * and read the saved keys. Keys resets the host and registers the scenes, so it comes first, and
 * any key a test adds goes between Keys and Chase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MarchingBytes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Scene 3, the chase, as the example builds it (jobs 13 to 20), then the rules the
/// jobs rest on.</summary>
public class ChaseTests
{
	/// <summary>The keys the garage saves on start: car 1's name, its number and upgrades.</summary>
	static void Keys(string car = "Van", string upgrades = "000", bool tutorial = false)
	{
		Host.Reset(); Scenes.Register();
		PlayerPrefs.SetString("CN", car);
		PlayerPrefs.SetInt("CC", 1);
		// Padded to 48 digits, so only the leading digits passed in are non-zero; "900" sets the
		// first stat, which the speed test treats as speed, to level 9.
		PlayerPrefs.SetString("CarsUpgradesSet", upgrades.PadRight(48, '0'));
		// Left unset when tutorial is true; the tutorial test relies on this key being absent.
		if (!tutorial) PlayerPrefs.SetInt("PassedTutorial", 1);
	}

	static Main Chase()
	{
		Commands.Run("scene 3");
		// A restart makes a new Main (see the pause test), so a Main held from before a reload is
		// not the live one.
		return GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Main>();
	}

	static Main Open(string car = "Van", string upgrades = "000") { Keys(car, upgrades); return Chase(); }

	static Transform UI(int i) => GameObject.FindGameObjectWithTag("UI").transform.GetChild(i);
	static string Text(Transform t) => t.GetComponent<Text>().text;
	/// <summary>
	/// Counts only active objects, so a pooled object that has been deactivated, as the cop test
	/// waits for, drops out of the count.
	/// </summary>
	static int Pooled(string pool) => Host.SceneObjects.Count(g => g.activeInHierarchy && g.GetComponent<PoolObject>()?.poolName == pool);
	/// <summary>
	/// Gives velocity in the car's own frame: z is the speed along its nose, and it is negative
	/// when reversing.
	/// </summary>
	static float Forward(Main main) => main.car.transform.InverseTransformDirection(main.carrb.velocity).z;

	/// <summary>How far the car turns (right is positive) while the input is held.</summary>
	static float Turn(Main main, string hold, string release)
	{
		Vector3 before = main.car.transform.forward;
		Commands.Run(hold);
		Commands.Wait(0.5f);
		Commands.Run(release);
		// The y part of Cross(before, after) is the sine of the yaw between them, positive for a
		// right turn in Unity's left-handed axes. Facing +z and turning 30° toward +x gives sin
		// 30° = 0.5, so the tests' 0.2 asks for about 11.5°.
		return Vector3.Cross(before, main.car.transform.forward).y;
	}

	/// <summary>
	/// Rounds down to a multiple of 5: rate 0.05 and score 1234 give 61.7, then 12.34, cut to 12,
	/// then 60.
	/// </summary>
	static int Payout(float rate, int score) => (int)(rate * score / 5) * 5;

	[Fact]
	public void DriveStartsOnASpawnerSpotGoesForwardSteersAndReverses()
	{
		var main = Open();
		float top = 0;
		for (int i = 0; i < 180; i++) { Host.Frame(); top = Math.Max(top, Forward(main)); }
		Assert.True(main.playerSet);
		// The start position ppos must lie within 0.1 units (a square distance under 0.01) of some
		// traffic spawner.
		Assert.Contains(Host.SceneObjects, g => g.GetComponent<TrafficSpawnerScript>() && (g.transform.position - main.ppos).sqrMagnitude < 0.01f);
		Assert.InRange(top, 34, 37.5f);
		var cam = main.transform.position - main.car.transform.position;
		Assert.InRange(cam.x, 319, 321);
		Assert.True(main.GetComponent<Camera>().orthographicSize > 24);

		// Right turns come from the arrow and from a touch at x 1000, left turns from the arrow
		// and from a touch at x 200, each held half a second.
		Assert.True(Turn(main, "hold RightArrow", "release RightArrow") > 0.2f);
		Assert.True(Turn(main, "hold LeftArrow", "release LeftArrow") < -0.2f);
		Assert.True(Turn(main, "touch 1000 300", "lift") > 0.2f);
		Assert.True(Turn(main, "touch 200 300", "lift") < -0.2f);
		// Both arrows held together drive the car backward.
		Commands.Run("hold LeftArrow"); Commands.Run("hold RightArrow");
		Commands.Wait(2);
		Assert.True(Forward(main) < -10);

		// Speed level 9 bought and chosen: the car goes 9 faster.
		main = Open(upgrades: "900");
		top = 0;
		for (int i = 0; i < 240; i++) { Host.Frame(); top = Math.Max(top, Forward(main)); }
		Assert.InRange(top, 43, 46.5f);
	}

	[Fact]
	public void TutorialWaitsForLeftThenRightThenBoth()
	{
		Keys(tutorial: true);
		var main = Chase();
		Commands.Wait(1);
		var at = main.car.transform.position;
		Commands.Wait(1);
		// While the first prompt (UI child 8) shows, time stands still: timeScale is 0 and the car
		// has not moved over a further second.
		Assert.Equal(0, Time.timeScale);
		Assert.Equal(at, main.car.transform.position);
		Assert.True(UI(8).gameObject.activeSelf);

		// The prompts step from left (child 8) to right (child 9) to both (child 10). Holding both
		// ends the tutorial, saves PassedTutorial and brings back the 1.1 time scale.
		Commands.Run("hold LeftArrow"); Commands.Wait(1);
		Assert.False(UI(8).gameObject.activeSelf);
		Assert.True(UI(9).gameObject.activeSelf);
		Commands.Run("release LeftArrow"); Commands.Run("hold RightArrow"); Commands.Wait(1);
		Assert.True(UI(10).gameObject.activeSelf);
		Commands.Run("hold LeftArrow"); Commands.Wait(1.5f);
		Assert.False(UI(10).gameObject.activeSelf);
		Assert.Equal(1, PlayerPrefs.GetInt("PassedTutorial"));
		Assert.Equal(1.1f, Time.timeScale);
		Assert.NotEqual(at, main.car.transform.position);
		Commands.Wait(1);
		// A second later this RawImage's alpha is below zero, so its fade has run past fully
		// transparent.
		Assert.True(UI(11).GetChild(0).GetComponent<RawImage>().color.a < 0);
	}

	[Fact]
	public void ScoreRisesWithTimeStarsBlinkAndTheTextTurnsYellowPastTheHighScore()
	{
		Keys();
		// HS 100 is below the score reached in 3 s, so the score text should turn yellow; only the
		// blue component is compared.
		PlayerPrefs.SetInt("HS", 100);
		var main = Chase();
		Assert.Equal("★ ", Text(UI(2).GetChild(0).GetChild(0)));
		Assert.NotEqual(Color.yellow.b, UI(1).GetComponent<Text>().color.b);
		Commands.Wait(3);
		// With one star each tick adds 30 + 5 × 1 = 35 (see the stars test). The range allows four
		// ticks plus up to three crash bonuses of 15.
		Assert.InRange(main.score, 35 * 4, 35 * 4 + 15 * 3);
		Assert.Equal("Score: " + main.score, Text(UI(1)));
		Assert.Equal(Color.yellow.b, UI(1).GetComponent<Text>().color.b);

		// 1480 passes the 1476 two-star threshold, so the star text blinks. Over 90 frames it must
		// show exactly two texts, two stars and a blank, with the longer one first after sorting.
		main.score = 1480;
		var shown = new HashSet<string>();
		for (int i = 0; i < 90; i++) { Host.Frame(); shown.Add(Text(UI(2).GetChild(0).GetChild(0))); }
		Assert.Equal(new[] { "★ ★ ", " " }, shown.OrderByDescending(t => t.Length));
		Assert.Equal(2, main.stars);
	}

	[Fact]
	public void CopsSpawnCloseInLeaveInSurplusAndExplodeForCash()
	{
		var main = Open();
		float nearest = 1000;
		var sirens = new HashSet<bool>();
		for (int i = 0; i < 240; i++)
		{
			Host.Frame();
			foreach (var cop in GameObject.FindGameObjectsWithTag("Police"))
			{
				nearest = Math.Min(nearest, (cop.transform.position - main.car.transform.position).magnitude);
				// The siren is the first child three levels down; the test must see it both on and
				// off.
				sirens.Add(cop.transform.GetChild(0).GetChild(0).GetChild(0).gameObject.activeSelf);
			}
		}
		// At one star CopNeed is 2 (see the stars table).
		Assert.Equal(2, Pooled("PoliceCar1Prefab"));
		Assert.True(nearest < 10);
		Assert.Equal(2, sirens.Count);

		// A cop left far behind goes back to the pool, and stays out when it is sent out again
		// near the player, as the player's spawner sends it.
		var gone = GameObject.FindGameObjectsWithTag("Police")[0];
		// Moved 200 units along x, the cop is far from the player, and the loop waits until it is
		// deactivated.
		gone.transform.position += new Vector3(200, 0, 0);
		while (gone.activeSelf) Host.Frame();
		var near = main.car.transform.position;
		// The pool hands back that same object, 30 units ahead of the player at height 4.
		Assert.Same(gone, EasyObjectPool.instance.GetObjectFromPool("PoliceCar1Prefab", new Vector3(near.x + 30, 4, near.z), Quaternion.identity));
		Host.Frame();
		Assert.True(gone.activeSelf);

		// 20600 is above the 20526 six-star threshold, which calls for 5, 5 and 2 of the three
		// kinds.
		main.score = 20600;
		Commands.Wait(2);
		Assert.Equal((5, 5, 2), (Pooled("PoliceCar1Prefab"), Pooled("PoliceCar2Prefab"), Pooled("TankPrefab")));
		Assert.True(Pooled("ShellPrefab") > 0);
		// A car in the air, above the muzzles: the next shell flies up toward it, not down and back.
		Transform car = main.car.transform;
		GameObject shell = null;
		// The car is lifted to y 12 before every frame. flying lists the shells already out before
		// the frame, so shell can only be one launched during it.
		while (shell == null)
		{
			car.position = new Vector3(car.position.x, 12, car.position.z);
			var flying = Host.SceneObjects.Where(g => g.activeInHierarchy && g.GetComponent<ShellScript>()).ToList();
			Host.Frame();
			shell = Host.SceneObjects.FirstOrDefault(g => g.activeInHierarchy && g.GetComponent<ShellScript>() && !flying.Contains(g));
		}
		Vector3 aim = shell.transform.forward, toCar = car.position - shell.transform.position;
		// The aim must climb (y > 0), and its horizontal part must point toward the car (a
		// positive dot product of the x and z parts).
		Assert.True(aim.y > 0 && aim.x * toCar.x + aim.z * toCar.z > 0);
		// Dropping the score to 0 makes the six-star counts a surplus; within half a second they
		// fall back to the one-star 2, 0, 0.
		main.score = 0;
		Commands.Wait(0.5f);
		Assert.Equal((2, 0, 0), (Pooled("PoliceCar1Prefab"), Pooled("PoliceCar2Prefab"), Pooled("TankPrefab")));

		var wreck = GameObject.FindGameObjectsWithTag("Police")[0].GetComponent<PoliceScript>();
		int score = main.score;
		// A negative hp wrecks the cop within two frames. The run gains 200 cash, shown as +200
		// and Cash: 200, and at least 725 score.
		wreck.hp = -1;
		Host.Frame();
		Host.Frame();
		Assert.True(wreck.died);
		Assert.Equal(200, main.plusCash);
		Assert.True(main.score >= score + 725);
		Assert.Equal("+200", Text(UI(12)));
		Assert.Equal("Cash: 200", Text(UI(6)));
	}

	[Fact]
	public void CopsHoldingARockingCarBustItAndThePayoutIsSaved()
	{
		var main = Open();
		float rate = main.scoreB;
		Commands.Wait(3);
		// Each round reverses for 2.5 s with both arrows and then coasts for 2.5 s, rocking the
		// car among the cops; it runs at most six rounds and stops at the bust.
		for (int i = 0; i < 6 && !main.busted; i++)
		{
			Commands.Run("hold LeftArrow"); Commands.Run("hold RightArrow"); Commands.Wait(2.5f);
			Commands.Run("release LeftArrow"); Commands.Run("release RightArrow"); Commands.Wait(2.5f);
		}
		Assert.True(main.busted);
		Commands.Wait(1.5f);
		var panel = UI(5);
		Assert.True(panel.gameObject.activeSelf);
		Assert.False(UI(1).gameObject.activeSelf);
		Assert.Equal("Busted!", Text(panel.GetChild(0)));
		// The score is the last word of the panel line. Keys saves no HS, so any score counts as a
		// new high score.
		int score = int.Parse(Text(panel.GetChild(1)).Split(' ').Last());
		Assert.Equal("New High Score! " + score, Text(panel.GetChild(1)));
		int payout = Payout(rate, score);
		Assert.Equal("+" + payout + " Cash", Text(panel.GetChild(4)));
		// The saved cash is the payout plus the cash won during the run (plusCash).
		Assert.Equal(payout + main.plusCash, PlayerPrefs.GetInt("Cash"));
		Assert.Equal(score, PlayerPrefs.GetInt("HS"));
		Assert.Equal(1, PlayerPrefs.GetInt("GamesPlayed"));
	}

	[Fact]
	public void PauseResumeQuitNoYesAndRestart()
	{
		Keys();
		PlayerPrefs.SetInt("HS", 5000);
		var main = Chase();
		Commands.Wait(1);
		var at = main.car.transform.position;
		// Escape toggles the pause: time stops and the car stays put, and a second Escape brings
		// back 1.1.
		Commands.Run("press Escape");
		Assert.Equal(0, Time.timeScale);
		Assert.True(UI(4).gameObject.activeSelf);
		Assert.Equal("High Score: 5000", Text(UI(4).GetChild(2)));
		Commands.Wait(1);
		Assert.Equal(at, main.car.transform.position);
		Commands.Run("press Escape");
		Assert.Equal(1.1f, Time.timeScale);
		Assert.False(UI(4).gameObject.activeSelf);

		// Quit on the pause panel swaps child 0 for the confirm child 1, and No swaps them back.
		Commands.Run("click Main.OnPause");
		Commands.Run("click Main.OnQuit");
		Assert.True(UI(4).GetChild(1).gameObject.activeSelf);
		Assert.False(UI(4).GetChild(0).gameObject.activeSelf);
		Assert.Equal("Are you sure?", Text(UI(4).GetChild(1).GetChild(0)));
		Commands.Run("click Main.OnNo");
		Assert.True(UI(4).GetChild(0).gameObject.activeSelf);
		// Restart reloads scene 3 at normal speed, with a single Music object and a new Main. Yes
		// then goes to scene 1, and the Music object is gone 0.1 s later.
		Commands.Run("click Main.OnRestart");
		Commands.Wait(0.1f);
		Assert.Equal(3, Application.loadedLevel);
		Assert.Equal(1.1f, Time.timeScale);
		Assert.Single(GameObject.FindGameObjectsWithTag("Music"));
		Assert.NotSame(main, GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Main>());
		Commands.Run("click Main.OnPause");
		Commands.Run("click Main.OnQuit");
		Commands.Run("click Main.OnYes");
		Host.Frame();
		Assert.Equal(1, Application.loadedLevel);
		Assert.Equal(1.1f, Time.timeScale);
		Commands.Wait(0.1f);
		Assert.Empty(GameObject.FindGameObjectsWithTag("Music"));
	}

	[Fact]
	public void TheVideoPaysOnceARunAndTheSecondGameShowsAnInterstitial()
	{
		var log = new List<string>();
		Keys();
		// With one game already played, this run is the second; the test expects that, with LastAd
		// 200 s back, the bust brings an interstitial.
		PlayerPrefs.SetInt("GamesPlayed", 1);
		// Seconds since midnight minus 200: at 14:30:10 that is 52210 − 200 = 52010.
		PlayerPrefs.SetInt("LastAd", DateTime.Now.Hour * 3600 + DateTime.Now.Minute * 60 + DateTime.Now.Second - 200);
		var main = Chase();
		// Host.Log is swapped to record the messages for the check, and then set back to
		// Console.WriteLine.
		Host.Log = log.Add;
		Commands.Wait(1);
		main.pcs.hp = -1;
		Commands.Wait(1.5f);
		Host.Log = Console.WriteLine;
		Assert.Contains("Interstitial shown", log);
		// LastAd is rewritten to Main's TimeInSeconds; the range allows two seconds for the wait.
		Assert.InRange(PlayerPrefs.GetInt("LastAd"), main.TimeInSeconds() - 2, main.TimeInSeconds());
		var video = UI(5).GetChild(5);
		Assert.True(video.gameObject.activeSelf);
		int cash = PlayerPrefs.GetInt("Cash");
		// The first video click adds 100 and hides child 1, and a second click adds nothing.
		Commands.Run("click Main.OnVideoButton");
		Assert.Equal(cash + 100, PlayerPrefs.GetInt("Cash"));
		Assert.Equal("100 cash earned!", Text(video.GetChild(0)));
		Assert.False(video.GetChild(1).gameObject.activeSelf);
		Commands.Run("click Main.OnVideoButton");
		Assert.Equal(cash + 100, PlayerPrefs.GetInt("Cash"));
	}

	[Fact]
	public void TheFlatbedHandsOverOnItsFirstBustAndPickupsShowPlusN()
	{
		Keys("Flatbed");
		// fbN names the second car, the one the flatbed carries.
		PlayerPrefs.SetString("fbN", "Sedan");
		var main = Chase();
		Commands.Wait(2);
		var flatbed = main.car;
		// The carried car is the flatbed's last child, an instance of the Sedan prefab, between 2
		// and 2.6 units from the flatbed's origin.
		var sedan = flatbed.transform.GetChild(flatbed.transform.childCount - 1).gameObject;
		Assert.Equal("Sedan(Clone)", sedan.name);
		Assert.True(Forward(main) > 20);
		Assert.InRange((sedan.transform.position - flatbed.transform.position).magnitude, 2, 2.6f);

		// A Coin taken from the pool at the car's position is collected within 0.1 s, for +100.
		EasyObjectPool.instance.GetObjectFromPool("Coin", main.car.transform.position, Quaternion.identity);
		Commands.Wait(0.1f);
		Assert.Equal("+100", Text(UI(12)));
		Assert.Equal(100, main.plusCash);

		// The first wreck does not end the run: the sedan, now unparented, becomes main.car and
		// keeps going, and the flatbed is left tagged Ground.
		main.pcs.hp = -1;
		Commands.Wait(2);
		Assert.False(main.busted);
		Assert.Same(sedan, main.car);
		Assert.Null(sedan.transform.parent);
		Assert.Equal("Ground", flatbed.tag);
		Assert.True(Forward(main) > 20);

		main.pcs.hp = -1;
		Commands.Wait(1.5f);
		Assert.True(main.busted);
		Assert.True(UI(5).gameObject.activeSelf);
		Assert.Equal(main.scoreB + 100, PlayerPrefs.GetInt("Cash"));
	}

	[Fact]
	public void StarsRiseAtTheirThresholdsAndSetTheCopsAndTheScoreRate()
	{
		var main = Open();
		// From the top down: a rise of one star hides the stars for a blink, and the counts with them.
		foreach (var (score, stars, cops, bigCops, tanks) in new[] { (20526, 6, 5, 5, 2), (20525, 5, 4, 5, 1), (14026, 5, 4, 5, 1), (14025, 4, 4, 4, 0),
			(7206, 4, 4, 4, 0), (3156, 3, 3, 3, 0), (3155, 2, 2, 2, 0), (1476, 2, 2, 2, 0), (1475, 1, 2, 0, 0) })
		{
			main.score = score;
			Host.Frame();
			Assert.Equal((stars, cops, bigCops, tanks), (main.stars, main.CopNeed, main.BigCopNeed, main.TankNeed));
			// The next tick, with or without a crash's 15 in the same frame.
			int delta, now, was;
			// Skips frames with no tick, or with only a crash's 15, until a tick comes. Its size
			// must be 30 + 5 per star, or 45 + 5 per star when a crash falls in the same frame: 50
			// or 65 at four stars.
			do { was = main.score; now = main.stars; Host.Frame(); delta = main.score - was; } while (delta == 0 || delta == 15);
			Assert.Contains(delta, new[] { 30 + 5 * now, 45 + 5 * now });
		}
	}

	[Fact]
	public void PayoutIsScoreTimesTheRateRoundedDownToFiveAndTheBusPaysFiveTimesOnce()
	{
		var main = Open("Bus");
		float rate = main.scoreB;
		// The Bus's rate lies between 0.03 and 0.08. Busting twice pays five times the payout only
		// once: a rate of 0.05 gives 60 × 5 = 300.
		Assert.InRange(rate, 0.0299f, 0.0801f);
		Assert.Equal(500, main.coinB);
		main.score = 1234;
		main.OnBusted();
		main.OnBusted();
		Assert.Equal(Payout(rate, 1234) * 5, PlayerPrefs.GetInt("Cash"));
		Assert.Equal("+" + Payout(rate, 1234) * 5 + " Cash", Text(UI(5).GetChild(4)));
	}

	[Fact]
	public void BustedOnlyAfterTwoSecondsHeldAndSlow()
	{
		// Held as a cop holds the car, each frame; a slow car is one the test stops.
		int Hold(Main main, int frames, bool slow)
		{
			for (int i = 0; i < frames; i++)
			{
				// Set before every frame, as a cop holding the car would keep it set.
				main.playerLocked = true;
				if (slow) main.carrb.velocity = Vector3.zero;
				Host.Frame();
				if (main.busted) return i;
			}
			return frames;
		}
		var main = Open();
		Commands.Wait(1);
		Assert.False(main.pal);
		// Frames times the 1.1 time scale over 60 give game seconds: 110 frames are about 2.017 s,
		// inside the range of 2 to 2.05.
		Assert.InRange(Hold(main, 200, true) * 1.1f / 60, 2, 2.05f);

		main = Open();
		Commands.Wait(1);
		// A car that is held but still moving is not busted in 200 frames. Once it is slowed, the
		// test expects the bust within a frame, so the earlier held time counts.
		Assert.Equal(200, Hold(main, 200, false));
		Assert.InRange(Hold(main, 200, true), 0, 1);
	}

	[Fact]
	public void AWreckEndsTheRunAndFreezesTheScore()
	{
		var main = Open();
		Commands.Wait(2);
		// Wrecking the player's own car busts it in the same frame, and the score text stops
		// changing after that.
		main.pcs.hp = -1;
		Host.Frame();
		Assert.True(main.pcs.died);
		Assert.True(main.busted);
		string score = Text(UI(1));
		Commands.Wait(3);
		Assert.Equal(score, Text(UI(1)));
		Assert.Equal(score.Replace("Score:", "New High Score!"), Text(UI(5).GetChild(1)));
		Assert.True(main.car.transform.GetChild(9).GetComponent<MeshRenderer>().enabled);
		Assert.True(main.car.transform.GetChild(8).gameObject.activeSelf);
	}
}
