/*
 * Plays a "got item" presentation for either a set of already-spawned acquirable objects or a
 * single ItemData, then hands the items to the player agent. DoPreInstantiatedItem and DoRoarItem
 * store which kind of input is active, clear the other, and start CutsceneCoroutine by name. Both
 * the coroutine and Finish choose their branch from that same pair of fields. The coroutine builds
 * a temporary overlay camera, spins and scales each item model with iTween in real time, shows an
 * alert, and waits until the alert's callback clears waitingForPlayerInput. It then shrinks the
 * model and calls Finish, which grants the items and destroys the temporary camera.
 */
using System.Collections;
using UnityEngine;

public class GotNewItemCutsceneController : CutsceneController
{
    /// <summary>
    /// Cleared only by the delegate passed to InGameGotItemAlertView.DisplayAlert. The coroutine
    /// sets it back to true before alerts so that an earlier answer does not skip the next wait.
    /// </summary>
    bool waitingForPlayerInput = true;
    bool shouldpause;

    ItemData roarItem;
    /// <summary>
    /// Non-null only in the pre-instantiated mode. Together with roarItem it selects the branch
    /// taken in both CutsceneCoroutine and Finish.
    /// </summary>
    EntityAcquirableObject[] preInstantiatedItems = null;
    
    /// <summary>
    /// The overlay camera created by the coroutine. Finish destroys it, which also destroys
    /// anything still parented under it.
    /// </summary>
    GameObject tmpCamera;
    /// <summary>
    /// Set only in the ItemData modes. Finish detaches it from the camera before the camera is
    /// destroyed, then gives it to the player.
    /// </summary>
    GameObject acquirableObject;
    
    public GotNewItemCutsceneController()
    {
        
    }
    
    public override PlayerGameCameras.CamViewMode GetGameCameraViewMode()
    {
         return PlayerGameCameras.CamViewMode.followThirdPersonController;
    }

    /// <summary>
    /// Clearing roarItem makes the pre-instantiated branch win in both the coroutine and Finish. A
    /// null array starts no cutscene.
    /// </summary>
    public void DoPreInstantiatedItem(EntityAcquirableObject[] newItems, bool pauseGame = true)
    {
        preInstantiatedItems = newItems;
        roarItem = null;
        shouldpause = pauseGame;
        if (preInstantiatedItems == null)
        {
            return;
        }
        StartCoroutine("CutsceneCoroutine");
    }

    /// <summary>
    /// Clearing preInstantiatedItems makes the coroutine and Finish take an ItemData branch. A null
    /// item starts no cutscene.
    /// </summary>
    public void DoRoarItem(ItemData newRoarItem, bool pauseGame = true)
    {
        roarItem = newRoarItem;
        preInstantiatedItems = null;
        shouldpause = pauseGame;
        if(roarItem == null)
        {
            return;
        }
        StartCoroutine("CutsceneCoroutine");
    }

    public override void Finish ()
    {
        // Calls AgentWillAcquire only for items not already in playerAcquiredObjects, so an item
        // already listed there is not handed over a second time.
        if(roarItem == null && preInstantiatedItems!=null)
        {
            foreach(EntityAcquirableObject item in preInstantiatedItems)
            {
                if(Stage.instance.playerAcquiredObjects.Contains(item) == false)
                {
                    item.AgentWillAcquire(Stage.instance.playerAgent, true);
                }
            }
        }
        else if(acquirableObject!=null)
        {
            // Unparenting must come before Destroy(tmpCamera) below. In the consumable path this
            // object is a child of the camera and would otherwise be destroyed along with it.
            acquirableObject.transform.parent = null;
            acquirableObject.GetComponent<EntityAcquirableObject>().hidden = true;
            acquirableObject.GetComponent<EntityAcquirableObject>().name = roarItem.iKey;
            acquirableObject.GetComponent<EntityAcquirableObject>().AgentWillAcquire(Stage.instance.playerAgent, true);
        }
        // Destroying the camera also removes the rotator, scaler and thumbnail objects built under
        // it in the equipment path.
        Destroy(tmpCamera);
        base.Finish ();
    }

