/*
 * Base for checks made against an agent. Unless a subclass overrides it, Act returns false.
 */
using UnityEngine;


[AddComponentMenu("RfM - Conditions/Condition(Base class)")]
public class Condition : MonoBehaviour
{
    public virtual bool Act(Agent subject)
    {
		return false;
    }
}
