/*
 * Ranking manager that reads the challenge leaderboard.
 */
using UnityEngine;

public class RankingChallengeBoardManager : RankingManager
{
	protected override string currentBoard
	{
		get { return CHALLENGE_BOARD; }
	}
}
