/// <summary>
/// Hands the choices of the casino select panel (bet, time, stage) over to the Sugoroku scene.
/// Kept for the whole run, so the select panel returns to the last played stage.
/// </summary>
public class SugorokuGameData
{
	private static SugorokuGameData _instance;

	public static SugorokuGameData instance
	{
		get
		{
			if (_instance == null)
				_instance = new SugorokuGameData();
			return _instance;
		}
	}

	/// <summary>
	/// Casino coins bet on the game.
	/// </summary>
	public int coin;

	/// <summary>
	/// Escape time in minutes.
	/// </summary>
	public int time;

	/// <summary>
	/// casinoName + stageName is the key of the game's save.
	/// </summary>
	public string casinoName = string.Empty;
	public string stageName = string.Empty;

	/// <summary>
	/// Stage picked on the select panel; null until one has been picked.
	/// </summary>
	public MapTableData mapData;
}
