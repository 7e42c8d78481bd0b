using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Base graph of points and directed edges; subclasses supply the concrete point array and the
/// point and edge types to instantiate.
/// </summary>
public class EntityGraph : Entity {

	#region Public Type/Value Declarations

	[HideInInspector]
	public int editingPointIx;

	#endregion
	#region Public Property Declarations

	/// <summary>
	/// Type created by AddPoint through Activator, so it needs a public parameterless constructor.
	/// </summary>
	public virtual Type pointType {
		get {
			return typeof(GraphPoint);
		}
	}

	public virtual Type edgeType {
		get {
			return typeof(GraphEdge);
		}
	}

	/// <summary>
	/// The base has no storage; a subclass must override this, or AddPoint and every lookup will
	/// fail on null.
	/// </summary>
	public virtual GraphPoint[] points {
		get {
			return null; 
		}
		set {

		}
	}

	#endregion
	#region Private Property Declarations

	private Dictionary<string, GraphPoint> pointDict = new Dictionary<string, GraphPoint>();

	private Color[] niceColors = new Color[] {Color.cyan, Color.red, Color.green, Color.blue, Color.magenta, Color.white, new Color(1, 0.5f, 0)};

	#endregion

	#region Public Methods

	/// <summary>
	/// Add point using the specified position.
	/// </summary>
	/// <param name="position">Position.</param>
	public GraphPoint AddPoint(Vector3 position) {
		
		// append it to the end of the array
		var newPt = points;
		// The setter copies the array, so the new point goes into the array the getter returns.
		points = new GraphPoint[points.Length + 1];
		newPt.CopyTo(points, 0);

		var point = Activator.CreateInstance(pointType) as GraphPoint;
		point.Initialize(this);
		point.edges = new GraphEdge[0];		 
		point.on = true;
		point.position = position;
		AddNewPoint_SetDefaultProperties(point);

		// Throws if the GUID is already in the dictionary; a stale dictionary can hold GUIDs that
		// are no longer in the array.
		pointDict.Add(point.GUID, point);

		points[points.Length - 1] = point;
			
		// Keeps the newest point as the one being edited.
		editingPointIx = points.Length - 1;

		return point;
	}

	/// <summary>
	/// Rebuilds the lookup from the array; duplicate GUIDs in the array make Add throw.
	/// </summary>
	private void RefreshPointDict() {
		if (pointDict == null) {
			pointDict = new Dictionary<string, GraphPoint>();
		}

		pointDict.Clear();

		foreach(var pt in points) {
			pointDict.Add(pt.GUID, pt);
		}
	}

	/// <summary>
	/// Looks up the index position of a node given its GUID.
	/// </summary>
	/// <returns>The index of the point, or -1 if not found.</returns>
	/// <param name="GUID">GUID.</param>
	public int PointLookupIx(string GUID) {
		if (GUID == null || GUID.Length <= 0) {
			return -1;
		}

		for(var i = 0; i < points.Length; i++) {
			var point = points[i];
			if (point.GUID == GUID) {
				return i;
			}
		}

		return -1;
	}

	/// <summary>
	/// Looks up the point with a given GUID.
	/// </summary>
	/// <returns>The point, or null if not found.</returns>
	/// <param name="GUID">GUID of the point you are looking for.</param>
	public GraphPoint PointLookup(string GUID) {
		if (GUID == null || GUID.Length <= 0) {
			return null;
		} 

		// Only a count mismatch triggers a rebuild, so replacing points without changing the count
		// leaves the lookup stale.
		if (pointDict.Count != points.Length) {
			RefreshPointDict();
		}

		GraphPoint point = null;
		if (!pointDict.TryGetValue(GUID, out point)) {
			return null;
		}

		return point;
	}

	#endregion

	#region Protected Methods

	protected virtual void AddNewPoint_SetDefaultProperties(GraphPoint newPoint) {
	}
		
	#endregion
	#region Public Methods

