/*
 * Builds up normal and challenge scores locally in PlayerPrefs, reads them back when the singleton
 * is first created, and sends both totals as JSON arguments to a server script through the Roar
 * web API. Each IncreaseStoredCurrency call saves at once. Submitting does not reset the totals;
 * only ClearAllStoredCurrency does.
 */
using UnityEngine;

public class LocalLeaderboard
{
	const string normalScoreKey="monthly_currency";
	const string challengeScoreKey="challenge_currency";
	/// <summary>
	/// Doubled braces are literal, so scores 5 and 0 give {"normalscore":"5","challengescore":"0"}.
	/// </summary>
	const string formatStr= "{{\"normalscore\":\"{0}\",\"challengescore\":\"{1}\"}}";
	private int _storedNormalScore;
	private int _storedChallengeScore;
	private static LocalLeaderboard _singleton;
	
	protected LocalLeaderboard()
	{
		LoadCurrency();
	}
	
	public int storedChallengeScore
	{
		get{ return _storedChallengeScore; }
	}
	
	public int storedNormalScore
	{
		get{ return _storedNormalScore; }
	}
	
	public static LocalLeaderboard instance
	{
		get{
			if(_singleton == null)
				_singleton = new LocalLeaderboard();
			return _singleton;
		}
	}
	
	/// <summary>
	/// Negative totals are raised to zero first. When both totals are zero, it sends no request and
	/// returns false. A true result only means the request was sent; the outcome arrives through
	/// the callback.
	/// </summary>
	public bool SubmitScores(ScriptCallback callback)
	{
		if(_storedNormalScore < 0)
			_storedNormalScore=0;
		if(_storedChallengeScore < 0)
			_storedChallengeScore=0;
		
		if(_storedNormalScore == 0 && _storedChallengeScore == 0)
			return false;
		
		string args = string.Format(formatStr, _storedNormalScore, _storedChallengeScore);
		var ra = new Roar.WebObjects.Scripts.RunArguments
		{
			script = "increase_ranking_score_116", args = args
		};
		DefaultRoar.Instance.WebAPI.scripts.run(ra, (ZWebAPI.Callback<Roar.WebObjects.Scripts.RunResponse>)callback);
		return true;
	}
	
	public void IncreaseStoredCurrency(int normal, int challenge)
	{
		_storedNormalScore+=normal;
		_storedChallengeScore+=challenge;
		Save();
	}
	
	public void Save()
	{
		PlayerPrefs.SetInt(normalScoreKey, _storedNormalScore);
		PlayerPrefs.SetInt(challengeScoreKey, _storedChallengeScore);
		PlayerPrefs.Save();
	}
	
	private void LoadCurrency()
	{
		// If a key is missing, its score stays at the default 0.
		if(PlayerPrefs.HasKey(normalScoreKey))
			_storedNormalScore =  PlayerPrefs.GetInt(normalScoreKey);
		
		if(PlayerPrefs.HasKey(challengeScoreKey))
			_storedChallengeScore = PlayerPrefs.GetInt(challengeScoreKey);
	}
	
	public void ClearAllStoredCurrency()
	{
		_storedNormalScore = 0;
		_storedChallengeScore = 0;
		Save();
	}
}
