using UnityEngine;

[AddComponentMenu("RfM - Actions/Action (base class)")]
public class Action : MonoBehaviour 
{
	/// <summary>
	/// Base hook called by triggers; subclasses perform the effect on the subject.
	/// </summary>
	public virtual void Act(Agent subject = null)
	{
		//subclass will be defined
	}
}
