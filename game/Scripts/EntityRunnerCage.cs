/*
 * Holds captured runners. Add moves a runner to the entry point and limits its navigation to one
 * navmesh area; Release and ReleaseAll return it to the exit point with the stage's walkable mask
 * and switch it back on. Each Update makes captured runners shuffle in place. While a player is
 * inside the trigger, a single reused chat bubble shows a captured line from a random runner every
 * 1.75 to 2.5 seconds. The captured list is saved as GUIDs and resolved back to entities on load.
 */
using UnityEngine;
using System.Collections.Generic;

public class EntityRunnerCage : Entity {
	
	public Transform entryTransform;
	public Transform exitTransform;
	
	/// <summary>
	/// Created by Start or by loading, whichever runs first; Add, Release and Update rely on it
	/// existing.
	/// </summary>
	protected List<AgentRunner> containedAgents;
	
	private WorldChatBubble chatBubble;
	
	public WorldChatBubble chatBubblePrefab;
	
	private float chatRefreshTime;
	private float nextTime;
	
	private bool displayingChat;
	/// <summary>
	/// Scratch slots filled on each chat refresh, with -1 marking an unused slot.
	/// </summary>
	private int [] chatCharacterIxs = new int [25];
	
	void Start () {
		
		if (containedAgents == null) containedAgents = new List<AgentRunner>();
		
		chatBubble = CreateNewNPCWorldChatBubbleInstance();
		
		for (int i=0; i < 25; i++) {
			chatCharacterIxs[i] = -1;
		}
		
	}
	
	public List<AgentRunner> GetCapturedRunners() {
		
		return containedAgents;
		
	}
	
	public void Add (Agent newDetainee) {
		
		AgentRunner runner = (AgentRunner)newDetainee;
		
		// The nav agent is switched off around the teleport and mask change, then switched on
		// again at the entry point.
		runner.ResetBehavior();
		
		runner.navAgent.enabled = false;
		// A mask with only area 15 set keeps the runner's navigation in that single area while
		// captured.
		runner.navAgent.walkableMask = 1 << 15;
		
		runner.gameObject.transform.position = this.entryTransform.position;
		
		runner.navAgent.enabled = true;
		
		containedAgents.Add (runner);
		
	}
	
	public void Release (Agent releasee) {
		
		AgentRunner runner = (AgentRunner)releasee;
		
		// Runners not held here are ignored.
		if (containedAgents.Contains(runner)) {
			
			containedAgents.Remove (runner);
			
			runner.navAgent.enabled = false;
			runner.navAgent.walkableMask = Stage.instance.navMeshWalkableMask;
			
			runner.gameObject.transform.position = this.exitTransform.position;
			
			runner.Release();
			runner.ResetBehavior ();
			
			runner.navAgent.enabled = true;
			
			runner.on = true;
			
		}
		
	}
	
	public void ReleaseAll() {
		
		// Applies the same steps as Release to each runner, then clears the list once after the
		// loop, because removing items inside a foreach would throw.
		foreach (AgentRunner runner in containedAgents) {
			
			runner.navAgent.enabled = false;
			runner.navAgent.walkableMask = Stage.instance.navMeshWalkableMask;
			
			runner.gameObject.transform.position = this.exitTransform.position;
			
			runner.Release();
			runner.ResetBehavior ();
			
			runner.navAgent.enabled = true;
			
			runner.on = true;
			
		}
		
		containedAgents.Clear ();
		
	}
	
	/// <summary>
	/// Creates an inactive, unparented bubble at the world origin on this object's layer. It
	/// returns null without a prefab, and then Update shows no chat.
	/// </summary>
	public WorldChatBubble CreateNewNPCWorldChatBubbleInstance() {
		
		if (chatBubblePrefab == null) return null;
		
		WorldChatBubble returnweapon = null;
		
		GameObject prefab_go = chatBubblePrefab.gameObject;
		GameObject go = (GameObject) Instantiate(prefab_go);
		returnweapon = go.GetComponent<WorldChatBubble>();
		go.gameObject.layer = this.gameObject.layer;
		go.transform.parent = null;
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		
		go.gameObject.SetActive(false);
		
		return returnweapon;
		
	}
	
	private void StartChatLine (string text, int characterIx) {
		
		chatBubble.gameObject.SetActive (true);
		chatBubble.Display(text);
		chatBubble.lineIx = characterIx;
		
		// characterIx indexes containedAgents, so it must be below Count; the bubble floats 2
		// units above that runner.
		chatBubble.transform.position = this.containedAgents[characterIx].transform.position + Vector3.up * 2f;
		
	}
	
	private void EndChatLine () {
		
		chatBubble.bubbleText.Text = string.Empty;
		chatBubble.lineIx = -1;
		chatBubble.gameObject.SetActive (false);
		
	}
	
