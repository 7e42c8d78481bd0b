/*
 * Builds a one-time sonar map view each time the window runs. It sets a localized danger label,
 * loads the stage map texture, and projects the player, runners and hunters from world XZ
 * coordinates onto the map sprite's local space. Runner and hunter dots come from two pools
 * created in Awake: each run reuses entries, grows a pool when it runs short, and hides surplus
 * entries instead of destroying them. A positive sonarDistance limits which agents get dots and
 * sizes a circle around the player. Finish clears the player camera controller, and both showing
 * and closing broadcast UI events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameUIWindow_SonarUIManager : GameUIWindow {
	
	public UIPanel panel;
	
	public GameObject closeButtonParentGO;
	
	public PackedSprite sonarCircle;
	
	public PackedSprite mapYouAreHereDot;
	
	public GameObject runnerDotPrefab;
	
	public GameObject hunterDotInRangePrefab;
	
	public ManualSprite mapSprite;
	
	public SpriteText dangerLevelLbl;
	
	/// <summary>
	/// Pool of runner dot sprites kept across runs of Do. Entries beyond the current run's count
	/// are hidden, not removed.
	/// </summary>
	List<PackedSprite> runnerDots;

	List<PackedSprite> hunterInDots;

	/// <summary>
	/// Radius in world units around the player, used to filter agent dots and to size the circle.
	/// Zero or below hides the circle and turns off range filtering, so every agent gets a dot.
	/// </summary>
	[HideInInspector]
	public float sonarDistance = 10;



	//------------------------------------------------------------------------



	protected override IEnumerator Do() {
		Begin();

		panel.BringIn();

		// A mode other than the three checked below leaves the string empty, so the format shows a
		// blank slot.
		GameUI.DangerIndicationMode dangerLevel = GameUI.instance.GetCurrentDangerMode();
		string dangerLevelString = string.Empty;
		if (dangerLevel == GameUI.DangerIndicationMode.none) {
			dangerLevelString = Language.Get("SonarDangerLevelSafe", "InGameGUI");
		}
		if (dangerLevel == GameUI.DangerIndicationMode.danger) {
			dangerLevelString = Language.Get("SonarDangerLevelCaution", "InGameGUI");
		}
		if (dangerLevel == GameUI.DangerIndicationMode.lockon) {
			dangerLevelString = Language.Get("SonarDangerLevelLockedOn", "InGameGUI");
		}
		dangerLevelLbl.Text = string.Format(Language.Get("SonarDangerLevelFormat", "InGameGUI"), dangerLevelString);

		Vector3 mapTopLeftMapping, mapLowerRightMapping;
		Stage.instance.GetMiniMapProperties(out mapTopLeftMapping, out mapLowerRightMapping);
		mapSprite.renderer.sharedMaterial.mainTexture = Stage.instance.GetMapTexture(false);
		// Map-sprite units per world unit along X, used only for the circle size. For example, a
		// 400-wide sprite over a 200-unit span gives 2, so a sonarDistance of 10 becomes a 40-unit
		// diameter.
		float distanceRatio = mapSprite.width / Mathf.Abs(mapTopLeftMapping.x - mapLowerRightMapping.x);

		bool hasPlayer = Stage.instance != null && Stage.instance.playerAgent != null;
		if (hasPlayer) {
			Vector2 dotPos = Vector2.zero;
			// Normalizes the position within the mapped rectangle and scales it to the sprite
			// size, so a point halfway between the corners lands at half the width. Y is negated
			// on assignment, so dots move down from the top-left corner as the normalized Z grows.
			dotPos.x = (Stage.instance.playerAgent.transform.position.x - mapTopLeftMapping.x) / (mapLowerRightMapping.x - mapTopLeftMapping.x) * mapSprite.width;
			dotPos.y = (Stage.instance.playerAgent.transform.position.z - mapTopLeftMapping.z) / (mapLowerRightMapping.z - mapTopLeftMapping.z) * mapSprite.height;
			mapYouAreHereDot.transform.localPosition = new Vector3(dotPos.x, -dotPos.y, -1);

			// Converts world yaw to a sprite Z rotation. Yaw 0 gives -90 and yaw 90 gives -180,
			// and every dot uses the same conversion.
			mapYouAreHereDot.transform.localRotation = Quaternion.Euler(0, 0, -(Stage.instance.playerAgent.transform.rotation.eulerAngles.y + 90));
			mapYouAreHereDot.Hide(false);

			if (sonarDistance <= 0) {
				sonarCircle.Hide(true);
			} else {
				sonarCircle.transform.localPosition = mapYouAreHereDot.transform.localPosition;
				// SetSize takes a diameter, hence the doubling of the radius.
				sonarCircle.SetSize(sonarDistance * 2 * distanceRatio, sonarDistance * 2 * distanceRatio);
				sonarCircle.Hide(false);
			}
		} else {
			sonarCircle.Hide(true);
			mapYouAreHereDot.Hide(true);
		}


		// Only read when hasPlayer is true, because every range test checks hasPlayer first.
		Vector2 playerPosXZ = hasPlayer ? new Vector2(Stage.instance.playerAgent.transform.position.x, Stage.instance.playerAgent.transform.position.z) : Vector2.zero;

		int indexdots = 0;
		AgentRunner[] runners = (AgentRunner[])FindObjectsOfType(typeof(AgentRunner));
		foreach (AgentRunner runner in runners) {
			// An agent is skipped only when a player exists, the range is positive and the XZ
			// distance exceeds it. Height differences are ignored.
			if (hasPlayer && Vector2.Distance(new Vector2(runner.transform.position.x, runner.transform.position.z), playerPosXZ) > sonarDistance && sonarDistance > 0) {
				continue;
			}

			// Grows the pool by one when more agents are in range than any earlier run needed.
			if(indexdots >= runnerDots.Count) {
				GameObject newDot = Instantiate(runnerDotPrefab.gameObject) as GameObject;
				// Sharing the parent of the you-are-here dot puts all dots in the same local
				// coordinate space as the computed positions.
				newDot.transform.parent = mapYouAreHereDot.transform.parent;
				runnerDots.Add(newDot.GetComponent<PackedSprite>());
			}
			runnerDots[indexdots].Hide(false);

			Vector2 dotPos = Vector2.zero;
			dotPos.x = (runner.transform.position.x - mapTopLeftMapping.x) / (mapLowerRightMapping.x - mapTopLeftMapping.x) * mapSprite.width;
			dotPos.y = (runner.transform.position.z - mapTopLeftMapping.z) / (mapLowerRightMapping.z - mapTopLeftMapping.z) * mapSprite.height;
			runnerDots[indexdots].transform.localPosition = new Vector3(dotPos.x, -dotPos.y, -1);

			runnerDots[indexdots].transform.localRotation = Quaternion.Euler(0, 0, -(runner.transform.rotation.eulerAngles.y + 90));
			indexdots++;
		}

		// Hides leftover pooled dots from earlier runs that had more agents in range.
		while (indexdots < runnerDots.Count) {
			runnerDots[indexdots].Hide(true);
			indexdots++;
		}

		int hunterindexdots = 0;
		IEnumerable<Agent> hunters = Agent.GetAllAgents(Agent.AgentType.Hunter);
		// The foreach casts each returned Agent to AgentHunter, so the Hunter query must yield
		// only that type.
		foreach (AgentHunter hunter in hunters) {
			if (!hunter.gameObject.activeInHierarchy) {
				continue;
			}
			if (hasPlayer && Vector2.Distance(new Vector2(hunter.transform.position.x, hunter.transform.position.z), playerPosXZ) > sonarDistance && sonarDistance > 0) {
				continue;
			}
			
			if(hunterindexdots >= hunterInDots.Count) {
				GameObject newDot = Instantiate(hunterDotInRangePrefab.gameObject) as GameObject;
				newDot.transform.parent = mapYouAreHereDot.transform.parent;
				hunterInDots.Add(newDot.GetComponent<PackedSprite>());
			}
			hunterInDots[hunterindexdots].Hide(false);
			
			Vector2 dotPos = Vector2.zero;
			dotPos.x = (hunter.transform.position.x - mapTopLeftMapping.x) / (mapLowerRightMapping.x - mapTopLeftMapping.x) * mapSprite.width;
			dotPos.y = (hunter.transform.position.z - mapTopLeftMapping.z) / (mapLowerRightMapping.z - mapTopLeftMapping.z) * mapSprite.height;
			// A Z of -1.5, against -1 for the player and runner dots, separates hunter dots from
			// the others along Z.
			hunterInDots[hunterindexdots].transform.localPosition = new Vector3(dotPos.x, -dotPos.y, -1.5f);
			
			hunterInDots[hunterindexdots].transform.localRotation = Quaternion.Euler(0, 0, -(hunter.transform.rotation.eulerAngles.y + 90));
			hunterindexdots++;
		}


		while (hunterindexdots < hunterInDots.Count) {
			hunterInDots[hunterindexdots].Hide(true);
			hunterindexdots++;
		}
		
		// Sent after all dots are placed, so listeners see the finished map.
		EntityEventListener.DistributeEvent(RFMNotifications.OnUIShown, HUDElements.SonarWindow.ToString());

		yield break;
	}
	
	public override void Finish() {

		Stage.instance.playerCameraGroup.cameraController = null;
		if (panel.gameObject.activeSelf) {
			panel.Dismiss();
		}
		base.Finish();
		
		EntityEventListener.DistributeEvent(RFMNotifications.OnUIClosed, HUDElements.SonarWindow.ToString());
	}

	/// <summary>
	/// The pools are created before base.Awake, so Do can index them without null checks.
	/// </summary>
	protected override void Awake() {
		runnerDots = new List<PackedSprite>();
		hunterInDots = new List<PackedSprite>(10);
		base.Awake();
	}



	/// <summary>
	/// Gets triggered when the close button is tapped.
	/// </summary>
	public void CloseButtonTapped(object sender) {
		Finish();
	}
}
