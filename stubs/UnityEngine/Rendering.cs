// Stands in for the Unity engine's camera, renderers, sound and UI, plainly: nothing is drawn or
// played; renderers in the main camera's view get their visibility messages, sources count plays.
using System.Linq;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize = 5;

		/// <summary>A renderer on an active object whose position lies in the main camera's view
		/// rectangle is visible; entering and leaving it send OnBecameVisible and OnBecameInvisible.</summary>
		internal static void Visibility()
		{
			var go = GameObject.FindGameObjectWithTag("MainCamera");
			Camera cam = go ? go.GetComponent<Camera>() : null;
			Vector3 at = cam ? cam.transform.position : Vector3.zero, right = cam ? cam.transform.right : Vector3.zero, up = cam ? cam.transform.up : Vector3.zero;
			float h = cam ? cam.orthographicSize : 0, w = h * Screen.width / Screen.height;
			foreach (var r in Renderer.all.ToArray())
			{
				if (r.destroyed) continue;
				if (!r.gameObject.activeInHierarchy) { r.visible = false; continue; }
				Vector3 d = r.transform.position - at;
				bool seen = cam && System.Math.Abs(Vector3.Dot(d, right)) <= w && System.Math.Abs(Vector3.Dot(d, up)) <= h;
				if (seen == r.visible) continue;
				r.visible = seen;
				Messages.SendAll(r.gameObject, seen ? "OnBecameVisible" : "OnBecameInvisible");
			}
		}
	}

	public class Material : Object
	{
		public Color color = Color.white;
	}

	public class Renderer : Component
	{
		internal static readonly List<Renderer> all = new List<Renderer>();
		internal bool visible;
		public bool enabled = true;
	}

	public class MeshRenderer : Renderer
	{
		public Material[] materials = { new Material() };
	}

	public class TrailRenderer : Renderer
	{
		public float time = 5;
	}

	public static class StaticBatchingUtility
	{
		public static void Combine(GameObject[] gos, GameObject staticBatchRoot) { }
	}

	public class AudioSource : Behaviour
	{
		public float volume = 1;
		/// <summary>How many times Play was called.</summary>
		public int plays;
		public void Play() { plays++; }
	}

	public static class AudioListener
	{
		public static float volume = 1;
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Image : Graphic { }
	public class RawImage : Graphic { }

	public class Slider : Behaviour
	{
		public float value, maxValue = 1;
	}
}
