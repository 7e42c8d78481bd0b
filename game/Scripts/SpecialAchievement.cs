/*
 * Tracks a counter and unlocks each named achievement once when the counter reaches that
 * achievement's threshold. The threshold dictionary is empty in this base class, so nothing
 * unlocks until it is filled. A new unlock saves player data right away. The counter and the
 * unlock list are written to and read from an ES2 store under keys built from Key, and older
 * PlayerPrefs data is moved over once on read.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpecialAchievement 
{
	#region Protected Variables
	protected int _counter;
	
	protected List<string> _unlockedAchievements = new List<string>();
	/// <summary>
	/// Keys are counter thresholds and values are achievement names; an entry of 5 mapped to A
	/// unlocks A once the counter reaches 5.
	/// </summary>
	protected Dictionary<int, string> _achievementDictionary = new Dictionary<int, string>();
	#endregion
	
	#region Public Static Functions
	/// <summary>
	/// Returns the singleton of each listed achievement subclass, eleven in all, so callers can go
	/// over every kind at once.
	/// </summary>
	public static SpecialAchievement[] GetAllAchievementClassInstances()
	{
		return new SpecialAchievement[]{
			AchieveClearStage.Instance, 
			AchieveClearStageGiveUp.Instance,
			AchieveClearStageNoDash.Instance, 
			AchieveClearStageNoHiding.Instance, 
			AchieveClearStageNoItems.Instance, 
			AchieveEscapeHunters.Instance,
			AchieveGetRank.Instance,
			AchieveInviteFriends.Instance, 
			AchieveLoginConsecutively.Instance, 
			AchieveLoginDays.Instance, 
			AchieveStageClearConsecutively.Instance
		};
	}
	#endregion
	
	#region Properties
	public int Counter
	{
		get { return _counter; }
	}
	
	public Dictionary<int, string> AchievementDictionary
	{
		get { return _achievementDictionary; }
	}
	
	/// <summary>
	/// While Key is empty, WriteData writes nothing and the ES2 branch of ReadData is skipped.
	/// </summary>
	public virtual string Key
	{
		get { return string.Empty; }
	}
	#endregion
	
	#region Protected Functions
	protected virtual void BuildAchievementDictionary() { }
	#endregion
	
	#region Public Functions
	/// <summary>
	/// Reports an achievement when the counter meets its threshold or when it is already recorded,
	/// so it includes ones CheckAchievement has not stored yet.
	/// </summary>
	public void AddUnlockedAchievementsToArray(ref List<string> unlockedList)
	{
		foreach(KeyValuePair<int, string> achievement in _achievementDictionary)
		{
			if(_counter >= achievement.Key || _unlockedAchievements.Contains(achievement.Value))
				unlockedList.Add(achievement.Value);
		}
	}
	
	/// <summary>
	/// Only a name not already recorded triggers a save, so repeated calls past a threshold do not
	/// save player data again.
	/// </summary>
	public void CheckAchievement()
	{
		bool isNewUnlock = false;
		
		foreach(KeyValuePair<int, string> achievement in _achievementDictionary)
		{
			if(_counter >= achievement.Key)
			{
				if(!_unlockedAchievements.Contains(achievement.Value))
				{
					isNewUnlock = true;
					_unlockedAchievements.Add(achievement.Value);
				}
			}
		}
		
		if(isNewUnlock)
			PlayerData.instance.SavePlayerDataToPlayerPrefs();
	}
	
	/// <summary>
	/// Every name is followed by the delimiter, the last one included; A and B with a semicolon
	/// give A;B; as the result.
	/// </summary>
	public string GetUnlockString(string delimiter)
	{
		string temp = string.Empty;
		
		foreach(string name in _unlockedAchievements)
		{
			temp += name + delimiter;
		}
		
		return temp;
	}
	
	/// <summary>
	/// Keeps only the pieces that match an achievement name in the dictionary. The existing unlock
	/// list is not cleared, so matches are appended to it.
	/// </summary>
	public void RestoreUnlockString(string unlockString, char delimiter)
	{
		if(string.IsNullOrEmpty(unlockString))
			return;
		
		string[] unlock = unlockString.Split(new char[]{delimiter});
		
		foreach(string unlockedAchievement in unlock)
		{
			foreach(KeyValuePair<int, string> achievement in _achievementDictionary)
			{
				if(unlockedAchievement ==  achievement.Value)
				{
					_unlockedAchievements.Add(unlockedAchievement);
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// If PlayerPrefs holds data under Key, that data is loaded and then its keys are deleted and
	/// saved, so the move happens once. If neither store has data, the counter and the unlocks stay
	/// as they were.
	/// </summary>
	public void ReadData(ES2Reader reader)
	{
		//Read from PlayerPrefs for backwards compatibility
		if(PlayerPrefs.HasKey(Key))
		{
			_counter = PlayerPrefs.GetInt(Key);
			
			_unlockedAchievements.Clear();
			foreach(KeyValuePair<int, string> achievement in _achievementDictionary)
			{
				if( PlayerPrefs.HasKey(achievement.Value) )
				{
					_unlockedAchievements.Add(achievement.Value);
					PlayerPrefs.DeleteKey(achievement.Value);
				}
			}
			
			PlayerPrefs.DeleteKey(Key);
			PlayerPrefs.Save();
		}
		else if(!string.IsNullOrEmpty(Key) && reader.HasKey("AchieveData"+Key))
		{
			// The unlock list is read from the same key with Unlocks appended, matching the layout
			// WriteData produces.
			_counter = reader.GetInt("AchieveData"+Key, 0);
			
			//Restore the unlocked achievements
			_unlockedAchievements.Clear();
			_unlockedAchievements.AddRange(reader.ReadArray<string>("AchieveData"+Key+"Unlocks"));
		}
	}
	
	public void WriteData(ES2Writer writer)
	{
		if(!string.IsNullOrEmpty(Key))
		{
			writer.SetInt("AchieveData"+Key, _counter);
			writer.Write(_unlockedAchievements.ToArray(), "AchieveData"+Key+"Unlocks");
		}
	}
	
	/// <summary>
	/// Clears only the counter; recorded unlocks stay, and AddUnlockedAchievementsToArray still
	/// reports them.
	/// </summary>
	public void ResetCounter()
	{
		_counter = 0;
	}
	
	public void ResetUnlockedAchievements()
	{
		_unlockedAchievements.Clear();
	}
	
	/// <summary>
	/// Each increase re-checks the thresholds at once; a counter of 4 raised by 1 meets a threshold
	/// of 5, unlocking that achievement and saving immediately.
	/// </summary>
	public virtual void IncreaseCounter(int amount = 1)
	{
		_counter += amount;
		CheckAchievement();
	}
	#endregion
}
