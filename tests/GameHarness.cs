using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using GameStart;
using ServerStandIn;
using UnityEngine;
using Xunit;

// The engine stand-in and the game keep their state in statics, as a phone app does: tests run one at a time.
[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>
/// Runs the game as the start does, for one test: a fresh server stand-in on a free port keeping its state
/// in the test's temp folder, a fresh data folder (PlayerPrefs, saves), the start's scene table, and the
/// frame loop. Restart() emulates quitting and launching the program again on the same data; with
/// RestartServer() first, the server is launched again on its state file too.
/// </summary>
public sealed class GameHarness : IDisposable
{
	static Dictionary<FieldInfo, (object value, bool emptyCollection)> s_StaticsAtLaunch;

	public GameServer Server { get; private set; }
	public readonly string DataPath;
	readonly string m_Folder;

	static readonly string s_Root = Path.GetDirectoryName (Path.GetDirectoryName (SourceFile ()));

	static string SourceFile ([CallerFilePath] string path = null) => path;

	public GameHarness ()
	{
		StandInSettings.ResourcesPath = Path.Combine (s_Root, "game", "Resources");
		m_Folder = Path.Combine (Path.GetTempPath (), "game-test-" + Guid.NewGuid ().ToString ("N"));
		DataPath = Path.Combine (m_Folder, "data");
		Directory.CreateDirectory (DataPath);
		StandInSettings.DataPath = DataPath;
		RestartServer ();
		Restart ();
	}

	public void RestartServer ()
	{
		Server?.Dispose ();
		Server = GameServer.Start ("http://127.0.0.1:0", Path.Combine (s_Root, "stubs", "Server", "data"), Path.Combine (m_Folder, "gameserver.json"));
		StandInSettings.ServerUrl = Server.Url;
	}

	/// <summary>Quits the game and launches it again: every object and every static of the game goes back to its launch state; the data folder and the server stay.</summary>
	public void Restart ()
	{
		EngineLoop.Reset ();
		ResetGameStatics ();
		Scenes.RegisterAll ();
	}

	/// <summary>Opens a scene as the engine does (the builder runs at the next frame) and runs that frame.</summary>
	public void Open (string scene)
	{
		Application.LoadLevel (scene);
		EngineLoop.RunFrame ();
	}

	/// <summary>Runs frames until done() holds; a frame takes a little real time so that server replies arrive.</summary>
	public bool RunUntil (Func<bool> done, int maxFrames = 900)
	{
		for (int i = 0; i < maxFrames; i++) {
			if (done ())
				return true;
			EngineLoop.RunFrame ();
			Thread.Sleep (2);
		}
		return done ();
	}

	public void RunFrames (int count)
	{
		for (int i = 0; i < count; i++) {
			EngineLoop.RunFrame ();
			Thread.Sleep (2);
		}
	}

	/// <summary>Taps the named button as the start's `press` does.</summary>
	public void Press (string name)
	{
		Assert.True (UserInput.Press (name), "nothing to press: " + name);
	}

	public void Type (string field, string text)
	{
		Assert.True (EZGUIInput.Type (field, text), "no text field: " + field);
	}

	public static T Find<T> () where T : UnityEngine.Object
	{
		return UnityEngine.Object.FindObjectOfType<T> ();
	}

	/// <summary>What the game prints while act runs.</summary>
	public static string ConsoleOutput (System.Action act)
	{
		TextWriter console = Console.Out;
		var log = new StringWriter ();
		Console.SetOut (log);
		try {
			act ();
		} finally {
			Console.SetOut (console);
		}
		return log.ToString ();
	}

	public void AssertNoExceptions ()
	{
		Assert.True (EngineLoop.exceptions.Count == 0, string.Join ("\n\n", EngineLoop.exceptions));
	}

	public void Dispose ()
	{
		EngineLoop.Reset ();
		Server.Dispose ();
		try {
			Directory.Delete (m_Folder, true);
		} catch (IOException) {
		}
	}

	/// <summary>
	/// Puts every static field of the game's own types back to its value at launch. Collections that
	/// were empty at launch are emptied again.
	/// </summary>
	static void ResetGameStatics ()
	{
		// The plug-ins' static events (billing, alerts, SNS) lose the game's subscribers, as in a new process.
		foreach (Type type in typeof(GameObject).Assembly.GetTypes ())
			foreach (FieldInfo field in type.GetFields (BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (typeof(Delegate).IsAssignableFrom (field.FieldType) && !field.IsInitOnly && !field.IsLiteral && type.Namespace != "UnityEngine")
					field.SetValue (null, null);
		Assembly game = typeof(PlayerData).Assembly;
		if (s_StaticsAtLaunch == null) {
			s_StaticsAtLaunch = new Dictionary<FieldInfo, (object, bool)> ();
			foreach (Type type in game.GetTypes ()) {
				if (type.ContainsGenericParameters)
					continue;
				RuntimeHelpers.RunClassConstructor (type.TypeHandle);
				foreach (FieldInfo field in type.GetFields (BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (field.IsLiteral)
						continue;
					object value = field.GetValue (null);
					s_StaticsAtLaunch[field] = (value, value is ICollection c && c.Count == 0);
				}
			}
			return;
		}
		foreach (var (field, (value, emptyCollection)) in s_StaticsAtLaunch) {
			if (emptyCollection && value is IList list && !list.IsFixedSize)
				list.Clear ();
			else if (emptyCollection && value is IDictionary dictionary)
				dictionary.Clear ();
			if (!field.IsInitOnly)
				field.SetValue (null, value);
		}
	}
}
