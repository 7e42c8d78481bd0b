using UnityEngine;

// If you don't want to update the missions details in MissionDetails.csv, then you can instead
// just use this entity to set the mission name and description on the spot in the level editor.
public class EntityMissionDetailOverride : Entity
{
	
	public string missionNameKey;
	public string missionDescriptionKey;
}
