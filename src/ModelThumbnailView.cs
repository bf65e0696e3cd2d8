/*
 * Shows a character model thumbnail in the UI in one of two ways. In Camera mode a viewport camera
 * is fitted every frame over this widget's rectangle; in Texture mode the model is rendered into a
 * RenderTexture shown on an NGUI UITexture or a plain plane. Create instantiates the
 * ModelThumbnail prefab under this object, cancels inherited scaling and starts the model load.
 * Camera-mode wiring happens at once, while Texture-mode setup waits for the load callback.
 * LateUpdate keeps the camera rectangle in step and plays a motion now and then while no item is
 * held. SetEatAnim attaches an item, triggers its animation and starts a coroutine that later
 * removes the item and shows a short-lived heart effect; Destroy frees the render texture and the
 * thumbnail.
 */
using UnityEngine;
using System;
using System.Collections;

public class ModelThumbnailView : MonoBehaviour
{
    private enum RenderType
    {
        Camera,
        Texture,
    }

    [SerializeField]
    private RenderType m_RenderType;

    [SerializeField]
    private UnityEngine.Camera m_UiCamera;

    /// <summary>
    /// Used as the viewport depth in Camera mode and, cast to int, as the UITexture depth.
    /// </summary>
    [SerializeField]
    private float m_Depth;

    /// <summary>
    /// Width and height in parent-local units; they set the viewport rectangle, and in Texture mode
    /// also the RenderTexture and widget size.
    /// </summary>
    [SerializeField]
    private Vector2 m_Size = new Vector2(70, 70);

    [SerializeField]
    private bool m_UseMotion = true;

    [SerializeField]
    private float m_MotionSpan = 7.0f;

    [SerializeField]
    private ModelThumbnail m_ModelThumbnailPrefab;
    private ModelThumbnail m_ModelThumbnail;

    [SerializeField]
    private bool m_isNGUI = true;

    /// <summary>
    /// Seconds left until the next idle motion.
    /// </summary>
    private float m_RemainTime;

    private Vector3 m_TopLeft;
    private Vector3 m_BottomRight;

    /// <summary>
    /// Non-null while an item is held; the idle-motion countdown is paused meanwhile.
    /// </summary>
    private GameObject m_itemObj;

    /// <summary>
    /// Kept so a new eat sequence can stop the one still running.
    /// </summary>
    private IEnumerator m_eatAnimEnumrator;
    private GameObject m_happy = null;

    public UnityEngine.Camera UiCamera
    {
        get { return m_UiCamera; }
    }

    void Start()
    {
        m_RemainTime = m_MotionSpan;
    }

    void LateUpdate()
    {
        switch (m_RenderType)
        {
            // Texture mode needs no per-frame positioning.
            case RenderType.Camera:
                {
                    UpdatePosition();
                }
                break;
        }

        if (m_UseMotion && m_ModelThumbnail != null)
        {
            var anim = m_ModelThumbnail.ThumbnailAnimator;
            if (anim != null)
            {
                // With the default span of 7, the motion plays about every 7 s, counting only time
                // when no item is held.
                if (m_itemObj == null)
                {
                    m_RemainTime -= Time.deltaTime;

                    if (m_RemainTime <= 0.0f)
                    {
                        anim.PlayMotion(ThumbnailCharaAnimator.MotionType.Nayamu);
                        m_RemainTime = m_MotionSpan;
                    }
                }
            }
        }
    }

    public void SetUiCamera(UnityEngine.Camera camera)
    {
        m_UiCamera = camera;
    }

    public void UpdatePosition()
    {
        // Does nothing until Create has made the thumbnail.
        if (m_ModelThumbnail != null)
        {
            CalcViewPort();

            // NGUIレイヤーに合うようにviewPortカメラのサイズを調整
            m_ModelThumbnail.UiViewPort.SetViewPortPosition(m_TopLeft, m_BottomRight);
        }
    }

