/// <summary>
/// Something an agent can use through a HUD button (context, dash or weapon button): hiding
/// places, warp spots, NPCs, keypads, items and the player controllers. GameUI sends a tap on
/// release and a hold every frame while the button stays down.
/// </summary>
public interface IAgentInteractTarget
{
	void OnUIButtonTap(Agent sender);
	void OnUIButtonHolding(Agent sender);
}
