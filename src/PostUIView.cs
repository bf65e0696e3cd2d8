/*
 * Singleton view on the post-UI layer that owns a full-screen background sprite used as a fade
 * plane, setting its colour, alpha, size and visibility. It also forwards connecting and
 * loading-character calls to NowloadingView, handing that view this layer's camera, whose depth is
 * set when the view starts.
 */
using UnityEngine;

public class PostUIView : Singleton<PostUIView>
{
	[SerializeField]
	private UISprite		m_backgroundSprite;
	
	[SerializeField]
	private Camera			m_camera;
	
	[SerializeField]
	private GameObject		m_nowloadingRoot = null;
	
	[SerializeField]
	private NowloadingView	m_nowloadingView = null;
	
	/// <summary>
	/// Kept so SetAlpha changes only alpha and keeps the colour last given to SetColor; starts
	/// black.
	/// </summary>
	private Color			m_color = Color.black;
	
	public NowloadingView nowloadingView { get { return m_nowloadingView; } }
	
	public void ShowConnecting(bool charaActive = true)
	{
		m_nowloadingView.ShowConnecting(charaActive);
	}
	
	public void HideConnecting()
	{
		m_nowloadingView.HideConnecting();
	}
	
	protected override void Awake()
	{
		base.Awake();
	}
	
	private void Start()
	{
		m_camera.depth = CustomCameraDepth.PostUiDepth;
	}
	
	/// <summary>
	/// NowLoadingView初期化.
	/// </summary>
	public void InitNowloadingView()
	{
		m_nowloadingView.Init(m_camera);
	}
	
	/// <summary>
	/// Load loading character.
	/// </summary>
	/// <param name="success"></param>
	public void LoadLoadingCharaAsync(System.Action success)
	{
		m_nowloadingView.LoadCharaAsync(success);
	}
	
	/// <summary>
	/// 背景の色.
	/// </summary>
	/// <param name="color">Color.</param>
	public void SetColor(Color color)
	{
		m_color = color;
		m_backgroundSprite.color = m_color;
	}

	/// <summary>
	/// 背景の透明度.
	/// </summary>
	/// <param name="alpha"></param>
	public void SetAlpha(float alpha)
	{
		// E.g. SetColor(white) then SetAlpha(0.5) leaves the plane half-transparent white.
		m_color.a = alpha;
		m_backgroundSprite.color = m_color;
	}
	
	/// <summary>
	/// Refreshs the size.
	/// </summary>
	public void RefreshSize(float width, float height)
	{
		//高さ、幅
		m_backgroundSprite.width	= Mathf.CeilToInt(width);
		// Rounded up like the width, e.g. 720.4 becomes 721, so the sprite covers at least the
		// requested size.
		m_backgroundSprite.height	= Mathf.CeilToInt(height);
	}

	/// <summary>
	/// 背景表示.
	/// </summary>
	public void ShowFadePlane()
	{
		m_backgroundSprite.gameObject.SetActive(true);
	}

	/// <summary>
	/// 背景非表示.
	/// </summary>
	public void HideFadePlane()
	{
		m_backgroundSprite.gameObject.SetActive(false);
	}
}