	void Update () {
		
		// Every 0.5 to 1 second, each runner with a valid path gets a new destination. One time in
		// five it is a point within 0.05 units on x and z; otherwise it is the runner's own
		// position, so it idles in place.
		if (Time.time > nextTime) {
			nextTime = Time.time + (UnityEngine.Random.value / 2f) + 0.5f;
			
			foreach (AgentRunner agent in containedAgents) {
				
				if (agent.navAgent.pathStatus != NavMeshPathStatus.PathInvalid) {
					if (UnityEngine.Random.value < 0.2f)
						agent.navAgent.SetDestination (agent.transform.position + new Vector3(0.1f * (UnityEngine.Random.value - 0.5f), 0f, 0.1f * (UnityEngine.Random.value - 0.5f)));
					else
						agent.navAgent.SetDestination (agent.transform.position);
				}
				
			}
		}
		
		// Chat runs only while a player is inside the trigger, as set by OnTriggerEnter.
		if (chatBubble == null || !displayingChat) return;
		
		if (containedAgents.Count <= 0) {
			
			if (chatBubble.gameObject.activeSelf) EndChatLine();
			
			return;
			
		}
		
		// oldIx is the last speaker, read before EndChatLine resets lineIx to -1.
		if (Time.time >= chatRefreshTime) {
			
			int oldIx = chatBubble.lineIx;
			
			this.EndChatLine ();
			
			chatRefreshTime = Time.time + Random.Range(1.75f, 2.5f);
			
			// Any exception during selection is caught and ignored, leaving the bubble hidden
			// until the next refresh.
			try {
				
				int nextCharacterIx = 0;
				int numValidCharacters = 0;

				// Counts runners other than the last speaker. With 3 runners and runner 1 last,
				// slots 0 and 2 are filled and the count is 2; with no previous speaker, all 3
				// count.
				for (int i = 0; i < 25; i++) {

					if (nextCharacterIx == oldIx && oldIx != -1) {
						nextCharacterIx++;
					} else {
						
						chatCharacterIxs [i] = nextCharacterIx;
						if (nextCharacterIx != -1)
							numValidCharacters++;
						
						if (i < containedAgents.Count - 1) {
							nextCharacterIx++;
						} else {
							nextCharacterIx = -1;
						}
						
					}
					
				}
				
				// Nine refreshes in ten show a line; the rest leave the bubble hidden until the
				// next refresh.
				if (numValidCharacters > 0 && UnityEngine.Random.value < 0.9f) {
					
					// The random number from 0 to count-1 is used directly as the containedAgents
					// index.
					numValidCharacters = UnityEngine.Random.Range(0, numValidCharacters);
					
					Agent agent = this.containedAgents[numValidCharacters];
					
					AgentRunner runner = agent.gameObject.GetComponent<AgentRunner>();
					
					if (runner != null) {
						
						string townString = runner.GetLocalizedCapturedString();
						
						// Runners without a captured line stay silent this round.
						if (!string.IsNullOrEmpty (townString))
							StartChatLine(townString, numValidCharacters);
				
					}
					
				}
				
			} catch {
			}
			
		}
		
	}
	
	private bool AgentCanTrigger (Agent a) {
		
		if (a == null) return false;
		// Only the player agent starts or stops the chat.
		if (a.agentType == Agent.AgentType.Player) return true;
		
		return false;
		
	}
	
	public void OnTriggerEnter (Collider other) {
		
		// A switched-off cage ignores entries.
		if (!this.on) return;
		
		Agent agent = other.GetComponent<Agent>();
		
		if (AgentCanTrigger(agent)) {
			
			displayingChat = true;
			// Setting the refresh time to now makes the first line appear on the next Update.
			chatRefreshTime = Time.time;
			
		}
		
	}
	
	public void OnTriggerExit (Collider other) {
		
		// Exit is not gated on on, so the chat still stops if the cage was switched off while the
		// player was inside.
		Agent agent = other.GetComponent<Agent>();
		
		if (AgentCanTrigger(agent)) {
			
			displayingChat = false;
			EndChatLine();
			
		}
		
	}
	
	protected override void LoadGameDataInternal (ES2Reader es2reader) {
		
		base.LoadGameDataInternal (es2reader);
		
		// The GUID array is read only when the flag says one was saved; each GUID is resolved
		// through Entity.EntityWithGUID and cast to AgentRunner.
		bool hasItems = es2reader.Read<bool>(GUID + "hasContainedAgents");
		
		if (hasItems) {
			
			if (containedAgents == null) containedAgents = new List<AgentRunner>();
			
			string [] itemGUIDs = es2reader.ReadArray<string>(GUID + "containedAgentsGUIDs");
			
			foreach (string itemGUID in itemGUIDs) {
				containedAgents.Add ((AgentRunner) Entity.EntityWithGUID (itemGUID));
			}
		}
		
	}
	
	protected override void SaveGameDataInternal (ES2Writer es2writer)
	{
		base.SaveGameDataInternal (es2writer);
		
		// The flag lets an empty cage skip writing the array.
		bool hasItems = containedAgents.Count > 0;
		
		es2writer.Write (hasItems, GUID + "hasContainedAgents");
		
		if (hasItems) {
			
			string [] itemGUIDs = new string [containedAgents.Count];
			
			for (int i=0; i < containedAgents.Count; i++) {
				itemGUIDs[i] = containedAgents[i].GUID;
			}
			
			es2writer.Write (itemGUIDs, GUID + "containedAgentsGUIDs");
			
		}
		
	}
	
}
