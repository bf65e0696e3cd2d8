/*
 * Builds descriptions of hand-held and equipped character items and attaches their models to a
 * character's skeleton. GetResortCharaItemData, GetBeachItemData and GetBagItemData each produce a
 * CharaItemData holding a prefab name ("itm_" plus a five-digit item id plus "Prefab"), walk and
 * tap animation names and a joint name. CreateItem then finds a transform whose name contains that
 * joint, instantiates the prefab from the already-loaded CharaItemModels__ItemV2 bundle under it,
 * and assigns the matching animator controller. CreateCharaItem works per character resource
 * instead. It clears the view's m_charaItems, then for each server item chains asynchronous loads
 * of the model, its animator controller and the character texture. Only after that chain completes
 * does it set the object's active state and call the caller's callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharaItemManager : Singleton<CharaItemManager>
{
    /// <summary>
    /// Scratch targets for the ref outputs of the short CreateItem overload, so callers that don't
    /// need the animation names can still satisfy the long overload's ref parameters; each
    /// successful call overwrites them.
    /// </summary>
    private string m_tmpNextAnimName;
    private string m_tmpWalkAnimName;
    private bool m_tmpActionAfterDelete;

	private void Start()
	{
        
    }

    private void Update()
    {
    }

    /// <summary>
    /// The text between the first and second underscore must parse as an integer, e.g. "chara_12_a"
    /// gives item id 12; a name with no underscore, or with a non-numeric second part, throws.
    /// </summary>
    public CharaItemData GetResortCharaItemData(string prefabName)
    {
        string[] split = prefabName.Split('_');
        int itemId = int.Parse(split[1]);

        CharaItemData addData = new CharaItemData();

        // The first entry whose itemId matches wins; later duplicates in resortCharaItems are
        // ignored.
        foreach (var item in ServerDataManager.I.resortCharaItems)
        {
            if (item.itemId == itemId)
            {
                // Rebuilds the prefab name from the id, e.g. item 12 becomes "itm_00012Prefab";
                // ids above 99999 keep all their digits.
                addData.m_prefabName = "itm_" + item.itemId.ToString("00000") + "Prefab";
                addData.m_animName = item.walkAnimName;
                addData.m_nextAnimName = item.tapAnimName;
                addData.m_jointName = item.jointName;
                addData.m_actionAfterDelete = item.actionAfterDelete;

                return addData;
            }
        }
            
        // With no match the result is still a non-null object, but its null prefab name makes
        // CreateItem attach nothing.
        addData.m_prefabName = null;
        addData.m_animName = null;
        addData.m_nextAnimName = null;
        addData.m_jointName = null;
        addData.m_actionAfterDelete = false;

        return addData;
    }

    /// <summary>
    /// Picks one of the items Util returns for this building and great flag, uniformly at random.
    /// </summary>
    public CharaItemData GetResortCharaItemData(int buildingId, bool great)
    {
        CharaItemData addData = new CharaItemData();

        List<ResortCharaItem> items = Util.GetResortCharaItem(buildingId, great);

        if (items.Count > 0)
        {
            // The int overload of Random.Range excludes the upper bound, so rand lies in
            // 0..Count-1.
            int rand = UnityEngine.Random.Range(0, items.Count);

            addData.m_prefabName = "itm_" + items[rand].itemId.ToString("00000") + "Prefab";
            addData.m_animName = items[rand].walkAnimName;
            addData.m_nextAnimName = items[rand].tapAnimName;
            addData.m_jointName = items[rand].jointName;
            addData.m_actionAfterDelete = items[rand].actionAfterDelete;

            return addData;
        }

        // An empty candidate list gives the same null-prefab result as a failed lookup, which
        // CreateItem ignores.
        addData.m_prefabName = null;
        addData.m_animName = null;
        addData.m_nextAnimName = null;
        addData.m_jointName = null;
        addData.m_actionAfterDelete = false;

        return addData;
    }

    /// <summary>
    /// Returns an item only half the time: the int Random.Range(0, 2) yields 0 or 1, and only 1
    /// picks a beach item; otherwise the result is null, which CreateItem also ignores.
    /// </summary>
    public CharaItemData GetBeachItemData()
    {
        int rand = UnityEngine.Random.Range(0, 2);

        if (rand == 1)
        {
            List<CharaItem> items = ServerDataManager.I.GetBeachCharaItems();
            rand = UnityEngine.Random.Range(0, items.Count);

            CharaItemData addData = new CharaItemData();

            addData.m_prefabName = "itm_" + items[rand].itemId.ToString("00000") + "Prefab";
            // Beach items always use the fixed ring animations on the left-hand joint, whatever
            // the server entry says.
            addData.m_animName = "RingWalk2";
            addData.m_nextAnimName = "RingTap2";
            addData.m_jointName = "cmn_anim:cmn_rig:Hand_L";
            addData.m_actionAfterDelete = false;

            return addData;
        }

        return null;
    }

    /// <summary>
    /// Builds bag data for a given id without any server lookup, e.g. id 7 gives "itm_00007Prefab"
    /// with the bag animations on the left hand.
    /// </summary>
    public CharaItemData GetBagItemData(int itemId)
    {
        CharaItemData addData = new CharaItemData();

        addData.m_prefabName = "itm_" + itemId.ToString("00000") + "Prefab";
        addData.m_animName = "BagWalk";
        addData.m_nextAnimName = "BagTap";
        addData.m_jointName = "cmn_anim:cmn_rig:Hand_L";
        addData.m_actionAfterDelete = false;

        return addData;
    }

    /// <summary>
    /// アセットバンドルがロードされているか
    /// </summary>
    public bool IsAssetBundleLoaded()
    {
        // CreateItem and CreateItemOnly take their assets from this bundle without loading it, and
        // return without effect when the asset is absent, so this check tells whether they can
        // work yet.
        return AssetBundleManager.I.IsLoaded(AssetBundleLabel.CharaItemModels__ItemV2);
    }

    /// <summary>
    /// Short form for callers that ignore the animation names; the results land in the scratch
    /// fields.
    /// </summary>
    public void CreateItem(ref GameObject itemObj, CharaModelView charaModelView, CharaItemData itemData, bool action = false)
    {
        CreateItem(ref itemObj, charaModelView, itemData, ref m_tmpNextAnimName, ref m_tmpWalkAnimName, ref m_tmpActionAfterDelete, action);
    }

    /// <summary>
    /// Nothing is loaded here; the prefab must already be in the CharaItemModels__ItemV2 bundle.
    /// The ref outputs are written only after the model is instantiated, so on any early return
    /// they keep their previous values.
    /// </summary>
    public void CreateItem(ref GameObject itemObj, CharaModelView charaModelView, CharaItemData itemData, ref string nextAnimName, ref string walkAnimName, ref bool actionAfterDelete, bool action = false)
    {
        if (itemData != null && itemData.m_prefabName != null)
        {
            Transform targetChild = null;

            // Searches under the animator object when there is one, otherwise the whole view,
            // inactive children included. The first transform whose name contains the joint name
            // is used, so a short joint name can match a longer name that comes earlier in the
            // hierarchy.
            Transform[] children = (charaModelView.animatorAbstract != null) ? charaModelView.animatorAbstract.transform.GetComponentsInChildren<Transform>(true) : charaModelView.transform.GetComponentsInChildren<Transform>(true);
            foreach (var child in children)
            {
                if (child.name.Contains(itemData.m_jointName))
                {
                    targetChild = child;
                    break;
                }
            }

            if (targetChild != null)
            {
                // With action set, the "_action01" variant is preferred and the plain prefab is
                // the fallback; if neither is loaded, no object is created.
                var suffix = (action == true) ? "_action01" : string.Empty;
                var nextSuffix = string.Empty;
                if (AssetBundleManager.I.IsLoaded<GameObject>(AssetBundleLabel.CharaItemModels__ItemV2.ToString(), itemData.m_prefabName + suffix))
                {
                    nextSuffix = suffix;
                }
                else
                {
                    suffix = string.Empty;
                    if (AssetBundleManager.I.IsLoaded<GameObject>(AssetBundleLabel.CharaItemModels__ItemV2.ToString(), itemData.m_prefabName))
                    {
                        nextSuffix = string.Empty;
                    }
                    else
                    {
                        return;
                    }
                }

                var prefab = AssetBundleManager.I.Get<GameObject>(AssetBundleLabel.CharaItemModels__ItemV2, itemData.m_prefabName + nextSuffix);
                if (prefab == null)
                {
                    return;
                }
                // Util receives itemObj by ref, and the code below works on the itemObj it leaves;
                // the local transform is then reset so the item sits exactly at the joint's
                // origin.
                Util.InstantiateGameObject(ref itemObj, prefab, targetChild.transform, Vector3.zero, false);
                Util.RefreshShader(itemObj);
                itemObj.transform.localPosition = Vector3.zero;
                itemObj.transform.localEulerAngles = Vector3.zero;
                itemObj.transform.localScale = Vector3.one;
                nextAnimName = itemData.m_nextAnimName;
                walkAnimName = itemData.m_animName;
                actionAfterDelete = itemData.m_actionAfterDelete;

                // Recomputed because the prefab fallback above may have cleared suffix; the
                // controller gets its own action-first, plain-second lookup, independent of which
                // prefab variant was chosen.
                suffix = (action == true) ? "_action01" : string.Empty;

                var nextSuffix2 = string.Empty;
                if (AssetBundleManager.I.IsLoaded<RuntimeAnimatorController>(AssetBundleLabel.CharaItemModels__ItemV2.ToString(), itemData.m_prefabName + suffix))
                {
                    nextSuffix2 = suffix;
                }
                else if (AssetBundleManager.I.IsLoaded<RuntimeAnimatorController>(AssetBundleLabel.CharaItemModels__ItemV2.ToString(), itemData.m_prefabName))
                {
                    nextSuffix2 = string.Empty;
                }
                else
                {
                    // Without a controller the item stays attached but gets no controller from
                    // this call.
                    return;
                }
                
                var prefab2 = AssetBundleManager.I.Get<RuntimeAnimatorController>(AssetBundleLabel.CharaItemModels__ItemV2, itemData.m_prefabName + nextSuffix2);
                if (prefab2 == null)
                {
                    return;
                }

                // Prefabs without an Animator keep the model but receive no controller.
                var animator = itemObj.GetComponent<Animator>();

                if (animator != null)
                {
                    animator.runtimeAnimatorController = prefab2;
                }
            }
        }
    }

    /// <summary>
    /// Places a loaded item prefab under any parent with explicit local position, rotation and
    /// scale, then passes the new object to the optional callback. An empty name or a
    /// not-yet-loaded asset skips everything, the callback included.
    /// </summary>
    public void CreateItemOnly(ref GameObject itemObj, string prefabName, Transform parent, Vector3 pos, Vector3 angle, Vector3 scale, Action<GameObject> action = null)
    {
        if (!string.IsNullOrEmpty(prefabName) && AssetBundleManager.I.IsLoaded<GameObject>(AssetBundleLabel.CharaItemModels__ItemV2.ToString(), prefabName))
        {
            var prefab = AssetBundleManager.I.Get<GameObject>(AssetBundleLabel.CharaItemModels__ItemV2, prefabName);
            if (prefab == null)
            {
                return;
            }

            Util.InstantiateGameObject(ref itemObj, prefab, parent, Vector3.zero, false);
            Util.RefreshShader(itemObj);
            itemObj.transform.localPosition = pos;
            itemObj.transform.localEulerAngles = angle;
            itemObj.transform.localScale = scale;

            if (action != null)
            {
                action(itemObj);
            }
        }
    }

    /// <summary>
    /// Starts the asynchronous model load for one equipment slot. The bundle is CharaItemModels__
    /// plus the resource id, and the prefab is "itm_ch" plus the unpadded item id plus "Prefab"
    /// plus the slot suffix. For example, resource 30, item 5 and slot 2 give bundle
    /// "CharaItemModels__30" and prefab "itm_ch5Prefab2".
    /// </summary>
    private void loadItem(CharaItem item, string addNo, int key, CharaModelView charaModelView, int charaResourceId, bool action, Action actionFunc, bool setActive)
    {
        var bundleName = PartialAssetBundleLabel.CharaItemModels__.ToString() + charaResourceId.ToString();
        var prefabName = "itm_ch" + item.itemId.ToString() + "Prefab" + addNo;
        var jointName = item.jointName;

        // 対象の関節以下を取得
        Transform targetChild = null;
        Transform[] children = (charaModelView.animatorAbstract != null) ? charaModelView.animatorAbstract.transform.GetComponentsInChildren<Transform>(true) : charaModelView.transform.GetComponentsInChildren<Transform>(true);
        foreach (var child in children)
        {
            if (child.name.Contains(jointName))
            {
                targetChild = child;
                break;
            }
        }

        // The texture id comes from the character's model file and is carried through the chain to
        // the final texture load.
        var modelFile = new CharaModelFileParser(charaResourceId);
        var textureId = modelFile != null ? modelFile.textureId.ToString() : null;

        // If the joint isn't found, no load starts, so actionFunc is never called for this slot.
        if (targetChild != null)
        {
            // アクション用アイテム対応
            var addAction = action ? "_action01" : string.Empty;
            // The action variant is requested first; the error callback retries with the plain
            // prefab name.
            ResourceManager.I.InstantiateGameObjectAsync(bundleName, prefabName + addAction,
                (instantiatedObject) =>
                {
                    // A slot still filled by an earlier, overlapping round is replaced and that
                    // round's object destroyed.
                    setCharaItem(charaModelView, key, instantiatedObject);
                    // Kept hidden until the controller and texture stages finish, since the last
                    // stage sets the final active state.
                    instantiatedObject.SetActive(false);

                    charaItemAnimationLoad(instantiatedObject, charaResourceId, item, textureId, addAction, actionFunc, setActive);
                },
                (errorCode) =>
                {
                    charaItemNormalLoadToSpecialLoadError(
                        charaResourceId, bundleName, prefabName, charaModelView, 
                        item, textureId, targetChild, actionFunc, setActive, key);
                },
                targetChild.transform, Vector3.zero, false, PosType.TAIL, true);
        }
    }

    /// <summary>
    /// Destroys every item currently attached to the view, then requests each server item of this
    /// character resource. Loads finish asynchronously and in any order, and actionFunc runs once
    /// per item whose chain completes, not once overall.
    /// </summary>
    public void CreateCharaItem(CharaModelView charaModelView, int charaResourceId, bool action = false, Action actionFunc = null, bool setActive = true, bool loseCheck = false)
    {
        // 全ての装備データを削除
        foreach (KeyValuePair<int, GameObject> kvp in charaModelView.m_charaItems)
        {
            if (kvp.Value != null)
            {
                UnityEngine.Object.Destroy(kvp.Value);
            }
        }
        // Emptied before the new requests so each slot is filled by the loads started below; a
        // late object from an earlier round is still handled by setCharaItem's replacement.
        charaModelView.m_charaItems.Clear();

        var items = ServerDataManager.I.GetCharaItem(charaResourceId);

        // 防具や武器などを読み込む
        foreach (KeyValuePair<int, CharaItem> kvp in items)
        {
            // Keys 0 and 1 use the plain prefab name; higher keys append the key itself, e.g. key
            // 3 gives "itm_ch5Prefab3".
            var addNo = (kvp.Key <= 1) ? string.Empty : kvp.Key.ToString();

            var item = kvp.Value;

            if (item != null)
            {
                var actuallySetActive = setActive;

                // With loseCheck, items flagged loseItem are shown even when the caller asked for
                // hidden items.
                if (actuallySetActive == false && loseCheck == true && item.loseItem)
                {
                    actuallySetActive = true;
                }

                // 防具・武器などを読み込む
                loadItem(item, addNo, kvp.Key, charaModelView, charaResourceId, action, actionFunc, actuallySetActive);
            }
        }
    }

    /// <summary>
    /// Keeps one live object per slot key: a different object already in the slot is destroyed
    /// before the new one is stored, and storing the same object again destroys nothing.
    /// </summary>
    private static void setCharaItem(CharaModelView charaModelView, int key, GameObject instantiatedObject)
    {
        GameObject previous;
        if (charaModelView.m_charaItems.TryGetValue(key, out previous) && previous != null && previous != instantiatedObject)
        {
            UnityEngine.Object.Destroy(previous);
        }
        charaModelView.m_charaItems[key] = instantiatedObject;
    }

    /// <summary>
    /// Fallback after the first model request failed: retries the plain prefab name and passes an
    /// empty action suffix, so the controller lookup also uses the plain name. A second failure is
    /// ignored, and nothing is stored for the slot.
    /// </summary>
    private void charaItemNormalLoadToSpecialLoadError(
        int charaResourceId, string bundleName, string prefabName, 
        CharaModelView charaModelView, CharaItem item, string textureId, Transform targetChild, Action actionFunc, bool setActive, int key)
    {
        ResourceManager.I.InstantiateGameObjectAsync(bundleName, prefabName,
            (instantiatedObject) =>
            {
                setCharaItem(charaModelView, key, instantiatedObject);
                instantiatedObject.SetActive(false);

                charaItemAnimationLoad(instantiatedObject, charaResourceId, item, textureId, string.Empty, actionFunc, setActive);
            },
            (errorCode) =>
            {
            },
            targetChild.transform, Vector3.zero, false, PosType.TAIL, true);
    }

    /// <summary>
    /// Loads the controller "itm_ch" plus item id plus action suffix from the same per-resource
    /// bundle; success and failure both continue to the texture stage, so a missing controller
    /// never keeps the item from appearing.
    /// </summary>
    private void charaItemAnimationLoad(
        GameObject instantiatedObject, int charaResourceId, CharaItem item, string textureId, string addAction, 
        Action actionFunc, bool setActive)
    {
        // anim
        var animBundleName = PartialAssetBundleLabel.CharaItemModels__.ToString() + charaResourceId.ToString();
        var animAssetName = "itm_ch" + item.itemId.ToString() + addAction;
        ResourceManager.I.LoadAsync<RuntimeAnimatorController>(animBundleName, animAssetName,
            (animObj) =>
            {
                // The object may have been destroyed by a later round before this callback runs,
                // hence the Unity null check.
                var animator = instantiatedObject != null ? instantiatedObject.GetComponent<Animator>() : null;
                if (animator != null)
                {
                    animator.runtimeAnimatorController = animObj;
                }

                charaItemTextureLoad(instantiatedObject, textureId, actionFunc, setActive);
            },
            (errorCode) =>
            {
                charaItemTextureLoad(instantiatedObject, textureId, actionFunc, setActive);
            }, null, false, PosType.TAIL, true);
    }

    /// <summary>
    /// Loads the texture from CharaTextures__ plus the texture id, where the asset is named by the
    /// id itself. Only on success are materials set, the transform reset, the active state applied
    /// and actionFunc called, so a failed texture load leaves the item hidden.
    /// </summary>
    private void charaItemTextureLoad(
        GameObject instantiatedObject, string textureId, 
        Action actionFunc,
        bool setActive)
    {
        // texture
        var texBundleName = PartialAssetBundleLabel.CharaTextures__.ToString() + textureId.ToString();
        var texAssetName = textureId.ToString();
        ResourceManager.I.LoadAsync<Texture>(texBundleName, texAssetName,
            (assetObject) =>
            {
                // Unity's overloaded == reports a destroyed manager as null, so the callback stops
                // if the manager was destroyed while loading.
                if (this == null)
                {
                    return;
                }

                // InitMaterials returns on a destroyed object by itself, which is why it runs
                // before the null check below.
                InitMaterials(instantiatedObject, assetObject);
                if (instantiatedObject != null)
                {
                    instantiatedObject.transform.localPosition = Vector3.zero;
                    instantiatedObject.transform.localScale = Vector3.one;
                    instantiatedObject.transform.localEulerAngles = Vector3.zero;
                    instantiatedObject.gameObject.SetActive(setActive);
                }

                if (actionFunc != null)
                {
                    actionFunc();
                }
            },
            (errorCode) =>
            {
            }, null, false, PosType.TAIL, true);
    }

    /// <summary>
    /// マテリアルを初期化する
    /// </summary>
    public void InitMaterials(GameObject instantiatedObject, Texture texture)
    {
        if (instantiatedObject == null)
        {
            return;
        }

        // Every renderer, inactive ones included, gets its own copy of its material switched to
        // the MaterialManager albedo shader; the loaded texture is used only where the material
        // has no main texture.
        var renderers = instantiatedObject.transform.GetComponentsInChildren<Renderer>(true);
        foreach (var renderer in renderers)
        {
            // 再生成
            if (renderer.sharedMaterial)
            {
                if (renderer.sharedMaterial.shader != null)
                {
                    // Shaderが切り替わっていることがあるので元に戻す
                    renderer.sharedMaterial.shader = Shader.Find(renderer.sharedMaterial.shader.name);
                }

                // Copying before changing the shader keeps the edit off the shared material asset,
                // which other renderers may also use.
                Material dummyMaterial = new Material(renderer.sharedMaterial);
                dummyMaterial.shader = Singleton<MaterialManager>.I.albedoShader;
                if (dummyMaterial.mainTexture == null)
                {
                    dummyMaterial.mainTexture = texture;
                }
                renderer.sharedMaterial = dummyMaterial;
            }
        }
    }
}
