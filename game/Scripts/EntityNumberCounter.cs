/*
 * Keeps a running total and fires action collections: one on every increment, and one the first
 * time the total reaches each of three thresholds. The fired flags and the count are saved and
 * restored with the entity, so a threshold that has already fired stays spent after loading.
 */
using UnityEngine;

public class EntityNumberCounter : Entity {
	
	public int count;
	
	public int threshold1;
	public int threshold2;
	public int threshold3;
	
	private bool threshold1Done;
	private bool threshold2Done;
	private bool threshold3Done;
	
	public ActionCollection onCountReachedThreshold1;
	public ActionCollection onCountReachedThreshold3;
	public ActionCollection onCountReachedThreshold2;
	
	public ActionCollection onCountEachTime;
	
	public void IncreaseCount(int amount) {
		
		count += amount;
		
		if (onCountEachTime != null) onCountEachTime.Act();
		// Thresholds are checked in the order 1, 2, 3, so one large amount can fire several of
		// them in a single call. A threshold whose collection is null is not marked done, so it
		// can still fire later if a collection is assigned.
		if (!threshold1Done && count >= threshold1 && onCountReachedThreshold1 != null) {
			threshold1Done = true;
			onCountReachedThreshold1.Act();
		}
		if (!threshold2Done && count >= threshold2 && onCountReachedThreshold2 != null) {
			threshold2Done = true;
			onCountReachedThreshold2.Act();
		}
		if (!threshold3Done && count >= threshold3 && onCountReachedThreshold3 != null) {
			threshold3Done = true;
			onCountReachedThreshold3.Act();
		}
		
	}
	
	protected override void LoadGameDataInternal(ES2Reader es2reader) {
		base.LoadGameDataInternal (es2reader);
		
		// These keys must match the ones written in SaveGameDataInternal.
		threshold1Done = es2reader.Read<bool>(GUID + "threshold1Done");
		threshold2Done = es2reader.Read<bool>(GUID + "threshold2Done");
		threshold3Done = es2reader.Read<bool>(GUID + "threshold3Done");
		
		count = es2reader.Read<int>(GUID + "count");
		
	}
	
	protected override void SaveGameDataInternal(ES2Writer es2writer) {
		base.SaveGameDataInternal (es2writer);
		
		es2writer.Write(threshold1Done, GUID + "threshold1Done");
		es2writer.Write(threshold2Done, GUID + "threshold2Done");
		es2writer.Write(threshold3Done, GUID + "threshold3Done");
		
		es2writer.Write(count, GUID + "count");
		
	}
	
}
