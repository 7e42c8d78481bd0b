/*
 * Influence-map edge that caches its length in edgeLength, refreshed only by RecalculateLength.
 * Its importance weight setter syncs the mirror edge.
 */
using UnityEngine;
using System;

[Serializable]
public class GraphEdge_InfluenceMap : GraphEdge {
	
	public float edgeLength;
	[HideInInspector] public float _edgeImportanceWeight = 50;

	public float edgeImportanceWeight {
		get {
			return _edgeImportanceWeight;
		}
		set {
			if (value == _edgeImportanceWeight) {
				return;
			}
			
			_edgeImportanceWeight = value;

			OnPropertyValChanged();
		}
	}

	public void RecalculateLength() {
		edgeLength = Vector3.Distance(this.owner.position, this.destination.position);
	}


}
