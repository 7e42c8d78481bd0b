/*
 * Shows a mission intro in two steps. Do brings in the frame, background and description panels
 * with the mission number and a loaded picture. The first Continue, from a button or a tap on the
 * text list, swaps those panels for a scrollable wall of mission text with flashing arrows. The
 * second Continue, or any outside Finish, dismisses every panel still active.
 * ConfigureFullScreenInterstitial must run before ShowWindow, since Do and Continue read the
 * values it stores.
 */
using System.Collections;
using UnityEngine;

public class GameUIWindow_FullScreenInterstitialManager : GameUIWindow
{
	public	UIPanel				framePanel;
	public	UIPanel				topBGPanel;
	public	UIPanel				bottomBGPanel;
	public	UIPanel				missionDescPanel;
	public	UIPanel				missionWallOfTextPanel;
	public	SpriteText			missionNumberLabel;
	public	SimpleSprite		missionInterstitialSprite;
	public	SpriteText			wallOfTextENLabel;
	public	SpriteText			wallOfTextJALabel;
	public	UIScrollList		wallOfTextScrollList;
	public	UIListItemContainer	wallOfTextScrollListItem;
	public	SpriteText			readCarefullyTitle;
	public	PackedSprite		readCarefullyArrow1;
	public	PackedSprite		readCarefullyArrow2;
	public	bool				testGui;

	/// <summary>
	/// False while the intro panels show; true once the wall of text is up or the window has
	/// finished, so the next Continue finishes.
	/// </summary>
	private	bool				_continueToWallOfText;
	private	int					_missionNum;
	private	string				_resourcePath;
	private	string				_missionDescriptionTxt;
	private	float				arrowFlashTime;
	/// <summary>
	/// Direction of the arrow fade, +1 or -1; it carries over from one showing to the next.
	/// </summary>
	private	int					arrowFlashD = -1;

	protected override IEnumerator Do()
	{
		Begin();
		_continueToWallOfText = false;
		framePanel.BringIn();
		topBGPanel.BringIn();
		bottomBGPanel.BringIn();
		missionDescPanel.BringIn();
		missionNumberLabel.Text = _missionNum.ToString();
		Texture interstitialTexture = AssetBundleLoader.Instance.Load<Texture>(_resourcePath);
		missionInterstitialSprite.renderer.sharedMaterial.mainTexture = interstitialTexture;
		Vector2 pixelSize = new Vector2( interstitialTexture.width, interstitialTexture.height );
		// The texture's own width and height are used for both the sprite size and its pixel area,
		// so the picture is drawn at its native size.
		missionInterstitialSprite.Setup( pixelSize.x, pixelSize.y, new Vector2( 0f, pixelSize.y ), pixelSize );
		// Real seconds, since Time.timeScale is 0 while this pausing window is up.
		yield return StartCoroutine( CoroutineUtil.WaitForRealSeconds(0.25f) );
		AudioManager.OneShot("MissionStart");
	}

	public override void Finish()
	{
		_continueToWallOfText = true;
		// Only active panels are dismissed, so Finish works from either step.
		if( framePanel.gameObject.activeSelf ){
			framePanel.Dismiss();
		}
		if( topBGPanel.gameObject.activeSelf ){
			topBGPanel.Dismiss();
		}
		if( bottomBGPanel.gameObject.activeSelf ){
			bottomBGPanel.Dismiss();
		}
		if( missionDescPanel.gameObject.activeSelf ){
			missionDescPanel.Dismiss();
		}
		if( missionWallOfTextPanel.gameObject.activeSelf ){
			missionWallOfTextPanel.Dismiss();
		}
		base.Finish();
	}

	public void ConfigureFullScreenInterstitial( string missionDescriptionTxt, int missionNumber, string interstitialResourceName )
	{
		_missionNum				= missionNumber;
		_resourcePath			= interstitialResourceName;
		_missionDescriptionTxt	= missionDescriptionTxt;
	}

	void Start()
	{
		wallOfTextScrollList.AddInputDelegate( new EZInputDelegate(OnWallOfTextInput) );
		// The single text item is enabled and added once here; Continue later only refreshes its
		// bounds and scroll.
		wallOfTextScrollListItem.gameObject.SetActive(true);
		wallOfTextScrollList.AddItem( wallOfTextScrollListItem );
	}

	public void Continue( object sender )
	{
		if( !_continueToWallOfText ){
			readCarefullyTitle.Text = string.Format( Language.Get("WallOfTextTitle", "InGameGUI"), _missionNum );
			if( Language.CurrentLanguage() == LanguageCode.JA ){
				wallOfTextJALabel.Text = _missionDescriptionTxt;
			}
			else{
				wallOfTextENLabel.Text = _missionDescriptionTxt;
			}
			topBGPanel.Dismiss();
			bottomBGPanel.Dismiss();
			missionDescPanel.Dismiss();
			missionWallOfTextPanel.gameObject.SetActive(true);
			missionWallOfTextPanel.BringIn();
			// The label text has just changed, so the item's bounds are recomputed and the list is
			// repositioned and scrolled to the top before it is clipped again.
			wallOfTextScrollListItem.FindOuterEdges();
			wallOfTextScrollList.RepositionItems();
			wallOfTextScrollList.ScrollListTo(0f);
			wallOfTextScrollList.Invoke( "ReClipItems", 0.5f );
			// Starting at 1 with the direction still at its initial -1 makes the arrows begin
			// fully visible and fade out.
			arrowFlashTime			= 1f;
			_continueToWallOfText	= true;
		}
		else{
			Finish();
		}
	}

	void Update()
	{
		if( missionWallOfTextPanel.gameObject.activeSelf ){
			// Triangle wave at 3 units per second: from 1 with direction -1 it reaches 0 in about
			// 0.33 s, is clamped, flips to +1 and climbs back.
			arrowFlashTime += Time.deltaTime * arrowFlashD * 3f;
			if( arrowFlashTime <= 0f || arrowFlashTime >= 1f ){
				arrowFlashTime	= Mathf.Clamp01(arrowFlashTime);
				arrowFlashD		*= -1;
			}
			readCarefullyArrow1.SetColor( new Color( 1f, 1f, 1f, arrowFlashTime ) );
			readCarefullyArrow2.SetColor( new Color( 1f, 1f, 1f, arrowFlashTime ) );
		}
	}

	void OnWallOfTextInput( ref POINTER_INFO ptr )
	{
		if( ptr.isTap && ptr.evt == POINTER_INFO.INPUT_EVENT.TAP ){
			Continue(null);
		}
	}
}
