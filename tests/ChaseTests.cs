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
		PlayerPrefs.SetString("CarsUpgradesSet", upgrades.PadRight(48, '0'));
		if (!tutorial) PlayerPrefs.SetInt("PassedTutorial", 1);
	}

	static Main Chase()
	{
		Commands.Run("scene 3");
		Host.Frame();
		return GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Main>();
	}

	static Main Open(string car = "Van", string upgrades = "000") { Keys(car, upgrades); return Chase(); }

	static Transform UI(int i) => GameObject.FindGameObjectWithTag("UI").transform.GetChild(i);
	static string Text(Transform t) => t.GetComponent<Text>().text;
	static int Pooled(string pool) => Host.SceneObjects.Count(g => g.activeInHierarchy && g.GetComponent<PoolObject>()?.poolName == pool);
	static float Forward(Main main) => main.car.transform.InverseTransformDirection(main.carrb.velocity).z;

	/// <summary>How far the car turns (right is positive) while the input is held.</summary>
	static float Turn(Main main, string hold, string release)
	{
		Vector3 before = main.car.transform.forward;
		Commands.Run(hold);
		Commands.Wait(0.5f);
		Commands.Run(release);
		return Vector3.Cross(before, main.car.transform.forward).y;
	}

	static int Payout(float rate, int score) => (int)(rate * score / 5) * 5;

	[Fact]
	public void DriveStartsOnASpawnerSpotGoesForwardSteersAndReverses()
	{
		var main = Open();
		float top = 0;
		for (int i = 0; i < 180; i++) { Host.Frame(); top = Math.Max(top, Forward(main)); }
		Assert.True(main.playerSet);
		Assert.Contains(Host.SceneObjects, g => g.GetComponent<TrafficSpawnerScript>() && (g.transform.position - main.ppos).sqrMagnitude < 0.01f);
		Assert.InRange(top, 34, 37.5f);
		var cam = main.transform.position - main.car.transform.position;
		Assert.InRange(cam.x, 319, 321);
		Assert.True(main.GetComponent<Camera>().orthographicSize > 24);

		Assert.True(Turn(main, "hold RightArrow", "release RightArrow") > 0.2f);
		Assert.True(Turn(main, "hold LeftArrow", "release LeftArrow") < -0.2f);
		Assert.True(Turn(main, "touch 1000 300", "lift") > 0.2f);
		Assert.True(Turn(main, "touch 200 300", "lift") < -0.2f);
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
		Assert.Equal(0, Time.timeScale);
		Assert.Equal(at, main.car.transform.position);
		Assert.True(UI(8).gameObject.activeSelf);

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
		Assert.True(UI(11).GetChild(0).GetComponent<RawImage>().color.a < 0);
	}
}
