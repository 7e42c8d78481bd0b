/// <summary>
/// Game events that EntityEventListener.DistributeEvent sends to the listening scene entities
/// (tutorial and stage scripting). Listeners pick one of these in the inspector, so the order of
/// the values must stay as it is.
/// </summary>
public enum RFMNotifications
{
	OnUIShown,
	OnUIClosed,
	OnGameOverCont,
	OnGameOverQuit,
	OnFrozen,
	OnPlayerMoveDash,
	OnPlayerMoveWalk,
	OnReadMission,
	OnItemUsed,
	OnClearByTimer,
	OnCameraMoved,
	OnNet,
	OnDash,
	OnStopDash
}
