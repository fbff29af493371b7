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
		for (int i = 0; i < 60 && main.score == 0; i++) Frames(1);
		Frames(1);
		Assert.Equal(355 + 15, main.score);
		Assert.Equal(75, main.plusCash);
		Assert.True(gas.transform.GetChild(0).gameObject.activeSelf);
		Assert.True(gas.transform.GetChild(1).GetComponent<MeshRenderer>().enabled);
		Assert.InRange(car.GetComponent<Rigidbody>().velocity.z, 0, 30);
		Frames(30);
		var fir = Host.SceneObjects.First(g => g.name == "Fir" && g.transform.position.z == -90);
		car.transform.position = new Vector3(60, 0.75f, -115);
		car.transform.rotation = Quaternion.identity;
		Frames(40);
		Assert.NotNull(fir.GetComponent<TreeScript>());
		Assert.True(fir.GetComponent<Rigidbody>().velocity.z > 1);
		Assert.Equal(1000, car.GetComponent<PlayerCarScript>().hp);
		Assert.Empty(Host.Errors);
	}

	/// <summary>Lays a tile over a raw one at (cell, 0) and reads what the map holds there.</summary>
	static (string, int) Merge(int cell, string on, int onRt, string put, int putRt)
	{
		main.tls.SpawnRawTile(on, cell, 0, onRt);
		var before = main.tls.ObjectDictionary[cell + "0"];
		main.tls.SpawnTile(put, 9, 9, cell, 0, putRt);
		var tile = main.tls.ObjectDictionary[cell + "0"];
		Assert.True(tile.activeSelf);
		Assert.Equal((tile.tag, (int)tile.transform.eulerAngles.y), (main.tls.GetName(cell, 0), main.tls.GetRotation(cell, 0)));
		Assert.Equal(tile == before, main.tls.GetName(cell, 0) == on && main.tls.GetRotation(cell, 0) == onRt);
		return (main.tls.GetName(cell, 0), main.tls.GetRotation(cell, 0));
	}

	[Fact]
	public void MergesThatOpenNewSidesMakeTheJoinedTile()
	{
		Scene(null, 5000, 5000);
		Assert.Equal(("Crossroad", 0), Merge(1, "Forward", 90, "Forward", 0));
		Assert.Equal(("Tripleroad", 0), Merge(2, "Turn", 90, "Forward", 0));
		Assert.Equal(("Tripleroad", 90), Merge(3, "Turn", 180, "Forward", 90));
		Assert.Equal(("Tripleroad", 180), Merge(4, "Forward", 0, "Turn", 270));
		Assert.Equal(("Crossroad", 0), Merge(5, "Turn", 180, "Turn", 0));
		Assert.Equal(("Tripleroad", 90), Merge(6, "Turn", 180, "Turn", 270));
		Assert.Equal(("Crossroad", 0), Merge(7, "Tripleroad", 90, "Turn", 0));
		Assert.Equal(("Crossroad", 0), Merge(8, "Forward", 90, "Tripleroad", 0));
		Assert.Equal(("Crossroad", 90), Merge(9, "Tripleroad", 270, "Tripleroad", 90));
		Assert.Equal(("Crossroad", 0), Merge(10, "Turn", 90, "Crossroad", 0));
		Assert.Equal(("Turn", 90), Merge(11, "Empty", 0, "Turn", 90));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void MergesThatAddNoSideKeepTheTile()
	{
		Scene(null, 5000, 5000);
		Assert.Equal(("Forward", 180), Merge(1, "Forward", 180, "Forward", 0));
		Assert.Equal(("Tripleroad", 0), Merge(2, "Tripleroad", 0, "Forward", 0));
		Assert.Equal(("Tripleroad", 0), Merge(3, "Tripleroad", 0, "Turn", 180));
		Assert.Equal(("Crossroad", 0), Merge(4, "Crossroad", 0, "Turn", 90));
		Assert.Equal(("Crossroad", 0), Merge(5, "Crossroad", 0, "Tripleroad", 90));
		Assert.Equal(("Tripleroad", 90), Merge(6, "Tripleroad", 90, "Tripleroad", 90));
		Assert.Equal(("Forward", 90), Merge(7, "Forward", 90, "Empty", 0));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ALockedTileNearThePlayerIsKeptAndItsNeighbourTurnsAway()
	{
		Scene(null, 10, 10);
		main.tls.SpawnRawTile("Forward", 0, 0, 90);
		Frames(1);
		Assert.True(main.tls.IsLocked(0, 0));
		main.tls.SpawnTile("Forward", 2, 0, 1, 0, 0);
		Frames(1);
		Assert.Equal(("Forward", 90), (main.tls.GetName(0, 0), main.tls.GetRotation(0, 0)));
		Assert.Equal(("Turn", 90), (main.tls.GetName(1, 0), main.tls.GetRotation(1, 0)));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ASpawnerDrawsGasTruckCarBusOrNoneEveryFourthStepAndOnlyCarsLetItGoOn()
	{
		Scene(null, 0, 60);
		var spawner = Scenes.Make("Spawner", "r", typeof(TrafficSpawnerScript)).Box(1, 1, 1, true).At(0, 2, 0, 90);
		spawner.transform.localScale = new Vector3(4, 2, 90);
		string Kind(int seed)
		{
			Random.InitState(seed);
			int type = Random.Range(1, 110);
			return type <= 8 ? "GasTruck1" : type <= 69 ? "Car" : type <= 77 ? "TrafficBus" : "None";
		}
		int carSeed = Enumerable.Range(0, 999).First(s => Kind(s) == "Car");
		foreach (string kind in new[] { "GasTruck1", "Car", "TrafficBus", "None" })
		{
			spawner.SetActive(false); spawner.SetActive(true);
			Random.InitState(Enumerable.Range(0, 999).First(s => Kind(s) == kind));
			for (int i = 0; i < 4; i++) Host.Frame(0.02f);
			Assert.Empty(Live<NewTrafficScript>());
			Host.Frame(0.02f);
			var spawned = Live<NewTrafficScript>().SingleOrDefault();
			Assert.Equal(kind, spawned == null ? "None" : spawned.name.StartsWith("TrafficBus") || spawned.name.StartsWith("GasTruck1") ? spawned.name.Substring(0, kind.Length) : "Car");
			if (spawned != null)
			{
				Assert.Equal(0, spawned.transform.position.z, 3);
				Assert.InRange(spawned.transform.position.x, -37, 37);
				Assert.Equal(90, spawned.transform.eulerAngles.y, 1);
				for (int i = 0; i < 8; i++) Host.Frame(0.02f);
				Assert.Single(Live<NewTrafficScript>());
				EasyObjectPool.instance.ReturnObjectToPool(spawned.gameObject);
			}
			Random.InitState(carSeed);
			for (int i = 0; i < 4; i++) Host.Frame(0.02f);
			Assert.Equal(kind == "Car" ? 1 : 0, Live<NewTrafficScript>().Length);
			foreach (var c in Live<NewTrafficScript>()) EasyObjectPool.instance.ReturnObjectToPool(c.gameObject);
		}
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TrafficSteersOffTheRailsAndSlowsBehindSlowerTraffic()
	{
		Scene("1", 30, -100);
		var pool = EasyObjectPool.instance;
		var a = pool.GetObjectFromPool("TrafficSedan1Prefab", new Vector3(-7.5f, 0.75f, -120), Quaternion.identity);
		var b = pool.GetObjectFromPool("TrafficSedan2Prefab", new Vector3(5, 0.75f, -80), Quaternion.identity);
		var c = pool.GetObjectFromPool("TrafficTruck1Prefab", new Vector3(5, 0.75f, -100), Quaternion.identity);
		a.transform.rotation = Quaternion.Euler(0, 10, 0);
		b.transform.rotation = c.transform.rotation = Quaternion.Euler(0, 180, 0);
		Frames(1);
		b.GetComponent<NewTrafficScript>().spdlock = 21;
		c.GetComponent<NewTrafficScript>().spdlock = 12;
		Frames(120);
		Assert.InRange(a.transform.position.x, -4, -2);
		Assert.Equal(0, a.transform.eulerAngles.y > 180 ? a.transform.eulerAngles.y - 360 : a.transform.eulerAngles.y, 0);
		Assert.Equal(12, b.GetComponent<NewTrafficScript>().spdlock, 1);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TrafficLosesHpOnHardHitsAndExplodesOnceForScoreAndCash()
	{
		Scene("1", 20, -10);
		Scenes.Make("Wall", typeof(BoxCollider)).Box(20, 4, 1).At(-5, 2, 0);
		var sedan = EasyObjectPool.instance.GetObjectFromPool("TrafficSedan1Prefab", new Vector3(-5, 0.75f, -20), Quaternion.identity).GetComponent<NewTrafficScript>();
		Frames(90);
		Assert.True(sedan.unmoved);
		Assert.Equal(50 - sedan.spdlock * 0.07f, sedan.hp, 1);
		Assert.True(sedan.transform.GetChild(5).gameObject.activeSelf);
		sedan.hp = -1;
		Frames(1);
		Assert.Equal((355, 75, -228f), (main.score, main.plusCash, sedan.hp));
		Assert.True(sedan.transform.GetChild(4).gameObject.activeSelf && sedan.transform.GetChild(6).gameObject.activeSelf);
		Assert.True(sedan.transform.GetChild(3).GetComponent<MeshRenderer>().enabled && !sedan.GetComponent<MeshRenderer>().enabled);
		Frames(120);
		Assert.Equal((355, 75, -228f), (main.score, main.plusCash, sedan.hp));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void JetsLandRollTakeOffAfterThreeTriggersAndHurtWhatTheyHit()
	{
		Scene("Airport", 300, 0);
		cam.transform.position = new Vector3(2000, 50, 2000);
		Frames(300, false);
		var jet = Live<JetScript>().Single();
		Assert.False(jet.landing || jet.takeoff);
		Assert.InRange(jet.transform.position.y, 1.2f, 1.7f);
		car.transform.position = jet.transform.position + new Vector3(0, -0.85f, 20);
		Frames(20, false);
		Assert.True(car.GetComponent<PlayerCarScript>().hp <= 800);
		car.transform.position = new Vector3(300, 0.75f, 0);
		for (int i = 0; i < 300 && !jet.takeoff; i++) Frames(1, false);
		Assert.Equal(3, jet.hit);
		Frames(60, false);
		Assert.True(jet.transform.position.y > 5);
		Assert.Empty(Host.Errors);
	}

	static void Step(int n) { for (int i = 0; i < n; i++) Host.Frame(0.02f); }

	[Fact]
	public void WaterDrainsHpAndBridgesMoveCopSpawns()
	{
		Scene("Lake", 30, 0, 90, false);
		Frames(100);
		Assert.True(car.transform.position.y < 0.4f);
		Assert.True(car.GetComponent<PlayerCarScript>().hp < 900);
		Scene("Sea", -60, 0, 90, false);
		var pcs = car.GetComponent<PlayerCarScript>();
		main.CopNeed = 1;
		Step(3);
		var cop = Host.SceneObjects.Last(g => g.name.StartsWith("Cop"));
		Assert.True(pcs.bridge1 && pcs.sea);
		Assert.InRange(cop.transform.position.z, -11, 11);
		Assert.InRange(Mathf.Abs(cop.transform.position.x - car.transform.position.x), 59, 101);
		car.transform.position = new Vector3(0, 0.75f, -60);
		car.transform.rotation = Quaternion.identity;
		Step(3);
		cop = Host.SceneObjects.Last(g => g.name.StartsWith("Cop"));
		Assert.True(pcs.bridge2 && !pcs.bridge1);
		Assert.InRange(cop.transform.position.x, -11, 11);
		Assert.InRange(Mathf.Abs(cop.transform.position.z - car.transform.position.z), 59, 101);
		main.CopNeed = 0;
		car.transform.position = new Vector3(60, 0.75f, 40);
		while (car.transform.position.y > -4) Step(1);
		Assert.Equal(1000, pcs.hp);
		Step(20);
		Assert.True(pcs.sea && pcs.hp < 950);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void SkidsTrailASlideAndGoBackToThePoolWhenUnseen()
	{
		Scene("1", 30, 0, 0, false);
		Frames(10);
		car.GetComponent<Rigidbody>().velocity += car.transform.right * 15;
		Step(3);
		var skids = Live<SkidScript>();
		Assert.Equal(2, skids.Length);
		Assert.All(skids, s => Assert.Equal(car.transform, s.transform.parent));
		Assert.All(skids, s => Assert.Equal(20, s.GetComponent<TrailRenderer>().time));
		Step(30);
		Assert.All(skids, s => Assert.Null(s.transform.parent));
		car.transform.position = new Vector3(30, 0.75f, 100);
		Frames(2);
		Assert.Empty(Live<SkidScript>());
		Assert.All(skids, s => Assert.Equal(-1, s.GetComponent<TrailRenderer>().time));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ThePlayersTurretTurnsToTheNearestCopAndFires()
	{
		Scene(null, 0, 0);
		var turret = Scenes.Make("Turret", typeof(PlayerTurretScript)).At(0, 2, 0);
		turret.GetComponent<PlayerTurretScript>().police = 1 << 10;
		var near = Scenes.Make("Cop", 10, typeof(BoxCollider)).At(30, 1, 0);
		Scenes.Make("Cop", 10, typeof(BoxCollider)).At(0, 1, -60);
		Frames(140);
		Assert.Equal(90, turret.transform.eulerAngles.y, 0);
		var shell = Host.SceneObjects.Single(g => g.name.StartsWith("Shell"));
		Assert.Equal(10, shell.transform.position.x, 0);
		near.transform.position = new Vector3(200, 1, 0);
		Frames(140);
		Assert.Equal(180, turret.transform.eulerAngles.y, 0);
		Assert.Equal(2, Host.SceneObjects.Count(g => g.name.StartsWith("Shell")));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TheMusicLivesOnlyInTheChase()
	{
		Scene(null, 0, 0);
		var music = GameObject.FindGameObjectWithTag("Music");
		Host.LoadScene(3);
		Frames(1);
		Assert.Equal(new[] { music }, GameObject.FindGameObjectsWithTag("Music"));
		Host.LoadScene(1);
		Host.Frame();
		Assert.Empty(GameObject.FindGameObjectsWithTag("Music"));
	}
}
