using System;
using UnityEngine;

/// <summary>
/// Base of the views a slot opens over its reels for a bonus (the roulette, the rush).
/// </summary>
public abstract class SlotRegularAbstractView : MonoBehaviour
{
	/// <summary>Camera that draws the view; its buttons are raycast through it.</summary>
	[SerializeField]
	protected Camera m_Camera;

	protected OnlineSlotControllerAbstruct m_SlotCtrl;

	/// <summary>The player's seat on the slot, whose chips the view adds to.</summary>
	protected NGUIGamePlayerBase m_UiPlayer;

	protected string m_spritesAssetBundleLabel;

	/// <summary>Camera that drew the seat before the view took it over.</summary>
	private Camera m_slotCamera;

	public void SetController(OnlineSlotControllerAbstruct controller)
	{
		m_SlotCtrl = controller;
	}

	public void SetParameterFromSlot(NGUIGamePlayerBase gamePlayer)
	{
		m_UiPlayer = gamePlayer;
	}

	public void SetSpriteAssetBundleLabel(string label)
	{
		m_spritesAssetBundleLabel = label;
	}

	public Camera GetCamera()
	{
		return m_Camera;
	}

	public bool IsOpen()
	{
		return gameObject.activeSelf;
	}

	public abstract void Show(long bet, SlotResult slotResult, Action onShowComplete, Action onRegularComplete);

	public virtual void Hide()
	{
		gameObject.SetActive(false);
	}

	public virtual void HandleTouchEvent()
	{
	}

	protected virtual void OnDestroy()
	{
	}

	/// <summary>Draws the player's seat with the view's camera, keeping it where it was on screen.</summary>
	protected void ThumbnailFromSlot(Camera camera)
	{
		m_slotCamera = m_UiPlayer.currentCamera;
		m_UiPlayer.ShowDifferentCamera(camera);
	}

	protected void ThumbnailToSlot()
	{
		if (m_slotCamera != null)
		{
			m_UiPlayer.ShowDifferentCamera(m_slotCamera);
			m_slotCamera = null;
		}
	}
}
