using MarchingBytes;
using UnityEngine;

public static partial class Scenes
{
	static GameObject cube;

	/// <summary>Scene 6: the pool example, a wheel car, an old AI car on a road with rails that ends
	/// at a barrier, and a trigger where the cubes appear and the car is reset.</summary>
	static void TestTrack()
	{
		Host.Resource("Materials/TrafficMaterial", new PhysicMaterial());
		var cam = Make("Main Camera", "MainCamera", typeof(Camera)).At(0, 50, 0);
		cam.transform.rotation = Quaternion.Euler(90, 0, 0);
		cam.GetComponent<Camera>().orthographicSize = 40;
		Make("Example", typeof(Example)).GetComponent<Example>().poolName = "Cube";
		Pool(("Cube", cube ??= Asset(() => Make("Cube", typeof(CubeBehaviour), typeof(Rigidbody), typeof(BoxCollider)))));
		Make("Ground", typeof(BoxCollider)).Box(400, 1, 400).At(0, -0.5f, 0);
		Make("Trigger", "Respawn", typeof(TriggerScript)).Box(4, 4, 4, true).At(0, 2, 0);

		// The wheels hang on the body by joints, at its height, and carry it a little above the ground.
		var car = Car("Car", 1000, new object[] { typeof(FrontWheel) }, new object[] { typeof(BackWheel) });
		car.tag = "Player";
		car.AddComponent<CarBody>();
		car.At(0, 0.5f, -20);

		Make("Road", Make("Rail", 13, typeof(BoxCollider)).Box(0.5f, 1, 90).At(16, 0.5f, -15),
			Make("Rail", 13, typeof(BoxCollider)).Box(0.5f, 1, 90).At(24, 0.5f, -15),
			Make("Barrier", typeof(BoxCollider)).Box(8, 1, 1).At(20, 0.5f, 30));
		var ai = Car("TrafficCar", 500, new object[] { typeof(TrafficWheel), "Front" }, new object[] { typeof(TrafficWheel), "Rear" });
		var body = ai.AddComponent<TrafficBody>();
		body.StopsMask = 1 << 20;
		body.TrafficMask = 1 << 18;
		Make("Ray", "ray1", typeof(RayScript)).At(0, 0, 2, 45).transform.parent = ai.transform;
		Make("Ray", "ray2", typeof(RayScript)).At(0, 0, 2, -45).transform.parent = ai.transform;
		ai.transform.GetChild(4).GetComponent<RayScript>().RailsMask = 1 << 13;
		ai.transform.GetChild(5).GetComponent<RayScript>().RailsMask = 1 << 13;
		// A pool object, as the pool hands it out: far away, it goes back to the pool.
		Make("AI car", typeof(TrafficParentScript), typeof(MeshRenderer), typeof(PoolObject), ai.At(0, 0.5f, 0)).At(20, 0, -30)
			.GetComponent<PoolObject>().poolName = "AI car";
	}

	/// <summary>A body on children 0, 1 front wheels and 2, 3 back wheels (Rigidbody, BoxCollider,
	/// FixedJoint; their parts as Make takes them).</summary>
	static GameObject Car(string name, float mass, object[] front, object[] back)
	{
		var car = Make(name, typeof(Rigidbody), typeof(BoxCollider));
		car.Box(2, 0.6f, 4).GetComponent<BoxCollider>().center = new Vector3(0, 0.3f, 0);
		car.GetComponent<Rigidbody>().mass = mass;
		foreach (var (parts, z) in new[] { (front, 1.4f), (back, -1.4f) })
			foreach (float x in new[] { -1.2f, 1.2f })
			{
				var w = Make("Wheel", parts).Box(0.4f, 1, 0.8f).At(x, 0, z);
				w.AddComponent<FixedJoint>().connectedBody = car.GetComponent<Rigidbody>();
				w.AddComponent<Rigidbody>().mass = 10;
				w.transform.parent = car.transform;
			}
		return car;
	}
}
