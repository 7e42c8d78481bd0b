/*
 * Adds the iKey string to the GUID-keyed save data of an acquirable object.
 */
using UnityEngine;

public class EntityAOEquipment : EntityAcquirableObject {

	protected override void LoadGameDataInternal(ES2Reader es2reader) {
		// The tag must match the one written in SaveGameDataInternal.
		iKey = es2reader.Read<string>(GUID + "EquipmentiKey");
		base.LoadGameDataInternal(es2reader);
	}
	
	protected override void SaveGameDataInternal(ES2Writer es2writer) {
		es2writer.Write<string>(iKey, GUID + "EquipmentiKey");
		base.SaveGameDataInternal (es2writer);
	}
}
