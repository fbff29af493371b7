using UnityEngine;

public static partial class Scenes
{
	/// <summary>Scene 2: to be built.</summary>
	static void Garage() { }
}
