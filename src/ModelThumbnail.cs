/*
 * Loads a character model under a parent transform for viewport-camera display, then frames it.
 * LoadCharaModel ignores invalid ids and creates the view. In its asynchronous completion it fits
 * a thumbnail animator with root motion off, lowers the model parent by half the model height,
 * resets the view's local transform, calls the caller's callback, and finally aims the camera at a
 * point above the head joint. ThumbnailAnimator returns null until the view, model and animator
 * all exist.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(CasinoUIViewPort))]
public class ModelThumbnail : MonoBehaviour
{
    [SerializeField] CasinoUIViewPort m_UiViewPort;
    [SerializeField] Transform m_ModelParent;

    [SerializeField]
    private Camera m_camera;

    UICharaView m_UiCharaView;

    public CasinoUIViewPort UiViewPort { get { return m_UiViewPort; } }
    public UICharaView UiCharaView { get { return m_UiCharaView; } }
    public ThumbnailCharaAnimator ThumbnailAnimator
    {
        get
        {
            bool isInvalid =
                (this.UiCharaView == null) || 
                (this.UiCharaView.Model == null) || 
                (this.UiCharaView.Model.animatorAbstract == null);
            // The `as` cast also gives null when the animator is of another type.
            return isInvalid ? null : this.UiCharaView.Model.animatorAbstract as ThumbnailCharaAnimator;
        }
    }

    public void LoadCharaModel(int charaModelId, Action onFinished = null)
    {
        if (!CharaModelView.IsValidCharaId(charaModelId))
        {
            return;
        }

        // viewPortカメラによるモデル表示の場合
        m_UiCharaView = UICharaView.Create(m_ModelParent);
        m_UiCharaView.InitAsync(charaModelId, (UICharaView uiCharaView) =>
        {
            var anim = m_UiCharaView.SetAnimator<ThumbnailCharaAnimator>();
            var animator = anim.GetComponent<Animator>();
            // With root motion off, animations can't move the model away from the local position
            // reset below.
            animator.applyRootMotion = false;

            var modelBoundsSize = uiCharaView.Model.GetModelBoundsSize();
            // A model 2 tall gives offsetY -1. The shift is added to the current position, so it
            // builds up if models are loaded again under the same parent.
            float offsetY = -modelBoundsSize.y / 2f;
            m_ModelParent.localPosition = Vector3Utils.AddY(m_ModelParent.localPosition, offsetY);

            Transform t = uiCharaView.transform;
            t.localScale = Vector3.one;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;

            if (onFinished != null)
            {
                // The callback runs before the camera is framed, so code in it still sees the
                // camera's old position.
                onFinished();
            }

            var headPos = uiCharaView.GetJointPos(CharaModelView.Joint.Head);
            headPos.y += 10f;

            var newPos = m_camera.transform.position;
            // Only the camera's x follows the head; its y and z stay, and LookAt then tilts it
            // toward the point 10 above the head.
            newPos.x = headPos.x;
            m_camera.transform.position = newPos;
            m_camera.transform.LookAt(headPos);
        });
    }
}
