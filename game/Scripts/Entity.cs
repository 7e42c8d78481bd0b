using UnityEngine;
using System.Collections.Generic;
using System.Collections.ObjectModel;

[AddComponentMenu("RfM - Entities/Entity (base class)")]
public class Entity : MonoBehaviour {

	private bool _hidden = false;		//inspector may leave this as TRUE. if so, initial awake function disables us.

	protected bool _awake = false;		//scripts may leave this as TRUE. if so, awake($) sends entity into hiding.
	
	protected bool _perminentlyDisabled = false; //set true if we are "zapped" etc.
	
	private static List<Entity> allEntities = new List<Entity>(150);	//this pool is useful & nice, but may contain garbage data after level-switches. make sure it's culled properly as those are resolved.

	// Get the cache of Entity objects
	public static ReadOnlyCollection<Entity> GetAllEntities() {
		// Return read-only collection
		return allEntities.AsReadOnly();
	}
	
	// Reset the cache of Entity objects
	public static void ResetEntityReferenceCache() {
		// Entities are only forgotten, not destroyed, and are never re-added, since Awake runs
		// once per object.
		allEntities.Clear();
	}

	/// <summary>
	/// Linear scan in registration order. Returns the first entity with this GUID, so duplicates
	/// resolve to the earliest one, and returns null when none matches.
	/// </summary>
	public static Entity EntityWithGUID(string guid) {
		foreach (Entity e in allEntities) {
			if (e.GUID == guid) {
				return e;
			}
		}

		return null;
	}
	
	/// <summary>
	/// Stage is told before Destroy, while the entity is still alive. Remove does nothing if the
	/// entity never reached Awake.
	/// </summary>
	public static void DestroyEntity(Entity e) {
		// Notify Stage of destroy event
		Stage.instance.OnEntityDestroyedRuntime(e);
		
		// Remove entity from list (might not have been awakened...)
		allEntities.Remove(e);
		
		// Destroy entity game object
		Destroy(e.gameObject);
	}

	/// <summary>
	/// Generated IDs count up from int.MinValue and wrap back to it before reaching zero, so they
	/// are always negative. With no saved counter the first ID is int.MinValue + 1 = -2147483647. A
	/// missing resource or missing Entity component is logged, and null is returned.
	/// </summary>
	public static Entity Instantiate(string resourcePath) {
		try {
			// Load entity game object
			GameObject gameObj = Instantiate(Resources.Load<GameObject>(resourcePath)) as GameObject;
			
			// Acquire entity script
			Entity entity = gameObj.GetComponent<Entity>();
			
			// Fetch the last GUID used
			int uid = PlayerPrefs.GetInt("LastSequentialUID", int.MinValue) + 1;
			
			// Check whether GUIDs were self-overflowed, return to int.MinValue
			if (uid >= 0) {
				uid = int.MinValue;
			}
			
			// Set the new GUID, must be a string for easier concatenation in code
			entity.GUID = uid.ToString();
			
			// Save the new GUID to player prefs
			PlayerPrefs.SetInt("LastSequentialUID", uid);
			// Saved straight away so a restart does not reissue an ID. The ID is used up even if
			// the Stage notification below throws.
			PlayerPrefs.Save();
			
			// Notify Stage of instantiate event
			Stage.instance.OnEntityInstantiatedRuntime(entity, resourcePath);
			
			// Return the entity script component
			return entity;
		} catch (System.Exception e) {
			Debug.LogError("Entity.Instantiate failed. resourcePath=" + resourcePath + ", msg=" + e.Message);
		}
		
		return null;
	}

