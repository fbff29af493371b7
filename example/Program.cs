using System;
using UnityEngine;

/// <summary>
/// Plays the game as its host would: opens scene 0, then runs one typed command a line (see
/// Commands) until the input ends or the game quits.
/// </summary>
public static class Program
{
	public static void Main()
	{
		Scenes.Register();
		Host.SceneOpened = n => Console.WriteLine("scene " + n);
		Host.LoadScene(0);
		string line;
		while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
			Commands.Run(line);
	}
}
