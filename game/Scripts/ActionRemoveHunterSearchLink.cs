/*
 * Deletes the edge from one influence-map point to another, both found by GUID; nothing happens
 * without a graph or an origin point.
 */
using UnityEngine;

[AddComponentMenu("RfM - Actions/ActionRemoveHunterSearchLink")]
public class ActionRemoveHunterSearchLink : Action 
{	
	public EntityGraph_InfluenceMap graph;
	public string originPointGUID;
	public string destinationPointToRemove;
	
	
	public override void Act (Agent subject)
	{
		if(graph == null) 
			return;
		
		GraphPoint p = graph.PointLookup(originPointGUID);
		if(p != null) 
			p.DeleteEdgeTo(graph.PointLookup(destinationPointToRemove));
	}
}