	/// <summary>
	/// Restores an entity under a known GUID. The sequential counter is neither read nor advanced.
	/// </summary>
	public static Entity Instantiate(string resourcePath, string guid) {
		try {
			// Load entity game object
			GameObject gameObj = Instantiate(Resources.Load<GameObject>(resourcePath)) as GameObject;
			
			// Acquire entity script
			Entity entity = gameObj.GetComponent<Entity>();
			
			// Set the GUID
			entity.GUID = guid;

			Stage.instance.OnEntityInstantiatedRuntime(entity, resourcePath);

			// Return the entity script component
			return entity;
		} catch (System.Exception e) {
			Debug.LogError("Entity.Instantiate failed. resourcePath=" + resourcePath + ", msg=" + e.Message);
		}

		return null;
	}
	
	
	public bool isPermanentlyDisabled { get { return _perminentlyDisabled; } }
	
	/// <summary>
	/// Before Awake, reads and writes go to initiallyHidden. After it, they go to _hidden, with a
	/// callback only on a real change.
	/// </summary>
	public bool hidden {
		get {
			return _awake? _hidden : initiallyHidden;
		}
		set {
			if (!_awake)
			{
				//if we haven't called it yet, force our pre-inspector-level-unspecified state (restore it from yesterday)
				initiallyHidden = value;
			}
			else
			{
				//we've been Awake() at least, so kick around some logic
				if (_hidden != value)
				{
					_hidden = value;
					
					//do NOT call HiddenValueChanged unless the value has, in fact, changed. (yeah, yikes.)
					HiddenValueChanged(_hidden);
				}
			}
		}
	}

	


	public bool on {
		get {
			// A permanently disabled entity always reads as off, whether awake or not.
			if (_perminentlyDisabled) return false;
			return _awake? _on : initiallyOn;
		}
		set {
			if (!_awake)
			{
				//if we haven't called it yet, force our pre-inspector-level-unspecified state (restore it from yesterday)
				initiallyOn = value;
			}
			else
			{
				//we've been Awake() at least, so kick around some logic
				bool useValue = !_perminentlyDisabled && value;
				if (_on != useValue)	//a (duh!) gate to prevent repeated callings of OnValueChanged in rapid succession for same object. (then "last one in" overrides prior calls that came to be so.)
				{
					_on = useValue;
					
					//do NOT call OnValueChanged unless the value has, in fact, changed. (yeah, yikes.)
					OnValueChanged(_on);
				}
			}
		}
	}
	/// <summary>
	/// Starts true, so Awake's on = initiallyOn calls OnValueChanged only for entities that start
	/// off.
	/// </summary>
	private bool _on = true;

	/// <summary>
	/// Prefix for every saved tag and the key used by EntityWithGUID.
	/// </summary>
	public string GUID;

	[HideInInspector] public bool initiallyHidden;

	public bool initiallyOn = true;

	protected virtual void Awake () {
		// Add entity to cache
		allEntities.Add(this);
		
		gameObject.layer = 19;	//as a one-time construct, force us into this since we are awake now.
		
		// If _awake is already true here, the initial states are not reapplied, and the loading
		// hook runs instead.
		if ( ! _awake )
		{
			_awake = true;	//allows us to set UP truth for values below.
			
			on = initiallyOn;	//"truth" may not be from initialized values, because those may have been overwritten by a script-call because they wanted something different. this bit stomps that.
			// _hidden starts false, so this fires HiddenValueChanged, and deactivates the object,
			// only when initiallyHidden is true.
			hidden = initiallyHidden;

			AwakeNotLoadingSavedFile();
		}
		else
		{
			AwakeWhileLoadingSavedFile();
		}

	}
	
	protected virtual void AwakeNotLoadingSavedFile()		//meant to be virtual'ized
	{
		
	}

	protected virtual void AwakeWhileLoadingSavedFile()		//meant to be virtual'ized
	{
		
	}
	
	protected virtual void OnValueChanged(bool newValue)	//meant to be virtual'ized
	{
		
	}
	
