/*
 * Moves a transform to a destination picked at random from the list and rotates it to that
 * destination's rotation. The position can optionally be snapped onto the navigation mesh.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("RfM - Actions/ActionReposition")]
public class ActionReposition : Action 
{	
	public int posCount;
	public Transform transformToMove;
	public List<RepositionerPoint> destinations = new List<RepositionerPoint>(){RepositionerPoint.zero};
	public bool	groundToNavMesh=true;
	
	public override void Act (Agent subject)
	{
		if(transformToMove == null || destinations == null|| destinations.Count<=0) return;
		
		int index =UnityEngine.Random.Range(0, destinations.Count);
		
		if(groundToNavMesh)
		{
			Vector3 pPos = destinations[index].position;
			NavMeshHit hit;
			// Searches up to 50 units from the destination across all navmesh areas; if no point
			// is found, the raw destination is used instead.
			if( NavMesh.SamplePosition(pPos, out hit , 50f, NavMesh.AllAreas))
			{
				transformToMove.position = hit.position;
			}
			else
			{
				transformToMove.position = destinations[index].position;
			}
		}else
		{
			transformToMove.position = destinations[index].position;
		}
		
		// The destination's rotation is stored as Euler angles in degrees and converted here.
		transformToMove.rotation = Quaternion.Euler(destinations[index].rotation);
	}
}
