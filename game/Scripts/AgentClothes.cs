/*
 * Shows a character's equipped clothes by switching child meshes on and off under per-slot
 * container objects, and writes equipment changes to PlayerData. When isShowingCustomClothes is
 * set, Awake collects and hides every child of the hair, face, top, leg and shoes containers,
 * equips each slot from PlayerData and hides the weapon meshes. Equip picks one of three branches
 * (default, removal or a new item) and passes a mesh name to ReplaceClothesMesh.
 * ReplaceClothesMesh shows the child with that name, or falls back to a default mesh or the bare
 * body part. The mesh lists must be filled before any Equip call, because matching searches only
 * those lists.
 */
using UnityEngine;
using System.Collections.Generic;

public class AgentClothes : MonoBehaviour
{
	/// <summary>
	/// When false, Awake returns at once, so the mesh lists stay empty and nothing is loaded from
	/// the profile.
	/// </summary>
	public bool isShowingCustomClothes = false;

	/// <summary>
	/// Body-part objects that show when no clothing mesh covers that part; Equip hides them before
	/// a swap and ReplaceClothesMesh turns them back on as its fallback.
	/// </summary>
	public GameObject bottomGO;
	public GameObject topGO;
	public GameObject faceGO;
	public GameObject leftHandGO;
	public GameObject rightHandGO;
	public GameObject leftFootGO;
	public GameObject rightFootGO;
	public GameObject hairGO;

	public GameObject weaponGO;

	/// <summary>
	/// Parents whose direct children are the selectable meshes for each slot; only direct children
	/// are collected, and they are matched by GameObject name.
	/// </summary>
	public GameObject hairMeshContainerGO;
	public GameObject faceMeshContainerGO;
	public GameObject topMeshContainerGO;
	public GameObject legMeshContainerGO;
	public GameObject shoesMeshContainerGO;
	public GameObject weaponMeshContainerGO;

	/// <summary>
	/// Filled by BuildMeshCollection; there is no weapon list, and the weapon container's children
	/// are only hidden.
	/// </summary>
	[HideInInspector] public List<GameObject> hairMeshCollection = new List<GameObject>();
	[HideInInspector] public List<GameObject> faceMeshCollection = new List<GameObject>();
	[HideInInspector] public List<GameObject> topMeshCollection = new List<GameObject>();
	[HideInInspector] public List<GameObject> legMeshCollection = new List<GameObject>();
	[HideInInspector] public List<GameObject> shoesMeshCollection = new List<GameObject>();

	/// <summary>
	/// Mesh names used for the "default" id and as the hair and face fallbacks; they must equal
	/// child names in the containers for anything to show.
	/// </summary>
	private const string DEFAULT_FACE_MESH = "m_face001";
	private const string DEFAULT_HAIR_MESH = "hair_boy_01";
	private const string DEFAULT_TOPS_MESH = "figureTorso";
	private const string DEFAULT_BOTTOMS_MESH = "figureLegs";
	private const string DEFAULT_SHOES_MESH = "shoes_01";

	void Awake ()
	{
		if(!isShowingCustomClothes)
		{
			return;
		}

		// Must run before the appearance loads, because it hides every slot mesh and fills the
		// lists that Equip searches.
		BuildMeshCollection();

		// Load from profile
		LoadCurrentAppearance();
	}

	void Update ()
	{
	
	}