	protected virtual void HiddenValueChanged(bool newValue)
	{
		// Reads the field rather than newValue; the hidden setter has already made them equal.
		gameObject.SetActive(!_hidden);
	}

	
	/// <summary>
	/// Tags are keyed by GUID, so a changed GUID finds nothing. A missing Transform tag flags Stage
	/// and returns before any field is touched.
	/// </summary>
	public void LoadGameData(ES2Reader es2reader) {
		if (!es2reader.TagExists(GUID + "Transform")) {
			// Object not found, notify Stage
			Debug.LogError("Saved data not found for this entity! Did the GUID Change?");
			Stage.instance.errorLoadEntity = true;
			return;
		}
		
		// Object exists, load data
		es2reader.Read<Transform>(GUID + "Transform", transform);
		enabled = es2reader.Read<bool>(GUID + "Enabled");
		_awake = es2reader.Read<bool>(GUID + "Awake");
		_on = es2reader.Read<bool>(GUID + "On");
		_hidden = es2reader.Read<bool>(GUID + "Hidden");
		initiallyOn = es2reader.Read<bool>(GUID + "IOn");
		initiallyHidden = es2reader.Read<bool>(GUID + "IHidden");
		
		// Runs after _awake is restored, so a saved awake entity takes the awake branch. This also
		// overrides the Enabled value loaded above.
		if (es2reader.Read<bool>(GUID + "PermaDisabled")) {
			// Permanently disable based on parameter
			PermanentlyDisable();
		}
		
		// Load game object active state directly
		bool gameObjectActiveState = es2reader.Read<bool>(GUID + "GOActiveSelf");
		// Applied after PermanentlyDisable, so the saved active state wins over any hiding it just
		// did.
		gameObject.SetActive(gameObjectActiveState);
		
		LoadGameDataInternal(es2reader);
	}
	protected virtual void LoadGameDataInternal(ES2Reader es2reader) {
		// Virtual function, meant to be extended
	}


	/// <summary>
	/// Every tag written here must have a matching read in LoadGameData.
	/// </summary>
	public void SaveGameData(ES2Writer es2writer) {
		es2writer.Write<Transform>(transform, GUID + "Transform");

		// Save more entity-specific tags
		es2writer.Write<bool>(enabled, GUID + "Enabled");
		es2writer.Write<bool>(_awake, GUID + "Awake");
		es2writer.Write<bool>(_on, GUID + "On");
		es2writer.Write<bool>(_hidden, GUID + "Hidden");
		es2writer.Write<bool>(initiallyOn, GUID + "IOn");
		es2writer.Write<bool>(initiallyHidden, GUID + "IHidden");
		es2writer.Write<bool>(_perminentlyDisabled, GUID + "PermaDisabled");
		
		// Store the active state of the game object
		es2writer.Write<bool>(gameObject.activeSelf, GUID + "GOActiveSelf");
		
		SaveGameDataInternal(es2writer);
	}
	
	protected virtual void SaveGameDataInternal(ES2Writer es2writer) {
		// Virtual function, meant to be extended
	}


	/// <summary>
	/// There is no way back from this: the on getter and setter honour _perminentlyDisabled from
	/// now on.
	/// </summary>
	public virtual void PermanentlyDisable() {
		enabled = false;	// so it acts differently
		_perminentlyDisabled = true; //so it never comes back on
		
		if (!_awake)
		{
			initiallyOn = false;
			initiallyHidden = true;		//we Hide() instead of Destroy() in case server datamining for deads & undies wants it.
		}
		else
		{
			//or else do the same thing after we Awake() and "don't know better" as handled by "awake" logic
			hidden = true;	//Hide() instead of Destroy() in case server datamining for deads & undies wants it.
		}
	}
	
	/// <summary>
	/// Depth-first search by exact name, returning the first match in child order. maxDepth 1
	/// checks direct children only; 0 always returns null.
	/// </summary>
	protected Transform GetChildTransformOfName(Transform t, string s, int maxDepth) {
		// Limit the search to max depth
		if (maxDepth == 0) {
			return null;
		}
		
		// Recursive method to search this transform's children
		foreach (Transform child in t) {
			if (child.name == s) {
				return child;
			}
			
			// Not found at this level of the hierarchy
			Transform tt = GetChildTransformOfName(child, s, maxDepth - 1);
			
			//if found, return it.
			if (tt != null) {
				return tt;
			}
		}
		
		return null;
	}
	
}
