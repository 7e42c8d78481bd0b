/*
 * Defines graph node types for the influence map and the road network, plus the link record used
 * by a cost-ordered search. Both node types keep their edges in typed arrays and mirror edges
 * automatically. Road nodes with generateIntersection off limit clockwise and counterclockwise
 * steps to the two edges that GetNonIntersectionEdges picks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class GraphPoint_InfluenceMap : GraphPoint {
	public GraphEdge_InfluenceMap[] _edges;
	public float influence;
	public float influenceBuffer;
	
	public bool huntersCanMoveHere = true;
	public bool runnersCanMoveHere = true;
	
	public int layer = -1;
	
	public override GraphEdge[] edges {
		get {
			return _edges;
		}
		set {
			// CopyTo into the typed array fails if any given edge is not a GraphEdge_InfluenceMap.
			_edges = new GraphEdge_InfluenceMap[value.Length];
			value.CopyTo(_edges, 0);
		}
	}
	
	public override bool autoMirrorEdges {
		get { return true; }
	}

	public override Type edgeType {
		get {
			return typeof(GraphEdge_InfluenceMap);
		}
	}
}
[Serializable]
public class GraphPoint_Road : GraphPoint {
	public GraphEdge_Road[] _edges;
	public bool generateIntersection = true;
	
	public override GraphEdge[] edges {
		get {
			return _edges;
		}
		set {
			_edges = new GraphEdge_Road[value.Length];
			value.CopyTo(_edges, 0);
		}
	}
	public void GetNonIntersectionEdges(out int ix1, out int ix2) {
		ix1 = -1;
		ix2 = -1;
		// ix1 ends as the widest edge, with later edges winning ties, and ix2 as the edge ix1 last
		// displaced. Widths [3,5,2] give ix1=1 and ix2=0, while [5,3] gives ix1=0 and ix2=-1.
		for (int i=0; i<_edges.Length; i++) {
			if (ix1 == -1) {
				ix1 = i;
			} else {
				if (_edges[i].edgeWidth >= _edges[ix1].edgeWidth) {
					ix2 = ix1;
					ix1 = i;
				}
			}
		}
	}

	public override bool autoMirrorEdges {
		get { return true; }
	}

	public override Type edgeType {
		get {
			return typeof(GraphEdge_Road);
		}
	}
	
	public override GraphEdge GetClockwiseEdge_Filter(GraphEdge c, GraphEdge[] allowed) {
		if (generateIntersection) {
			return	GetClockwiseEdge(c);
		} else {
			int[] nonIx = new int[2];
			GetNonIntersectionEdges(out nonIx[0], out nonIx[1]);
			
			// Walks indices downward from c's edge with wrap-around and returns the first picked
			// edge. If none is met before coming back round, c's own edge is returned.
			int ix = GetIndexOfEdgeObject(c);
			int end = ix;
			ix--;
			if (ix<0) ix = edges.Length-1;
			while (ix != end) {
				foreach (int check in nonIx) {
					if (ix == check) return edges[ix];
				}
				ix--;
				if (ix<0) ix = edges.Length-1;
			}
			return edges[ix];
		}
	}
	public override GraphEdge GetCounterClockwiseEdge_Filter(GraphEdge c, GraphEdge[] allowed) {
		if (generateIntersection) {
			return	GetCounterClockwiseEdge(c);
		} else {
			int[] nonIx = new int[2];
			GetNonIntersectionEdges(out nonIx[0], out nonIx[1]);
			
			int ix = GetIndexOfEdgeObject(c);
			int end = ix;
			// Does the same walk as the clockwise case, but upward.
			ix++;
			if (ix>=edges.Length) ix = 0;
			while (ix != end) {
				foreach (int check in nonIx) {
					if (ix == check) return edges[ix];
				}
				ix++;
				if (ix>=edges.Length) ix=0;
			}
			return edges[ix];
		}
	}
}
public class SearchLink : IComparable {
	public SearchLink parent;
	public int linkLength;

	
	public GraphPoint_InfluenceMap data;
	public int dataIx;

	
	public float cost;
	public float safety;
	
	/// <summary>
	/// Orders links by ascending cost. The other object must be a SearchLink or the cast throws.
	/// </summary>
	public int CompareTo(object other) {
		SearchLink o = ((SearchLink)other);
		return cost.CompareTo(o.cost);
	}
}
