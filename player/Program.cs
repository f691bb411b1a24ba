// The player: does Unity's part for Bird. It registers the scenes and prefabs, starts the first scene through the
// SceneTransitionManager, then runs the commands read from standard input, one a line.
using System;
using System.IO;
using UnityEngine;

namespace Bird.Player
{
	static class Program
	{
		static int Main(string[] args)
		{
			string sceneName = "Menu";
			string wavPath = null;
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--wav" && i + 1 < args.Length)
				{
					wavPath = args[++i];
				}
				else
				{
					sceneName = args[i];
				}
			}

			var player = new Player();
			player.Start(sceneName);

			string line;
			while ((line = Console.In.ReadLine()) != null)
			{
				player.Execute(line);
			}
			Engine.Quit();

			if (wavPath != null)
			{
				player.WriteWav(wavPath);
			}
			return 0;
		}
	}
}
