using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	static (string, GameObject)[] world;

	/// <summary>The chase's world prefabs by their pool names: big tiles, coin and traffic.</summary>
	public static (string, GameObject)[] WorldPool() => world ??= new[] { "1", "2", "3", "Airport", "MB", "Lake", "Sea" }
		.Select(n => ("BigTile" + n + "Prefab", Asset(() => BigTile("BigTile" + n + "Prefab"))))
		.Append(("Coin", Asset(() => Make("Coin", 21, typeof(CoinScript), typeof(MeshRenderer)).Box(2, 2, 2, true))))
		.Concat(Traffic()).ToArray();

	/// <summary>A 360 square of ground with a road along z through its middle: rails, a "Stops"
	/// trigger at each end, buildings beside it and six traffic spawners above its two lanes.</summary>
	static GameObject BigTile(string name)
	{
		var spawners = Make("Spawners", typeof(SpawnersParentScript));
		for (int i = 0; i < 6; i++)
		{
			var spawner = Make("Spawner", i % 2 == 0 ? "r" : "Untagged", typeof(TrafficSpawnerScript)).Box(1, 1, 1, true).At(i % 2 == 0 ? -5 : 5, 2, (i / 2 - 1) * 100);
			spawner.transform.localScale = new Vector3(4, 2, 90);
			spawner.transform.parent = spawners.transform;
		}
		var tile = Make(name, typeof(BigTileScript),
			Make("Ground", "Ground", 12, typeof(BoxCollider)).Box(360, 1, 360).At(0, -0.5f, 0),
			Make("Road",
				Make("Rail", 13, typeof(BoxCollider)).Box(0.5f, 1, 360, true).At(-10.5f, 0.5f, 0),
				Make("Rail", 13, typeof(BoxCollider)).Box(0.5f, 1, 360, true).At(10.5f, 0.5f, 0),
				Make("Stops", "Stops", 19, typeof(BoxCollider)).Box(20, 2, 2, true).At(0, 1, 170),
				Make("Stops", "Stops", 19, typeof(BoxCollider)).Box(20, 2, 2, true).At(0, 1, -170)),
			spawners);
		foreach (var (x, z) in new[] { (60, 60), (-60, 60), (60, -60), (-60, -60) })
			Make("Building", "Building", 11, typeof(BoxCollider), typeof(MeshRenderer)).Box(40, 20, 40).At(x, 10, z).transform.parent = tile.transform;
		return tile;
	}
}
