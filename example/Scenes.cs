using System;
using System.Linq;
using MarchingBytes;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The scenes and prefabs that Unity would load from its project, built in code as plain
/// placeholders: only the objects, components, child order, tags, layers and inspector values that
/// the scripts read. Indices are the ones the scripts load.
/// </summary>
public static partial class Scenes
{
	public static void Register()
	{
		// The project's layer matrix: layer 19 (the traffic's stop triggers) meets only 10, 16, 18
		// and 20 ("Stops"), which meets only 19.
		for (int i = 0; i < 32; i++)
		{
			if (i != 10 && i != 16 && i != 18 && i != 20) Physics.IgnoreLayerCollision(19, i);
			if (i != 19) Physics.IgnoreLayerCollision(20, i);
		}
		// Layer 9, the cops' detectors, meets only what stands in a cop's way: 10, 11, 16, 18, 21.
		for (int i = 0; i < 32; i++)
			if (i != 10 && i != 11 && i != 16 && i != 18 && i != 21) Physics.IgnoreLayerCollision(9, i);
		Host.RegisterScene(0, Splash);
		Host.RegisterScene(1, Menu);
		Host.RegisterScene(2, Garage);
		Host.RegisterScene(3, Chase);
		Host.RegisterScene(4, Settings);
		Host.RegisterScene(5, Store);
		Host.RegisterScene(6, TestTrack);
	}

	/// <summary>An object with its parts: a Type adds that component, a string sets the tag, an
	/// int the layer, a GameObject becomes the next child.</summary>
	public static GameObject Make(string name, params object[] parts) => Build(name, false, parts);

	/// <summary>The same, for UI objects: their transform is a RectTransform.</summary>
	public static GameObject Ui(string name, params object[] parts) => Build(name, true, parts);

	static GameObject Build(string name, bool ui, object[] parts)
	{
		var types = parts.OfType<Type>().ToList();
		if (ui) types.Insert(0, typeof(RectTransform));
		var go = new GameObject(name, types.ToArray());
		foreach (var part in parts)
		{
			if (part is string tag) go.tag = tag;
			if (part is int layer) go.layer = layer;
			if (part is GameObject child) child.transform.parent = go.transform;
		}
		return go;
	}

	/// <summary>The object, made inactive, as it stands in the scene until a script shows it.</summary>
	public static GameObject Off(GameObject go)
	{
		go.SetActive(false);
		return go;
	}

	public static GameObject Label(string name, string text)
	{
		var go = Ui(name, typeof(Text));
		go.GetComponent<Text>().text = text;
		return go;
	}

	/// <summary>Made once, as an asset: never in a scene, never sent messages.</summary>
	public static GameObject Asset(Func<GameObject> make)
	{
		GameObject go = null;
		Host.Build(() => go = Host.Prefab(make()));
		return go;
	}

	public static GameObject At(this GameObject go, float x, float y, float z, float yaw = 0)
	{
		go.transform.position = new Vector3(x, y, z);
		go.transform.rotation = Quaternion.Euler(0, yaw, 0);
		return go;
	}

	public static GameObject Box(this GameObject go, float x, float y, float z, bool trigger = false)
	{
		var box = go.GetComponent<BoxCollider>() ?? go.AddComponent<BoxCollider>();
		box.size = new Vector3(x, y, z);
		box.isTrigger = trigger;
		return go;
	}

	public static GameObject Pool(params (string name, GameObject prefab)[] pools)
	{
		var go = Make("Pool", typeof(EasyObjectPool));
		go.GetComponent<EasyObjectPool>().poolInfo = pools.Select(p => new PoolInfo { poolName = p.name, prefab = p.prefab }).ToArray();
		return go;
	}

	static void Splash() => Make("Splash", typeof(SplashScript));

