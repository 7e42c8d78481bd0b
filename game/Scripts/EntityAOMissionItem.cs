/*
 * Acquirable object that names its special effect resource only while autoInstantiateSFX is true,
 * and returns null otherwise.
 */
using UnityEngine;

[AddComponentMenu("RfM - Entities/EntityAOMissionItem")]
public class EntityAOMissionItem : EntityAcquirableObject {
	public bool autoInstantiateSFX = true;

	protected override string SpecialFXResourceName () {
        return autoInstantiateSFX ? "SpecialFX/MissionItemSpecialFX" : null;
	}
}
