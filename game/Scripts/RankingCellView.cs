/*
 * Fills one leaderboard row from preformatted strings. Optional labels are null-checked, but the
 * arrow and medal objects must be assigned. The current user gets the player rank text and an
 * arrow. Other players ranked 1 to 3 get a medal, and their rank label shifts right.
 */
using UnityEngine;

public class RankingCellView : MonoBehaviour
{
	private string playerid;

	public SpriteText playerNameGO;
	
	public SpriteText pointGO;
	
	public SpriteText rankGO;

	public SpriteText stagesCompletedValueGO;

	public SpriteText missionsCompletedValueGO;

	public SpriteText lunaValueGO;

	public SpriteText platinumValueGO;

	public SpriteText playerClassGO;

	public SpriteText rankTextGO;

	public SpriteText levelValueGO;

	public GameObject goldGO;

	public GameObject silverGO;

	public GameObject bronzeGO;

	public GameObject arrowGO;

	public PackedSprite backgroundSprite;

	public void SetData(string playerId, string playerName, PlayerClass playerClass, string points, string rank, string stages, string platinum, string missions, string luna, string level, bool isCurrentUser = false)
	{
		playerid = playerId;
		playerNameGO.Text = playerName;
		pointGO.Text = points;
		// Stages, platinum and missions share the RankingText02 format, with the value as its
		// argument.
		if (stagesCompletedValueGO != null) { stagesCompletedValueGO.Text = string.Format(Language.Get("RankingText02", "MyPageUI"), stages); }
		if (platinumValueGO != null) { platinumValueGO.Text = string.Format(Language.Get("RankingText02", "MyPageUI"), platinum); }
		if (lunaValueGO != null) { lunaValueGO.Text = luna; }
		if (missionsCompletedValueGO != null) { missionsCompletedValueGO.Text = string.Format(Language.Get("RankingText02", "MyPageUI"), missions); }
		// The class label key is Class plus the enum's integer value.
		if (playerClassGO != null) { playerClassGO.Text = Language.Get("Class" + ((int)playerClass).ToString(), "MyPageUI"); }
		if (rankTextGO != null) { rankTextGO.Text = Language.Get("RankingText03", "MyPageUI"); }

		if (rankGO != null)
		{
			if (isCurrentUser)
			{
				rankGO.Text = string.Format(Language.Get("RankingText04Player", "MyPageUI"), rank);
			}
			else
			{
				rankGO.Text = string.Format(Language.Get("RankingText04", "MyPageUI"), rank);
			}
		}
		if (levelValueGO != null) { levelValueGO.Text = level; }



		if (isCurrentUser)
		{
			arrowGO.gameObject.SetActive(true);
		}
		else
		{
			// Ranks are matched as strings, so only exactly "1", "2" or "3" get a medal; other
			// ranks return before the shift.
			if (rank == "1")
			{
				//gold
				goldGO.SetActive(true);

			}
			else if (rank == "2")
			{
				//silver
				silverGO.SetActive(true);
			}
			else if (rank == "3")
			{
				//bronze
				bronzeGO.SetActive(true);
			}
			else
			{
				return;
			}

			if (rankGO != null)
			{
				// Moves the rank label 55 units right past the medal. The move accumulates, so
				// SetData expects a fresh cell.
				rankGO.gameObject.transform.Translate(55f, 0f, 0f, Space.Self);
			}
		}
	}
}
