using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	/// <summary>Scene 3: the camera with Main, the UI in the order Main reads it, the music and the
	/// pool; the player car comes from Resources "Player Cars/" + CN.</summary>
	static void Chase()
	{
		PlayerCars();
		var cam = Make("Main Camera", "MainCamera", typeof(Camera), typeof(Main));
		cam.GetComponent<Camera>().orthographicSize = 23;
		cam.GetComponent<Main>().yellow = Color.yellow;
		cam.GetComponent<Main>().buildings = 1 << 11;
		Ui("UI", "UI", Ui("Strip", typeof(Image)), Label("ScoreText", "Score: 0"), Ui("Stars", Ui("Star", Label("StarsText", ""))), Ui("PauseButton"),
			Off(Ui("PausePanel", Ui("Pause", Label("Text", "Paused")), Ui("AreYouSure", Label("Text", "")), Label("HighScoreText", ""))),
			Off(Ui("BustedPanel", Label("BustedText", ""), Label("FinalScoreText", ""), Ui("Restart"), Ui("Menu"), Label("PayoutText", ""),
				Ui("VideoButton", Label("Text", "Watch a video for cash"), Ui("Icon")), Label("HighScoreText", ""))),
			Label("CashText", ""), Ui("-"), Label("Tutorial1", "Hold left"), Label("Tutorial2", "Hold right"), Label("Tutorial3", "Hold both to reverse"),
			Ui("Steer", Ui("Left", typeof(RawImage)), Ui("Right", typeof(RawImage))), Off(Ui("EText", typeof(Text), typeof(ETextScript))));
		Make("Music", "Music", typeof(AudioSource), typeof(GameMusic));
		Pool(WorldPool().Concat(chase ??= new[] {
			("PoliceCar1Prefab", Asset(() => Police("PoliceCar1Prefab", 100, 1))), ("PoliceCar2Prefab", Asset(() => Police("PoliceCar2Prefab", 200, 0.5f))),
			("TankPrefab", Asset(Tank)), ("ShellPrefab", Asset(Shell)),
			("SkidPrefab", Asset(() => Make("Skid", typeof(SkidScript), typeof(TrailRenderer)))) }).ToArray());
		WorldStart();
	}

	static (string, GameObject)[] chase;
	static bool carsMade;

	/// <summary>The garage's 15 cars as Resources "Player Cars/name": the Bus and the Flatbed are
	/// longer, the Tank is wider and heavier. At 180 the script's 9000 force with drag 1 reaches the
	/// speed limit 36 in about 1.3 s and tops out near 49, above the limit with every speed upgrade.
	/// The PoliceZone is tall enough to take the coins floating at 3.5.</summary>
	static void PlayerCars()
	{
		if (carsMade) return;
		carsMade = true;
		foreach (var name in new[] { "Van", "Sedan", "Compact", "Pickup", "SUV", "Wagon", "Charge", "Stylo", "Racer", "Rally", "Drifter", "Super", "Flatbed", "Bus", "Tank" })
			Host.Resource("Player Cars/" + name, Asset(() => PlayerCar(name)));
	}

	static GameObject PlayerCar(string name)
	{
		float width = name == "Tank" ? 3 : 2, length = name == "Bus" ? 8 : name == "Flatbed" ? 7 : name == "Tank" ? 6 : 4.5f;
		var car = Make(name, "Player", 16, typeof(PlayerCarScript), typeof(Rigidbody),
			Make("PoliceZone", typeof(PoliceTriggerScript)).Box(width + 3, 6, length + 3, true),
			Make("Body", typeof(MeshRenderer)),
			Make("GroundTrigger", typeof(GroundTriggerScript)).Box(width - 0.4f, 0.4f, length - 1, true).At(0, -0.75f, 0),
			Make("Wheel"), Make("Wheel"), Make("Wheel"), Make("Wheel"),
			Off(Make("Smoke")), Off(Make("Explosion")), Make("Exploded", typeof(MeshRenderer)), Off(Make("Fire")));
		car.Box(width, 1.5f, length).GetComponent<Rigidbody>().mass = name == "Tank" ? 200 : 180;
		car.transform.GetChild(9).GetComponent<MeshRenderer>().enabled = false;
		var script = car.GetComponent<PlayerCarScript>();
		script.isBus = name == "Bus";
		script.fb = name == "Flatbed";
		script.isTank = name == "Tank";
		if (script.fb) Make("Bed", "Bed", 16, typeof(BoxCollider)).Box(2, 0.2f, 4.5f).At(0, 0.65f, -1.2f).transform.parent = car.transform;
		if (script.isTank)
		{
			var turret = Make("Turret", typeof(PlayerTurretScript), typeof(MeshRenderer)).At(0, 1, 0);
			turret.GetComponent<PlayerTurretScript>().police = 1 << 10;
			turret.transform.parent = car.transform;
		}
		return car;
	}

	/// <summary>A cop: a detector ahead on each side (the "r" one on the right; layer 9 sees only
	/// what stands in the way) and a ground trigger under it. Its drag sets its top speed: 60 for both kinds.</summary>
	static GameObject Police(string name, float mass, float drag)
	{
		var cop = Make(name, "Police", 10, typeof(PoliceScript), typeof(Rigidbody),
			Make("Body", typeof(MeshRenderer), Make("Siren", typeof(SirenScript), Make("Blue"), Off(Make("Red")))),
			Make("Detector", "r", 9, typeof(ObjectDetectorScript)).Box(1.5f, 1, 3, true).At(1.6f, 0.25f, 4),
			Make("Detector", 9, typeof(ObjectDetectorScript)).Box(1.5f, 1, 3, true).At(-1.6f, 0.25f, 4),
			Make("GroundTrigger", typeof(PoliceGroundTriggerScript)).Box(1.6f, 0.4f, 3.5f, true).At(0, -0.75f, 0),
			Make("-"), Make("Exploded", typeof(MeshRenderer)), Off(Make("Explosion")), Off(Make("Smoke")), Off(Make("Fire")));
		cop.Box(2, 1.5f, 4.5f).GetComponent<Rigidbody>().mass = mass;
		cop.GetComponent<Rigidbody>().drag = drag;
		cop.transform.GetChild(5).GetComponent<MeshRenderer>().enabled = false;
		return cop;
	}

	static GameObject Tank()
	{
		var tank = Make("Tank", "Police", 10, typeof(PoliceScript), typeof(Rigidbody),
			Make("Body", typeof(MeshRenderer)), Make("Turret", typeof(TankTurretScript), typeof(MeshRenderer)).At(0, 1, 0),
			Make("GroundTrigger", typeof(PoliceGroundTriggerScript)).Box(2.6f, 0.4f, 5, true).At(0, -1, 0));
		tank.Box(3.4f, 2, 6.5f).GetComponent<Rigidbody>().mass = 400;
		tank.GetComponent<Rigidbody>().drag = 0.3f;
		tank.GetComponent<PoliceScript>().isTank = true;
		return tank;
	}

	static GameObject Shell()
	{
		var shell = Make("Shell", typeof(ShellScript), typeof(MeshRenderer), typeof(Rigidbody), Off(Make("Explosion")));
		shell.Box(0.4f, 0.4f, 1).GetComponent<Rigidbody>().isKinematic = true;
		var s = shell.GetComponent<ShellScript>();
		(s.speed, s.force, s.radius, s.upmod, s.desptime) = (60, 1500, 6, 600, 300);
		return shell;
	}
}
