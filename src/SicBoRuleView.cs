/*
 * Slide-out rule panel. Once both sprites are assigned, Update sizes the background around the
 * rule image, moves the panel to its hidden position and places the tab and collider, then never
 * resizes again. Show and Hide tween the panel between local zero and that hidden position over
 * 0.6 seconds.
 */
using UnityEngine;

public class SicBoRuleView : MonoBehaviour
{
	[SerializeField]
	UI2DSprite m_bgSpirte;

	[SerializeField]
	BoxCollider m_bgCollider;

	[SerializeField]
	UI2DSprite m_ruleSpirte;

	[SerializeField]
	Transform m_tabTrans;

	/// <summary>
	/// サイズ調整判定フラグ
	/// </summary>
	bool m_reposition = true;

	/// <summary>
	/// 非表示時の位置
	/// </summary>
	Vector3 m_hidePosition = new Vector3(-256, 0, 0);

	/// <summary>
	/// ルールが開いているかどうか
	/// </summary>
	bool m_isOpen = false;

	/// <summary>
	/// ルールが開いているかどうか 開閉アニメーション中は状態を変えない
	/// </summary>
	public bool isOpen
	{
		get
		{
			return m_isOpen;
		}
	}

	void Update()
	{
		if (m_reposition == false)
		{
			return;
		}

		if(m_bgSpirte.sprite2D == null
			|| m_ruleSpirte.sprite2D == null)
		{
			return;
		}

		// ルールのサイズに合わせてbgサイズ調整
		m_ruleSpirte.MakePixelPerfect();
		Bounds ruleBounds = m_ruleSpirte.sprite2D.bounds;
		// Padding of 12 in width and 24 in height; e.g. a rule 400 by 300 gives a background 412
		// by 324 and a hidden x of -410.
		float bgSizeX = ruleBounds.size.x + 12.0f;
		float bgSizeY = ruleBounds.size.y + 24.0f;
		m_bgSpirte.SetDimensions((int)bgSizeX,(int)bgSizeY);

		// bgあわせて非表示位置調整
		float offsetSize = bgSizeX - 2.0f;
		m_hidePosition = new Vector3(-offsetSize, 0.0f, 0.0f);
		gameObject.transform.localPosition = m_hidePosition;

		// tab位置調整
		m_tabTrans.localPosition = new Vector3(bgSizeX - 6.0f, m_tabTrans.localPosition.y, m_tabTrans.localPosition.z);

		m_bgCollider.center = new Vector3(ruleBounds.size.x/2,0f);
		m_bgCollider.size = new Vector3(ruleBounds.size.x,ruleBounds.size.y);

		m_reposition = false;
	}

	public void Show()
	{
		// isOpen changes as soon as the tween starts, so a repeated Show during the slide is
		// ignored and Hide may start at once.
		if (m_isOpen == true)
		{
			return;
		}

		iTween.MoveTo(gameObject,
			iTween.Hash( "position", new Vector3(0,0,0),
				"time", 0.6f,
				"easeType", iTween.EaseType.easeOutCubic,
				"isLocal", true)
		);
		
		m_isOpen = true;
	}

	public void Hide()
	{
		if(m_isOpen == false)
		{
			return;
		}

		iTween.MoveTo(gameObject,
			iTween.Hash( "position", m_hidePosition,
				"time", 0.6f,
				"easeType", iTween.EaseType.easeOutCubic,
				"isLocal", true)
		);
		
		m_isOpen = false;
	}
}
