using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ユーザー建物カーソルビュー
/// </summary>
public class UserBuildingCursorView : MonoBehaviour
{
	/// <summary>
	/// The values are bit flags, so sides can be combined with OR; Hidden shows no side.
	/// </summary>
	public enum Direction
	{
		Hidden = 0,
		Left = 1 << 0,
		Right = 1 << 1,
		Top = 1 << 2,
		Bottom = 1 << 3,

		All = Left | Right | Top | Bottom,
	}

	/// <summary>
	/// 表示のターゲットとなっているビュー
	/// </summary>
	private UserBuildingView m_target;
	/// <summary>
	/// 拡縮に使用するカメラ
	/// </summary>
	[SerializeField]
	private Camera m_cam;

	/// <summary>
	/// 左端カーソル
	/// </summary>
	[SerializeField]
	private Transform m_objLeft = null;
	/// <summary>
	/// 右端カーソル
	/// </summary>
	[SerializeField]
	private Transform m_objRight = null;
	/// <summary>
	/// 上端カーソル
	/// </summary>
	[SerializeField]
	private Transform m_objTop = null;
	/// <summary>
	/// 下端カーソル
	/// </summary>
	[SerializeField]
	private Transform m_objBottom = null;

	/// <summary>
	/// カーソルスプライト
	/// </summary>
	[SerializeField]
	private List<SpriteRenderer> m_cursorSprite;

	/// <summary>
	/// 画像切り替え
	/// </summary>
	private bool m_switchFlag = true;

	/// <summary>
	/// 選択時のカラー
	/// </summary>
	private float m_selectColor = 1.0f;

	/// <summary>
	/// 指定した方向にカーソルを表示します。
	/// </summary>
	/// <param name="direction">表示する方向のビットOR列挙</param>
	public void Active(Direction direction)
	{
		// Each side is shown only when its bit is set, so Hidden hides all four.
		this.m_objLeft.gameObject.SetActive((direction & Direction.Left) != 0);
		this.m_objRight.gameObject.SetActive((direction & Direction.Right) != 0);
		this.m_objTop.gameObject.SetActive((direction & Direction.Top) != 0);
		this.m_objBottom.gameObject.SetActive((direction & Direction.Bottom) != 0);
		// The root is activated after the sides are set, so the previous set of sides never shows.
		gameObject.SetActive(true);
	}

	/// <summary>
	/// カーソルを非表示にします。
	/// </summary>
	public void Deactive()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Update
	/// </summary>
	void Update()
	{
		if (!this.gameObject.activeSelf)
		{
			return;
		}
	}
}
