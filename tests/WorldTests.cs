using System.Linq;
using MarchingBytes;
using UnityEngine;
using Xunit;

/// <summary>The chase's world (jobs 21-24), in a small scene with what the world scripts read: a
/// main camera whose Main is disabled (its tiles and tls made here), the strip and text
/// PlayerCarScript reads, a player car, a music object and the pool of Scenes.WorldPool() with
/// placeholder cops, skids and shells.</summary>
public class WorldTests
{
	static Main main;
	static GameObject car, cam;

	static T[] Live<T>() => Host.SceneObjects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<T>()).Where(c => c != null).ToArray();

	static void Scene(string tile, float x, float z, float yaw = 0, bool still = true)
	{
		Host.Reset(); Scenes.Register();
		Host.RegisterScene(3, () =>
		{
			cam = Scenes.Make("Main Camera", "MainCamera", typeof(Camera), typeof(Main));
			cam.transform.rotation = Quaternion.Euler(90, 0, 0);
			cam.GetComponent<Camera>().orthographicSize = 23;
			cam.GetComponent<Main>().enabled = false;
			Scenes.Ui("UI", "UI", Scenes.Ui("Strip", typeof(UnityEngine.UI.Image)), Scenes.Ui("-"), Scenes.Ui("-"), Scenes.Ui("-"), Scenes.Ui("-"), Scenes.Label("Busted", ""));
			Scenes.Make("Music", "Music", typeof(AudioSource), typeof(GameMusic));
			car = Scenes.Make("Car", "Player", 16, typeof(PlayerCarScript), typeof(Rigidbody), typeof(BoxCollider), Scenes.Make("PoliceZone"), Scenes.Make("Body"),
				Scenes.Make("GroundTrigger", typeof(GroundTriggerScript), typeof(BoxCollider)).Box(1.8f, 0.4f, 3.6f, true).At(0, -0.8f, 0), Scenes.Make("-"), Scenes.Make("-"), Scenes.Make("-"), Scenes.Make("-"),
				Scenes.Make("Smoke"), Scenes.Make("Explosion"), Scenes.Make("Exploded", typeof(MeshRenderer)), Scenes.Make("Fire")).Box(2, 1.5f, 4).At(x, 0.75f, z, yaw);
			car.GetComponent<Rigidbody>().mass = 100;
			car.GetComponent<PlayerCarScript>().unmoved = still;
			Scenes.Pool(Scenes.WorldPool().Concat(new[] { ("PoliceCar1Prefab", Scenes.Asset(() => Scenes.Make("Cop"))), ("ShellPrefab", Scenes.Asset(() => Scenes.Make("Shell"))),
				("SkidPrefab", Scenes.Asset(() => Scenes.Make("Skid", typeof(SkidScript), typeof(TrailRenderer)))) }).ToArray());
		});
		PlayerPrefs.SetInt("CC", 1); PlayerPrefs.SetString("CarsUpgradesSet", "000");
		Host.LoadScene(3);
		main = cam.GetComponent<Main>();
		main.tiles = new TilesBase(); main.tls = new TilesInfo(); main.car = car; main.playerSet = true;
		if (tile != null) main.tiles.SpawnTile(tile, 0, 0);
		Look();
	}

	/// <summary>Puts the camera over the player, looking down.</summary>
	static void Look() => cam.transform.position = car.transform.position + new Vector3(0, 50, 0);

	static void Frames(int n, bool follow = true)
	{
		for (int i = 0; i < n; i++) { Host.Frame(); if (follow) Look(); }
	}

	[Fact]
	public void BigTilesAppearWithin330OfThePlayerAndFarOnesGo()
	{
		Scene("1", 100, 0);
		int[] Tiles() => Live<BigTileScript>().Select(t => (int)t.transform.position.x / 360).OrderBy(i => i).ToArray();
		Frames(3);
		Assert.Equal(new[] { 0, 1 }, Tiles());
		car.transform.position = new Vector3(500, 0.75f, 0);
		Frames(3);
		Assert.Equal(new[] { 1, 2 }, Tiles());
		car.transform.position = new Vector3(100, 0.75f, 0);
		Frames(3);
		Assert.Equal(new[] { 0, 1 }, Tiles());
		Assert.Contains(Host.SceneObjects, g => g.GetComponent<BigTileScript>() && !g.activeSelf);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void RoadTilesGrowRoundThePlayerFromTheFirstAndGoWhenFar()
	{
		Scene(null, 100, 200);
		Scenes.WorldStart();
		Frames(5);
		Assert.Equal("Crossroad", main.tls.GetName(2, 1));
		Assert.True(main.tls.NameDictionary.Count > 9);
		Assert.All(Live<NewTileScript>(), t => Assert.Equal(main.tls.GetName(t.x, t.y), t.tag));
		car.transform.position = new Vector3(2000, 0.75f, 0);
		Frames(2);
		Assert.Empty(Live<NewTileScript>());
		Assert.Empty(main.tls.NameDictionary);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TrafficFillsFreeLanesStartsWhenSeenBrakesAtStopsAndGoesWhenFar()
	{
		Scene("1", 15, -100);
		cam.transform.position = new Vector3(0, 50, 1000);
		Frames(10, false);
		var cars = Live<NewTrafficScript>();
		Assert.NotEmpty(cars);
		Assert.All(cars, c => Assert.True(c.GetComponent<Rigidbody>().isKinematic));
		Assert.All(cars, c => Assert.Equal(c.transform.position.x < 0 ? 0 : 180, c.transform.eulerAngles.y, 1));
		var first = cars.OrderBy(c => c.transform.position.z).First();
		cam.transform.position = first.transform.position + new Vector3(0, 50, 0);
		Frames(2, false);
		Assert.False(first.unmoved);
		Assert.Equal(first.spdlock, Vector3.Dot(first.GetComponent<Rigidbody>().velocity, first.transform.forward), 1);
		for (int i = 0; i < 600 && !first.stop; i++) { car.transform.position = first.transform.position + new Vector3(20, 0, 0); Frames(1); }
		Assert.InRange(Mathf.Abs(first.transform.position.z), 155, 170);
		Frames(90);
		Assert.True(first.unmoved);
		Assert.InRange(first.spdlock, -1, 1);
		car.transform.position = new Vector3(100, 0.75f, 0);
		Frames(1);
		Assert.False(first.gameObject.activeSelf);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void PropsBurstOnHardHitsTreesToppleAndPhysicsPropsWakeWhenSeen()
	{
		Scene("MB", 25, -140, 0, false);
		var box = Host.SceneObjects.Where(g => g.name == "Box").ToArray();
		Frames(2);
		Assert.False(box[0].GetComponent<Rigidbody>().isKinematic);
		Assert.True(box[5].GetComponent<Rigidbody>().isKinematic);
		var gas = Host.SceneObjects.Where(g => g.name == "Gas").ElementAt(1);
		Frames(60);
		Assert.Equal(355 + 15, main.score);
		Assert.Equal(75, main.plusCash);
		Assert.True(gas.transform.GetChild(0).gameObject.activeSelf);
		Assert.True(gas.transform.GetChild(1).GetComponent<MeshRenderer>().enabled);
		Assert.True(car.transform.position.y > 1);
		var fir = Host.SceneObjects.First(g => g.name == "Fir" && g.transform.position.z == -90);
		car.transform.position = new Vector3(60, 0.75f, -115);
		car.transform.rotation = Quaternion.identity;
		Frames(40);
		Assert.NotNull(fir.GetComponent<TreeScript>());
		Assert.True(fir.GetComponent<Rigidbody>().velocity.z > 1);
		Assert.Equal(1000, car.GetComponent<PlayerCarScript>().hp);
		Assert.Empty(Host.Errors);
	}
}
