using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Puts worn items, or the player's equipped ones, on this character. Each body area has a
/// container under this object. Clones are kept and re-shown by name rather than rebuilt.
/// </summary>
public class AgentClothesInstantiater : MonoBehaviour
{
    #region Constants

    // The mesh no to be loaded:
    private const string DEFAULT_FACE_MESH = "-1";
    private const string DEFAULT_HAIR_MESH = "-1";

    // The default mesh for tops and bottoms
    // in case the player data does not give us a
    // tops and botoms mesh:
    private const string DEFAULT_TOPS_MESH = "figureTorso";
    private const string DEFAULT_BOTTOMS_MESH = "figureLegs";

    // Empty meshes:
    private const string DEFAULT_SHOES_MESH = "-1";


    #endregion

    #region Public Fields

    /// <summary>
    /// Set for the whole coroutine. While it is set, every new load request is refused with
    /// onComplete(false).
    /// </summary>
    [NonSerialized]
    public bool isLoadingApperance;

    public GameObject weaponGO;

    public bool autoLoadPlayerAppearance = true;

    /// <summary>
    /// Passed to each ItemDatabase.Load call. A load that hits it is counted as timed out.
    /// </summary>
    public float downloadAssetsTimeout = 5f;

    public AnimationClip tposeClip;

    public AnimationClip afterInstantationClip;

    /// <summary>
    /// Root searched by bone name, up to 15 levels deep, when rebinding cloned meshes.
    /// </summary>
    public Transform instanceBonesStructure;

    /// <summary>
    /// The Head, hands, hair, face, top, bottom, shoes, and 
    /// weapons container Transform names.
    /// </summary>
    public string handsMeshContainerName = "figure",
                  headMeshContainerName = "figure",
                  hairMeshContainerName = "groupHairM",
                  faceMeshContainerName = "groupFacesM",
                  topMeshContainerName = "groupTopsM",
                  bottomMeshContainerName = "groupBottomsM",
                  shoesMeshContainerName = "groupShoes",
                  weaponMeshContainerName = "groupWeapons";

    #endregion

    #region Private Fields

    /// <summary>
    /// The Head, hands, hair, face, top, bottom, shoes, and 
    /// weapons container Transform handles.
    /// </summary>
    private Transform instanceHeadContainer,
                      instanceHandsContainer,
                      instanceHairContainer,
                      instanceFaceContainer,
                      instanceTopsContainer,
                      instanceBottomsContainer,
                      instanceShoesContainer,
                      instanceWeaponsContainer;

    private bool destroyed;

    [NonSerialized]
    private bool started;

    #endregion

    #region Behavior

    private void OnDestroy()
    {
        destroyed = true;
    }

    private void OnDisable()
    {
        // Deactivating the object stops the loading coroutine, which then never clears the flag.
        if (!gameObject.activeInHierarchy)
            isLoadingApperance = false;
    }

    private void Start()
    {
        // Prevents entering in a loop.
        if (started)
            return;
        // Set before any work, so the Start call from the coroutine cannot run the setup twice.
        started = true;

        // The same layer 9 is given to every cloned mesh in DoReplacement.
        gameObject.layer = 9;

        instanceHairContainer = GetInstanceContainer(hairMeshContainerName);
        instanceFaceContainer = GetInstanceContainer(faceMeshContainerName);
        instanceTopsContainer = GetInstanceContainer(topMeshContainerName);
        instanceBottomsContainer = GetInstanceContainer(bottomMeshContainerName);
        instanceShoesContainer = GetInstanceContainer(shoesMeshContainerName);
        instanceWeaponsContainer = GetInstanceContainer(weaponMeshContainerName);
        instanceHeadContainer = GetInstanceContainer(headMeshContainerName);
        instanceHandsContainer = GetInstanceContainer(handsMeshContainerName);

        // Check to see if we are grabbing the info from playerdata:
        if (!autoLoadPlayerAppearance)
            return;

        LoadCurrentPlayerAppearance();
    }