    public void Create(int charaModelId = 1, Action onComplete = null)
    {
        m_ModelThumbnail = Util.GetInstantiateObject<ModelThumbnail>(m_ModelThumbnailPrefab, null);
        var thumbnailTransform = m_ModelThumbnail.transform;
        thumbnailTransform.Initialize(this.transform);
        Vector3 localScale = thumbnailTransform.localScale;
        Vector3 lossyScale = thumbnailTransform.lossyScale;
        // Dividing local scale by lossy scale gives a world scale of 1. For example, if parents
        // scale by 0.0025, the local scale becomes 400.
        thumbnailTransform.localScale = new Vector3(localScale.x / lossyScale.x, localScale.y / lossyScale.y, localScale.z / lossyScale.z);

        m_ModelThumbnail.LoadCharaModel(charaModelId, () =>
        {
            var camera = m_ModelThumbnail.UiViewPort.camera;
            switch (m_RenderType)
            {
                case RenderType.Camera:
                    {
                    }
                    break;

                case RenderType.Texture:
                    {
                        m_ModelThumbnail.UiCharaView.Model.SetShader("Custom/AlbedoColorMaskRGBA");

                        m_ModelThumbnail.UiViewPort.SetDepth(-20);

                        camera.clearFlags = CameraClearFlags.SolidColor;
                        // A transparent white clear colour lets only the model show through the
                        // texture.
                        camera.backgroundColor = new Color32(255, 255, 255, 0);
                        // The size is truncated to whole pixels, with a 24-bit depth buffer.
                        camera.targetTexture = new RenderTexture((int)m_Size.x, (int)m_Size.y, 24);

                        if (m_isNGUI == false)
                        {
                            // NGUIを使わない場合はPlaneで描画する
                            var plane = base.gameObject.GetOrAddComponent<SimplePlane>();
                            plane.width = m_Size.x;
                            plane.height = m_Size.y;

                            Material mat = plane.renderer.material;
                            mat.mainTexture = camera.targetTexture;
                            mat.shader = Shader.Find("Custom/Transparent/Albedo");
                            mat.SetColor("_Color", new Color(1f, 1f, 1f, 1f));
                        }
                        else
                        {
                            var texture = base.gameObject.GetOrAddComponent<UITexture>();
                            texture.depth = (int)m_Depth;
                            texture.width = (int)m_Size.x;
                            texture.height = (int)m_Size.y;
                            texture.mainTexture = camera.targetTexture;
                            texture.color = new Color(1f, 1f, 1f, 1f);
                        }
                        // Renders straight away so the texture has the model as soon as the
                        // callback ends.
                        camera.Render();
                    }
                    break;
            }

            // Runs after the render-mode setup, so callers can use the finished thumbnail.
            if (onComplete != null)
            {
                onComplete();
            }
        });

        // Runs right after the load starts, without waiting for it to finish.
        switch (m_RenderType)
        {
            case RenderType.Camera:
                {
                    UpdatePosition();
                    m_ModelThumbnail.UiViewPort.SetDepth(m_Depth);
                    m_ModelThumbnail.UiViewPort.SetDestCamera(m_UiCamera);
                }
                break;
        }
    }

    /// <summary>
    /// カメラ表示モデルの再作成
    /// </summary>
    /// <param name="charaModelId"></param>
    public void ReCreate(int charaModelId = 2030102, Action onComplete = null)
    {
        // Destroy first, so the old render texture and thumbnail are freed before new ones are
        // made.
        this.Destroy();
        this.Create(charaModelId, onComplete);
    }

    public void Destroy()
    {
        if (m_ModelThumbnail != null)
        {
            var targetTexture = m_ModelThumbnail.UiViewPort.camera.targetTexture;
            if (targetTexture != null)
            {
                // The RenderTexture was made with new in Create, and destroying the GameObject
                // does not free it, so it is destroyed here.
                UnityEngine.Object.Destroy(targetTexture);
            }
            m_ModelThumbnail.UiViewPort.camera.targetTexture = null;
            UnityEngine.Object.Destroy(m_ModelThumbnail.gameObject);
            m_ModelThumbnail = null;
        }
    }

