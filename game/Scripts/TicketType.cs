/// <summary>
/// What a ticket item is good for (server strings "gamecontinue" and "worldunlock"); None for
/// every other item. Saved with ItemData.
/// </summary>
public enum TicketType
{
	None,
	GameContinue,
	WorldUnlock
}
