using UnityEngine;

/// <summary>
/// 集金スピードアップの確認ポップアップ
/// </summary>
public class CollectSpeedupCustomPopup : PopupAbstract
{
	public void Open(ResortController resort)
	{
		Open();
	}

	public void HandleTouchEvent(ResortController resort)
	{
		if (!Input.GetMouseButtonUp(0))
		{
			return;
		}
		Button btn = Singleton<ButtonManager>.I.Raycast(Input.mousePosition, resort.cam2dNGUI);
		if (btn == null)
		{
			return;
		}
		switch (btn.btnName)
		{
		case "BtnClose":
		case "BtnOK":
			Singleton<SoundManager>.I.PlaySound(2, false, false, 1f);
			Close();
			break;
		}
	}
}