	/// <summary>
	/// Adds a new edge from origin to destination.
	/// </summary>
	/// <param name="origin">Origin.</param>
	/// <param name="destination">Destination.</param>
	public GraphEdge AddNewEdge(GraphPoint origin, GraphPoint destination) {

		if (origin == null) {
			return null;
		}

		if (destination == null) {
			return null;
		}

		if (origin == destination) {
			return null;
		}

		// Check for an existing edge...
		var edge = origin.GetEdgeTo(destination);
		if (edge == null) {
			// create a new connection between the nodes
			edge = origin.AddEdge(destination);
			edge.edgeColor = UnusedColor(origin);
			edge.editorFlag = true;
			AddNewEdge_SetDefaultProperties(edge);
		}

		return edge;
	}

	/// <summary>
	/// Picks a palette colour not already used by an edge leaving or entering pt, starting at a
	/// random slot.
	/// </summary>
	public Color UnusedColor(GraphPoint pt) {
		var list = new List<Color> ();
		foreach (var point in points) {
			if (point == pt) {
				foreach (var e in point.edges) {
					list.Add (e.edgeColor);
				}
			} else {
				foreach (var edge in point.edges) {
					if (edge.destination == pt) {
						list.Add (edge.edgeColor);
					}
				}
			}
		}

		var rand = UnityEngine.Random.Range (0, niceColors.Length);
		for (int i = 0; i < niceColors.Length; i++) {
			// The offset is added to the loop index itself, so later slots are skipped rather than
			// walked in turn; with 7 colours and rand 3 it tries 3, then 0, then 4.
			i += rand;
			if (i >= niceColors.Length) {
				i -= niceColors.Length;
			}
			var alreadyUsed = false;
			foreach (var c in list) {
				if (c == niceColors [i]) {
					alreadyUsed = true;
					break;
				}
			}

			if (!alreadyUsed) {
				return niceColors [i];
			}
		}

		// Fallback when no palette colour is free: a random opaque colour with each channel in
		// [0.4, 1].
		return new Color (0.4f + (UnityEngine.Random.value * 0.6f), 0.4f + (UnityEngine.Random.value * 0.6f), 0.4f + (UnityEngine.Random.value * 0.6f), 1.0f);
	}

	#endregion

	#region Protected Methods

	protected virtual void AddNewEdge_SetDefaultProperties(GraphEdge newEdge) {
	}


	#endregion

	#region Utility Functions

	/// <summary>
	/// Returns -1 for an empty graph and compares squared distances in world space.
	/// </summary>
	public int GetClosestPointTo(Vector3 position) {
		int closest = -1;
		float closestDist = -1;

		for (int i = 0; i < points.Length; i++) {
			var sqrDist = Vector3.SqrMagnitude(position - points[i].transformedPosition);
			if ((closest == -1) || (sqrDist < closestDist)) {
				closestDist = sqrDist; 
				closest = i;
			}
		}

		return closest;
	}


	/// <summary>
	/// Grab the closest point that doesn't have an edge to or from the current point.
	/// </summary>
	/// <returns>The closest unlinked point to.</returns>
	/// <param name="currentPoint">Current point.</param>
	public GraphPoint GetClosestUnlinkedPointTo(GraphPoint currentPoint) {
		var closest = -1;

		for (int i = 0; i < points.Length; i++) {
			// is not the current point and is not conntected to the current point.
			if (points[i] == currentPoint) {
				continue;
			}

			bool skip = false;
			foreach(var edge in currentPoint.edges) {
				if (edge == null) {
					continue;
				}

				if (edge.destination == points[i]) {
					skip = true;
					break;
				}
			}
			if (skip) {
				continue;
			}

			// Uses local positions rather than world positions, unlike GetClosestPointTo.
			var sqrDist = Vector3.Distance(currentPoint.position, points[i].position);
			if ((closest == -1) || (sqrDist < Vector3.Distance(currentPoint.position, points[closest].position))) {
				closest = i;
			}
		}

		if (closest == -1) {
			return null;
		}

		return points[closest];
	}

	public int GetIxOfPoint(GraphPoint pt) {
		for (int i = 0; i < points.Length; i++) {
			if (points[i] == pt) {
				return i;
			}
		}

		return -1;
	}

	#endregion
}
