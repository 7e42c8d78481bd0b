/*
 * Lets car agents take turns at intersections. Each intersection ID gets a first-in-first-out
 * queue, created the first time an agent joins it. The agent at the head of the queue is told it
 * may go through OnIntersectionControllerOK, and when the head removes itself the next agent is
 * told. The controller is a scene singleton that creates its own GameObject on first access and is
 * reached through static wrappers. It also keeps a static cache of active AgentNPCCar objects,
 * filled only on request.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Implemented by queuing agents; OnIntersectionControllerOK is called when the agent reaches the
/// head of its intersection's queue.
/// </summary>
public interface ITrafficControllerDelegate
{
	string intersectionID { get; }
	void OnIntersectionControllerOK();
}

public class TrafficController : MonoBehaviour {
	
	/// <summary>
	/// Filled only by RefreshCarsCache and reset to empty when the singleton is destroyed; at other
	/// times it may be null or out of date.
	/// </summary>
	public static AgentNPCCar[] carsCache;
	
	private static TrafficController _instance = null;
	
	private Dictionary<string, IntersectionController> intersections;
	
	public static TrafficController instance {
		get {
			if (_instance == null) {
				// Adding the component runs Awake at once, which sets _instance and the dictionary
				// before this assignment sets _instance again.
				_instance = new GameObject("TrafficController", typeof(TrafficController)).GetComponent<TrafficController>();
			}
			return _instance;
		}
	}
		
	void Awake ()
	{
		if (_instance == this || _instance == null) 
		{
			_instance = this;
			
			intersections = new Dictionary<string, IntersectionController>(20);
		}
		else 
		{
			// Destroys only the duplicate component, not its GameObject.
			Destroy(this);
		}
	}
	
	void OnDestroy()
	{
		if (this == _instance) {
			carsCache = new AgentNPCCar[0];
			_instance = null;
		}
	}
	
	/// <summary>
	/// The static wrappers go through instance, so the first call can create the controller.
	/// </summary>
	public static void AddToIntersectionQueue(ITrafficControllerDelegate agent, string intersectionID)
	{
		instance._AddToIntersectionQueue(agent, intersectionID);
	}
	
	public static void RemoveFromIntersection(ITrafficControllerDelegate agent, string intersectionID)
	{
		instance._RemoveFromIntersection(agent, intersectionID);
	}
	
	public static void RefreshCarsCache()
	{
		// FindObjectsOfType returns only active cars.
		carsCache = FindObjectsOfType(typeof(AgentNPCCar)) as AgentNPCCar[];
	}
		
	public void _RemoveFromIntersection(ITrafficControllerDelegate agent, string intersectionID)
	{
		IntersectionController intersection = null;
		
		// Unknown intersections are ignored.
		if (!intersections.ContainsKey(intersectionID)) return;
		
		intersection = intersections[intersectionID];
		
		intersection.Remove(agent);
	}

	public void _AddToIntersectionQueue(ITrafficControllerDelegate agent, string intersectionID)
	{	
		IntersectionController intersection = null;
		
		// The first agent at a new intersection is at the head of its queue and is told to go at
		// once.
		if (!intersections.ContainsKey(intersectionID)) 
		{
			intersection = new IntersectionController(intersectionID);
			intersections.Add(intersectionID, intersection);
		}
		else
		{
			intersection = intersections[intersectionID];
		}

		intersection.AddToQueue(agent);
	}
	
	private class IntersectionController
	{
		private string _intersectionID;
		private Queue<ITrafficControllerDelegate> queue;

		private IntersectionController()
		{
			queue = new Queue<ITrafficControllerDelegate>(10);
		}
		public IntersectionController (string newIntersectionID)
		{
			_intersectionID = newIntersectionID;
			queue = new Queue<ITrafficControllerDelegate>(10);
		}
		
		public string intersectionID
		{
			get {
				return _intersectionID;
			}
		}
		
		public void AddToQueue(ITrafficControllerDelegate agent)
		{
			// Adding an agent that is already queued puts it in the queue a second time.
			queue.Enqueue(agent);
			
			// Only an agent that joins an empty queue is told to go here; later arrivals wait for
			// Remove.
			if (queue.Count == 1)
			{
				agent.OnIntersectionControllerOK();
			}
		}
		
		public void Remove(ITrafficControllerDelegate agent)
		{
			if (queue.Count <= 0) return; 
			
			// Only the head can leave the queue. Example: with A, B and C queued, Remove(B)
			// changes nothing, while Remove(A) dequeues A and tells B to go.
			if (queue.Peek() == agent)
			{
				queue.Dequeue();
				
				if (queue.Count <= 0) return;
				
				queue.Peek().OnIntersectionControllerOK();
			}
		}
	}
	
}
