/*
 * Turns each typed line into input or an action on the running game. The line is split into words
 * and dispatched on the first one; each input is followed by Host.Frame so scripts see it in their
 * next update. Clicks find an active, enabled script by type name and call a public method on it
 * by reflection. show prints the visible texts, the player's pose, live pool counts, sounds and
 * saved prefs. The last touch position is kept between commands so that move can give a delta and
 * lift can end where the finger was.
 */
using System;
using System.Linq;
using System.Reflection;
using MarchingBytes;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's hands and the UI's buttons, one command a line:
/// wait S, press KEY, hold KEY, release KEY, touch X Y, move X Y, lift,
/// click Type.Method [N], scene N, seed N, show, Quit.
/// </summary>
public static class Commands
{
	/// <summary>
	/// Starts at zero, so a move with no touch before it measures its delta from the origin.
	/// </summary>
	static Vector2 finger;

	public static void Run(string line)
	{
		Console.WriteLine("> " + line);
		// A null separator array splits on any whitespace, and dropping empty entries makes a
		// blank line yield no words.
		string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return;
		// A missing word, an unparsable number or an unknown key name prints "bad command" instead
		// of ending the run; other exceptions propagate.
		try
		{
			switch (w[0])
			{
				case "wait": Wait(float.Parse(w[1])); break;
				// Two frames, one with the key down and one with it up, so both changes are seen.
				case "press": Key(w[1], true); Host.Frame(); Key(w[1], false); Host.Frame(); break;
				case "hold": Key(w[1], true); Host.Frame(); break;
				case "release": Key(w[1], false); Host.Frame(); break;
				case "touch": Finger(TouchPhase.Began, w); break;
				case "move": Finger(TouchPhase.Moved, w); break;
				case "lift": Finger(TouchPhase.Ended, w); break;
				case "click": Click(w[1], w.Length > 2 ? (int?)int.Parse(w[2]) : null); break;
				case "scene": Host.LoadScene(int.Parse(w[1])); Host.Frame(); break;
				case "seed": UnityEngine.Random.InitState(int.Parse(w[1])); break;
				case "show": Show(); break;
				case "Quit": Host.QuitRequested = true; break;
				default: Console.WriteLine("unknown command: " + w[0]); break;
			}
		}
		catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
		{
			Console.WriteLine("bad command: " + line);
		}
	}

	public static void Wait(float seconds)
	{
		// Frames run at 60 per second: wait 0.5 runs 30 frames, and wait 0.01 rounds 0.6 up to 1.
		for (int i = 0; i < Math.Round(seconds * 60) && !Host.QuitRequested; i++) Host.Frame();
	}

	static void Key(string name, bool down) => Input.SetKey(Enum.Parse<KeyCode>(name), down);

	static void Finger(TouchPhase phase, string[] w)
	{
		// lift ignores any coordinates given and ends the touch at the stored position.
		Vector2 at = phase == TouchPhase.Ended ? finger : new Vector2(float.Parse(w[1]), float.Parse(w[2]));
		// touch 100 200 then move 110 190 gives a deltaPosition of (10, -10).
		Input.SetTouches(new Touch { position = at, deltaPosition = phase == TouchPhase.Moved ? at - finger : new Vector2(0, 0), deltaTime = 1f / 60, phase = phase });
		finger = at;
		Host.Frame();
	}

	/// <summary>Calls a public method of the active script of that type, as a button's OnClick does.</summary>
	static void Click(string target, int? arg)
	{
		string[] parts = target.Split('.');
		Type type = typeof(MenuMain).Assembly.GetType(parts[0]);
		// An unknown type name gives null for every object, so the click reports nothing to click.
		var script = Host.SceneObjects.Where(g => g.activeInHierarchy).Select(g => type == null ? null : g.GetComponent(type) as Behaviour).FirstOrDefault(s => s && s.enabled);
		MethodInfo method = type?.GetMethod(parts[1], BindingFlags.Public | BindingFlags.Instance);
		if (script == null || method == null) { Console.WriteLine("nothing to click: " + target); return; }
		try { method.Invoke(script, arg.HasValue ? new object[] { arg.Value } : new object[0]); }
		catch (TargetInvocationException e) { Console.WriteLine(e.InnerException.GetType().Name + " in " + target + ": " + e.InnerException.Message); }
	}

	public static void Show()
	{
		Console.WriteLine($"scene {Application.loadedLevel}, time scale {Time.timeScale}, volume {AudioListener.volume}");
		foreach (var go in Host.SceneObjects.Where(g => g.activeInHierarchy))
		{
			var text = go.GetComponent<Text>();
			if (text && text.enabled) Console.WriteLine($"text {Path(go.transform)}: {text.text}");
		}
		var player = GameObject.FindGameObjectWithTag("Player");
		if (player) Console.WriteLine($"player at {player.transform.position}, heading {player.transform.eulerAngles.y:F0}");
		var pooled = Host.SceneObjects.Where(g => g.activeInHierarchy && g.GetComponent<PoolObject>()).GroupBy(g => g.GetComponent<PoolObject>().poolName);
		foreach (var pool in pooled.OrderBy(p => p.Key)) Console.WriteLine($"pool {pool.Key}: {pool.Count()}");
		foreach (var go in Host.SceneObjects.Where(g => g.activeInHierarchy && g.GetComponent<AudioSource>() is AudioSource a && a.plays > 0))
			Console.WriteLine($"sound {Path(go.transform)}: {go.GetComponent<AudioSource>().plays} plays");
		foreach (var pref in Host.SavedPrefs) Console.WriteLine($"pref {pref.Key} = {pref.Value}");
	}

	/// <summary>
	/// For example, "UI/PausePanel/Pause/Text".
	/// </summary>
	static string Path(Transform t) => t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
}
