using UnityEngine;

/// <summary>
/// One game of the grand prix game list; centring it shows that game's ranking.
/// </summary>
public class WinRankingSelectGameItem : MonoBehaviour
{
	public class Model
	{
		public int gameId;
		public OnlineGame.Type gameType;
		public OnlineGame.RoomLevel roomLevel;
	}

	[SerializeField] private CasinoUI2DSprite m_gameIcon;
	[SerializeField] private Button m_button;

	private Model m_model;

	public Model model
	{
		get { return m_model; }
	}

	public void Set(Model model)
	{
		m_model = model;
		m_button.SetBtnName("Game");
		OnlineGame.LoadGameImage(model.gameType, (Sprite sprite) =>
		{
			if (this != null && m_gameIcon != null)
			{
				m_gameIcon.sprite2D = sprite;
			}
		});
	}
}
