using System.Collections;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	static (string, GameObject)[] world, roadTiles;

	/// <summary>The chase's world prefabs by their pool names: big tiles, road tiles, jets, coin and traffic.</summary>
	public static (string, GameObject)[] WorldPool() => world ??= new[] { "1", "2", "3", "Airport", "MB", "Lake", "Sea" }
		.Select(n => ("BigTile" + n + "Prefab", Asset(() => BigTile(n))))
		.Concat(RoadTiles())
		.Concat(new[] { "Jet1Prefab", "Jet2Prefab" }.Select(n => (n, Asset(() => Jet(n)))))
		.Append(("Coin", Asset(() => Make("Coin", 21, typeof(CoinScript), typeof(MeshRenderer)).Box(2, 2, 2, true))))
		.Concat(Traffic()).ToArray();

	/// <summary>The road tiles by the pool names TilesInfo builds, tagged with their names; also
	/// Resources, for UltraGoList.SpawnAsNull.</summary>
	public static (string, GameObject)[] RoadTiles()
	{
		if (roadTiles != null) return roadTiles;
		roadTiles = new[] { "Empty", "Forward", "Turn", "Crossroad", "Tripleroad" }
			.Select(n => ("Tile" + n + "Prefab", Asset(() => Make("Tile" + n + "Prefab", n, typeof(NewTileScript))))).ToArray();
		foreach (var (name, tile) in roadTiles) Host.Resource(name, tile);
		return roadTiles;
	}

	/// <summary>Called at the end of the chase scene's build: once Main has made its road map and
	/// placed the player, a crossroad goes into the map at the player's cell, and NewTileScript
	/// grows the road tiles round it.</summary>
	public static void WorldStart()
	{
		var main = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Main>();
		main.StartCoroutine(FirstRoadTile(main));
	}

	static IEnumerator FirstRoadTile(Main main)
	{
		while (!main.playerSet) yield return null;
		Vector3 at = main.car.transform.position;
		// The first tile has no parent: its own cell stands for one, so all four arms are built.
		int x = (int)(at.z / 90), y = (int)(at.x / 90);
		main.tls.SpawnTile("Crossroad", x, y, x, y, 0);
	}

	/// <summary>A 360 square of ground with a road along z through its middle: rails, a "Stops"
	/// trigger at each end, buildings beside it and six traffic spawners above its two lanes; the
	/// special tiles add their airport, props or lake on the +x side, or a sea across the middle.</summary>
	static GameObject BigTile(string kind)
	{
		var spawners = Make("Spawners", typeof(SpawnersParentScript));
		for (int i = 0; i < 6; i++)
		{
			var spawner = Make("Spawner", i % 2 == 0 ? "r" : "Untagged", typeof(TrafficSpawnerScript)).Box(1, 1, 1, true).At(i % 2 == 0 ? -5 : 5, 2, (i / 2 - 1) * 100);
			spawner.transform.localScale = new Vector3(4, 2, 90);
			spawner.transform.parent = spawners.transform;
		}
		var ground = Make("Ground", "Ground", 12, typeof(BoxCollider)).Box(360, 1, 360).At(0, -0.5f, 0);
		var tile = Make("BigTile" + kind + "Prefab", typeof(BigTileScript), ground,
			Make("Road",
				Make("Rail", 13, typeof(BoxCollider)).Box(0.5f, 1, 360, true).At(-10, 0.5f, 0),
				Make("Rail", 13, typeof(BoxCollider)).Box(0.5f, 1, 360, true).At(0, 0.5f, 0),
				Make("Rail", 13, typeof(BoxCollider)).Box(0.5f, 1, 360, true).At(10, 0.5f, 0),
				Make("Stops", "Stops", 20, typeof(BoxCollider)).Box(20, 2, 2, true).At(0, 1, 170),
				Make("Stops", "Stops", 20, typeof(BoxCollider)).Box(20, 2, 2, true).At(0, 1, -170)),
			spawners);
		foreach (var (x, z) in kind.Length == 1 ? new[] { (-60, 60), (-60, -60), (60, 60), (60, -60) } : new[] { (-60, 140), (-60, -140) })
			Add(tile, Make("Building", "Building", 11, typeof(BoxCollider), typeof(MeshRenderer)).Box(40, 20, 40).At(x, 10, z));
		if (kind == "Airport")
		{
			// Jets come in 43 high at the terminal's x + 49, land and roll down the runway, and take
			// off after their third takeoff trigger.
			Add(tile, Make("Terminal", typeof(AirportTerminalScript)).At(40, 0, 0));
			foreach (int z in new[] { -60, 0, 60 })
				Add(tile, Make("Runway", typeof(TakeoffTriggerScript), typeof(BoxCollider)).Box(20, 10, 4, true).At(89, 5, z));
		}
		if (kind == "MB")
		{
			// Gas props burst when hit; not fixed (fxd), as a kinematic one would stop the car dead
			// and only a car still faster than 7 after the hit bursts it. PhysObjectScript puts
			// props back when the tile comes back from the pool.
			for (int z = -150; z <= 150; z += 30)
			{
				var gas = Make("Gas", 21, typeof(ExplodingObjectScript), typeof(PhysObjectScript), typeof(Rigidbody), typeof(BoxCollider), typeof(MeshRenderer),
					Make("Explosion"), Make("Burst", typeof(MeshRenderer))).Box(2, 3, 2).At(25, 1.5f, z);
				gas.GetComponent<ExplodingObjectScript>().fxd = false;
				gas.transform.GetChild(0).gameObject.SetActive(false);
				gas.transform.GetChild(1).GetComponent<MeshRenderer>().enabled = false;
				Add(tile, gas);
				Add(tile, Make("Box", 21, typeof(PhysObjectScript), typeof(Rigidbody), typeof(BoxCollider), typeof(MeshRenderer)).Box(1.5f, 1.5f, 1.5f).At(40, 0.75f, z + 15));
				Add(tile, Tree(z % 60 == 0 ? "Tree" : "Fir").At(60, 0, z));
			}
		}
		if (kind == "Lake")
			// Cars in the zone pass through the Ground and sink to the lake bed, below lakeDepth.
			Add(ground, Make("Lake", "Ground", 12, typeof(BoxCollider),
				Make("Zone", typeof(ZoneScript), typeof(BoxCollider)).Box(80, 8, 80, true).At(0, 4, 0)).Box(80, 1, 80).At(90, -4.5f, 0));
		if (kind == "Sea")
		{
			// A sea band across the tile, z -100 to 100, with the sea bed below seaDepth; the road
			// crosses it on a deck along z (bridge2), and a deck along x (bridge1) crosses the road.
			Add(ground, Make("Sea", "Ground", 12, typeof(BoxCollider),
				Make("Zone", typeof(ZoneScript), typeof(SeaTriggerScript), typeof(BoxCollider)).Box(360, 18, 200, true).At(0, 9.5f, 0)).Box(360, 1, 200).At(0, -15.5f, 0));
			Add(tile, Make("Bridge", "Ground", 12, typeof(BoxCollider), Bridge(2).Box(20, 4, 200, true).At(0, 2.5f, 0)).Box(24, 1, 200).At(0, -0.5f, 0));
			Add(tile, Make("Bridge", "Ground", 12, typeof(BoxCollider), Bridge(1).Box(360, 4, 20, true).At(0, 2.5f, 0)).Box(360, 1, 24).At(0, -0.5f, 0));
		}
		return tile;
	}

	static void Add(GameObject parent, GameObject child) => child.transform.parent = parent.transform;

	static GameObject Bridge(int value)
	{
		var trigger = Make("BridgeTrigger", typeof(BridgeTriggerScript));
		trigger.GetComponent<BridgeTriggerScript>().value = value;
		return trigger;
	}

	/// <summary>A static tree, pivot at its foot; PlayerCarScript knows it by its name.</summary>
	static GameObject Tree(string name)
	{
		var tree = Make(name, 21, typeof(BoxCollider), typeof(MeshRenderer)).Box(2, 10, 2);
		tree.GetComponent<BoxCollider>().center = new Vector3(0, 5, 0);
		tree.isStatic = true;
		return tree;
	}

	/// <summary>A jet. JetScript moves it by its transform, so its body is kinematic; at speed 70,
	/// the speed JetScript gives its body, a jet coming in from 430 out lands on the runway.</summary>
	static GameObject Jet(string name)
	{
		var jet = Make(name, "Jet", typeof(JetScript), typeof(Rigidbody), typeof(BoxCollider), typeof(MeshRenderer)).Box(12, 3, 14);
		jet.GetComponent<JetScript>().speed = 70;
		jet.GetComponent<Rigidbody>().isKinematic = true;
		return jet;
	}
}
