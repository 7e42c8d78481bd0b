/*
 * Draws a minimap that scrolls with the player. A window of the stage's map texture is kept
 * centred on the player's position, with an arrow for the player's heading. Start derives the
 * world-to-map scale factors from the stage's map corners and zoom. Each frame, the visible UV
 * window is set and active hunters are placed as rotated dots. The dots come from a pool that
 * grows as needed.
 */
using UnityEngine;
using System.Collections.Generic;

public class MiniMapDisplay : MonoBehaviour
{

	public PackedSprite mapYouAreHereDot;
	public ManualUVSprite mapSprite;

	public GameObject hunterDotInRangePrefab;

	private float mapMappingWidthInv = 0f;
	private float mapMappingHeightInv = 0f;
	private float mapTopLeftToCenterX = 0f;
	private float mapTopLeftToCenterY = 0f;
	private float ratioMapSpriteX = 0f;
	private float ratioMapSpriteY = 0f;
	private float mapTopLeftMappingX = 0f;
	private float mapTopLeftMappingY = 0f;
	private float mapSpriteHalfWidth = 0f;
	private float mapSpriteHalfHeight = 0f;
	private List<PackedSprite> hunterInDots = null;
	
	/// <summary>
	/// Half the width and height of the visible UV window; Start replaces both with half the stage
	/// zoom.
	/// </summary>
	private float UVOffsetX = 0.1f;
	private float UVOffsetZ = 0.1f;
	
	private void Awake()
	{
		hunterInDots = new List<PackedSprite>(10);
	}

	private void Start ()
	{
		// Without a StageManager, the component disables itself and never updates.
		if(StageManager.instance != null) {

			mapSprite.renderer.sharedMaterial.mainTexture = Stage.instance.GetMapTexture(false);
			
			//some stages use only part of the map texture; the zoom comes from the stage settings
			UVOffsetX = StageManager.instance.miniMapZoomX / 2.0f;
			UVOffsetZ = StageManager.instance.miniMapZoomY / 2.0f;
			
			Vector3 mapTopLeftMapping;
			Vector3 mapBottomRightMapping;
			Stage.instance.GetMiniMapProperties(out mapTopLeftMapping, out mapBottomRightMapping);

			mapTopLeftMappingX = mapTopLeftMapping.x;
			mapTopLeftMappingY = mapTopLeftMapping.z;
			// Inverse extents turn world x/z into a 0–1 map fraction. With corners at x -100 and
			// 100, the factor is 1/200, so x 0 maps to 0.5.
			mapMappingWidthInv = 1.0f / (mapBottomRightMapping.x-mapTopLeftMapping.x);
			mapMappingHeightInv = 1.0f / (mapBottomRightMapping.z-mapTopLeftMapping.z);

			// Sprite units per map fraction inside the visible window; a sprite width of 100 with
			// zoom 0.2 gives 500.
			ratioMapSpriteX = mapSprite.width / StageManager.instance.miniMapZoomX;
			ratioMapSpriteY = mapSprite.height / StageManager.instance.miniMapZoomY;

			//We need to take it from the center of the sprite for some odd-ball reason
			mapTopLeftToCenterX = ((mapBottomRightMapping.x + mapTopLeftMapping.x) * 0.5f)-mapTopLeftMapping.x;
			mapTopLeftToCenterY = ((mapBottomRightMapping.z + mapTopLeftMapping.z) * 0.5f)-mapTopLeftMapping.z;
			
			mapSpriteHalfWidth = mapSprite.width * 0.5f;
			mapSpriteHalfHeight = mapSprite.height * 0.5f;
		}
		else {
			enabled = false;
		}
	}
	
	private void Update ()
	{
		UpdateDisplay();
	}

	public void UpdateDisplay() {
		if(Stage.instance.playerAgent != null) {//skip if the player could not be found
			
			float mapSpecificX = (Stage.instance.playerAgent.transform.position.x - mapTopLeftMappingX) * mapMappingWidthInv;
			float mapSpecificZ = (Stage.instance.playerAgent.transform.position.z - mapTopLeftMappingY) * mapMappingHeightInv;
			
			// The window is centred on the player, and V is flipped because map z runs opposite to
			// V. With zoom 0.2 and the player at 0.5/0.5, the rect is (0.4, 0.4, 0.2, 0.2).
			mapSprite.SetUVs(new Rect(mapSpecificX-UVOffsetX, (1.0f - (mapSpecificZ+UVOffsetZ)), UVOffsetX*2.0f, UVOffsetZ*2.0f));
			
			// The y rotation is negated and offset by 90° so the arrow sprite points along the
			// player's heading.
			mapYouAreHereDot.transform.localRotation = Quaternion.Euler (0f, 0f, -(Stage.instance.playerAgent.transform.rotation.eulerAngles.y+90));

			UpdateHunterDots();
		}
	}

	/// <summary>
	/// Dots are reused by index each frame; inactive hunters and hunters beyond maxDis get no dot.
	/// </summary>
	private void UpdateHunterDots() {
		if(!hunterDotInRangePrefab) {
			return;
		}
		
		float maxDis = 999999f;
		int dotIndex = 0;
		
		foreach(AgentHunter h in Agent.GetAllAgents(Agent.AgentType.Hunter)) {
			if(!h.gameObject.activeInHierarchy) {
				continue;
			}
			if(Vector2.Distance(new Vector2(h.transform.position.x, h.transform.position.z), new Vector2(Stage.instance.playerAgent.transform.position.x, Stage.instance.playerAgent.transform.position.z)) > maxDis && maxDis > 0) {
				continue;
			}

			if(dotIndex >= hunterInDots.Count) {
				GameObject inst = Instantiate(hunterDotInRangePrefab.gameObject)as GameObject;

				inst.transform.parent = mapYouAreHereDot.transform.parent;
				hunterInDots.Add(inst.GetComponent<PackedSprite>());
			}

			// This reduces to (hunter x − player x) × widthInv × ratio. With an extent of 200 and
			// a ratio of 500, a hunter 10 units to the side lands 25 sprite units from centre.
			float xPos = ( ((h.transform.position.x - Stage.instance.playerAgent.transform.position.x) + mapTopLeftToCenterX) * mapMappingWidthInv - 0.5f) * ratioMapSpriteX;
			float zPos = ( ((h.transform.position.z - Stage.instance.playerAgent.transform.position.z) + mapTopLeftToCenterY) * mapMappingHeightInv - 0.5f) * ratioMapSpriteY;
			
			// Only dots strictly inside the sprite's half-extents are shown; a dot exactly on the
			// edge is hidden.
			if(-mapSpriteHalfWidth < xPos && xPos < mapSpriteHalfWidth
				&& -mapSpriteHalfHeight < zPos && zPos < mapSpriteHalfHeight) {
			
				hunterInDots[dotIndex].transform.localPosition = new Vector3(xPos, -zPos, -1.5f);
				hunterInDots[dotIndex].transform.localRotation = Quaternion.Euler (0f, 0f, -(h.transform.rotation.eulerAngles.y+90));
				
				hunterInDots[dotIndex].Hide (false);
			
			}
			else {
				hunterInDots[dotIndex].Hide (true);
			}
			
			dotIndex++;
		}
		
		// Pooled dots left over from earlier frames with more hunters are hidden rather than
		// destroyed.
		for(; dotIndex < hunterInDots.Count; dotIndex++) {
			hunterInDots[dotIndex].Hide (true);
		}
	}
}
