/*
 * Plays the building touch animation on the assigned Animator.
 */
using UnityEngine;

public class UserBuilding2DImageView : MonoBehaviour {
    [SerializeField]
    private Animator m_touchAnimator;

    public void PlayTouchAnimation() {
        m_touchAnimator.Play("BuildingTouch");
    }
}
