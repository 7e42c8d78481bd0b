/*
 * Directed edge between two graph points, held as GUID strings and resolved through the owning
 * EntityGraph on every access. Changing an editable property pushes the values to the matching
 * edge on the destination point. Reassigning destination removes the old destination's reverse
 * edge and syncs the new one.
 */
using UnityEngine;
using System;

[Serializable]
public class GraphEdge {
	public string GUID = Guid.NewGuid().ToString();
	
	public EntityGraph graphManager;

	#region Local Property backing

	[HideInInspector] public bool _editorFlag;
	[HideInInspector] public Color _edgeColor;

	[HideInInspector] public string _owner;
	[HideInInspector] public string _destination;

	#endregion
	
	protected void OnPropertyValChanged() {
		var pt = destination;
		if(pt != null) {
			pt.SyncEdge(this);
		}
	}

	public virtual void Sync(GraphEdge conn) {
		// Writes backing fields directly, so copying from conn sends no notification back. A fully
		// transparent colour is replaced by a random opaque one, set through conn's setter before
		// it is copied.
		_editorFlag = conn.editorFlag;
		_edgeColor = conn.edgeColor;
		if (_edgeColor.a == 0) {
			conn.edgeColor = new Color(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value, 1f);
			_edgeColor = conn.edgeColor;
		}
	}

	#region Edge<->Point Management

	public GraphPoint owner {
		get {
			// Looked up by GUID on each access; this is null when the GUID is unknown.
			return graphManager.PointLookup(_owner);
		}
	}
	
	public GraphEdge GetMirrorEdge() {
		var dest = destination;
		var owner = this.owner;
		// The destination's edge back to owner, or null if it has none.
		var mirrorEdge = dest.GetEdgeTo(owner);

		return mirrorEdge;
	}

	public GraphPoint destination {
		get {
			return graphManager.PointLookup(_destination);
		}
		set {
			if ((_destination == null && value == null) || (value != null && _destination == value.GUID)) {
				return;
			}

			var oldDestination = destination;
			// Cleared before the old destination is told. When its reverse edge is deleted and in
			// turn clears its own destination, this point then finds no edge left to delete.
			_destination = (value == null) ? null : value.GUID;

			if (oldDestination != null) {
				// destination changed, so delete the edge on the old destination
				oldDestination.DeleteEdgeTo(owner);
			}
			if (value != null) {
				value.SyncEdge(this);
				owner.SortConnections();
			}
			
		}
	}
	#endregion

	#region Editor-level Edge State/Value Proxies

	public Color edgeColor {
		get {
			return _edgeColor;
		}
		set {
			if (value == _edgeColor) {
				return;
			}

			_edgeColor = value;


			OnPropertyValChanged();
		}
	}

	public bool editorFlag {
		get {
			return _editorFlag;
		}
		set {
			if (value == _editorFlag) {
				return;
			}

			_editorFlag = value;


			OnPropertyValChanged();
		}
	}

	#endregion

	#region Utility

	public float AngleFromOriginToDestXZ() {
		
		GraphPoint destination = this.destination;
		GraphPoint owner = this.owner;

		if (destination == null)
			return 0f;

		if (owner == null)
			return 0f;

		var dir = destination.position - owner.position;
		// Angle in degrees from +X toward +Z, mapped to [0, 360); a direction along -Z gives -90,
		// which is stored as 270.
		var angle = Mathf.Atan2(dir.z, dir.x) * Mathf.Rad2Deg;

		if (angle < 0f) {
			angle += 360f;
		}

		return angle;
	}

	/// <summary>
	/// Gets the distance between origin and destination.
	/// </summary>
	/// <returns>The length.</returns>
	public float EdgeLength() {
		

		GraphPoint destination = this.destination;
		GraphPoint owner = this.owner;

		if (destination == null)
			return 0f;

		if (owner == null)
			return 0f;

		// Uses local positions, not transformedPosition.
		return Vector3.Distance(destination.position, owner.position);
	}

	public float EdgeLengthSqr() {


		GraphPoint destination = this.destination;
		GraphPoint owner = this.owner;

		if (destination == null)
			return 0f;

		if (owner == null)
			return 0f;

		return Vector3.SqrMagnitude(destination.position - owner.position);
	}
		
	#endregion

	public void Initialize(EntityGraph newGraphManager, GraphPoint newowner) {
		graphManager = newGraphManager;
		GUID = System.Guid.NewGuid().ToString();

		_owner = newowner.GUID;
	}


}
