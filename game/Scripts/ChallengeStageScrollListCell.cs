/*
 * Shows one challenge stage as a list cell: its difficulty stars, labels, thumbnail and locked or
 * in-progress look. The stage manager calls UpdateDisplay to fill the cell and store the stage.
 * After that, a tap on an unlocked cell sends the stored stage back to that manager's
 * OnStageSelected. Until UpdateDisplay has run, taps do nothing.
 */
using UnityEngine;

public class ChallengeStageScrollListCell : MonoBehaviour 
{
	/// <summary>
	/// Created on the first UpdateDisplay and then kept, so later calls never reload the thumbnail,
	/// even for a different stage.
	/// </summary>
	private Material thumbnailMat = null;
	
	public SpriteText costLabel;
	public SpriteText lifeCostLabel;
	public SpriteText missionsCountLabel;
	public SpriteText timeLabel;
	public SpriteText nameLabel;
	public SpriteText rankLabel;
	public SpriteText totalRewardLabel;
	
	public PackedSprite[] 	difficultyStars;
	public ManualSprite 	thumbnailSprite;
	public BTSprite 		outlineSprite;
	public BTSprite 		backgroundSprite;
	public GameObject 		inProgressSprite;
	public GameObject 		lockSprite;
	
	public Shader thumbnailSpriteShader;
	
	public ChallengeWorldSelectManager stageSelectManager = null;
	
	StageData _stageData = null;
	
	bool 		_unlocked = false;
	
	public void ButtonTapped( object sender ) 
	{
		// Guards taps that arrive before UpdateDisplay has stored a stage.
		if (_stageData == null)
			return;
		
		if( _unlocked ) {
			AudioManager.OneShot("GUIListSelect");
			stageSelectManager.OnStageSelected( _stageData );
		} else {
			AudioManager.OneShot("GUICancel");
		}
	}
	
	public void UpdateDisplay( StageData stageData , PlayerData.StageProgressData progressStats ) 
	{
		bool saveExists = stageData.DoesSaveFileExist();
		_unlocked = PlayerData.instance.HasPlayerUnlockedStage( stageData );
		
		
		_stageData = stageData;
		
		
		
		// The material is created even when no texture is found, so a missing thumbnail is only
		// looked up and logged once per cell.
		if(thumbnailMat == null)
		{
			thumbnailMat = new Material( thumbnailSpriteShader );
			
			Texture thumb = Resources.Load("MapThumbnail/"+stageData.unityLevelName, typeof(Texture)) as Texture;
			if( thumb != null ) {
				thumbnailMat.mainTexture = thumb;
				thumbnailSprite.renderer.sharedMaterial = thumbnailMat;
			} else {
				Debug.LogError("unable to find thumbnail for level "+stageData.unityLevelName);
			}
		}
			
		Color c = new Color(1,1,1,0.5f);
		
		// Exactly five stars are handled, so difficultyStars needs at least five entries. Stars at
		// or above the difficulty are dimmed: difficulty 3 shows stars 0 to 2 in white and dims
		// stars 3 and 4.
		for(int i = 0 ; i < 5 ; ++i) {
			if( i >= stageData.difficulty ) {
				difficultyStars[i].SetColor( c );
			} else {
				difficultyStars[i].SetColor( Color.white );
			}
		}
		
		nameLabel.Text = stageData.GetLocalizedStageName();
		lifeCostLabel.Text = stageData.lifeCost.ToString();
		// The mission count is the length of sceneEndsMinElapsed.
		missionsCountLabel.Text = stageData.sceneEndsMinElapsed.Length.ToString();
		timeLabel.Text = ((int)stageData.runTimeMinutes).ToString() + Language.Get("Minutes","SelectStageUI");
		
		// Minutes are truncated before scaling. For example, 3.7 minutes with a multiplier of 1.5
		// gives 3 × 60 × 100 × 1.5 = 27000.
		float totalReward = (((int)stageData.runTimeMinutes) * 60) * 100 * stageData.moneyAwardPerSecondMultiplier;
		
		totalRewardLabel.Text = totalReward.ToString();
		
		if(PlayerData.instance.HasPlayerClearedStage(stageData)) {
			// The rank text key is built from the integer value of resultLevel, so each result
			// level needs its own localized entry.
			rankLabel.Text = Language.Get("StageRankValue"+ ((int)progressStats.resultLevel) , "SelectStageUI");
		} else {
			rankLabel.Text = "-";
		}
		
		if( !_unlocked ) {
			lockSprite.gameObject.SetActive(true);
			inProgressSprite.gameObject.SetActive(false);
			
			outlineSprite.gameObject.SetActive(false);
			
			backgroundSprite.SetColor(c);
			thumbnailSprite.SetColor(c);
			
			// Gathers every SpriteText under the cell, including all the labels set above, so the
			// whole cell fades together.
			SpriteText[] texts = gameObject.GetComponentsInChildren<SpriteText>();
			foreach( SpriteText t in texts ) {
				Color texColor = t.color;
				// Sets alpha to half, so calling this repeatedly on a locked cell keeps the same
				// fade; the unlocked branch resets alpha to 1.
				texColor.a = 0.5f;
				t.SetColor(texColor);
			}
		} else {
			lockSprite.gameObject.SetActive(false);
			// On an unlocked cell, the in-progress marker and the outline appear only when a save
			// file exists for the stage.
			inProgressSprite.gameObject.SetActive(saveExists);
			
			outlineSprite.gameObject.SetActive(saveExists);
			
			backgroundSprite.SetColor(Color.white);
			thumbnailSprite.SetColor(Color.white);
			
			SpriteText[] texts = gameObject.GetComponentsInChildren<SpriteText>();
			foreach( SpriteText t in texts ) {
				Color texColor = t.color;
				texColor.a = 1.0f;
				t.SetColor(texColor);
			}
		}
	}
}
