using UnityEngine;

public static partial class Scenes
{
	/// <summary>Scene 6: to be built.</summary>
	static void TestTrack() { }
}
