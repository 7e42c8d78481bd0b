/*
 * Context-button entity that, outside the tutorial, opens the give-up confirmation dialog when
 * tapped or held. In the tutorial, a tap switches the booth off and restores the default context
 * button if this booth was the context target.
 */
using UnityEngine;

[AddComponentMenu("RfM - Entities/EntityPhoneOutBooth")]
public class EntityPhoneOutBooth : EntityTriggerContextButton {
	
	public Transform entryAnimCameraTransform;
	public Transform entryTransform;
	
	public string agentAnimName;
	public float agentAnimSpeed;
	
	override public void OnUIButtonTap(Agent sender) {
		
		base.OnUIButtonTap (sender);
		
		if (Stage.instance.isTutorial) {
			
			this.on = false;
			
			if (GameUI.instance.IsContextTarget(this))
				GameUI.instance.ConfigureDefaultContextButton();
			
			return;
			
		}
		
		if (!this.on || sender == null) return;
		
		GameUI.instance.ShowGiveUpBoxConfirmationDialog(this);
		
	}
	
	override public void OnUIButtonHolding(Agent sender) {
		
		OnUIButtonTap(sender);
		
	}
	
}
