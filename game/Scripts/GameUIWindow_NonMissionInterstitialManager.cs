/*
 * Shows a full-screen interstitial image. Configure stores the asset path, and Do brings in the
 * frame, the background panels and the description panel. Do then loads the texture through
 * AssetBundleLoader and sizes the sprite to it. Continue leads to Finish, which dismisses each
 * panel that is still active. Configure must be called before the window opens.
 */
using UnityEngine;
using System.Collections;

public class GameUIWindow_NonMissionInterstitialManager : GameUIWindow
{
	public UIPanel framePanel;
	
	public UIPanel topBGPanel;
	public UIPanel bottomBGPanel;		
	public UIPanel missionDescPanel;		
	
	public SimpleSprite missionInterstitialSprite;

	public bool testGui = false;
	
	private string _resourcePath;
	
	protected override IEnumerator Do()
	{
		Begin();
		
		framePanel.BringIn();
		
		topBGPanel.BringIn();
		
		bottomBGPanel.BringIn();
		
		missionDescPanel.BringIn();
		
		Texture missionTex = AssetBundleLoader.Instance.Load<Texture>(_resourcePath);
		
		missionInterstitialSprite.renderer.sharedMaterial.mainTexture = missionTex;
		
		Vector2 pixelSize = new Vector2(missionTex.width, missionTex.height);
		
		
		// Uses the texture's width and height for both the sprite size and the pixel dimensions,
		// with the pixel origin at (0, height). This maps the whole texture at its native size.
		missionInterstitialSprite.Setup(pixelSize.x, pixelSize.y,
			new Vector2(0, pixelSize.y), pixelSize);
		
		yield break;
	}
	
	public override void Finish() 
	{
		//Dismiss panel
		if(framePanel.gameObject.activeSelf) {
			framePanel.Dismiss();
		}
		
		if(topBGPanel.gameObject.activeSelf) {
			topBGPanel.Dismiss();
		}
		
		if(bottomBGPanel.gameObject.activeSelf) {
			bottomBGPanel.Dismiss();
		}
		
		if(missionDescPanel.gameObject.activeSelf) {
			missionDescPanel.Dismiss();
		}
		
		base.Finish();
	}
	
	public void Configure(string resourcePath) {
		_resourcePath = resourcePath;
	}
	
	public void Continue(object sender) {
		Finish();
	}

}
