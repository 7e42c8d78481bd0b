/*
 * Adds an edge between two points of an influence-map graph, both looked up by GUID, and gives the
 * new edge a configured importance weight.
 */
using UnityEngine;

[AddComponentMenu("RfM - Actions/ActionAddHunterSearchLink")]
public class ActionAddHunterSearchLink : Action 
{	
	public EntityGraph_InfluenceMap graph;
	public string originPointGUID;
	public string destinationPointGUID;
	
	public float newLinkWeight;
	
	
	public override void Act (Agent subject)
	{
		// With no graph assigned, the action does nothing.
		if(graph == null) 
			return;
		
		GraphEdge_InfluenceMap e = 
			graph.AddNewEdge(graph.PointLookup(originPointGUID), graph.PointLookup(destinationPointGUID)) as GraphEdge_InfluenceMap;
		
		e.edgeImportanceWeight = newLinkWeight;
	}
}
