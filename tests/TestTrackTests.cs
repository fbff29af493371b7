/*
 * Drives the test track in scene 6 and the Ultra tile lists on their own. It checks pooled example
 * cubes, the player's wheel car under held keys, the AI car, and where the Ultra lists place
 * pooled tiles. It also checks the logging of a trigger. Find matches a name anywhere in the
 * scene, and Speed reads the forward speed in the body's own frame.
 */
using System.Collections.Generic;
using System.Linq;
using MarchingBytes;
using UnityEngine;
using Xunit;

public class TestTrackTests
{
	static void Open()
	{
		Host.Reset();
		Scenes.Register();
		Commands.Run("scene 6");
	}

	static GameObject Find(string name) => Host.SceneObjects.First(g => g.name == name);
	static List<GameObject> Cubes() => Host.SceneObjects.Where(g => g.activeInHierarchy && g.GetComponent<CubeBehaviour>()).ToList();
	/// <summary>
	/// InverseTransformDirection turns the world velocity into local axes, so z is the speed along
	/// the body's forward and is negative when it moves backwards.
	/// </summary>
	static float Speed(Component c) => c.transform.InverseTransformDirection(c.GetComponent<Rigidbody>().velocity).z;

	[Fact]
	public void ExampleTakesCubesFromThePoolAndAReusedOneComesBackStill()
	{
		Open();
		Commands.Run("click Example.CreateFromPoolAction");
		Commands.Run("click Example.CreateFromPoolAction");
		Assert.Equal(2, Cubes().Count);
		GameObject cube = Cubes()[0];
		// A nonzero velocity is set before the cube goes back, so the later check shows that reuse
		// clears it.
		cube.GetComponent<Rigidbody>().velocity = new Vector3(3, 4, 0);
		Commands.Run("click Example.ReturnToPoolAction");
		Assert.Empty(Cubes());
		Commands.Run("click Example.CreateFromPoolAction");
		Assert.Same(cube, Cubes().Single());
		Assert.Equal(Vector3.zero, cube.GetComponent<Rigidbody>().velocity);
	}

	[Fact]
	public void WheelCarDrivesSteersBrakesAndResetsWithLeftAlt()
	{
		Open();
		Transform car = GameObject.FindGameObjectWithTag("Player").transform;
		Commands.Run("hold UpArrow");
		Commands.Wait(2);
		Assert.InRange(Speed(car), 7, 9);
		Commands.Run("hold RightArrow");
		Commands.Wait(1);
		Assert.InRange(car.eulerAngles.y, 10, 40);
		Commands.Run("release RightArrow");
		Commands.Run("release UpArrow");
		float speed = Speed(car);
		Commands.Run("hold DownArrow");
		Commands.Wait(1);
		// One second of DownArrow takes 1.5 to 3 off the speed measured at release.
		Assert.InRange(Speed(car), speed - 3, speed - 1.5f);
		Commands.Run("hold LeftAlt");
		Commands.Wait(0.1f);
		Assert.InRange((car.position - new Vector3(0, 7, 0)).magnitude, 0, 0.01f);
		Assert.InRange(car.GetComponent<Rigidbody>().velocity.magnitude, 0, 0.2f);
	}

	[Fact]
	public void AiCarShowsWhenSeenSteersBetweenRailsParksAtTheBarrierAndIsPooledWhenFar()
	{
		Open();
		GameObject parent = Find("AI car");
		Transform car = parent.transform.GetChild(0);
		Assert.False(car.gameObject.activeSelf);
		// The hidden car becomes active within 0.1 s of being moved 2.4 to the side.
		car.position += new Vector3(2.4f, 0, 0);
		Commands.Wait(0.1f);
		Assert.True(car.gameObject.activeSelf);
		var body = car.GetComponent<TrafficBody>();
		Commands.Wait(3.5f);
		Assert.True(body.forward);
		Assert.InRange(car.position.x, 18.5f, 21.5f);
		Assert.InRange(Speed(car), body.spdlock - 0.5f, body.spdlock + 0.5f);
		// The car is pushed to 30, well over its limit; within half a second it is pulled back
		// near spdlock.
		car.GetComponent<Rigidbody>().velocity = car.forward * 30;
		Commands.Wait(0.5f);
		Assert.InRange(Speed(car), body.spdlock - 3, body.spdlock + 0.5f);
		Commands.Wait(3);
		Assert.True(body.unmoved);
		Assert.False(body.forward);
		Assert.InRange(car.position.z, 27, 29);
		Assert.InRange(Speed(car), -0.1f, 0.1f);
		Commands.Run("hold UpArrow");
		Commands.Wait(9);
		Assert.False(parent.activeSelf);
		Assert.True(parent.GetComponent<PoolObject>().isPooled);
	}

	[Fact]
	public void UltraListsHoldPoolTilesAtSignedNinetyUnitCellsWithSpareSlots()
	{
		Host.Reset();
		var tiles = new[] { "Forward", "Turn" }.Select(n => "Tile" + n + "Prefab").ToArray();
		Host.Build(() => Scenes.Pool(tiles.Select(n => (n, Scenes.Asset(() => Scenes.Make(n, n)))).ToArray()));
		var row = new UltraGoList();
		row.SpawnTile("Turn", -5, 2, 180);
		// In a row, the index gives x and the third argument gives z, both times 90: -5 gives -450
		// and 2 gives 180.
		Assert.Equal(new Vector3(-450, 0, 180), row.Get(-5).transform.position);
		Assert.Equal(180, (int)System.Math.Round(row.Get(-5).transform.eulerAngles.y));
		Assert.Equal("TileTurnPrefab", row.Get(-5).GetComponent<PoolObject>().poolName);
		Assert.Null(row.Get(-8));
		Assert.Equal((4, 9), (row.UpCount(), row.DownCount()));

		var grid = new UltraListList();
		for (int x = 1; x <= 4; x++) grid.SpawnTile("Forward", -x, x, 90);
		// In the grid the axes swap: the first index gives z and the second gives x, so (-4, 4)
		// sits at (360, 0, -360).
		Assert.Equal(new Vector3(360, 0, -360), grid.GetGo(-4, 4).transform.position);
		Assert.Equal("TileForwardPrefab", grid.GetGo(-4, 4).tag);
		// Cells that were never spawned read null, including (-4, -3), where only the sign differs
		// from a filled cell.
		Assert.Null(grid.GetGo(-4, -3));
		Assert.Null(grid.GetGo(-6, 7));
		Assert.Null(grid.GetGo(-7, 0));
		Assert.Null(grid.GetGo(0, 0));
		EasyObjectPool.instance.ReturnObjectToPool(grid.GetGo(-4, 4));
		// The returned tile is the pool's first child, and the next spawn takes that same object.
		GameObject reused = EasyObjectPool.instance.transform.GetChild(0).gameObject;
		grid.SpawnTile("Forward", 1, -1, 0);
		Assert.Same(reused, grid.GetGo(1, -1));
		Assert.Equal(new Vector3(-90, 0, 90), reused.transform.position);
	}

	[Fact]
	public void TriggerLogsItsTagWhenSomethingEntersIt()
	{
		Open();
		var log = new List<string>();
		Host.Log = log.Add;
		Commands.Wait(1);
		Assert.Empty(log);
		Commands.Run("click Example.CreateFromPoolAction");
		Commands.Wait(0.1f);
		// The log sink is restored before the assert, so a failing check doesn't leave Host.Log
		// writing into the list.
		Host.Log = System.Console.WriteLine;
		Assert.Equal(new[] { "Respawn" }, log);
	}
}
