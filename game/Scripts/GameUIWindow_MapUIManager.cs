/*
 * Shows a map without pausing the game. Do sets the map texture and, if a player exists, moves and
 * rotates the you-are-here dot every frame. The loop ends once GameUI.instance.currentWindow no
 * longer refers to this window.
 */
using UnityEngine;
using System.Collections;

public class GameUIWindow_MapUIManager : GameUIWindow {
	public UIPanel panel;

	public PackedSprite mapYouAreHereDot;
	public ManualSprite mapSprite;

	public override bool pauseGame { get { return false; } }

	protected override IEnumerator Do() {
		Begin();
		
		panel.BringIn();

		Vector3 mapTopLeftMapping;
		Vector3 mapLowerRightMapping;
		Stage.instance.GetMiniMapProperties(out mapTopLeftMapping, out mapLowerRightMapping);

		mapSprite.renderer.sharedMaterial.mainTexture = Stage.instance.GetMapTexture(false);

		//track the You Are Here dot
		if(Stage.instance != null && Stage.instance.playerAgent != null) {
			mapYouAreHereDot.Hide(false);
			// Each frame the player's x and z become a fraction of the span between the two
			// mapping corners, scaled to the sprite size, with y negated so the dot moves down the
			// sprite.
			while(GameUI.instance.currentWindow == this) {
				Vector2 dotPos = Vector2.zero;

				dotPos.x = (Stage.instance.playerAgent.transform.position.x - mapTopLeftMapping.x) / (mapLowerRightMapping.x - mapTopLeftMapping.x) * mapSprite.width;
				dotPos.y = (Stage.instance.playerAgent.transform.position.z - mapTopLeftMapping.z) / (mapLowerRightMapping.z - mapTopLeftMapping.z) * mapSprite.height;

				mapYouAreHereDot.transform.localPosition = new Vector3(dotPos.x, -dotPos.y, -1f);
				mapYouAreHereDot.transform.localRotation = Quaternion.Euler(0f, 0f, -(Stage.instance.playerAgent.transform.rotation.eulerAngles.y + 90));

				yield return null;
			}
		}
	}


	public override void Finish() {
		//Dismiss panel
		if(panel.gameObject.activeSelf) {
			panel.Dismiss();
		}

		base.Finish();
	}

	public void CloseButtonTapped(object sender) {
		Finish();
	}

}
