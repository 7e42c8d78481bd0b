/*
 * Places an entity once, using the local position, Euler rotation and scale of a point chosen at
 * random from a list. A saved flag records that the placement is done, so a loaded entity does not
 * pick again.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

[Serializable]
public class RepositionerPoint {
	
	public bool editorFlag = false;
	
	/// <summary>
	/// Each access builds a new point at the origin with unit scale, so list entries never share
	/// one instance.
	/// </summary>
	public static RepositionerPoint zero {
		get {
			return new RepositionerPoint() {
				localScale = Vector3.one
			};
		}
	}
	
	public Vector3 position;
	public Vector3 rotation;
	
	public Vector3 localScale = Vector3.one;
	
}

[AddComponentMenu("RfM - Entities/EntityRepositioner")]
public class EntityRepositioner : Entity {
	
	public List<RepositionerPoint> positions = new List<RepositionerPoint> { RepositionerPoint.zero };
	
	public int posCount;
	
	private bool jobsDone = false;
	
	void Start () {
		
		if (!jobsDone) {
			
			jobsDone = true;
			
			// The int Random.Range excludes its maximum, so any index from 0 to Count-1 can be
			// picked; positions must hold at least one point.
			int ix = UnityEngine.Random.Range (0, positions.Count);
			
			transform.localPosition = positions[ix].position;
			transform.localRotation = Quaternion.Euler(positions[ix].rotation);
			transform.localScale = positions[ix].localScale;
			
		}
		
	}
	
	protected override void LoadGameDataInternal (ES2Reader es2reader)
	{
		// If the key is absent, jobsDone stays false and Start picks a point.
		if (ES2PlayerPrefsReaderExt.HasKey (es2reader, GUID + "JobDone"))
			jobsDone = es2reader.Read<bool> (GUID + "JobDone");
		
		base.LoadGameDataInternal (es2reader);
	}
	
	protected override void SaveGameDataInternal (ES2Writer es2writer)
	{
		es2writer.Write (jobsDone, GUID + "JobDone");
		
		base.SaveGameDataInternal (es2writer);
	}
}