    private void CalcViewPort()
    {
        // NGUIで使用する左上の座標を求める
        Vector3 localPosition = this.transform.localPosition;
        // Position (100, 50) with size 70×70 gives top-left (65, 85) and bottom-right (135, 15) in
        // parent space, which are then turned into world points; this needs a parent.
        Vector3 localLeftTop = new Vector3(localPosition.x - m_Size.x / 2f, localPosition.y + m_Size.y / 2f, 0);
        m_TopLeft = base.transform.parent.TransformPoint(localLeftTop);

        // NGUIで使用する右下の座標を求める
        Vector3 localRightBottom = new Vector3(localPosition.x + m_Size.x / 2f, localPosition.y - m_Size.y / 2f, 0);
        m_BottomRight = base.transform.parent.TransformPoint(localRightBottom);
    }

    /// <summary>
    /// 食べるアニメーション後の演出
    /// </summary>
    /// <param name="happyPos"></param>
    /// <param name="happryTargetPanel"></param>
    /// <returns></returns>
    private IEnumerator eatAnim(Vector3 happyPos, UIPanel happryTargetPanel, Transform happyParent)
    {
        yield return new WaitForSeconds(7.1f);

        DeleteItem();

        //ハートを付ける
        m_RemainTime = 0;
        Util.GetResourceGameObject(ref m_happy, "Prefabs/Effect/Resort/Happy", happyParent);
        m_happy.AddComponent<SyncNGUIDepthHelper>().SetTarget(happryTargetPanel, 0, false);                                //NGUIのデプトを合わせる
        m_happy.transform.position = happyPos;
        var localPos = m_happy.transform.localPosition;
        localPos.z = 0f;
        // Placed at the world position, then local z is set to 0 so the effect sits in its
        // parent's plane.
        m_happy.transform.localPosition = localPos;

        yield return new WaitForSeconds(2.5f);

        UnityEngine.Object.Destroy(m_happy);
        m_happy = null;
    }

    public void SetEatAnim(CharaItemData itemData, Vector3 happyPos, UIPanel happryTargetPanel, Transform happyParent)
    {
        // An inactive object can't start coroutines, so the call is dropped.
        if (gameObject.GetActive() == false) return;

        // カメラ用モデルの場合
        if (m_ModelThumbnail != null && m_itemObj == null)
        {
            //アイテムの作成
            var model = m_ModelThumbnail.UiCharaView.Model;
            // CreateItem fills m_itemObj through ref; if it stays null, the next line gives up.
            Singleton<CharaItemManager>.I.CreateItem(ref m_itemObj, model, itemData, false);
            if (m_itemObj == null) return;

            var itemRenderer = m_itemObj.GetComponent<Renderer>();
            // Falls back to the first child's renderer when the item root has none.
            if (itemRenderer == null) itemRenderer = m_itemObj.transform.GetChild(0).gameObject.GetComponent<Renderer>();                                             //GeneModelの処理分裂
            itemRenderer.material.shader = Shader.Find("Custom/AlbedoColorMaskRGBA");

            //アイテム用のアニメーションを再生
            m_ModelThumbnail.UiCharaView.SetTrigger(itemData.m_nextAnimName);
            // Stops an earlier sequence so only one coroutine times the item removal and heart
            // effect.
            if (m_eatAnimEnumrator != null)
            {
                StopCoroutine(m_eatAnimEnumrator);
                m_eatAnimEnumrator = null;
            }
            m_eatAnimEnumrator = eatAnim(happyPos, happryTargetPanel, happyParent);
            StartCoroutine(m_eatAnimEnumrator);
        }
    }

    //アイテムの削除
    public void DeleteItem()
    {
        if (m_itemObj != null)
        {
            // Clearing the reference also restarts the idle-motion countdown in LateUpdate.
            UnityEngine.Object.Destroy(m_itemObj);
            m_itemObj = null;
        }
    }
}
