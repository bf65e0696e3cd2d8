/*
 * Places this object at a screen point seen through a given camera and shows it, hides it by
 * deactivating it, and slides it by a local offset with a tween.
 */
using UnityEngine;
public class BaseToolTip : MonoBehaviour
{
    protected Camera m_Camera;

    protected void ShowInternal(Camera camera, Vector3 screenPoint)
    {
        this.m_Camera = camera;

        // The depth given to ScreenToWorldPoint is the distance in front of the camera, taken from
        // the camera's local z. With the camera at local z = -500, the depth is 500.
        screenPoint.z = -m_Camera.transform.localPosition.z;
        Vector3 worldPoint = m_Camera.ScreenToWorldPoint(screenPoint);
        this.transform.position = worldPoint.AddZ(Vector3.back * 100f);

        gameObject.SetActive(true);
    }

    public virtual void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The start position is read when Move is called. The per-value callback lerps from that
    /// position toward start plus offset. onComplete is optional.
    /// </summary>
    public void Move(float duration, Vector3 localOffset, System.Action onComplete = null)
    {
        var trans = transform;
        Vector3 fromPosition = trans.localPosition;
        Vector3 toPosition = fromPosition + localOffset;

        Util.TweenValueTo(
            gameObject,
            0f,
            1f,
            duration,
            delegate (float value) {
                trans.localPosition = Vector3.Lerp(fromPosition, toPosition, value);
            },
            delegate () {
                if (onComplete != null)
                {
                    onComplete();
                }
            });
    }

}
