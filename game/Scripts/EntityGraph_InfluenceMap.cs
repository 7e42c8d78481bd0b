/*
 * Runs an influence map over graph points on a repeating timer. Each tick it stamps influence from
 * hunters, runners and unfinished hunter spawners onto nearby points, moves each point toward its
 * strongest neighbour value with distance decay and momentum, then copies the result into each
 * point's buffer. Each point keeps two values: influence, written during the tick, and
 * influenceBuffer, read by neighbours, so propagation only sees the previous tick. An instance
 * that is not the one Stage already holds empties its points and never starts the timer.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class EntityGraph_InfluenceMap : EntityGraph {
	#region Public Constants/Enums

	/// <summary>
	/// Ticks per second for Propagate; 5 gives the 0.2 s repeat interval set in Awake.
	/// </summary>
	const float updatesPerSecond = 5f;

	#endregion
	#region Public Type/Value Declarations

	public GraphPoint_InfluenceMap[] _points;

	/// <summary>
	/// Falloff per unit of length in exp(-decay * edgeLength); with 0.08, a 10-unit edge passes
	/// about 45% (exp(-0.8) ≈ 0.449) of a neighbour's buffered value.
	/// </summary>
	public float decay = 0.08f;
	
	//Momentum is in range [0, 1]
	public float momentum = 0.7f;

	#endregion
	#region Private Property Declarations

	private List<IInfluenceMapPropagator> _propagators = new List<IInfluenceMapPropagator>();
	
	private Color _neutralColor = Color.white;
	private Color _positiveColor = Color.yellow;
	private Color _positive2Color = Color.red;
	private Color _negativeColor = Color.blue;
	private Color _negative2Color = Color.black;

	#endregion

	#region EntityGraph Method Overrides

	public override GraphPoint[] points {
		get {
			return _points;
		}

		set {
			// Copies into a new typed array, so later changes to the caller's array do not reach
			// _points.
			_points = new GraphPoint_InfluenceMap[value.Length];
			value.CopyTo(_points, 0);
		}
	}

	public override Type pointType {
		get {
			return typeof(GraphPoint_InfluenceMap);
		}
	}

	public override Type edgeType {
		get {
			return typeof(GraphEdge_InfluenceMap);
		}
	}

	#endregion

	#region Entity Method Overrides

	protected override void Awake() {
		// When Stage already refers to a different influence map, this one clears its points and
		// returns before base.Awake and the timer start.
		if (Stage.instance != null && Stage.instance.influenceMap != null && !ReferenceEquals(Stage.instance.influenceMap, this)) {
			// an influence map already exists, so empty this one
			Array.Resize(ref _points, 0);
			return;
		}

		base.Awake();
		
		// Propagate is looked up by name here, so renaming the method means changing this string
		// too.
		InvokeRepeating("Propagate", 1f, 1f / updatesPerSecond);
	}

	#endregion

	#region Propagation

	/// <summary>
	/// The order matters: stamps land in both influence and buffer, propagation then rebuilds
	/// influence from the buffers, and only at the end does influence become the buffer the next
	/// tick reads.
	/// </summary>
	public void Propagate() {
		// Update sources of influence
		UpdatePropagators();
		
		// Run the influence propagation algorithm
		UpdatePropagation();

		//Update the influence buffer values
		UpdateInfluenceBuffer();
	}

	private void ResetInfluence() {
		for(int i = 0; i < _points.Length; i++) {
			var pt = _points[i];
			pt.influence = 0f;
		}
	}

	/// <summary>
	/// Keeps the lower value, so stamps only push a point down and several stamps keep the most
	/// negative (0.3 then -1 gives -1; -1 then -0.5 stays -1). The buffer is lowered too because
	/// UpdatePropagation rebuilds influence from it.
	/// </summary>
	public void SetInfluence(GraphPoint_InfluenceMap point, float value) {
		point.influence = Mathf.Min(point.influence, value);
		point.influenceBuffer = Mathf.Min(point.influenceBuffer, value);
	}

	private void UpdatePropagators() {
		var hunters = Agent.GetAllAgents(Agent.AgentType.Hunter);
		foreach(AgentHunter hunter in hunters) {
			if (!hunter.gameObject.activeInHierarchy) {
				continue;
			}

			if (!hunter.wasReleasedFromSpawner) {
				continue;
			}
			// Hunters stamp -1, weakened to -0.5 while dead with TimeToRevival above 10.
			var influence = -1f;
			var dead = hunter.IsDead;

			if (dead && hunter.TimeToRevival > 10) {
				influence = -0.5f;
			}

			var pt = hunter.influenceMapPosition;
			var lastPt = hunter.lastInfluenceMapPosition;
			var dest = hunter.currentDestination;
			if (pt == null) {
				// dead before getting here
				continue;
			}

			// Stamps the neighbours of the hunter's point, except the one it came from, then the
			// neighbours of its destination at half strength (-1 becomes -0.5).
			foreach(var edge in pt.edges) {
				if (edge.destination == lastPt) {
					continue;
				}

				SetInfluence(edge.destination as GraphPoint_InfluenceMap, influence);
			}

			if(dest == null) {
				continue;
				
			}

			foreach (var edge in dest.edges) {
				if (edge.destination == lastPt) {
					continue;
				}
				SetInfluence(edge.destination as GraphPoint_InfluenceMap, influence/2f);
			}
		}

		var runners = Agent.GetAllAgents(Agent.AgentType.Runner);
		foreach (Agent runner in runners) {

			if (runner.IsDead) {
				continue;
			}

			// The doppelganger decoy is listed as a runner too: it has a position but no last one.
			var propagator = (IInfluenceMapPropagator)runner;
			var pt = propagator.influenceMapPosition;
			// Only an AgentRunner has a last position, so other runners stamp just their current
			// point with their own influenceMapValue.
			var lastPt = runner is AgentRunner ? ((AgentRunner)runner).lastInfluenceMapPosition : null;
			if (pt != null) {
				SetInfluence(pt, propagator.influenceMapValue);
			}

			if (lastPt != null) {
				SetInfluence(lastPt, propagator.influenceMapValue);
			}
		}

		var entities = Entity.GetAllEntities();
		foreach (Entity entity in entities) {
			// This is an exact type test, so subclasses of EntitySpawnHunter are skipped. An
			// unfinished spawner stamps -1 at its nearest graph point, or -0.25 when its spawn
			// time is unknown (-1) or more than 15.
			if (entity.GetType() == typeof(EntitySpawnHunter)) {
				// if hunter has spawned and is now dead we don't need to push influence since the death will have done that already.
				if (((EntitySpawnHunter)entity).IsDone()) {
					continue;
				}
				var ttr = ((EntitySpawnHunter)entity).GetTimeToSpawn();
				var influence = -1f;
				if (ttr == -1 || ttr > 15f) {
					influence = -0.25f;
				}
				SetInfluence(_points[GetClosestPointTo(entity.transform.position)], influence);

			}
		}
	}
	
	private void UpdatePropagation() {
		for(int i = 0; i < _points.Length; i++) {
			var gp = _points[i];
			// Both start at 0, so max never drops below 0 and min never rises above 0; a point
			// with no edges drifts toward 0.
			var max = 0f;
			var min = 0f;

			//Look as the maximum influence buffer value in the point's neighborhood
			foreach(GraphEdge_InfluenceMap edge in gp.edges as GraphEdge_InfluenceMap[]) {
				var neighbor = edge.destination as GraphPoint_InfluenceMap;

				//Factor the influence buffer value by a distance-dependant figure
				float tempInfluence = neighbor.influenceBuffer * Mathf.Exp( -decay * edge.edgeLength );

				max = Mathf.Max(tempInfluence, max);
				min = Mathf.Min (tempInfluence, min);
			}

			// The sign with the larger magnitude wins, and ties go to max. Example: a neighbour
			// buffer of -1 over a 10-unit edge gives min ≈ -0.449; from a buffer of 0 with
			// momentum 0.7 the point becomes about -0.314.
			if (Mathf.Abs(min) > max) {
				gp.influence = Mathf.Lerp(gp.influenceBuffer, min, momentum);
			} else {
				gp.influence = Mathf.Lerp(gp.influenceBuffer, max, momentum);;
			}

			
		}
	}

	/// <summary>
	/// Copied only after every point is updated, so all points in one pass read the previous tick's
	/// values whatever the array order.
	/// </summary>
	private void UpdateInfluenceBuffer() {
		for(int i = 0; i < _points.Length; i++) {
			var gp = _points[i];
			gp.influenceBuffer = gp.influence;
		}
	}

#endregion


	#region Public Methods

	/// <summary>
	/// Returns the nearest point in the XZ plane, ignoring height, using plain distance between
	/// world positions; with no points it logs an error and returns null.
	/// </summary>
	public GraphPoint_InfluenceMap GetPosition(Vector3 pos) {
		var closest = -1;
		var closestDist = 0f;

		var _pos = new Vector2(pos.x, pos.z);

		for (int i = 0; i < _points.Length; i++) {
			var gp = _points[i];
			var tpos = gp.transformedPosition;
			var pt = new Vector2(tpos.x, tpos.z);
			var sqrDist = Vector2.Distance(pt, _pos);
			if ((closest == -1) || (sqrDist < closestDist)) {
				closestDist = sqrDist;
				
				closest = i;
			}
		}
		if (closest != -1) {
			return _points[closest];
		}


		Debug.LogError("EntityGraph_InfluenceMap point array is empty");
		return null;
	}

	public void RegisterPropagator(IInfluenceMapPropagator propagator) {
		_propagators.Add(propagator);
	}

	public void UnregisterPropagator(IInfluenceMapPropagator propagator) {
		_propagators.Remove(propagator);
	}

	#endregion
}
