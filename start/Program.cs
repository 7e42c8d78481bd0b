using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Net.Http;
using System.Threading;
using ServerStandIn;
using UnityEngine;

namespace GameStart
{
	/// <summary>
	/// The program's start. In a phone the engine opens the first scene and runs frames; here this does
	/// that part on the Unity stand-in, and no more: it starts the game-server stand-in on this machine
	/// (unless GAME_SERVER_URL already answers), registers the scene builders, opens the first scene (Title)
	/// and runs the frame loop until a `quit` line or a limit given on the command line. Lines on standard
	/// input act as the user's touches; at least a frame runs after each, and a scene being loaded is
	/// loaded before the next line is taken:
	///   press NAME        tap the button object NAME, or the scene button that sends NAME to a controller
	///                     (NAME VALUE: with that value), or the GUI button labelled NAME
	///   type NAME TEXT    type TEXT into the text field object NAME
	///   alert LABEL       tap the button LABEL of the open phone alert
	///   frames N          run N frames before the next line
	///   quit              end the program
	/// Options: --frames N (frame limit), --seconds S (game-time limit), --fps F (frames a real second; 0 =
	/// as fast as possible, default 30), --scene NAME (the first scene; ScnDiveTest is the debug build's).
	/// </summary>
	public static class Program
	{
		public static int Main (string[] args)
		{
			int maxFrames = int.MaxValue;
			float maxSeconds = float.MaxValue;
			float fps = 30f;
			string firstScene = Scenes.First;
			for (int i = 0; i + 1 < args.Length; i += 2) {
				switch (args[i]) {
				case "--frames": maxFrames = int.Parse (args[i + 1], CultureInfo.InvariantCulture); break;
				case "--seconds": maxSeconds = float.Parse (args[i + 1], CultureInfo.InvariantCulture); break;
				case "--fps": fps = float.Parse (args[i + 1], CultureInfo.InvariantCulture); break;
				case "--scene": firstScene = args[i + 1]; break;
				default: Console.Error.WriteLine ("unknown option " + args[i]); return 2;
				}
			}

			using GameServer server = ServerAnswers (StandInSettings.ServerUrl) ? null : GameServer.Start (StandInSettings.ServerUrl, null, StandInSettings.ServerStatePath);
			if (server != null)
				Console.WriteLine ("game server stand-in on " + server.Url);
			Scenes.RegisterAll ();
			Application.LoadLevel (firstScene);

			var lines = new BlockingCollection<string> ();
			var reader = new Thread (() => {
				string line;
				while ((line = Console.In.ReadLine ()) != null)
					lines.Add (line);
				lines.CompleteAdding ();
			}) { IsBackground = true };
			reader.Start ();

			int framesToRun = 0;
			int frame = 0;
			while (frame < maxFrames && Time.time < maxSeconds) {
				if (framesToRun == 0 && !EngineLoop.loadPending && lines.TryTake (out string line)) {
					if (!UserInput.Run (line, ref framesToRun))
						break;
					continue;
				}
				EngineLoop.RunFrame ();
				frame++;
				if (framesToRun > 0)
					framesToRun--;
				if (fps > 0)
					Thread.Sleep ((int)(1000f / fps));
			}
			return EngineLoop.exceptions.Count == 0 ? 0 : 1;
		}

		static bool ServerAnswers (string url)
		{
			try {
				using var client = new HttpClient { Timeout = TimeSpan.FromSeconds (2) };
				return client.GetAsync (url.TrimEnd ('/') + "/info/ping/").Result.IsSuccessStatusCode;
			} catch (Exception) {
				return false;
			}
		}
	}
}