    /// <summary>
    /// Returns whether any item's mesh must be downloaded, not whether loading succeeded. Busy,
    /// null or empty input calls onComplete(false) at once and returns false.
    /// </summary>
    public bool LoadCustomAppearance(string[] itemiKeys, Action<bool> onComplete = null)
    {
        if (isLoadingApperance || itemiKeys == null || itemiKeys.Length <= 0)
        {
            if (onComplete != null)
                onComplete(false);
            return false;
        }

        // Keeps one entry per key, in key order. Unknown keys leave a null entry, which the
        // coroutine skips.
        ItemData[] itemData = new ItemData[itemiKeys.Length];
        int cc = 0; 
        bool download_required = false;
        foreach (string key in itemiKeys)
        {
            var data = ItemDatabase.Instance.GetItem(key);
            if (data != null)
            {
                itemData[cc] = data;
                if (ItemDatabase.Instance.DownloadRequired(data.meshName))
                    download_required = true;
            }
            cc++;
        }
        StartCoroutine(LoadCustomAppearance(itemData, onComplete));
        return download_required;
    }

    /// <summary>
    /// Dresses the character in the face, top, bottoms, shoes and hair from the player's equipment.
    /// The return value and busy handling are the same as LoadCustomAppearance.
    /// </summary>
    public bool LoadCurrentPlayerAppearance(Action<bool> onComplete = null)
    {
        if (isLoadingApperance)
        {
            if (onComplete != null)
                onComplete(false);
            return false;
        }

        ItemData[] itemData = new ItemData[]
        {
            PlayerData.instance.equipment.GetItemInstance(PlayerData.instance.equipment.face),
            PlayerData.instance.equipment.GetItemInstance(PlayerData.instance.equipment.top),
            PlayerData.instance.equipment.GetItemInstance(PlayerData.instance.equipment.bottom),
            PlayerData.instance.equipment.GetItemInstance(PlayerData.instance.equipment.shoes),
            PlayerData.instance.equipment.GetItemInstance(PlayerData.instance.equipment.hair)
        };

        bool download_required = false;
        foreach (ItemData data in itemData)
        {
            if (data != null && ItemDatabase.Instance.DownloadRequired(data.meshName))
                download_required = true;
        }
        StartCoroutine(LoadCustomAppearance(itemData, onComplete));
        return download_required;
    }