	static void Menu()
	{
		var cam = Make("Main Camera", "MainCamera", typeof(Camera)).At(0, 50, 0);
		cam.transform.rotation = Quaternion.Euler(90, 0, 0);
		cam.GetComponent<Camera>().orthographicSize = 40;
		Make("Menu", typeof(MenuMain), typeof(AudioSource));
		Ui("MenuUI", Ui("-"), Ui("-"),
			Ui("Buttons", Ui("-"), Ui("Start", Label("Text", "Start")), Ui("Store", Label("Text", "Store")), Ui("Settings", Label("Text", "Settings"))),
			Ui("-"), Ui("AG", Label("Text", "Notice")));
		Ui("SettingsUI", Ui("-"), Ui("-"), Ui("-"), Ui("Sound", Ui("button", Label("Text", "ON"))), Ui("-"), Ui("-"), Ui("-"), Ui("ResetDialog", Label("Text", "Erase all data?")));
		Ui("StoreUI", Label("Text", "Store"));
		Pool(Traffic());
		Make("Ground", "Ground", 12, typeof(BoxCollider)).Box(200, 1, 200).At(0, -0.5f, 0);
		Make("Rail", 13, typeof(BoxCollider)).Box(0.5f, 1, 200).At(-9, 0.5f, 0);
		Make("Rail", 13, typeof(BoxCollider)).Box(0.5f, 1, 200).At(9, 0.5f, 0);
		// A lane 90 long under each spawner: the scripts place cars along its local z, -0.4 to 0.4.
		foreach (var (x, tag) in new[] { (-3f, "r"), (3f, "Untagged") })
		{
			var spawner = Make("Spawner", tag, typeof(TrafficSpawnerScript)).Box(1, 1, 1, true).At(x, 2, 0);
			spawner.transform.localScale = new Vector3(4, 2, 90);
		}
	}

	static (string, GameObject)[] traffic;

	/// <summary>The traffic prefabs, by the pool names TrafficSpawnerScript builds.</summary>
	public static (string, GameObject)[] Traffic() => traffic ??= new[] {
		("TrafficHatchback1Prefab", 3.6f, 90f), ("TrafficHatchback2Prefab", 3.6f, 90f), ("TrafficSedan1Prefab", 4.4f, 100f),
		("TrafficSedan2Prefab", 4.4f, 100f), ("TrafficTruck1Prefab", 5f, 140f), ("TrafficTruck2Prefab", 5f, 140f),
		("TrafficBusPrefab", 10f, 300f), ("GasTruck1Prefab", 8f, 250f) }
		.Select(t => (t.Item1, Asset(() => TrafficCar(t.Item1, t.Item2, t.Item3)))).ToArray();

	static GameObject TrafficCar(string name, float length, float mass)
	{
		var car = Make(name, 18, typeof(NewTrafficScript), typeof(MeshRenderer), typeof(Rigidbody), typeof(BoxCollider),
			Make("Ray", "r", typeof(NewRayScript)).At(1, 0, length / 2, 30), Make("Ray", typeof(NewRayScript)).At(-1, 0, length / 2, -30),
			Make("StopTrigger", 19, typeof(StopTriggerScript)).Box(1.6f, 1, 4, true).At(0, 0, length / 2 + 2.5f),
			Make("Exploded", typeof(MeshRenderer)), Make("Explosion"), Make("Smoke"), Make("Fire"));
		car.Box(2, 1.5f, length).GetComponent<Rigidbody>().mass = mass;
		car.transform.GetChild(0).GetComponent<NewRayScript>().RailsMask = 1 << 13;
		car.transform.GetChild(1).GetComponent<NewRayScript>().RailsMask = 1 << 13;
		car.transform.GetChild(3).GetComponent<MeshRenderer>().enabled = false;
		return car;
	}

	static void Settings()
	{
		Ui("UI", "UI", Ui("-"), Ui("-"), Ui("-"), Ui("Sound", Ui("Button", Label("Text", "ON"))), Ui("-"), Ui("Back", Label("Text", "Back")));
		Make("Settings", typeof(SettingsMain));
	}

	static void Store()
	{
		Ui("UI", "UI", Ui("-"), Ui("-"), Ui("-"), Ui("Back", Label("Text", "Back")));
		Make("Store", typeof(StoreScrpit));
	}
}
