using UnityEngine;
using Behave.Runtime;
using Tree = Behave.Runtime.Tree;

/// <summary>
/// Car agent driven by a Behave tree: it roams the road graph edge by edge, queues at the traffic
/// controller at intersections and holds back behind cars ahead.
/// </summary>
public class AgentNPCCar : MonoBehaviour, IAgent, ITrafficControllerDelegate
{
	// casting parameters
	private const float spherecastRadius = 0.4f;
	private const float spherecastDist = 2.1f;

	// behave tree, game state
	protected Behave.Runtime.Tree tree;
	private EntityGraph_Road roadGraph;

	// moving parameters
	private float currentPathCurveLength;
	private float currentPathT;
	/// <summary>
	/// Four Catmull-Rom control points; the car drives between [1] and [2], while [0] and [3] only
	/// shape the tangents.
	/// </summary>
	private Vector3[] currentPathCurve = new Vector3[4];
	public float agentSpeed = 4f;

	// turning parameters
	private Quaternion targetRotation;

	// path finding parameters
	private GraphEdge_Road currentTravelEdge;
	private GraphEdge_Road previousTravelEdge;
	private	bool waitAtIntersection;
	private bool wasTeleported;

	// intersection interaction parameters
	public float waitForAgentTimeout;
	public float noCollisionCheckTimeout;

	// queue key at the traffic controller: the GUID of the travel edge's start node
	public string intersectionID
	{
		get { return currentTravelEdge == null ? string.Empty : currentTravelEdge.owner.GUID; }
	}

	// animation
	private Animation _animation;

	///////////////////////////////////////////////////////////////////////////////
	
	// Use this for initialization
	private void Start()
	{
		// Start from the current facing so Update does not slerp toward an identity rotation on
		// the first frame.
		targetRotation = transform.rotation;
		_animation = gameObject.GetComponent<Animation>();
		if(_animation == null)
		{
			_animation = gameObject.GetComponentInChildren<Animation>();
		}
		
		// find road graph
		EntityGraph_Road[] graphArr = FindObjectsOfType(typeof(EntityGraph_Road)) as EntityGraph_Road[];
		// With no road graph in the scene, roadGraph stays null and the loop below throws.
		if (graphArr.Length > 0)
		{
			roadGraph = graphArr[0];
		}
		
		// attach to closest road node
		int closestPointIndex = -1;
		float closestPointDist = 999999f;
		// Points that are switched off are skipped, so a car never attaches to a disabled node.
		for (int i = 0; i < roadGraph.points.Length; i++)
		{
			if (roadGraph.points[i].on == false)
			{
				continue;
			}
			
			float dist = Vector3.Distance(transform.position, roadGraph.points[i].transformedPosition);
			if (closestPointIndex == -1 || dist < closestPointDist)
			{
				closestPointIndex = i;
				closestPointDist = dist;
			}
		}
		
		// start the behavior tree
		currentTravelEdge = (roadGraph.points[closestPointIndex].edges[0].GetMirrorEdge()) as GraphEdge_Road;
		previousTravelEdge = null;
		
		// The tree is built last, after the travel edge is set, because its nodes read
		// currentTravelEdge.
		tree = BLSimpleMover.InstantiateTree(BLSimpleMover.TreeType.SimpleMover_MoveStopOnCollide_Car, this);
	}

	///////////////////////////////////////////////////////////////////////////////
	void DebugLog(string log) {
		Debug.Log(log);
	}

