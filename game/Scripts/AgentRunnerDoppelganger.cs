/*
 * Acts as a runner-type agent with no behaviour tree. On start it snaps onto the nav mesh within
 * 50 units, unless a save is loading, and then joins the influence map as a propagator worth -0.1.
 * Only its caught flag is saved, and IsDead ignores assignments.
 */
using UnityEngine;
using Behave.Runtime;

public class AgentRunnerDoppelganger : Agent, IInfluenceMapPropagator {
	private bool haveBeenCaught;
	private Animation _animation;

	public AgentRunnerDoppelganger() : base() {
	}

	public override AgentType agentType {
		get { return AgentType.Runner; }
	}

	public GraphPoint_InfluenceMap influenceMapPosition {
		// Computed fresh from the influence map on every read, with no cached previous point.
		get { return Stage.instance.influenceMap.GetPosition(gameObject.transform.position); }
	}

	public float influenceMapValue { get { return -0.1f; } }

	void Start() {
		_animation = gameObject.GetComponent<Animation>();
		if (_animation == null) {
			_animation = gameObject.GetComponentInChildren<Animation>();
		}

		if (!Stage.instance.isLoadingFromSave) {
			Vector3 pos = transform.position;
			NavMeshHit hit;
			if (NavMesh.SamplePosition(pos, out hit, 50, -1)) {
				transform.position = hit.position;
			}
		}
		Stage.instance.influenceMap.RegisterPropagator(this);
	}

	protected override void LoadGameDataInternal(ES2Reader es2reader) {
		base.LoadGameDataInternal(es2reader);

		haveBeenCaught = es2reader.Read<bool>(GUID + "IsDead");
	}

	protected override void SaveGameDataInternal(ES2Writer es2writer) {
		base.SaveGameDataInternal(es2writer);

		es2writer.Write(haveBeenCaught, GUID + "IsDead");
	}

	public override bool IsDead {
		get { return haveBeenCaught; }
		set { /*implicit release*/ }
	}

	/// <summary>
	/// Unregisters first so that the map stops counting it, then switches off and deactivates the
	/// GameObject; nothing here reverses this.
	/// </summary>
	public override void Catch() {
		Stage.instance.influenceMap.UnregisterPropagator(this);
		on = false;
		haveBeenCaught = true;
		gameObject.SetActive(false);
	}
}