    /// <summary>
    /// Loads the appearance of the player, i.e. the head, hands,
    /// face, hair, shoes, top and bottom meshes.
    /// </summary>
    private IEnumerator LoadCustomAppearance(ItemData[] itemData, Action<bool> onComplete = null)
    {
        // A caller may start loading before Unity has run Start. The containers must exist before
        // anything is hidden or replaced.
        if (!started)
        {
            // The requested appearance replaces the automatic load, which would otherwise take the
            // busy flag first and refuse this one.
            autoLoadPlayerAppearance = false;
            Start();
        }

        // If the fields are left null, then the replacement code will 
        // just remove whatever prefab is there.
        if (isLoadingApperance || itemData == null || itemData.Length <= 0)
        {
            if (onComplete != null)
                onComplete(false);
            yield break;
        }

        isLoadingApperance = true;

        // Indexed by (int)item.type, so every item type value must be below 10. Only slots 1 to 5
        // are read below, feeding the hair, face, tops, bottoms and shoes containers in that
        // order.
        ItemData[] slots = new ItemData[10];
        GameObject[] prefabsToInstantiate = new GameObject[10];

        // Do we have to hide the default model from showing through on some shirts and pants?
        bool hideBaseHeadModel = false;
        bool hideBaseHandsModel = false;

        for (int i = 0; i < itemData.Length; i++)
        {
            ItemData item = itemData[i];
            if (item == null)
                continue;

            bool store = true;
            // An item is dropped if any other item covers its type. If two items cover each other,
            // both are dropped. If two items share a type, the later one in the array wins the
            // slot.
            for (int j = 0; j < itemData.Length; j++)
            {
                if (j == i)
                    continue;

                ItemData otherItem = itemData[j];
                if (otherItem == null)
                    continue;

                if (otherItem.Covers(item.type))
                {
                    store = false;
                    break;
                }
            }
            if (store)
            {
                slots[(int)item.type] = item;
                hideBaseHeadModel = hideBaseHeadModel || item.coversBaseHeadModel;
                hideBaseHandsModel = hideBaseHandsModel || item.coversBaseHandsModel;
            }
        }

        // Everything is hidden first. A slot with nothing to show, or a head or hands covered by
        // clothing, therefore stays hidden instead of keeping the previous look.
        HideAllClothesMesh();

        // Load and store the 5 prefabs for replacement:
        int timedOutRequests = 0;
        // cc counts finished slots and must reach exactly 5 before instantiation: one per
        // requested load callback plus one per empty slot.
        int cc = 0;

        if (slots[1] != null)
            ItemDatabase.Instance.Load(downloadAssetsTimeout, slots[1].meshName, (obj, timedout) =>
            {
                // After OnDestroy the result is ignored. cc is not bumped, but the waiting
                // coroutine does not outlive this component.
                if (destroyed) return;
                // Any timeout makes onComplete report false. The slot still uses whatever object
                // the callback delivered.
                timedOutRequests += timedout ? 1 : 0;
                cc++;
                prefabsToInstantiate[1] = obj;
            });
        else
        {
            cc++;
            // A null prefab makes DoReplacement hide everything in the hair container and add
            // nothing.
            prefabsToInstantiate[1] = null;
        }

        if (slots[2] != null)
            ItemDatabase.Instance.Load(downloadAssetsTimeout, slots[2].meshName, (obj, timedout) =>
            {
                if (destroyed) return;
                timedOutRequests += timedout ? 1 : 0;
                cc++;
                prefabsToInstantiate[2] = obj;
            });
        else
        {
            cc++;
            prefabsToInstantiate[2] = null;
        }

        if (slots[3] != null)
            ItemDatabase.Instance.Load(downloadAssetsTimeout, slots[3].meshName, (obj, timedout) =>
            {
                if (destroyed) return;
                timedOutRequests += timedout ? 1 : 0;
                cc++;
                prefabsToInstantiate[3] = obj;
            });
        else 
        {
            cc++;
            // With no top or bottom worn, the bare torso or legs model is shown instead of leaving
            // that area empty.
            prefabsToInstantiate[3] = ItemDatabase.Instance.figureTorso;
        }

        // For right now, invalid item types will just use default models:
        if (slots[4] != null)
            ItemDatabase.Instance.Load(downloadAssetsTimeout, slots[4].meshName, (obj, timedout) =>
            {
                if (destroyed) return;
                timedOutRequests += timedout ? 1 : 0;
                cc++;
                prefabsToInstantiate[4] = obj;
            });
        else
        {
            cc++;
            prefabsToInstantiate[4] = ItemDatabase.Instance.figureLegs;
        }

        if (slots[5] != null)
            ItemDatabase.Instance.Load(downloadAssetsTimeout, slots[5].meshName, (obj, timedout) =>
            {
                if (destroyed) return;
                timedOutRequests += timedout ? 1 : 0;
                cc++;
                prefabsToInstantiate[5] = obj;
            });
        else
        {
            cc++;
            prefabsToInstantiate[5] = null;
        }

        // Wait for all assets to be loaded and stored:
        while (cc < 5)
            yield return null;

        // Time is frozen while meshes are swapped and the pose is sampled. Afterwards the scale in
        // effect before is restored.
        float timeScaleBefore = Time.timeScale;
        Time.timeScale = 0.0f;

        // first sample with current animation is necessary to have access
        // to currently instantiated object
        AnimationState _currState = animation[tposeClip.name];
        // Sampling the T-pose puts the bones in a known pose before the cloned skinned meshes are
        // bound to them.
        animation.Play(tposeClip.name);
        _currState.normalizedTime = 0.5f; // sample in the middle of an animation because sample in beginning of animation does not always work !
        animation.Sample();

        // addOnly is true so that adding the right hand to the same container does not hide the
        // left hand already there.
        if (!hideBaseHandsModel)
            DoReplacement(instanceHandsContainer, ItemDatabase.Instance.figureLeftHand, true);

        if (!hideBaseHandsModel)
            DoReplacement(instanceHandsContainer, ItemDatabase.Instance.figureRightHand, true);

        if (!hideBaseHeadModel)
            DoReplacement(instanceHeadContainer, ItemDatabase.Instance.figureHead, true);


        // replace the standard suit
        DoReplacement(instanceHairContainer, prefabsToInstantiate[1]);
        DoReplacement(instanceFaceContainer, prefabsToInstantiate[2]);
        DoReplacement(instanceTopsContainer, prefabsToInstantiate[3]);
        DoReplacement(instanceBottomsContainer, prefabsToInstantiate[4]);
        DoReplacement(instanceShoesContainer, prefabsToInstantiate[5]);

        Time.timeScale = timeScaleBefore;

        // The optional clip is sampled again so the new meshes take on that pose. AlwaysAnimate
        // keeps them updating when off screen.
        if (afterInstantationClip != null)
        {
            // sample animation again to refresh instantiated objects.
            _currState = animation[afterInstantationClip.name];
            animation.Play(afterInstantationClip.name);
            animation.cullingType = AnimationCullingType.AlwaysAnimate;
            _currState.normalizedTime = 0.5f; // sample in the middle of an animation because sample in beginning of animation does not always work !
            animation.Sample();
        }

        // Prevents abortion of loading new assets.
        isLoadingApperance = false;

        // Send a call back to a listee that loading has
        // completed.
        if (onComplete != null)
            onComplete(timedOutRequests > 0 ? false : true);
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Looks only one level below this object. A missing container is created at the identity local
    /// transform. Head and hands share the name "figure" by default, so they resolve to the same
    /// container.
    /// </summary>
    private Transform GetInstanceContainer(string containerName)
    {
        Transform container = null;

        // Find the empty containers that will eventually house
        // the instantiated meshes:
        container = transform.GetChildTransformOfName(containerName, 1, false);

        // If the container could not be found, then simply create it:
        if (container == null)
            container = new GameObject(containerName)
			{
				transform = 
				{ 
					parent = transform,
					localPosition = Vector3.zero, 
					localRotation = Quaternion.identity,
					localScale = Vector3.one
				}
			}.transform;

        return container;
    }

    /// <summary>
    /// A child whose name matches the prefab is re-shown instead of cloned. Unless addOnly is set,
    /// all other children are hidden. Returns false for a null prefab, or when the prefab has no
    /// child named like itself. Returns true, with a warning, for a null container.
    /// </summary>
    private bool DoReplacement(Transform instanceContainer, GameObject prefabObject, bool addOnly = false)
    {
        // First, perform clean-up check:
        string prefabName = prefabObject == null ? string.Empty : prefabObject.name;

        if (instanceContainer == null)
        {
            Debug.LogWarning("DoReplacement function in AgentClothesInstantiater was passed NULL for 'instanceContainer'! in " + gameObject.name + " for item " + prefabName);
            return true;
        }

        bool replacedByExisting = false;
        foreach (Transform child in instanceContainer)
        {
            if (prefabName == child.name)
            {
                child.gameObject.SetActive(true);
                replacedByExisting = true;
            }
            else if (!addOnly)
                child.gameObject.SetActive(false);
        }

        if (replacedByExisting)
            return true;

        if (prefabObject == null)
            return false;

        // Loop through each and every instance mesh transform:
        Transform _original = prefabObject.transform;
        foreach (Transform originalItem in _original)
        {
            // The prefab must contain a child with its own name. Only the skinned meshes under
            // that child are cloned.
            if (originalItem.name == prefabName)
            {
                SkinnedMeshRenderer[] _withChildren = originalItem.GetComponentsInChildren<SkinnedMeshRenderer>(true) as SkinnedMeshRenderer[];
                foreach (SkinnedMeshRenderer smr in _withChildren)
                {
                    GameObject _gameObject;
                    _gameObject = Instantiate(smr.gameObject) as GameObject;
                    // Clones take the prefab's name, which lets a later call with the same prefab
                    // find and re-show them.
                    _gameObject.name = originalItem.gameObject.name;
                    _gameObject.transform.parent = instanceContainer;
                    _gameObject.transform.localPosition = originalItem.localPosition;
                    _gameObject.transform.localRotation = originalItem.localRotation;
                    _gameObject.transform.localScale = originalItem.localScale;

                    // get the copied SkinnedMeshRenderer & copy the other bones into this one!
                    SkinnedMeshRenderer _skinnedMesh = _gameObject.GetComponent<SkinnedMeshRenderer>() as SkinnedMeshRenderer;

                    // create a new transform arrray & fill in values from original renderer!
                    Transform[] _transforms = new Transform[smr.bones.Length];
                    for (int i = 0; i < smr.bones.Length; i++)
                    {
                        // we have to find the correct transform in every instantiated object, and assign this to our bone array
                        // otherwise our cloths would just move with the bones of the original, which is not what we want (but this is bad solution, because we have to do another loop)!
                        _transforms[i] = instanceBonesStructure.GetChildTransformOfName(smr.bones[i].name, 15, false);
                    }

                    _skinnedMesh.bones = _transforms;
                    _skinnedMesh.materials = smr.sharedMaterials;

                    // force skinnedMesh to update, even if not visible!
                    _skinnedMesh.updateWhenOffscreen = true;
                    _skinnedMesh.gameObject.layer = 9;

                    _gameObject.SetActive(true);
                }
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so the children still exist during the current
    /// frame.
    /// </summary>
    private void DoRemoval(Transform instanceContainer)
    {
        if (instanceContainer != null)
            foreach (Transform childTransform in instanceContainer)
                Destroy(childTransform.gameObject);
    }

    private void RemoveAllClothesMesh()
    {
        DoRemoval(instanceHairContainer);
        DoRemoval(instanceFaceContainer);
        DoRemoval(instanceTopsContainer);
        DoRemoval(instanceBottomsContainer);
        DoRemoval(instanceShoesContainer);
        DoRemoval(instanceHeadContainer);
        DoRemoval(instanceHandsContainer);
    }

    private void RemoveClothesMesh(ItemType type)
    {
        switch (type)
        {
            case ItemType.Hair:
                DoRemoval(instanceHairContainer);
                break;
            case ItemType.Face:
                DoRemoval(instanceFaceContainer);
                break;
            case ItemType.Tops:
                DoRemoval(instanceTopsContainer);
                break;
            case ItemType.Bottoms:
                DoRemoval(instanceBottomsContainer);
                break;
            case ItemType.Shoes:
                DoRemoval(instanceShoesContainer);
                break;
            case ItemType.Head:
                DoRemoval(instanceHeadContainer);
                break;
            case ItemType.Hands:
                DoRemoval(instanceHandsContainer);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Deactivates but keeps the children, so DoReplacement can re-show them by name later.
    /// </summary>
    private void DoHide(Transform instanceContainer)
    {
        if (instanceContainer != null)
            foreach (Transform childTransform in instanceContainer)
                childTransform.gameObject.SetActive(false);
    }

    private void HideAllClothesMesh()
    {
        DoHide(instanceHairContainer);
        DoHide(instanceFaceContainer);
        DoHide(instanceTopsContainer);
        DoHide(instanceBottomsContainer);
        DoHide(instanceShoesContainer);
        DoHide(instanceHeadContainer);
        DoHide(instanceHandsContainer);
    }

    private void HideClothesMesh(ItemType type)
    {
        switch (type)
        {
            case ItemType.Hair:
                DoHide(instanceHairContainer);
                break;
            case ItemType.Face:
                DoHide(instanceFaceContainer);
                break;
            case ItemType.Tops:
                DoHide(instanceTopsContainer);
                break;
            case ItemType.Bottoms:
                DoHide(instanceBottomsContainer);
                break;
            case ItemType.Shoes:
                DoHide(instanceShoesContainer);
                break;
            case ItemType.Head:
                DoHide(instanceHeadContainer);
                break;
            case ItemType.Hands:
                DoHide(instanceHandsContainer);
                break;
            default:
                break;
        }
    }

    #endregion
}
