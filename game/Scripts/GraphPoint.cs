/*
 * Graph vertex with a local position and an outgoing edge array kept sorted by angle, so
 * neighbours around the point are found by stepping through the array with wrap-around. Adding,
 * deleting and re-targeting edges go through GraphEdge.destination, which syncs or removes the
 * matching reverse edge on the other point.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class GraphPoint : IComparable {
	public string GUID = Guid.NewGuid().ToString();

	public EntityGraph graphManager;

	public Vector3 position;

	public bool on = true;

	#region Property Helpers

	public Vector3 transformedPosition {
		get {
			return graphManager.transform.TransformPoint(position);
		}
	}

	#endregion

	public virtual GraphEdge[] edges {
		get {
			return null;
		}
		set {
		}
	}

	public virtual bool autoMirrorEdges {
		get {
			return false;
		}
	}

    public virtual System.Type edgeType {
        get
        {
            return typeof(GraphEdge);
        }
    }

	public int CompareTo(object other) {
		// Orders points by GUID string; an argument that is not a GraphPoint throws on the cast.
		var point = (GraphPoint)other;

		return GUID.CompareTo (point.GUID);
	}

	public virtual GraphEdge CreateNewEdgeObject() {
		var edge = Activator.CreateInstance(edgeType) as GraphEdge;
		edge.Initialize(graphManager, this);
		return edge;
	}

	public virtual void SyncEdge(GraphEdge otherEdge) {
		GraphEdge edge = null;
		// Finds this point's edge back to otherEdge's owner and copies values into it. If there is
		// none and autoMirrorEdges is true, one is created and synced from otherEdge.
		foreach(var c in edges ?? new GraphEdge[0]) {
			if (c.destination == otherEdge.owner) {
				edge = c;
				edge.Sync(otherEdge);
				return;
			}
		}
		if (autoMirrorEdges) {
			edge = AddEdge(otherEdge.owner);
			edge.Sync(otherEdge);
		}

		return;
	}

	/// <summary>
	/// Sets the point edges so that they are ordered in counter-clockwise order.
	/// </summary>
	public virtual void SortConnections() {
		var conns = new List<GraphEdge>(); // convert to list
		conns.AddRange (edges);
		// Sorts by ascending angle from +X toward +Z, which is counter-clockwise seen from above;
		// angles 200, 0 and 90 sort to 0, 90, 200.
		conns.Sort((GraphEdge c1, GraphEdge c2) => {
			var ax1 = c1.AngleFromOriginToDestXZ();
			var ax2 = c2.AngleFromOriginToDestXZ();
			
			return ax1.CompareTo(ax2);
		});

		edges = conns.ToArray ();
	}

	public GraphEdge GetEdgeTo(GraphPoint destination) {
		if (edges == null) {
			return null;
		}
		foreach (var e in edges) {
			if (e.destination == destination) {
				return e;
			}
		}
		return null;
	}

	public GraphEdge AddEdge(GraphPoint destination) {

		var newEdge = CreateNewEdgeObject();

		var newDests = edges;
		var newEdges = new GraphEdge[(edges == null)?1:(edges.Length + 1)];
		if (newDests != null) {
			newDests.CopyTo(newEdges, 0);
		}
		newEdges[newEdges.Length - 1] = newEdge;
		edges = newEdges;

		// Set after the edge is appended, so the reverse-edge sync and the re-sort triggered by
		// the setter already see it.
		newEdge.destination = destination;

		SortConnections();

		return newEdge;
	}

	public void DeleteEdgeAt(int edgeIx) {
		if (edgeIx != -1) {
			var otherEdges = edges;
			if (edges[edgeIx] != null) {
				// Clearing the destination first removes the reverse edge on the other point
				// through the setter.
				edges[edgeIx].destination = null;
			}

			edges = new GraphEdge[otherEdges.Length - 1];
			var j = 0;
			for (var i = 0; i < otherEdges.Length; i++) {
				if(i == edgeIx) {
					continue;
				}

				edges[j] = otherEdges[i];
				j++;
			}
		}
	}

	public void DeleteEdgeTo(GraphPoint destination) {
		var edgeIx = GetIndexOfEdgeTo(destination);

		if(edgeIx != -1) {
			DeleteEdgeAt(edgeIx);
		}

	}

	// O(n)!!!!!!!!11111
	public int GetIndexOfEdgeTo(GraphPoint destination) {
		for (var i = 0; i < edges.Length; i++) {
			var dest = edges[i];
			if (dest.destination == destination) {
				return i;
			}
		}
		return -1;
	}

	public int GetIndexOfEdgeObject(GraphEdge edge) {
		for (var i = 0; i < edges.Length; i++) {
			if (edge == edges[i]) {
				return i;
			}
		}
		return -1;
	}

	#region Filter by

	public GraphEdge GetClockwiseEdge(GraphEdge c) {
		var inx = GetIndexOfEdgeObject(c);
		// The previous index with wrap-around is the next edge clockwise. With angles 0, 90 and
		// 200, clockwise of 0 is 200. A c not in the array (index -1) gives the last edge.
		return (edges[(inx <= 0) ? (edges.Length - 1) : inx - 1]);
	}

	/// <summary>
	/// Gets counter-clockwise edge connection
	/// </summary>
	/// <returns>The counter clockwise edge.</returns>
	/// <param name="c">C.</param>
	public GraphEdge GetCounterClockwiseEdge(GraphEdge c) {
		int inx = GetIndexOfEdgeObject(c);
		// The next index with wrap-around; counter-clockwise of 200 is 0, and an unknown c gives
		// the first edge.
		return (edges[(inx >= edges.Length - 1) ? (0) : inx + 1]);
	}

	public virtual GraphEdge GetClockwiseEdge_Filter(GraphEdge c, GraphEdge[] allowed) {
		var inx = GetIndexOfEdgeObject(c);
		var startAt = (inx + 1 >= edges.Length)?0:(inx + 1);
		inx--;
		if (inx < 0) {
			inx = edges.Length - 1;
		}
		// Walks clockwise from c's clockwise neighbour and returns the first edge found by
		// reference in allowed. The walk stops at c's counter-clockwise neighbour, which is
		// returned when nothing matched.
		while(inx != startAt) {
			foreach(var edgeType in allowed) {
				if(edges[inx] == edgeType) {
					return edges[inx];
				}
			}
			inx--;
			if(inx < 0) {
				inx = edges.Length - 1;
			}
		}
		return edges[inx];
	}

	public virtual GraphEdge GetCounterClockwiseEdge_Filter(GraphEdge c, GraphEdge[] allowed) {
		var inx = GetIndexOfEdgeObject(c);
		var startAt = (inx - 1 < 0)?(edges.Length - 1):(inx - 1);
		inx++;
		if(inx >= edges.Length) {
			inx = 0;
		}
		// Same walk in the other direction; it stops at, and falls back to, c's clockwise
		// neighbour.
		while(inx != startAt) {
			foreach(var edgeType in allowed) {
				if(edges[inx] == edgeType) {
					return edges[inx];
				}
			}
			inx++;
			if(inx >= edges.Length) {
				inx = 0;
			}
		}
		return edges[inx];
	}

	public void Initialize(EntityGraph newGraphManager) {
		graphManager = newGraphManager;
		// Replaces the GUID set by the field initializer.
		GUID = System.Guid.NewGuid().ToString();
	}

	#endregion
}
