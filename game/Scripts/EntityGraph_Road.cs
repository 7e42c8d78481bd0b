/*
 * Road network graph that keeps its points as GraphPoint_Road in _points and reports road point
 * and edge types, so AddPoint creates road points. Each new road edge gets this component's
 * default width, lane count and sidewalk width.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class EntityGraph_Road : EntityGraph {

	public GraphPoint_Road[] _points;

	public Material roadMaterial;
	public Material intersectionMaterial;
	public Material sidewalkMaterial;
	public Material grassMaterial;

	public bool autoRecalculateMesh = true;
	public bool autoRecalculateLightmapUVs = true;

	public float defaultEdgeWidth = 5f;
	public float defaultEdgeSidewalkWidth = 1f;
	public int defaultEdgeLanes = 2;

	public float sidewalkHeight = 0.25f;

	#region EntityGraph Overrides

	public override GraphPoint[] points {
		get {
			return _points;
		}
		set {
			_points = new GraphPoint_Road[value.Length];
			value.CopyTo(_points, 0);
		}
	}

	public override Type pointType {
		get {
			return typeof(GraphPoint_Road);
		}
	}

	public override Type edgeType {
		get {
			return typeof(GraphEdge_Road);
		}
	}
	protected override void AddNewPoint_SetDefaultProperties(GraphPoint newPoint) {
	}

	protected override void AddNewEdge_SetDefaultProperties(GraphEdge newEdge) {
		// This is an exact type test, so null edges and subclasses of GraphEdge_Road are left
		// untouched.
		if (newEdge == null || newEdge.GetType() != typeof(GraphEdge_Road)) {
			return;
		}

		var e = (GraphEdge_Road)newEdge;
		e.edgeWidth = defaultEdgeWidth;
		e.edgeLanes = defaultEdgeLanes;
		e.edgeSidewalkWidth = defaultEdgeSidewalkWidth;
	}

	#endregion
}
