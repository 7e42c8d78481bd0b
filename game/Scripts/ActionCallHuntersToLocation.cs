/*
 * Sends active hunters to a point, nearest first: up to minHunters are called whatever their
 * distance, then more are called, up to maxHunters, while they stay within maxDistance.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActionCallHuntersToLocation : Action 
{
	public int minHunters;
	
	public Transform originOfCall;
	public float maxDistance = 99999f;
	
	public int maxHunters=2;
	
	public override void Act (Agent subject)
	{
		List<AgentHunter> hunters = new List<AgentHunter>();
			
		foreach(Agent agent in Agent.GetAllAgents(Agent.AgentType.Hunter)){
			if(agent.on) hunters.Add(agent as AgentHunter);
		}
		
		// Sorting by squared distance gives the same order as true distance without computing
		// square roots.
		hunters.Sort(delegate(AgentHunter c1, AgentHunter c2) { 
			return (originOfCall.position-c1.transform.position).sqrMagnitude.CompareTo( 
				(originOfCall.position-c2.transform.position).sqrMagnitude);} );
			
		for(int i=0; i<minHunters && i<hunters.Count; i++)
		{
			hunters[i].CallToPosition(originOfCall.position, -1, true);
		}
		
		// Because the list is sorted, the first hunter beyond maxDistance ends the loop; with
		// minHunters 1 and maxHunters 2, the nearest hunter always comes and the second only if it
		// is closer than maxDistance.
		for(int i=minHunters; i<maxHunters && i<hunters.Count; i++)
		{
			if(Vector3.Distance(originOfCall.position, hunters[i].transform.position) < maxDistance)
				hunters[i].CallToPosition(originOfCall.position, -1, true);
			else
				break;
		}
	}
}
