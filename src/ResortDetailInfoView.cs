/*
 * Detail popup that closes when its close button is released under the given camera.
 */
using UnityEngine;

/// <summary>
/// リゾートの詳細情報
/// </summary>
public class ResortDetailInfoView : PopupAbstract
{
	Camera m_camera = null;

	public void SetCamera(Camera camera)
	{
		m_camera = camera;
	}

	/// <summary>
	/// 閉じたらtrue
	/// </summary>
	public bool HandleTouchEvent(ResortControllerAbstruct resort)
	{
		// Acts only in the frame the left button is released.
		if (!Input.GetMouseButtonUp(0))
		{
			return false;
		}
		// Raycasts with the camera given to SetCamera, so SetCamera must be called before touches
		// are handled.
		Button btn = Singleton<ButtonManager>.I.Raycast(Input.mousePosition, m_camera);
		if (btn != null && btn.btnName == "BtnClose")
		{
			Singleton<SoundManager>.I.PlaySound(2, false, false, 1f);
			Close();
			return true;
		}
		return false;
	}
}
