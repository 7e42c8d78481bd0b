/*
 * Manages a group of containers and shows how many of each quality have been used. On a fresh
 * start it keeps every static container and randomly removes some random-member containers. When
 * removal is possible, it hides the platinum container and shows it again only if no container is
 * left or EnablePlatinumContainer is called. The surviving indices are saved and loaded, and Start
 * disables every random container missing from them before the HUD counts are refreshed.
 */
using UnityEngine;

public class EntityPlatnumContainerSystem : Entity {
	
	public EntityContainer[] staticMemberContainers;
	public EntityContainer[] randMemberContainers;
	
	public EntityContainer platnumContainer;
	
	public int maxRandContainersToDisable;
	private int[] _randContainerIxsEnabled;
	private bool _platinumContainerEnabled;
	
	public int GetNumEnabledContainers() {
		
		// _randContainerIxsEnabled must already be set by AwakeNotLoadingSavedFile or by loading
		// before this is called.
		return staticMemberContainers.Length + _randContainerIxsEnabled.Length;
		
	}
	
	public void UpdateDisplay() {
		
		int numBronze = 0;
		int numSilver= 0;
		int numGold= 0;
		int numPlat= 0;
		
		foreach (EntityContainer c in staticMemberContainers) {
			
			if (c == null) continue;
			
			// Containers of specific quality are left out of every HUD count.
			if (c.quality == EntityContainerQuality.specific) continue;
			
			if (c.used && c.quality == EntityContainerQuality.normal) numBronze++;
			if (c.used && c.quality == EntityContainerQuality.silver) numSilver++;
			if (c.used && c.quality == EntityContainerQuality.gold) numGold++;
			
		}
		
		foreach (EntityContainer c in randMemberContainers) {
			
			if (c == null) continue;
			
			if (c.quality == EntityContainerQuality.specific) continue;
			
			if (c.used && c.quality == EntityContainerQuality.normal) numBronze++;
			if (c.used && c.quality == EntityContainerQuality.silver) numSilver++;
			if (c.used && c.quality == EntityContainerQuality.gold) numGold++;
			
		}
		
		// The platinum count is at most 1, since only the single platinum container adds to it.
		if (platnumContainer != null && platnumContainer.used) {
			numPlat++;	
		}
		
		if (GameUI.instance != null && GameUI.instance.hud != null) {
			GameUI.instance.hud.boxCountBronze.Text = "x" + numBronze;
			GameUI.instance.hud.boxCountSilver.Text = "x" + numSilver;
			GameUI.instance.hud.boxCountGold.Text = "x" + numGold;
			GameUI.instance.hud.boxCountPlat.Text = "x" + numPlat;
		}
		
	}
	
	public bool IsMemberContainer(EntityContainer c) {
		
		foreach (EntityContainer k in staticMemberContainers) {
			if (c == k) return true;
		}
		
		foreach (EntityContainer k in randMemberContainers) {
			if (c == k) return true;
		}
		
		return false;
		
	}
	
	protected override void AwakeNotLoadingSavedFile () {
		
		// Clamps the setting to 0..randMemberContainers.Length; for example, 7 with four random
		// containers becomes 4.
		if (maxRandContainersToDisable > randMemberContainers.Length)
			maxRandContainersToDisable = randMemberContainers.Length;
		else if (maxRandContainersToDisable < 0)
			maxRandContainersToDisable = 0;
		
		System.Collections.Generic.List<int> ixs = new System.Collections.Generic.List<int>(randMemberContainers.Length);
		
		for (int i = 0; i < randMemberContainers.Length; i++) {
			ixs.Add(i);
		}
		
		if (maxRandContainersToDisable > 0) {
			
			// The int Random.Range excludes its upper bound, so the +1 allows anywhere from none
			// up to the maximum to be removed; a maximum of 2 draws 0, 1 or 2.
			int numToDisable = Random.Range (0, maxRandContainersToDisable + 1);
			
			for (int i = 0; i < numToDisable; i++) {
				
				if (ixs.Count <= 0) break;
				
				// Each removal takes a different remaining index; for example, removing two from
				// [0,1,2,3] might leave [0,3].
				ixs.RemoveAt(Random.Range(0, ixs.Count));
				
			}
			
			_randContainerIxsEnabled = ixs.ToArray ();
			
			if (platnumContainer != null) {
				_platinumContainerEnabled = false;
				platnumContainer.gameObject.SetActive (false);
				platnumContainer.on = false;
			}
			
		} else {
			
			_randContainerIxsEnabled = ixs.ToArray ();
			
		}
		
		// With no static containers and every random one removed, the platinum container appears
		// in their place.
		if (GetNumEnabledContainers () == 0) {
			this.EnablePlatinumContainer ();
		}
		
	}
	
	void Start() {
		
		// The list is null when loading found no saved one, and then no random container is
		// disabled; otherwise each index not in the list is disabled, for both fresh and loaded
		// lists.
		if (_randContainerIxsEnabled != null) {
			
			for (int i = 0; i < randMemberContainers.Length; i++) {
				
				bool destroy = true;
				
				foreach (int ix in _randContainerIxsEnabled) {
					if (i == ix) {
						destroy = false;
						break;
					}
				}
				
				if (destroy) {
					randMemberContainers[i].PermanentlyDisable();
				}
				
			}
			
		}
		
		UpdateDisplay ();
		
	}
	
	public void EnablePlatinumContainer() {
		
		_platinumContainerEnabled = true;
		
		if (platnumContainer != null) {
			platnumContainer.gameObject.SetActive (true);
			platnumContainer.on = true;
		}
		
	}
	
	protected override void LoadGameDataInternal (ES2Reader es2reader)
	{
		base.LoadGameDataInternal (es2reader);
		
		// The key is written only when the list was non-null, so if it is absent the field keeps
		// its current value.
		if (ES2PlayerPrefsReaderExt.HasKey(es2reader, GUID + "randContainerIxsEnabled"))
			_randContainerIxsEnabled = es2reader.ReadArray<int>(GUID + "randContainerIxsEnabled");
		
		_platinumContainerEnabled = es2reader.Read<bool> (GUID + "platContainerEnabled");
		
	}
	
	protected override void SaveGameDataInternal (ES2Writer es2writer)
	{
		base.SaveGameDataInternal (es2writer);
		
		if (_randContainerIxsEnabled != null)
			es2writer.Write (_randContainerIxsEnabled, GUID + "randContainerIxsEnabled");
		
		es2writer.Write (_platinumContainerEnabled, GUID + "platContainerEnabled");
		
	}
}
