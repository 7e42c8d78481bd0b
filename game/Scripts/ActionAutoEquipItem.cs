/*
 * Equips the item with key ikey on the stage's player agent, passing true as the second argument;
 * the triggering agent is ignored.
 */
using UnityEngine;


[AddComponentMenu("RfM - Actions-Tutorial/ActionAutoEquipItem")]
public class ActionAutoEquipItem : Action {

		public string ikey = "item001energyneo";
		
    public override void Act (Agent subject)
    {
        AgentPlayer pAgent = Stage.instance.playerAgent;
        pAgent.EquipWeaponByIKey(ikey, true);
    }
}