    public IEnumerator CutsceneCoroutine()
    {
        Begin(true, true, shouldpause);
        waitingForPlayerInput = true;
        Stage.instance.playerAgent.FacePlayerCameras();

        // Three branches: pre-instantiated objects, a consumable ItemData with its own prefab, and
        // any other ItemData, which is shown through a shared equipment thumbnail.
        if(roarItem == null && preInstantiatedItems!=null)
        {
            // The overlay camera draws into the top 60% of the screen (viewport y 0.4 to 1.0) with
            // depth 999, so it renders after lower-depth cameras. It clears only depth, so the
            // game view stays visible behind the item. Placed at (10000,10000,10000) with a
            // 20-unit far plane, it shows only what lies within 20 units of that point.
            tmpCamera = new GameObject("TempCamera");
            tmpCamera.transform.position = new Vector3(10000,10000,10000);
            tmpCamera.transform.rotation = Quaternion.identity;
            tmpCamera.transform.localScale = Vector3.one;
            Camera theCam = tmpCamera.AddComponent<Camera>();
            theCam.rect = new Rect(0.0f, 0.4f, 1.0f, 0.6f );
            theCam.depth = 999;
            theCam.farClipPlane = 20;
            theCam.fieldOfView = 50;
            theCam.clearFlags = CameraClearFlags.Depth;

            foreach(EntityAcquirableObject item in preInstantiatedItems)
            {
                GameObject obj = item.gameObject;
                GameObject itemModel = item.worldMeshGameObject;
                
                // An item with no GameObject or no world mesh is granted at once, with no
                // presentation.
                if(obj == null || itemModel == null)
                {
                    item.AgentWillAcquire(Stage.instance.playerAgent, true);
                    continue;
                }
                
                obj.transform.localRotation = Quaternion.Euler(0,180,0);
                obj.transform.localScale = Vector3.one;
                // For an item with no parent, this puts it 10 units along +Z from the camera,
                // which faces +Z because its rotation is identity. The 180° yaw turns the item
                // toward the camera.
                obj.transform.localPosition = tmpCamera.transform.position + Vector3.forward*10;
                
                itemModel.transform.localPosition = Vector3.zero;
                // Starts the model at 1/100 scale, so the ScaleTo below grows it a thousandfold,
                // from 0.01 to 10, over one second.
                itemModel.transform.localScale = new Vector3(.01f,.01f,.01f);
                itemModel.transform.localRotation = Quaternion.Euler(20,0,0);
                if(itemModel.animation) 
                    itemModel.animation.Stop();
                
                // 1440° is four whole turns, so after 2.25 s the item ends at the same 180° yaw it
                // started from. ignoretimescale keeps both tweens running while the game is
                // paused.
                iTween.RotateAdd(obj, iTween.Hash("amount", new Vector3(0.0f, 1440.0f, 0.0f), "time", 2.25f, "islocal", true, "ignoretimescale", true, "easetype", iTween.EaseType.easeOutExpo));
                iTween.ScaleTo(itemModel, iTween.Hash("scale", Vector3.one*10, "time", 1, "islocal", true, "ignoretimescale", true, "easetype", iTween.EaseType.easeOutExpo));
                
                // Waits one real-time second, matching the scale-up tween, before playing the
                // sound and showing the alert.
                yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(1.0f));
                AudioManager.OneShot("GotItem");
                ItemData itemData = ItemDatabase.Instance.GetItem(item.iKey);
                waitingForPlayerInput = true;
                
                // Item keys with no database entry are shown with the generic mission-item name
                // and description.
                if(itemData==null)
                {
                    InGameGotItemAlertView.DisplayAlert(Language.Get("MissionItem_Name", "ItemStrings"), Language.Get("MissionItem_Desc", "ItemStrings"), delegate{waitingForPlayerInput = false;});
                }
                else
                {
                    InGameGotItemAlertView.DisplayAlert(itemData.localizedItemName, itemData.localizedItemDescription, delegate{waitingForPlayerInput = false;});
                }

                // Idle spin while the alert is open. It begins only once more than 2 s have passed
                // since the alert appeared. By then the 2.25 s RotateAdd, started 1 s before the
                // alert, is done, so the spin never competes with the tween.
                float startTime = Time.realtimeSinceStartup;
                float dt = 0.0f;
                float lt = 0.0f;
                Vector3 cr = new Vector3(0, 180, 0);
                while(waitingForPlayerInput)
                {
                    // lt stays 0 until the first spinning frame, so that frame gets a dt of 0 and
                    // starts from the y of 180 held in cr. Later frames add 20° per real second; a
                    // 0.05 s frame adds 1°, and Mathf.Repeat wraps the angle into 0–360.
                    if(lt!=0.0f || Time.realtimeSinceStartup-startTime>2.0f)
                    {
                        if(lt==0.0f)
                        {
                            dt = 0.0f;
                        }
                        else
                        {
                            dt = Time.realtimeSinceStartup -lt;
                        }
                        lt = Time.realtimeSinceStartup;
                        cr.y = Mathf.Repeat(cr.y + dt*20.0f, 360); 
                        obj.transform.localRotation = Quaternion.Euler(cr);
                    }
                    yield return new WaitForEndOfFrame();
                }
                
                // Shrinks the model to zero over one second and waits that long before granting
                // the item, so the items are presented one after another.
                iTween.ScaleTo(itemModel, iTween.Hash("scale", Vector3.zero, "time", 1, "islocal", true, "ignoretimescale", true, "easetype", iTween.EaseType.easeOutExpo));
                
                yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(1.0f));
                item.AgentWillAcquire(Stage.instance.playerAgent, true);
            }
        }
        else if(roarItem.isConsumable)
        {
            GameObject obj;

            // Casino coins share one prefab, so its iKey is overwritten with this item's key. Any
            // other consumable is loaded from a prefab path named after its key.
            if (ShopDataManager.isCasinoCoin(roarItem.iKey))
            {
                obj = Entity.Instantiate("ItemAcquirableObjectPrefabs/casinocoin").gameObject;
                obj.GetComponent<EntityAcquirableObject>().iKey = roarItem.iKey;
            }
            else
            {
                obj = Entity.Instantiate("ItemAcquirableObjectPrefabs/" + roarItem.iKey).gameObject;
            }
            
            GameObject itemModel = obj.GetComponent<EntityAcquirableObject>().worldMeshGameObject;
            
            acquirableObject = obj;
            
            
            tmpCamera = new GameObject("TempCamera");
            
            Camera theCam = tmpCamera.AddComponent<Camera>();
            theCam.rect = new Rect(0.0f, 0.4f, 1.0f, 0.6f );
            theCam.depth = 999;
            theCam.farClipPlane = 20;
            theCam.fieldOfView = 50;
            theCam.clearFlags = CameraClearFlags.Depth;
            tmpCamera.transform.rotation = Quaternion.identity;
            tmpCamera.transform.position = new Vector3(10000,10000,10000);
            
            // Unlike the pre-instantiated path, here the object is parented to the camera. Its
            // 10-unit forward local offset therefore keeps it in view wherever the camera sits.
            obj.transform.parent = tmpCamera.transform;
            itemModel.transform.localPosition = Vector3.zero;
            itemModel.transform.localScale = new Vector3(.01f,.01f,.01f);
            itemModel.transform.localRotation = Quaternion.Euler(20,0,0);
            obj.transform.localRotation = Quaternion.Euler(0,180,0);
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = Vector3.forward*10;
            
            if(itemModel.animation) 
                itemModel.animation.Stop();
            
            iTween.RotateAdd(obj, iTween.Hash("amount", new Vector3(0.0f, 1440.0f, 0.0f), "time", 2.25f, "islocal", true, "ignoretimescale", true, "easetype", iTween.EaseType.easeOutExpo));
            iTween.ScaleTo(itemModel, iTween.Hash("scale", Vector3.one*10, "time", 1, "islocal", true, "ignoretimescale", true, "easetype", iTween.EaseType.easeOutExpo));

            yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(1.0f));
            AudioManager.OneShot("GotItem");
            InGameGotItemAlertView.DisplayAlert(roarItem.localizedItemName, roarItem.localizedItemDescription, delegate{waitingForPlayerInput = false;});
            while(waitingForPlayerInput)
            {
                yield return new WaitForEndOfFrame();
            }
            
            iTween.ScaleTo(itemModel, iTween.Hash("scale", Vector3.zero, "time", 1, "islocal", true, "ignoretimescale", true, "easetype", iTween.EaseType.easeOutExpo));
            
            yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(1.0f));
        }
        else
        {
            // The acquirable object stays hidden and only carries the key for Finish to grant.
            // What appears on screen is a separate thumbnail instance, filled in by
            // ClothesThumbnailDisplay.ShowThumbnail.
            acquirableObject = Entity.Instantiate("ItemAcquirableObjectPrefabs/specialItemEquipment").gameObject;
            acquirableObject.GetComponent<EntityAcquirableObject>().hidden = true;
            acquirableObject.GetComponent<EntityAcquirableObject>().iKey = roarItem.iKey;
            
            // The chain runs camera, rotator, scaler, thumbnail, so the rotation and scale tweens
            // act on separate nodes. This keeps the spin and the grow/shrink from overwriting each
            // other's transform.
            GameObject itemRotator = new GameObject("ItemRotator");
            GameObject itemScaler = new GameObject("ItemScaler");
            GameObject obj = Instantiate(Resources.Load<GameObject>("ItemThumbnail/specialItemEquipment"), Vector3.zero, Quaternion.identity) as GameObject;
            obj.GetComponent<ClothesThumbnailDisplay>().ShowThumbnail(roarItem);

            tmpCamera = new GameObject("TempCamera");
            
            Camera theCam = tmpCamera.AddComponent<Camera>();
            theCam.rect = new Rect(0.0f, 0.4f, 1.0f, 0.6f );
            theCam.depth = 999;
            theCam.farClipPlane = 20;
            theCam.fieldOfView = 50;
            theCam.clearFlags = CameraClearFlags.Depth;
            tmpCamera.transform.rotation = Quaternion.identity;
            
            itemRotator.transform.parent = tmpCamera.transform;
            itemScaler.transform.parent = itemRotator.transform;
            obj.transform.parent = itemScaler.transform;
            
            itemRotator.transform.localRotation = Quaternion.Euler(0,180,0);
            itemRotator.transform.localScale = Vector3.one;
            itemRotator.transform.localPosition = Vector3.forward*10;

            itemScaler.transform.localRotation = Quaternion.identity;
            itemScaler.transform.localScale = Vector3.one;
            itemScaler.transform.localPosition = Vector3.zero;
            
            // Set after the hierarchy is built; the children keep their local offsets and move
            // with the camera.
            tmpCamera.transform.position = new Vector3(-10000,-10000,10000);
            
            iTween.RotateAdd(itemRotator, iTween.Hash("amount", new Vector3(0.0f, 1440.0f, 0.0f), "time", 2.25f, "islocal", true, "ignoretimescale", true, "easetype", iTween.EaseType.easeOutExpo));
            
            itemScaler.transform.localScale = new Vector3(.01f,.01f,.01f);
            iTween.ScaleTo(itemScaler, iTween.Hash("scale", Vector3.one*10, "time", 1, "islocal", true, "ignoretimescale", true, "easetype", iTween.EaseType.easeOutExpo));
            
            yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(1.0f));
            AudioManager.OneShot("GotItem");
            InGameGotItemAlertView.DisplayAlert(roarItem.localizedItemName, roarItem.localizedItemDescription, delegate{waitingForPlayerInput = false;});
            while(waitingForPlayerInput)
            {
                yield return new WaitForEndOfFrame();
            }
            
            iTween.ScaleTo(itemScaler, iTween.Hash("scale", Vector3.zero, "time", 1, "islocal", true, "ignoretimescale", true, "easetype", iTween.EaseType.easeOutExpo));
            
            yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(1.0f));
        }

        // Every branch reaches this single Finish call at the end.
        Finish();
    }

}