	private void LoadCurrentAppearance ()
	{
		// isDisplayOnly is true, so restoring the saved look does not write back into PlayerData.
		Equip(PlayerData.instance.equipment.face, ItemType.Face, true);
		Equip(PlayerData.instance.equipment.top, ItemType.Tops, true);
		Equip(PlayerData.instance.equipment.bottom, ItemType.Bottoms, true);
		Equip(PlayerData.instance.equipment.shoes, ItemType.Shoes, true);
		Equip(PlayerData.instance.equipment.hair, ItemType.Hair, true);

		// Weapon meshes are never collected, so they are hidden here directly.
		foreach (Transform child in weaponMeshContainerGO.transform)
		{
			child.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Fills the body-part and container references by child name through the
	/// GetChildTransformOfName extension, passing 3 each time; hairGO and weaponGO are not set
	/// here.
	/// </summary>
	public void AutoDetectGameObjects ()
	{
		bottomGO = transform.GetChildTransformOfName("Legs", 3).gameObject;
		topGO = transform.GetChildTransformOfName("Torso", 3).gameObject;
		faceGO = transform.GetChildTransformOfName("Head", 3).gameObject;
		leftHandGO = transform.GetChildTransformOfName("LeftHand", 3).gameObject;
		rightHandGO = transform.GetChildTransformOfName("RightHand", 3).gameObject;
		leftFootGO = transform.GetChildTransformOfName("LeftFoot", 3).gameObject;
		rightFootGO = transform.GetChildTransformOfName("RightFoot", 3).gameObject;
		hairMeshContainerGO = transform.GetChildTransformOfName("Hair", 3).gameObject;
		faceMeshContainerGO = transform.GetChildTransformOfName("Face", 3).gameObject;
		topMeshContainerGO = transform.GetChildTransformOfName("Top", 3).gameObject;
		legMeshContainerGO = transform.GetChildTransformOfName("Bottom", 3).gameObject;
		shoesMeshContainerGO = transform.GetChildTransformOfName("Shoes", 3).gameObject;
		weaponMeshContainerGO = transform.GetChildTransformOfName("Weapon", 3).gameObject;
	}

	/// <summary>
	/// Takes three kinds of id: "default" selects the slot's default mesh, "-1" empties the slot,
	/// and any other id is looked up as an item instance. id must be non-null because it is trimmed
	/// first. Unless isDisplayOnly is set, the change is also stored in PlayerData's equipment.
	/// </summary>
	public void Equip (string id, ItemType type, bool isDisplayOnly = false)
	{
		id = id.Trim();

		// Default
		if (id == "default")
		{
			switch (type)
			{
				case ItemType.Hair:
					ReplaceClothesMesh(type, DEFAULT_HAIR_MESH);
					break;
				case ItemType.Face:
					ReplaceClothesMesh(type, DEFAULT_FACE_MESH);
					break;
				case ItemType.Tops:
					ReplaceClothesMesh(type, DEFAULT_TOPS_MESH);
					// The body part is hidden after the replace, so the default case leaves it
					// hidden even when ReplaceClothesMesh fell back to showing it; the feet and
					// legs below work the same way.
					topGO.SetActive(false);
					break;
				case ItemType.Shoes:
					ReplaceClothesMesh(type, DEFAULT_SHOES_MESH);
					leftFootGO.SetActive(false);
					rightFootGO.SetActive(false);
					break;
				case ItemType.Bottoms:
					ReplaceClothesMesh(type, DEFAULT_BOTTOMS_MESH);
					bottomGO.SetActive(false);
					break;					
				default:
					break;
			}
		}
		// Remove
		else if (id == "-1")
		{
			switch (type)
			{
				// Removing a slot hides its meshes. The top and bottom body parts are hidden as well.
				case ItemType.Hair:
					HideMeshes(hairMeshCollection);
					break;
				case ItemType.Face:
					HideMeshes(faceMeshCollection);
					break;
				case ItemType.Tops:
					topGO.SetActive(false);
					HideMeshes(topMeshCollection);
					break;
				case ItemType.Shoes:
					HideMeshes(shoesMeshCollection);
					break;
				case ItemType.Bottoms:
					bottomGO.SetActive(false);
					HideMeshes(legMeshCollection);
					break;
				default:
					break;
			}
		}
		// Change to new item
		else
		{
			// The item's meshName drives the swap, and its covers flags decide which other slots
			// are cleared.
			ItemDataInstance newItem = PlayerData.instance.equipment.GetItemInstance(id);
			
			switch (type)
			{
				case ItemType.Hair:
					ReplaceClothesMesh(type, newItem.meshName);
					break;
				case ItemType.Face:
					ReplaceClothesMesh(type, newItem.meshName);
					break;
				case ItemType.Tops:
					// Hidden before the replace, so ReplaceClothesMesh's fallback turns it back on
					// only when the item's mesh is missing.
					topGO.SetActive(false);
					ReplaceClothesMesh(type, newItem.meshName);
					break;
				case ItemType.Bottoms:
					bottomGO.SetActive(false);
					ReplaceClothesMesh(type, newItem.meshName);
					break;
				case ItemType.Shoes:
					leftFootGO.SetActive(false);
					rightFootGO.SetActive(false);
					ReplaceClothesMesh(type, newItem.meshName);
					break;
				default:
					break;
			}

			// Covered slots are cleared through this same method, and isDisplayOnly is passed on,
			// so a stored equip also stores each covered slot as empty. Example: a top with
			// coversHair set hides all hair meshes and, when not display-only, equips null in the
			// Hair slot.
			if (newItem.coversFace == true)
			{
				Equip("-1", ItemType.Face, isDisplayOnly);
			}

			if (newItem.coversHair == true)
			{
				Equip("-1", ItemType.Hair, isDisplayOnly);
			}

			if (newItem.coversBottom == true)
			{
				Equip("-1", ItemType.Bottoms, isDisplayOnly);
			}
		}

		// For "-1" the slot is stored as null; every other id, "default" included, is resolved
		// again through GetItemInstance.
		if (isDisplayOnly == false)
		{
			if (id == "-1")
			{
				PlayerData.instance.equipment.Equip(null, type);
			}
			else
			{
				PlayerData.instance.equipment.Equip(PlayerData.instance.equipment.GetItemInstance(id), type);
			}
		}
	}

	// for hair, you shouldn't show the jonnie but provide a fallback
	// for body, its ok to disable
	public void ReplaceClothesMesh (ItemType type, string meshName)
	{
		// Set when any child's name equals meshName; if several children share that name, all of
		// them are shown.
		bool replaced = false;

		switch (type)
		{
			case ItemType.Hair:
				// Every hair mesh is switched: the match goes on and all others go off, so only
				// children with the matching name stay visible.
				foreach (GameObject go in hairMeshCollection)
				{
					if (go.name == meshName)
					{
						go.gameObject.SetActive(true);
						replaced = true;
				  }
						else
						go.gameObject.SetActive(false);
				}

			// The name check ends the recursion: the second call passes the default name, so it
			// cannot recurse again.
			if (replaced == false && meshName != DEFAULT_HAIR_MESH)
			{
				// Falls back to DEFAULT_HAIR_MESH once; if it is absent too, nothing is shown.
				// The same applies to the face below.
				ReplaceClothesMesh(type, DEFAULT_HAIR_MESH);
			}

			break;
			case ItemType.Face:
				foreach (GameObject go in faceMeshCollection)
				{
					
					if (go.name == meshName)
					{
						go.gameObject.SetActive(true);
						replaced = true;
					}
						else
						go.gameObject.SetActive(false);
				}

			if (replaced == false && meshName != DEFAULT_FACE_MESH)
			{
				ReplaceClothesMesh(type, DEFAULT_FACE_MESH);
			}

			break;
			case ItemType.Tops:
				foreach (GameObject go in topMeshCollection)
				{
					if (go.name == meshName)
					{
						go.gameObject.SetActive(true);
						replaced = true;
					}
						else
						go.gameObject.SetActive(false);
				}

			// Tops, bottoms and shoes have no default-mesh fallback; with no match, every mesh in
			// the slot is off and the bare body part shows instead.
			if (replaced == false)
			{
				topGO.SetActive(true); // fallback
			}

			break;
			case ItemType.Bottoms:
				foreach (GameObject go in legMeshCollection)
				{
					if (go.name == meshName)
					{
						go.gameObject.SetActive(true);
						replaced = true;
					}
						else
						go.gameObject.SetActive(false);
				}

			if (replaced == false)
			{
				bottomGO.SetActive(true); // fallback
			}

			break;
			case ItemType.Shoes:
				foreach (GameObject go in shoesMeshCollection)
				{
					if (go.name == meshName)
					{
						go.gameObject.SetActive(true);
						replaced = true;
					}
						else
					go.gameObject.SetActive(false);
				}

				if (replaced == false)
				{
					leftFootGO.SetActive(true); // fallback
					rightFootGO.SetActive(true); // fallback
				}
			break;
			default:
				break;
		}
	}

	/// <summary>
	/// Only deactivates; unlike ReplaceClothesMesh, it never turns a body part back on.
	/// </summary>
	private void HideMeshes (List<GameObject> meshes)
	{
		foreach (GameObject go in meshes)
		{
			go.SetActive(false);
		}
	}

	/// <summary>
	/// Appends to the lists without clearing them; it is called from Awake.
	/// </summary>
	private void BuildMeshCollection ()
	{
		Debug.Log ("Build Mesh Collection");

		// Collect hair meshes
		foreach (Transform child in hairMeshContainerGO.transform)
		{
			// Each collected mesh starts hidden, so Equip alone decides what becomes visible.
			hairMeshCollection.Add(child.gameObject);
			child.gameObject.SetActive(false);
		}

		// Collect top meshes
		foreach(Transform child in topMeshContainerGO.transform)
		{
			topMeshCollection.Add(child.gameObject);
			child.gameObject.SetActive(false);
		}

		// Collect leg meshes
		foreach(Transform child in legMeshContainerGO.transform)
		{
			legMeshCollection.Add(child.gameObject);
			child.gameObject.SetActive(false);
		}

		// faces
		foreach(Transform child in faceMeshContainerGO.transform)
		{
			faceMeshCollection.Add(child.gameObject);
			child.gameObject.SetActive(false);
		}

		// Shoes
		foreach(Transform child in shoesMeshContainerGO.transform)
		{
			shoesMeshCollection.Add(child.gameObject);
			child.gameObject.SetActive(false);
		}
	}
}
