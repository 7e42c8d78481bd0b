using System;
using System.Reflection;
using GameStart;
using UnityEngine;

/// <summary>
/// The stage tests' common base: a player as the menu hands them to a stage, a stage level opened through
/// the start's scene table as the menu opens it, and the level's scene content (spawns, triggers, missions,
/// boxes...) that a test builds as its input.
/// </summary>
public static class StageHarness
{
	static int s_Guid;

	/// <summary>A player who has made a character and done the tutorial, with luna for a stage's entry cost.</summary>
	public static void PreparePlayer (int luna = 1000)
	{
		PlayerData.instance.SetNewCharacterData ("Tester", true, PlayerData.PREFECTURE_LIST[12]);
		PlayerData.instance.doneTutorial = true;
		PlayerData.instance.IncreaseLuna (luna - PlayerData.instance.luna);
	}

	/// <summary>
	/// A new player made by the game's own path (Title, the account sync that brings the item and task
	/// catalogues, the menu tutorial's end) on My Page, from where a stage is opened; luna for its cost.
	/// </summary>
	public static void LaunchToMyPage (GameHarness game, int luna = 1000)
	{
		MyPageTests.NewPlayerOnMyPage (game, true);
		PlayerData.instance.IncreaseLuna (luna - PlayerData.instance.luna);
	}

	/// <summary>
	/// Prepares the player (unless already made), names the stage as the stage select does, opens the level
	/// through the start's table and runs until GameUI is in and the stage is active. content, if given,
	/// builds scene content into the level's stages before the level wakes (see SceneBuilder.Level).
	/// </summary>
	public static Stage Open (GameHarness game, string level = "Shibuya1", string stage = "Stage_01", Action<Stage[]> content = null)
	{
		if (!PlayerData.instance.characterMade)
			PreparePlayer ();
		Game.instance.activeUnityLevelName = level;
		Game.instance.activeStageName = stage;
		Game.instance.activeUnityLevelLoadedFromMenu = true;
		if (content != null)
			EngineLoop.RegisterScene (level, SceneBuilder.Level (level, content));
		game.Open (level);
		game.RunUntil (() => StageManager.instance != null && IsActive (Stage.instance), 200);
		if (!IsActive (Stage.instance))
			throw new InvalidOperationException ("the stage did not become active:\n" + string.Join ("\n\n", EngineLoop.exceptions));
		return Stage.instance;
	}

	/// <summary>Whether the stage runs (StageManager has activated it, and it has not ended).</summary>
	public static bool IsActive (Stage stage)
	{
		return stage != null && (bool)typeof(Stage).GetField ("_stageActive", BindingFlags.Instance | BindingFlags.NonPublic).GetValue (stage);
	}

	/// <summary>
	/// A scene object holding T, at position, under parent (default: the current stage, so that it wakes
	/// with it). setup runs before it wakes; an Entity gets a GUID of its own, as a level's entities have.
	/// </summary>
	public static T Build<T> (Vector3 position, Action<T> setup = null, Transform parent = null) where T : Component
	{
		var go = new GameObject (typeof(T).Name);
		go.SetActive (false);
		go.transform.position = position;
		T component = go.AddComponent<T> ();
		Serialized (component);
		if (component is Entity entity)
			entity.GUID = typeof(T).Name + "-" + (++s_Guid);
		setup?.Invoke (component);
		go.transform.parent = parent ?? Stage.instance.transform;
		go.SetActive (true);
		return component;
	}

	/// <summary>As the engine's serializer leaves a scene script: arrays and lists empty, strings empty, not null.</summary>
	public static void Serialized (object script)
	{
		for (Type t = script.GetType (); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			foreach (FieldInfo field in t.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				if (field.GetValue (script) != null || field.IsInitOnly || !(field.IsPublic || field.IsDefined (typeof(SerializeField))))
					continue;
				if (field.FieldType.IsArray)
					field.SetValue (script, Array.CreateInstance (field.FieldType.GetElementType (), 0));
				else if (field.FieldType == typeof(string))
					field.SetValue (script, string.Empty);
				else if (field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition () == typeof(System.Collections.Generic.List<>))
					field.SetValue (script, Activator.CreateInstance (field.FieldType));
			}
	}

	/// <summary>
	/// The level's player spawn at position; runs until the pre-spawn countdown is over and the player
	/// stands there (the main timer and the hunters' countdown then start).
	/// </summary>
	public static AgentPlayer SpawnPlayer (GameHarness game, Vector3 position = default)
	{
		Build<EntitySpawnPlayer> (position);
		game.RunUntil (() => Stage.instance.playerAgent != null && Stage.instance.IsTimerActive (), 600);
		if (Stage.instance.playerAgent == null)
			throw new InvalidOperationException ("the player did not spawn:\n" + string.Join ("\n\n", EngineLoop.exceptions));
		return Stage.instance.playerAgent;
	}

	/// <summary>
	/// The level's search graph: points on the stage's influence map at the given places, each linked to
	/// the next. A level with hunters has one (a hunter registers on it as it starts).
	/// </summary>
	public static EntityGraph_InfluenceMap InfluenceMap (params Vector3[] places)
	{
		EntityGraph_InfluenceMap map = Stage.instance.influenceMap;
		GraphPoint last = null;
		foreach (Vector3 place in places) {
			GraphPoint point = map.AddPoint (place);
			if (last != null)
				map.AddNewEdge (last, point);
			last = point;
		}
		return map;
	}

	/// <summary>Puts the player at a place at once and runs two frames there.</summary>
	public static void MoveTo (GameHarness game, AgentPlayer player, Vector3 to)
	{
		player.navAgent.Warp (to);
		game.RunFrames (2);
	}

	/// <summary>Runs game time on by seconds, in frames of step seconds.</summary>
	public static void RunSeconds (float seconds, float step = 0.25f)
	{
		for (float t = 0; t < seconds; t += step)
			EngineLoop.RunFrame (step);
	}
}
