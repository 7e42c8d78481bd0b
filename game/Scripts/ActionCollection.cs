/*
 * Groups actions under one game object and runs them together, gated by the Condition components
 * on that same object. The group is gathered fresh on every call: all actions on this object, plus
 * those on each active direct child. A child that holds its own collection contributes only that
 * collection, which then applies its own conditions when acted on. Mission success and failure
 * actions always run after every other action in the group.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("RfM - Actions/ActionCollection")]
public class ActionCollection : Action 
{	
	/// <summary>
	/// Not is combined like And and then inverted, so the group runs unless every condition holds.
	/// </summary>
	public enum ActionCollectionConditionType
	{
		And,
		Or,
		Not
	}
	
	public ActionCollectionConditionType conditionalType = ActionCollectionConditionType.And;
	
	public Action[] GetActionCollection() 
	{	
		List<Action> actionList = new List<Action>() ;
		
		// GetComponents returns this collection as well, so it is removed before the array is
		// returned.
		Action[] sameObjectActions = gameObject.GetComponents<Action>();
		actionList.AddRange(sameObjectActions);
		
		foreach(Transform child in transform)
		{
			if (! child.gameObject.activeSelf) continue;//skip inactive children

			// The nested collection stands in for the child's other actions, so they run only if
			// the child's own conditions pass.
			if(child.gameObject.GetComponent<ActionCollection>()!=null)
			{
				actionList.Add(child.gameObject.GetComponent<ActionCollection>());
			}
			else
			{
				Action[] childActions = child.gameObject.GetComponents<Action>();
				foreach(Action childAction in childActions)
					actionList.Add(childAction);
			}

		}
		
		actionList.Remove(this);
		
		return actionList.ToArray();
	}
	
	public bool Contains(System.Type actionType)
	{
		bool contains = false;
		Action[] actions = GetActionCollection();
		
		foreach(Action action in actions)
		{
			if(action.GetType() == actionType)
			{
				contains = true;
				break;
			}
		}
		
		return contains;
	}
	
	public override void Act (Agent subject = null)
	{
		// With no Condition components the group always runs. For two conditions returning true
		// then false: And gives false, Or gives true, and Not gives true. Short-circuiting skips
		// later conditions once And is false or Or is true.
		bool metFirstCondition = false;
		bool conditionReturn = true;
		
		Condition[] conditions = gameObject.GetComponents<Condition>();
		
		foreach(Condition condition in conditions)
		{
			if(!metFirstCondition)
			{
				conditionReturn = condition.Act(subject);
				metFirstCondition = true;
			}
			else
			{
				switch(conditionalType)
				{
				case ActionCollectionConditionType.Not:
				case ActionCollectionConditionType.And:
					conditionReturn = conditionReturn && condition.Act(subject);
					break;
				case ActionCollectionConditionType.Or:
					conditionReturn = conditionReturn || condition.Act(subject);
					break;
				}
			}
		}
		
		if(conditionalType == ActionCollectionConditionType.Not)
		{
			conditionReturn = !conditionReturn;
		}
		
		if(metFirstCondition && !conditionReturn) return;
		
		
		foreach(Action action in GetActionCollection())
		{
			if(action == this) continue; //skip this one
			System.Type type = action.GetType();
			if(type == typeof(ActionMissionFailure)) continue; 
			if(type == typeof(ActionMissionSuccess)) continue; 
			
			action.Act(subject);
		}
		
		// This second pass runs mission outcome actions only after every other action has acted.
		foreach(Action action in GetActionCollection())
		{
			if(action == this) continue; //skip this one
			System.Type type = action.GetType();
			if(type == typeof(ActionMissionFailure)) 
				action.Act(subject);
			if(type == typeof(ActionMissionSuccess)) 
				action.Act(subject);
		}
		
	}
}