	///////////////////////////////////////////////////////////////////////////////
	// Update is called once per frame
	private void Update()
	{
		// just update the behave tree, the rest is up to tree nodes
		tree.Tick();
		// Eases toward the heading set by path ticks; at 6 per second, a 60 fps frame covers about
		// a tenth of the remaining angle.
		transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, Time.deltaTime * 6f);
	}
	
	///////////////////////////////////////////////////////////////////////////////
	// behave methods
	
	/// <summary>
	/// Select the child UINode with the highest priority
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="i"></param>
	/// <returns></returns>
	public int SelectTopPriority(Tree sender, params int[] i)
	{
		return 0;
	}

	/// <summary>
	/// base agent tick
	/// </summary>
	/// <param name="sender">tree that is ticking the agent</param>
	/// <returns>always succeeds</returns>
	public BehaveResult Tick(Tree sender)
	{
		return BehaveResult.Success;
	}

	/// <summary>
	/// Reset the agent to allow another tick
	/// </summary>
	/// <param name="sender"></param>
	public void Reset(Tree sender)
	{}

	/// <summary>
	/// Attempts to get a new path to destination
	/// </summary>
	/// <param name="sender"></param>
	/// <returns>returns Behave.Runtime.BehaveResult</returns>
	public BehaveResult TickGetNextDestinationAction(Tree sender)
	{
		// The finished edge becomes the previous one; its destination is the junction where the
		// next edge is picked.
		previousTravelEdge = currentTravelEdge;
		currentTravelEdge = null;
		
		GraphPoint_Road intersection = previousTravelEdge.destination as GraphPoint_Road;
		waitAtIntersection = intersection.generateIntersection;
		
		// pick random connected edge, avoiding picking the same edge we came
		int edgeIndex = UnityEngine.Random.Range(0, intersection.edges.Length);
		// A U-turn is avoided by stepping to the next edge, wrapping to 0. On a dead end with one
		// edge, the step wraps back to that same edge, so the car turns around.
		if (roadGraph.PointLookup(intersection.edges[edgeIndex].destination.GUID) == previousTravelEdge.owner)
		{
			edgeIndex++;
			if (edgeIndex >= intersection.edges.Length)
			{
				edgeIndex = 0;
			}
		}
		
		currentTravelEdge = intersection.edges[edgeIndex] as GraphEdge_Road;

		// do a one-time teleport to start point (we start at first node, teleport to middle of first edge)
		if (!wasTeleported)
		{
			// Only the first pick teleports, moving the car off the node it attached to onto its
			// first chosen edge.
			wasTeleported = true;
			// NOTE: Edge travele direction is what the car would want to drive in
			transform.position = CalculateExtremityPositionOnEdge(currentTravelEdge, true, 0.25f);
		}
		
		return BehaveResult.Success;		
	}
	
	///////////////////////////////////////////////////////////////////////////////

	Vector3 GetPos(float T)
	{
		if (T >= 1.0f)
		{
			// Past the end the car sits on the path end point rather than extrapolating the
			// spline.
			return currentPathCurve[2];
		}
		
		// If are doing a non-curved line, abort the search!
		if (currentPathCurve[0] == currentPathCurve[1])
		{	
			// Mid-street paths set [0]==[1], which marks a straight segment with plain linear
			// interpolation.
			return Vector3.Lerp(currentPathCurve[1], currentPathCurve[2], T);
		}
		
		return Interp(ref currentPathCurve, T);
	}
	
	///////////////////////////////////////////////////////////////////////////////
	
	/// <summary>
	/// Continues the current path to the destination defined by currentTravelEdge
	/// </summary>
	/// <param name="sender"></param>
	/// <returns></returns>
	public BehaveResult TickContinueCurrentPathCurveAction(Tree sender)
	{
		// Converts speed into progress per second: 4 units/s on a 20-unit curve adds 0.2 per
		// second.
		currentPathT += (agentSpeed / currentPathCurveLength) * Time.deltaTime;
		
		// if we arrived at the end of the path, let this tick end
		if (currentPathT >= 1.0f)
		{
			transform.position = GetPos(currentPathT);
			// Clamped so TickIsCurrentPathRunningDecorator sees exactly 1 and fails.
			currentPathT = 1f;

			return BehaveResult.Success;
		}

		// set new pos
		transform.position = GetPos(currentPathT);
		
		// get new heading vector
		Vector3 newHeading = GetPos(currentPathT + 0.05f);
		
		// smooth rotate towards heading		
		Vector3 forwardVec = (newHeading - transform.position);
		// Flattened so cars stay upright on slopes; with zero length, LookRotation returns
		// identity.
		forwardVec.y = 0;
		targetRotation = Quaternion.LookRotation(forwardVec);

		// still running the path
		return BehaveResult.Running;
	}
		
	///////////////////////////////////////////////////////////////////////////////

	/// <summary>
	/// Notifies the traffic controller of your state
	/// FloatParam1: 1 if notifying to WAIT, 2 if notifying to CONTINUE
	/// </summary>
	/// <param name="sender"></param>
	/// <returns></returns>
	public BehaveResult TickNotifyTrafficControllerAction(Tree sender)
	{
		// looking to... wait
		if (sender.ActiveFloatParameter == 1f)
		{
			// The intersection is keyed by the GUID of the new edge's start node, which is the
			// junction being entered.
			TrafficController.AddToIntersectionQueue(this, currentTravelEdge.owner.GUID);
		}
		
		// looking to continue
		else if (sender.ActiveFloatParameter == 2f)
		{
			// Must use the same GUID as the wait call, because the edge is unchanged until the
			// next destination is picked.
			TrafficController.RemoveFromIntersection(this, currentTravelEdge.owner.GUID);
		}
		
		return Behave.Runtime.BehaveResult.Success;
	}

	///////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// Generates a curve between intersections, beginning at nearest middle lane point
	/// </summary>
	/// <param name="sender"></param>
	/// <returns></returns>
	public BehaveResult TickCalculateCurveAction(Tree sender)
	{
		// calculate curve for INTERSECTION
		if (waitAtIntersection)
		{
			// new hotness involving BD from 2 near points on 2 edges
			Vector3 lastPt = CalculateExtremityPositionOnEdge(previousTravelEdge, false, 0.25f);
			Vector3 curPt = CalculateExtremityPositionOnEdge(currentTravelEdge, true, 0.25f);
			
			currentPathCurve[1] = CalculateExtremityPositionOnEdge(previousTravelEdge, true, 0.25f);
			currentPathCurve[2] = CalculateExtremityPositionOnEdge(currentTravelEdge, false, 0.25f);
			
			// Tangent points pushed back along each edge by twice the distance from the junction
			// centre, which gives a rounder turn.
			currentPathCurve[0] = Vector3.MoveTowards(currentPathCurve[1], lastPt, Vector3.Distance(currentTravelEdge.owner.transformedPosition, currentPathCurve[1]) * 2.0f);
			currentPathCurve[3] = Vector3.MoveTowards(currentPathCurve[2], curPt, Vector3.Distance(currentTravelEdge.owner.transformedPosition, currentPathCurve[2]) * 2.0f);
			
			currentPathT = 0;

			// The chord is stretched by 1.25 to approximate the arc, so speed through a turn
			// roughly matches straight driving.
			currentPathCurveLength = Vector3.Distance(currentPathCurve[1], currentPathCurve[2]) * 1.25f;
		}
		
		// calculate curve for MID-STREET
		else
		{
			currentPathCurve[1] = CalculateExtremityPositionOnEdge(currentTravelEdge, false, 0.25f);
			currentPathCurve[2] = CalculateExtremityPositionOnEdge(currentTravelEdge, true, 0.25f);
			// Duplicating the end points marks the curve straight for GetPos.
			currentPathCurve[0] = currentPathCurve[1];
			currentPathCurve[3] = currentPathCurve[2];

			currentPathT = 0;
			currentPathCurveLength = Vector3.Distance(currentPathCurve[1], currentPathCurve[2]);
		}
		
		return Behave.Runtime.BehaveResult.Success;
	}

	/// <summary>
	/// Returns the right-hand middle-lane coordinate of an edge at the destination point (second point in graph edge definition).
	/// </summary>
	/// <param name="edge"></param>
	/// <param name="atDestination"></param>
	/// <param name="lanePercent"></param>
	/// <returns></returns>
	private Vector3 CalculateExtremityPositionOnEdge(GraphEdge edge, bool atDestination, float lanePercent)
	{
		GraphPoint_Road sourcePoint = edge.owner as GraphPoint_Road;
		GraphEdge_Road sourceEdge = edge as GraphEdge_Road;
		
		// gimme original
		RoadQuad originalQuad = sourceEdge.GetCoreRoadRectangle(false, false);
		// gimme autogen
		RoadQuad autoGenQuad = sourceEdge.GetCoreRoadRectangle(true, true);
		
		Vector3[] unsortedPoints = new Vector3[6];
		
		// in points
		bool isIntersection = sourcePoint.generateIntersection;
		unsortedPoints[0] =	(isIntersection) ? autoGenQuad.inCCW : originalQuad.inCCW;
		unsortedPoints[2] = (isIntersection) ? autoGenQuad.inCW : originalQuad.inCW;
		// lanePercent 0.25 places the point a quarter of the way from the CCW corner toward the CW
		// corner, inside the right-hand lane.
		unsortedPoints[1] = Vector3.Lerp(unsortedPoints[0], unsortedPoints[2], lanePercent);
		
		// not leaving anywhere for this edge? just return the mid-way in-point
		if (atDestination == false)
		{
			// With atDestination false, only the start-side lane point is returned.
			return unsortedPoints[1];
		}		
		
		// calculate out points
		isIntersection = (sourceEdge.destination as GraphPoint_Road).generateIntersection;
		sourceEdge = edge.GetMirrorEdge() as GraphEdge_Road;
		unsortedPoints[3] =	(isIntersection) ? autoGenQuad.outCW : originalQuad.outCW;
		unsortedPoints[5] = (isIntersection) ? autoGenQuad.outCCW : originalQuad.outCCW;
		unsortedPoints[4] = Vector3.Lerp(unsortedPoints[5], unsortedPoints[3], lanePercent);
		
		// return extruded vector along edge
		return Vector3.MoveTowards(unsortedPoints[4], unsortedPoints[1], 1.25f);
	}

	///////////////////////////////////////////////////////////////////////////////

	public BehaveResult TickWaitAtIntersectionAction(Tree sender)
	{
		if (waitAtIntersection)
		{
			// Keeps running until OnIntersectionControllerOK clears the flag.
			return BehaveResult.Running;
		}
		
		return BehaveResult.Success;
	}
	
	/// <summary>
	/// Clears the intersection queue (OK to go)
	/// </summary>
	public void OnIntersectionControllerOK()
	{
		// Called by the traffic controller when this car is allowed into the intersection.
		waitAtIntersection = false;
	}

	/// <summary>
	/// Resets the wait for agent to move action.
	/// </summary>
	/// <param name="sender">Sender.</param>
	public void ResetWaitForAgentToMoveAction(Tree sender)
	{
		waitForAgentTimeout = 5f;
	}
		
	/// <summary>
	/// Wait for agent to move action; always succeeds.
	/// </summary>
	/// <param name="sender">Sender.</param>
	public BehaveResult TickWaitForAgentToMoveAction(Tree sender)
	{
		return BehaveResult.Success;
	}
	
	/// <summary>
	/// returns result success if this agent's next path begins at an intersection. decorator case
	/// </summary>
	/// <param name="sender"></param>
	/// <returns></returns>
	public BehaveResult TickCurrentPathStartsAtIntersectionDecorator(Tree sender)
	{
		GraphPoint_Road mp = currentTravelEdge.owner as GraphPoint_Road;
		if (mp.generateIntersection == true)
		{
			return BehaveResult.Success;
		}
		
		return BehaveResult.Failure;
	}

	/// <summary>
	/// Determines whether this instance is current path running.
	/// </summary>
	/// <returns>
	/// <c>true</c> if this instance is current path running; otherwise, <c>false</c>.
	/// </returns>
	/// <param name="sender">Sender.</param>
	public BehaveResult TickIsCurrentPathRunningDecorator(Tree sender)
	{
		// Running while the curve is unfinished; failure ends the loop so the tree moves on.
		if (currentPathT < 1f)
		{
			return BehaveResult.Running;
		}
		return BehaveResult.Failure;
	}

	/// <summary>
	/// Checks the other cars to see if there's another agent close ahead on the path
	/// </summary>
	/// <param name="sender">Sender.</param>
	public BehaveResult TickIsNoAgentAheadDecorator(Tree sender)
	{
		// Until the cache is filled, the check reports the road as clear.
		if (TrafficController.carsCache == null)
		{
			return BehaveResult.Running;
		}

		// iterate other cars to see if they're on your path...
		foreach (AgentNPCCar car in TrafficController.carsCache)
		{
			if (car == this)
			{
				continue;
			}
			
			// stuck behind another car... fail to update dest
			if ((car.currentTravelEdge == currentTravelEdge && car.currentPathT > currentPathT) ||
			    car.previousTravelEdge == currentTravelEdge)
			{
				float dist = Vector3.Distance(car.transform.position, transform.position);
				if (dist <= 3.5f)
				{
					return BehaveResult.Failure;
				}
			}
		}

		return BehaveResult.Running;		
	}
	
	///////////////////////////////////////////////////////////////////////////////

	// Catmull-Rom spline interpolation
	private static Vector3 Interp(ref Vector3[] pts, float t)
	{      
		// With four points there is one section, so t maps straight to u.
		int numSections = pts.Length - 3;
		
		// Clamping stops t=1 from indexing past the last section.
		int currPt = Mathf.Min(Mathf.FloorToInt(t * numSections), numSections - 1);
		float u = t * numSections - currPt;
		
		Vector3 a = pts[currPt];
		Vector3 b = pts[currPt + 1];
		Vector3 c = pts[currPt + 2];
		Vector3 d = pts[currPt + 3];
		
		return 0.5f * ( (-a + 3f * b - 3f * c + d) * (u * u * u) 
		               + (2f * a - 5f * b + 4f * c - d) * (u * u) 
		               + (-a + c) * u 
		               + 2f * b);
	}
}
