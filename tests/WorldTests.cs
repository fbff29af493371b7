using System.Linq;
using MarchingBytes;
using UnityEngine;
using Xunit;

/// <summary>The chase's world in scene 3 as the example builds it (jobs 21 to 24), then the rules
/// the jobs rest on. With seed 0 the Van starts at (-5, 460) on big tile (0, 1), heading +z along
/// its road; with seed 23 it starts on the bridge of a Sea tile.</summary>
public class WorldTests
{
	static Main main;
	static Transform Car => main.car.transform;

	static T[] Live<T>() => Host.SceneObjects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<T>()).Where(c => c != null).ToArray();
	static GameObject Pool(string name, Vector3 at) => EasyObjectPool.instance.GetObjectFromPool(name, at, Quaternion.identity);
	static float Far(Vector3 at) => new Vector3(at.x - Car.position.x, 0, at.z - Car.position.z).magnitude;

	/// <summary>The keys the garage saves on start (car cc by name, no upgrades), the tutorial
	/// passed; then the chase opens and runs 1 s, so the player is placed. A parked car stays
	/// where it is placed (and calls no cops).</summary>
	static void Open(int seed = 0, bool parked = false, string car = "Van", int cc = 1)
	{
		Host.Reset(); Scenes.Register();
		PlayerPrefs.SetString("CN", car);
		PlayerPrefs.SetInt("CC", cc);
		PlayerPrefs.SetString("CarsUpgradesSet", new string('0', 48));
		PlayerPrefs.SetInt("PassedTutorial", 1);
		Commands.Run("seed " + seed);
		Commands.Run("scene 3");
		main = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Main>();
		main.pcs.unmoved = parked;
		Commands.Wait(1);
	}

	[Fact]
	public void BigTilesAppearWithin330OfThePlayerAndFarOnesGo()
	{
		Open();
		var tiles = Live<BigTileScript>().Select(t => t.transform.position).ToList();
		int came = 0, went = 0;
		for (int i = 0; i < 600; i++)
		{
			Host.Frame();
			var now = Live<BigTileScript>().Select(t => t.transform.position).ToList();
			foreach (var t in now) Assert.InRange(Far(t), 0, tiles.Contains(t) ? 351 : 330);
			foreach (var t in tiles.Except(now)) Assert.InRange(Far(t), 350, 351);
			came += now.Except(tiles).Count();
			went += tiles.Except(now).Count();
			tiles = now;
		}
		Assert.True(came > 0 && went > 0);

		// Cells whose digits run together each get their big tile: (1, 12) and (11, 2).
		main.tiles.SpawnTile("1", 1, 12);
		main.tiles.SpawnTile("1", 11, 2);
		Assert.Equal(2, Live<BigTileScript>().Count(t => t.transform.position == new Vector3(360, 0, 4320) || t.transform.position == new Vector3(3960, 0, 720)));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void RoadTilesGrowFromTheFirstCrossroadByTagAndRotationAndFarOnesGo()
	{
		// Seed 2 puts the car in cell (-1, 0), next to (0, 0).
		Open(2);
		int x = (int)(main.ppos.z / 90), y = (int)(main.ppos.x / 90);
		void Check()
		{
			var tiles = Live<NewTileScript>();
			Assert.Equal(main.tls.NameDictionary.Count, tiles.Length);
			Assert.All(tiles, t => Assert.Equal((main.tls.GetName(t.x, t.y), main.tls.GetRotation(t.x, t.y)), (t.tag, (int)t.transform.eulerAngles.y)));
			Assert.All(tiles, t => Assert.InRange(Far(t.transform.position), 0, 284));
		}
		Assert.Equal("Crossroad", main.tls.GetName(x, y));
		Assert.Equal((-1, 0), (x, y));
		Assert.All(new[] { (x + 1, y), (x - 1, y), (x, y + 1), (x, y - 1) }, c => Assert.Contains(main.tls.GetName(c.Item1, c.Item2), new[] { "Forward", "Turn", "Tripleroad", "Crossroad" }));
		Assert.True(main.tls.NameDictionary.Count > 9);
		Check();
		Commands.Wait(10);
		Assert.Null(main.tls.GetName(x, y));
		Assert.NotNull(main.tls.GetName((int)(Car.position.z / 90), (int)(Car.position.x / 90)));
		Check();
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TrafficWaitsOnItsLaneUntilSeenThenDrivesAndGoesWhenFar()
	{
		Open();
		int waited = 0, drove = 0, went = 0;
		var live = Live<NewTrafficScript>();
		var driving = live.Where(c => !c.unmoved).ToArray();
		for (int i = 0; i < 720; i++)
		{
			Host.Frame();
			var now = Live<NewTrafficScript>();
			foreach (var car in now.Except(live))
			{
				var lane = Host.SceneObjects.Select(g => g.GetComponent<TrafficSpawnerScript>())
					.Single(s => s && s.transform.position.x == car.transform.position.x && Mathf.Abs(s.transform.position.z - car.transform.position.z) < 37);
				Assert.Equal(lane.CompareTag("r") ? 0 : 180, car.transform.eulerAngles.y, 1);
			}
			foreach (var car in now)
			{
				var rb = car.GetComponent<Rigidbody>();
				if (rb.isKinematic) { Assert.True(car.unmoved); waited++; }
				else if (!car.unmoved && driving.Contains(car)) { Assert.Equal(car.spdlock, Vector3.Dot(rb.velocity, car.transform.forward), 1); drove++; }
			}
			driving = now.Where(c => !c.unmoved).ToArray();
			foreach (var car in live.Except(now)) { Assert.True(Far(car.transform.position) > 70); went++; }
			live = now;
		}
		Assert.True(waited > 0 && drove > 0 && went > 1);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void HazardsPropsBurstTreesToppleJetsHitTurretsFireAndTheSeaDrainsHp()
	{
		// A MB tile from the pool with its gas props in the player's lane, then one with a tree.
		Open();
		Pool("BigTileMBPrefab", Car.position + new Vector3(-25, -Car.position.y, 190));
		int score = main.score;
		while (main.plusCash == 0) Host.Frame();
		Host.Frame();
		var gas = Live<ExplodingObjectScript>().Single(g => !g.GetComponent<MeshRenderer>().enabled);
		Assert.True(gas.transform.GetChild(0).gameObject.activeSelf && gas.transform.GetChild(1).GetComponent<MeshRenderer>().enabled);
		Assert.Equal(75, main.plusCash);
		Assert.True(main.score >= score + 355 + 15);
		Assert.True(main.carrb.velocity.z < 30);
		var boxes = Live<PhysObjectScript>().Where(b => b.name.StartsWith("Box")).Select(b => b.GetComponent<Rigidbody>().isKinematic);
		Assert.Contains(true, boxes);
		Assert.Contains(false, boxes);
		var tree = Car.position + main.carrb.velocity.normalized * 12;
		Pool("BigTileMBPrefab", tree + new Vector3(-60, -tree.y, 150));
		Commands.Wait(1);
		var fell = Live<TreeScript>().Single();
		Assert.True(Vector3.Dot(fell.GetComponent<Rigidbody>().velocity, main.carrb.velocity) > 0);
		Assert.True(main.pcs.hp > 990);

		// The Tank's turret fires at the nearest cop; an Airport tile ahead has its runway in the
		// Tank's lane, and its first jet lands behind the Tank, runs into it and takes off.
		Open(car: "Tank", cc: 15);
		Pool("BigTileAirportPrefab", new Vector3(Car.position.x - 89, 0, (int)(Car.position.z / 360 + 1) * 360));
		var turret = Car.GetChild(Car.childCount - 1);
		while (Live<ShellScript>().Length == 0) Host.Frame();
		var cop = GameObject.FindGameObjectsWithTag("Police").OrderBy(c => Far(c.transform.position)).First().transform.position - turret.position;
		Assert.InRange(Vector3.Angle(turret.forward, new Vector3(cop.x, 0, cop.z)), 0, 10);
		var jet = Live<JetScript>().Single();
		while (!jet.takeoff) Host.Frame();
		Assert.Equal(3, jet.hit);
		Assert.True(main.pcs.hp < 800);
		Commands.Wait(1);
		Assert.True(jet.transform.position.y > 5);
		// One cop in range, just east of north, and the turret aimed 20 degrees west of it: the
		// turret turns the short way, across north.
		var police = GameObject.FindGameObjectsWithTag("Police");
		foreach (var other in police.Skip(1)) other.transform.position += new Vector3(150, 0, 0);
		police[0].transform.position = turret.position + new Vector3(1, -1, 15);
		turret.rotation = Quaternion.Euler(0, 340, 0);
		Host.Frame();
		Assert.InRange(Vector3.Angle(turret.forward, new Vector3(1, 0, 15)), 0, 23);
		// The Tank nose down, as on a slope, so it stands above the muzzle: the next shell still
		// flies near level, not into the ground.
		GameObject shell = null;
		while (shell == null)
		{
			Car.rotation = Quaternion.Euler(15, Car.eulerAngles.y, 0);
			turret.localRotation = Quaternion.identity;
			var flying = Live<ShellScript>();
			Host.Frame();
			shell = Live<ShellScript>().Except(flying).FirstOrDefault()?.gameObject;
		}
		Assert.InRange(shell.transform.forward.y, 0, 0.2f);

		// On the Sea tile's bridge big cops come along the road; off it the car skids and sinks.
		Open(23);
		Step(1);
		Assert.True(main.pcs.sea && main.pcs.bridge2);
		main.score = 1480;
		Commands.Wait(0.2f);
		Assert.All(GameObject.FindGameObjectsWithTag("Police").Where(c => c.name.StartsWith("PoliceCar2")),
			c => Assert.True(Mathf.Abs(c.transform.position.x) <= 11 && Far(c.transform.position) >= 59));
		Commands.Run("hold RightArrow"); Commands.Wait(0.3f); Commands.Run("release RightArrow");
		Assert.Equal(2, Live<SkidScript>().Count(s => s.transform.parent == Car));
		Commands.Wait(3);
		Assert.True(Car.position.y < -4 && main.pcs.hp < 900);
		Assert.Empty(Host.Errors);
	}

	/// <summary>Lays a tile over a raw one at (cell, 40), far from the player, and reads what the
	/// map holds there.</summary>
	static (string, int) Merge(int cell, string on, int onRt, string put, int putRt)
	{
		main.tls.SpawnRawTile(on, cell, 40, onRt);
		var before = main.tls.ObjectDictionary[cell + ",40"];
		main.tls.SpawnTile(put, 99, 99, cell, 40, putRt);
		var tile = main.tls.ObjectDictionary[cell + ",40"];
		Assert.True(tile.activeSelf);
		Assert.Equal((tile.tag, (int)tile.transform.eulerAngles.y), (main.tls.GetName(cell, 40), main.tls.GetRotation(cell, 40)));
		Assert.Equal(tile == before, main.tls.GetName(cell, 40) == on && main.tls.GetRotation(cell, 40) == onRt);
		return (main.tls.GetName(cell, 40), main.tls.GetRotation(cell, 40));
	}

	[Fact]
	public void MergesMakeTheJoinedTileOrKeepATileTheyAddNoSideTo()
	{
		Open(parked: true);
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

		Assert.Equal(("Forward", 180), Merge(12, "Forward", 180, "Forward", 0));
		Assert.Equal(("Tripleroad", 0), Merge(13, "Tripleroad", 0, "Forward", 0));
		Assert.Equal(("Tripleroad", 0), Merge(14, "Tripleroad", 0, "Turn", 180));
		Assert.Equal(("Crossroad", 0), Merge(15, "Crossroad", 0, "Turn", 90));
		Assert.Equal(("Crossroad", 0), Merge(16, "Crossroad", 0, "Tripleroad", 90));
		Assert.Equal(("Tripleroad", 90), Merge(17, "Tripleroad", 90, "Tripleroad", 90));
		Assert.Equal(("Forward", 90), Merge(18, "Forward", 90, "Empty", 0));
		Assert.Equal(("Turn", 90), Merge(19, "Turn", 90, "Turn", 90));

		// Cells whose digits run together are kept apart: (1, 12) and (11, 2).
		main.tls.SpawnRawTile("Forward", 1, 12, 0);
		main.tls.SpawnRawTile("Turn", 11, 2, 90);
		Assert.Equal(("Forward", "Turn"), (main.tls.GetName(1, 12), main.tls.GetName(11, 2)));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ATileLockedNearThePlayerIsKeptAndItsNewNeighbourTurnsAway()
	{
		// The player's cell holds the first crossroad; the cell ahead gets a new straight, from
		// the cell beyond, running into it.
		Open(parked: true);
		int x = (int)(Car.position.z / 90), y = (int)(Car.position.x / 90);
		Assert.True(main.tls.IsLocked(x, y));
		EasyObjectPool.instance.ReturnObjectToPool(Live<NewTileScript>().Single(t => t.x == x + 1 && t.y == y).gameObject);
		main.tls.SpawnTile("Forward", x + 2, y, x + 1, y, 0);
		Host.Frame();
		Assert.Equal(("Crossroad", 0), (main.tls.GetName(x, y), main.tls.GetRotation(x, y)));
		Assert.Equal(("Turn", 90), (main.tls.GetName(x + 1, y), main.tls.GetRotation(x + 1, y)));
		Assert.Empty(Host.Errors);
	}

	/// <summary>Frames of one physics step each.</summary>
	static void Step(int n) { for (int i = 0; i < n; i++) Host.Frame(0.02f / Time.timeScale); }

	[Fact]
	public void ASpawnerDrawsGasTruckCarBusOrNoneEveryFourthStepAndOnlyCarsLetItGoOn()
	{
		// The spawner across the road from the parked player, alone: the others are off.
		Open(parked: true);
		var spawners = Live<TrafficSpawnerScript>();
		var spawner = spawners.Single(s => Far(s.transform.position - new Vector3(10, 0, 0)) < 0.01f);
		foreach (var s in spawners) s.gameObject.SetActive(false);
		void Clear() { foreach (var c in Live<NewTrafficScript>()) EasyObjectPool.instance.ReturnObjectToPool(c.gameObject); }
		string Kind(int seed)
		{
			Random.InitState(seed);
			int type = Random.Range(1, 110);
			return type <= 8 ? "GasTruck1" : type <= 69 ? "Car" : type <= 77 ? "TrafficBus" : "None";
		}
		int carSeed = Enumerable.Range(0, 999).First(s => Kind(s) == "Car");
		foreach (string kind in new[] { "GasTruck1", "Car", "TrafficBus", "None" })
		{
			Clear();
			spawner.gameObject.SetActive(false); spawner.gameObject.SetActive(true);
			Random.InitState(Enumerable.Range(0, 999).First(s => Kind(s) == kind));
			Step(4);
			Assert.Empty(Live<NewTrafficScript>());
			Step(1);
			var spawned = Live<NewTrafficScript>().SingleOrDefault();
			Assert.Equal(kind, spawned == null ? "None" : spawned.name.StartsWith("TrafficBus") || spawned.name.StartsWith("GasTruck1") ? spawned.name.Substring(0, kind.Length) : "Car");
			if (spawned != null)
			{
				Assert.Equal(spawner.transform.position.x, spawned.transform.position.x, 3);
				Assert.InRange(spawned.transform.position.z - spawner.transform.position.z, -37, 37);
				Assert.Equal(180, spawned.transform.eulerAngles.y, 1);
				Step(8);
				Assert.Single(Live<NewTrafficScript>());
				Clear();
			}
			Random.InitState(carSeed);
			Step(4);
			Assert.Equal(kind == "Car" ? 1 : 0, Live<NewTrafficScript>().Length);
		}
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TrafficSteersByTheRailsSlowsBehindSlowerCarsBrakesAtStopsAndExplodesOnce()
	{
		// A hatchback and a sedan ahead of the parked player in its lane, the front one slower (the
		// tile's Stops is 70 ahead of the player), and one behind it, turned 10 degrees off the lane.
		// The sedan's stop trigger reaches the hatchback's before their bodies meet.
		Open(parked: true);
		NewTrafficScript Put(string name, float x, float z, float yaw)
		{
			var car = Pool(name, Car.position + new Vector3(x, 0, z));
			car.transform.rotation = Quaternion.Euler(0, yaw, 0);
			return car.GetComponent<NewTrafficScript>();
		}
		var (a, b, c) = (Put("TrafficHatchback2Prefab", 0, 20, 0), Put("TrafficSedan2Prefab", 0, 8, 0), Put("TrafficHatchback1Prefab", -2.5f, -15, 190));
		Host.Frame();
		(a.spdlock, b.spdlock) = (12, 21);
		Commands.Wait(1);
		Assert.Equal(12, b.spdlock, 1);
		Commands.Wait(1);
		Assert.InRange(c.transform.position.x - Car.position.x, -4, 4);
		Assert.InRange(c.transform.eulerAngles.y, 165, 195);

		int score = main.score;
		c.hp = -1;
		Host.Frame();
		Assert.Equal((75, -228f), (main.plusCash, c.hp));
		Assert.True(main.score >= score + 355);
		Assert.True(c.transform.GetChild(4).gameObject.activeSelf && c.transform.GetChild(6).gameObject.activeSelf);
		Assert.True(c.transform.GetChild(3).GetComponent<MeshRenderer>().enabled && !c.GetComponent<MeshRenderer>().enabled);

		while (!a.unmoved) Host.Frame();
		Assert.InRange(a.spdlock, -1, 1);
		Assert.InRange(a.transform.position.z - Car.position.z, 63, 66);
		Assert.Equal((50f, false), (b.hp, b.unmoved));
		while (!b.unmoved) Host.Frame();
		Assert.InRange(b.hp, 48, 49.5f);
		Assert.True(b.transform.GetChild(5).gameObject.activeSelf);
		Assert.Equal((75, -228f), (main.plusCash, c.hp));

		// A long frame (a hitch) while the front car brakes from 2: it parks all the same.
		(a.unmoved, a.stop, a.spdlock) = (false, true, 2);
		Host.Frame(0.1f);
		Host.Frame();
		Assert.True(a.unmoved && !a.stop);
		Assert.Empty(Host.Errors);
	}
}
