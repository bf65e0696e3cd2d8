/*
 * Holds the state shared by placed building and decoration views: kind, id, direction, cameras,
 * selection, warning kind and loading. Subclasses override the empty hooks, such as the select
 * effect, depth of field and ishidatami. Awake hides the selecting light and clears the error
 * label. A turn goes through AddDirection, which steps the direction and passes it to the
 * overridable SetDirection with animation on. Loading is tracked only through SetLoadingObjActive,
 * and IsLoadedResource reports its inverse.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// リゾートに置く建物(施設・デコレーション)のビューのベース
/// </summary>
public abstract class BuildingViewAbstract : MonoBehaviour
{
	/// <summary>
	/// 向き. サーバーのdirの値(0-3)と同じ並び
	/// </summary>
	public enum Direction
	{
		Front = 0,
		Left,
		Back,
		Right,
	}

	public enum Kind
	{
		UserBuildingView,
		UserDecorationView,
	}

	public enum SelectingLightColor
	{
		Yellow,
		Red,
		Pink,
	}

	public enum WarningIconKind
	{
		None,
		GuestMax,
		Ferry,
		FerryOrAir,
	}

	[SerializeField] protected GameObject m_selectingLight = null;
	[SerializeField] protected GameObject m_loadingObj = null;
	[SerializeField] protected UILabel m_errorLabel = null;
	[SerializeField] protected UserBuildingCursorView m_userBuildingCursorView = null;

	protected Animator m_touchAnimator = null;
	protected Kind m_kind;
	protected int m_buildingId;
	protected Direction m_direcion = Direction.Front;
	protected Camera m_camera = null;
	protected Camera m_cam2d = null;
	protected bool m_selectFlag = false;
	/// <summary>
	/// True while a model or image load is running; written only by SetLoadingObjActive.
	/// </summary>
	protected bool m_isLoadingObj = false;
	protected SelectingLightColor m_selectingLightColor = SelectingLightColor.Yellow;
	protected WarningIconKind m_showWarningIconKind = WarningIconKind.None;

	public Kind kind { get { return m_kind; } }
	public int buildingId { get { return m_buildingId; } }
	public Direction direction { get { return m_direcion; } }
	public WarningIconKind showWarningIconKind { get { return m_showWarningIconKind; } }
	public SelectingLightColor selectingLightColor { get { return m_selectingLightColor; } }

	public abstract UserBuildingView userBuildingView { get; }
	public abstract UserDecorationView userDecorationView { get; }

	public virtual BuildingImageView.BuildingWidthKind buildingWidthKind
	{
		get { return BuildingImageView.BuildingWidthKind.Middle; }
	}

	protected virtual void Awake()
	{
		if (m_selectingLight != null)
		{
			m_selectingLight.SetActive(false);
		}
		SetErrorText(string.Empty);
	}

	protected virtual void Update()
	{
	}

	public virtual void SetCamera(Camera camera, Camera camera2d)
	{
		m_camera = camera;
		m_cam2d = camera2d;
	}

	public virtual void SetDirection(Direction direction, bool anime = false)
	{
		m_direcion = direction;
	}

	public virtual void SelectBuilding()
	{
		m_selectFlag = true;
	}

	public virtual void ClearSelectedBuilding()
	{
		// Clearing also calls ResetSelectEffect, which does nothing in this class.
		m_selectFlag = false;
		ResetSelectEffect();
	}

	public virtual void ResetSelectEffect()
	{
	}

	public virtual void ShowSelectingLight()
	{
		if (m_selectingLight != null)
		{
			m_selectingLight.SetActive(true);
		}
	}

	public virtual void HiddenSelectingLight()
	{
		if (m_selectingLight != null)
		{
			m_selectingLight.SetActive(false);
		}
	}

	public void SetSelectingLightColor(SelectingLightColor color)
	{
		m_selectingLightColor = color;
		// The color is stored before this check, so selectingLightColor reports it even when there
		// is no light object.
		if (m_selectingLight == null)
		{
			return;
		}
		// Yellow is the default, so Yellow itself needs no case; Pink is RGB (1, 0.5, 0.75).
		Color lightColor = Color.yellow;
		switch (color)
		{
		case SelectingLightColor.Red: lightColor = Color.red; break;
		case SelectingLightColor.Pink: lightColor = new Color(1f, 0.5f, 0.75f); break;
		}
		// Inactive child renderers are included; reading renderer.material gives each renderer its
		// own material instance, so the shared material keeps its color.
		foreach (Renderer renderer in m_selectingLight.GetComponentsInChildren<Renderer>(true))
		{
			renderer.material.color = lightColor;
		}
	}

	public void SetErrorText(string text)
	{
		if (m_errorLabel == null)
		{
			return;
		}
		m_errorLabel.text = text;
		// A null or empty text hides the label, so SetErrorText(string.Empty) clears the error.
		m_errorLabel.gameObject.SetActive(!string.IsNullOrEmpty(text));
	}

	public virtual void ShowWarningIcon(WarningIconKind kind)
	{
		m_showWarningIconKind = kind;
	}

	public virtual void HiddenWarningIcon()
	{
		m_showWarningIconKind = WarningIconKind.None;
	}

	/// <summary>
	/// 隣に建物がある向きにカーソルを出す
	/// </summary>
	public void ShowCursor(UserBuildingCursorView.Direction direction)
	{
		if (m_userBuildingCursorView != null)
		{
			m_userBuildingCursorView.gameObject.SetActive(true);
			// The cursor object is activated before the direction is passed to Active.
			m_userBuildingCursorView.Active(direction);
		}
	}

	public void HiddenCursor()
	{
		if (m_userBuildingCursorView != null)
		{
			m_userBuildingCursorView.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// 配置前の建物のID
	/// </summary>
	public void InitBuildingId(int buildingId)
	{
		m_buildingId = buildingId;
	}

	/// <summary>
	/// モデルや画像の読み込みが終わったか
	/// </summary>
	public bool IsLoadedResource()
	{
		return !m_isLoadingObj;
	}

	protected void SetLoadingObjActive(bool active)
	{
		m_isLoadingObj = active;
		if (m_loadingObj != null)
		{
			m_loadingObj.SetActive(active);
		}
	}

	public virtual void ActiveDoFTarget()
	{
	}

	public virtual void DeactiveDoFTarget()
	{
	}

	public virtual void SetIshidatamiActive(bool active)
	{
	}

	public virtual bool IsIshidatamiActive()
	{
		return false;
	}

	public virtual void RefreshIshidatami()
	{
	}

	/// <summary>
	/// 建物ボタンを出す位置
	/// </summary>
	public virtual Vector3 GetBuildingButtonTargetPos()
	{
		return transform.position;
	}

	/// <summary>
	/// 向きを90度回す
	/// </summary>
	public void AddDirection()
	{
		// Steps Front, Left, Back, Right and wraps: Right (3) + 1 = 4, and 4 % 4 = 0 gives Front;
		// the turn is requested with animation.
		SetDirection((Direction)(((int)m_direcion + 1) % 4), true);
	}

	/// <summary>
	/// タッチした時のアニメーションをモデルに付ける
	/// </summary>
	protected void AddBuildingTouchAniamator(GameObject model)
	{
		if (model == null)
		{
			return;
		}
		// Only the Animator on the model's root is taken; without one, m_touchAnimator stays as it
		// was, and PlayTouchAnimation does nothing while it is null.
		m_touchAnimator = model.GetComponent<Animator>();
	}

	public void PlayTouchAnimation()
	{
		if (m_touchAnimator != null)
		{
			m_touchAnimator.SetTrigger("Touch");
		}
	}

	public void SetPos(Vector3 pos)
	{
		// Sets the local position relative to the parent, not the world position.
		transform.localPosition = pos;
	}
}
