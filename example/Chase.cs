using UnityEngine;

public static partial class Scenes
{
	/// <summary>Scene 3: to be built.</summary>
	static void Chase() { }
}
