// The start: plays the Unity player's part. Builds the scene asked for (Splash by default), then reads commands,
// one a line, from standard input and prints what changed on screen after each (see README).
using System;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		Scenes.Register();
		var player = new Player(Console.Out);
		player.Start(args.Length > 0 ? args[0] : "Splash");
		string line;
		while ((line = Console.ReadLine()) != null)
			if (!player.Run(line)) break;
		player.Quit();
		return 0;
	}
}
