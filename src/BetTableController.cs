using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Roulette table: its bet points and the chips placed on them.
/// </summary>
public class BetTableController : MonoBehaviour
{
	public const string RED = "red";
	public const string BLACK = "black";
	public const string ODD = "odd";
	public const string EVEN = "even";
	public const string LOW = "low";
	public const string HIGH = "high";

	/// <summary>
	/// A spot on the layout and the pocket numbers it covers ("n_17" covers 17, "red" the red
	/// numbers, -1 being "00").
	/// </summary>
	[System.Serializable]
	public class RouletteBetPoint : BetPoint
	{
		float m_odds = 0f;

		Vector3 m_Position;

		public RouletteBetPoint(string name, List<int> numbers, Vector3 pos, Vector2 size)
		{
			m_Name = name;
			m_Position = pos;
			Numbers = numbers;
			this.size = size;
		}

		public List<int> Numbers { get; private set; }

		public Vector2 size { get; private set; }

		public override float Odds
		{
			get { return m_odds; }
		}

		public override Vector3 GetPosition(int index = 0)
		{
			return m_Position;
		}

		public override Vector3 GetWinPosition(int index = 0)
		{
			return m_Position;
		}

		/// <summary>Takes this point's entry of the server's odds; without one the old odds stay.</summary>
		public void SetOdds(Dictionary<string, object> odds)
		{
			object value;
			if (odds.TryGetValue(m_Name, out value))
			{
				m_odds = Util.ConvertFloat(value);
			}
		}

		/// <summary>Uses x and z only; the edges count as inside.</summary>
		public bool Contains(Vector3 position)
		{
			return Mathf.Abs(position.x - m_Position.x) <= size.x / 2f && Mathf.Abs(position.z - m_Position.z) <= size.y / 2f;
		}
	}

	[SerializeField]
	Camera m_3dCamera = null;

	/// <summary>Corners of the grid of the numbers 1 to 36: three rows of twelve.</summary>
	[SerializeField]
	Transform m_topLeft;
	[SerializeField]
	Transform m_bottomRight;

	[SerializeField]
	Transform m_mainBoard;

	/// <summary>Drawn over the point under the finger.</summary>
	[SerializeField]
	Transform m_highlight;

	/// <summary>Drawn over the winning number.</summary>
	[SerializeField]
	Transform m_winMark;

	Dictionary<string, RouletteBetPoint> m_BetPointMap = new Dictionary<string, RouletteBetPoint>();

	public Transform chipsRoot { get; private set; }

	public Transform globalTopLeft
	{
		get { return m_topLeft; }
	}

	public Transform globalBottomRight
	{
		get { return m_bottomRight; }
	}

	public Vector3 mainBoardScale
	{
		get { return m_mainBoard.localScale; }
	}

	void Awake()
	{
		if (chipsRoot == null)
		{
			var go = new GameObject("ChipsRoot");
			go.transform.Initialize(transform);
			chipsRoot = go.transform;
		}
	}

	public Camera Get3dCamera()
	{
		return m_3dCamera;
	}

	public Vector3 WorldToScreenPoint(Vector3 position)
	{
		return m_3dCamera.WorldToScreenPoint(position);
	}

	public RouletteBetPoint GetBetPoint(string name)
	{
		RouletteBetPoint betPoint;
		m_BetPointMap.TryGetValue(name, out betPoint);
		return betPoint;
	}

	/// <summary>
	/// The point under a screen position: the one containing the spot the ray meets on the table,
	/// else the closest one; none when the spot is off the layout.
	/// </summary>
	public RouletteBetPoint GetNearestBetPoint(Vector3 screenPosition)
	{
		var ray = m_3dCamera.ScreenPointToRay(screenPosition);
		float tableY = m_topLeft.position.y;
		if (Mathf.Approximately(ray.direction.y, 0f))
		{
			return null;
		}
		float distanceToTable = (tableY - ray.origin.y) / ray.direction.y;
		if (distanceToTable < 0f)
		{
			return null;
		}
		var point = ray.origin + ray.direction * distanceToTable;
		return GetNearestBetPointOnTable(point);
	}

	RouletteBetPoint GetNearestBetPointOnTable(Vector3 point)
	{
		var grid = GridSize;
		float left = m_topLeft.position.x - grid.x;
		float right = m_bottomRight.position.x + grid.x;
		float top = m_topLeft.position.z;
		float bottom = m_bottomRight.position.z - grid.y * 2f;
		if (point.x < left || right < point.x || point.z < bottom || top < point.z)
		{
			return null;
		}

		RouletteBetPoint nearestPoint = null;
		float distance = float.MaxValue;
		foreach (var betPoint in m_BetPointMap.Values)
		{
			if (betPoint.Contains(point))
			{
				return betPoint;
			}
			var d = (point - betPoint.GetPosition()).sqrMagnitude;
			if (d < distance)
			{
				nearestPoint = betPoint;
				distance = d;
			}
		}
		return nearestPoint;
	}

	/// <summary>Width and depth of one number's cell.</summary>
	Vector2 GridSize
	{
		get
		{
			return new Vector2((m_bottomRight.position.x - m_topLeft.position.x) / 12f,
			                   (m_topLeft.position.z - m_bottomRight.position.z) / 3f);
		}
	}

	/// <summary>
	/// Builds the points from the grid corners: 0 and 00 left of the grid, the numbers, the
	/// columns right of it, then the dozens and the even-money bets in two rows below it.
	/// </summary>
	public void CreateBetPointMap()
	{
		m_BetPointMap.Clear();

		var grid = GridSize;
		var tl = m_topLeft.position;
		var br = m_bottomRight.position;

		RegistBetPoint("n_0", new List<int> { 0 }, new Vector3(tl.x - grid.x / 2f, tl.y, tl.z - grid.y * 0.75f), new Vector2(grid.x, grid.y * 1.5f));
		RegistBetPoint("n_00", new List<int> { CasinoRouletteView.ZERO_ZERO }, new Vector3(tl.x - grid.x / 2f, tl.y, tl.z - grid.y * 2.25f), new Vector2(grid.x, grid.y * 1.5f));

		var columns = new List<int>[] { new List<int>(), new List<int>(), new List<int>() };
		var dozens = new List<int>[] { new List<int>(), new List<int>(), new List<int>() };
		var outside = new Dictionary<string, List<int>>();
		foreach (var name in new string[] { LOW, EVEN, RED, BLACK, ODD, HIGH })
		{
			outside[name] = new List<int>();
		}

		for (int number = 1; number <= 36; number++)
		{
			// 3, 6, 9... run along the top row, 1, 4, 7... along the bottom one.
			int column = (number - 1) / 3;
			int row = 2 - (number - 1) % 3;
			var pos = new Vector3(tl.x + grid.x * (column + 0.5f), tl.y, tl.z - grid.y * (row + 0.5f));
			RegistBetPoint("n_" + number, new List<int> { number }, pos, grid);

			columns[(number - 1) % 3].Add(number);
			dozens[(number - 1) / 12].Add(number);
			outside[number <= 18 ? LOW : HIGH].Add(number);
			outside[number % 2 == 0 ? EVEN : ODD].Add(number);
			outside[CasinoRouletteView.GetNumberColor(number) == CasinoRouletteView.POCKET_COLOR_RED ? RED : BLACK].Add(number);
		}

		for (int i = 0; i < 3; i++)
		{
			RegistBetPoint("column_" + (i + 1), columns[i], new Vector3(br.x + grid.x / 2f, tl.y, br.z + grid.y * (i + 0.5f)), grid);
			RegistBetPoint("dozen_" + (i + 1), dozens[i], new Vector3(tl.x + grid.x * (i * 4 + 2f), tl.y, br.z - grid.y / 2f), new Vector2(grid.x * 4f, grid.y));
		}

		int index = 0;
		foreach (var pair in outside)
		{
			var pos = new Vector3(tl.x + grid.x * (index * 2 + 1f), tl.y, br.z - grid.y * 1.5f);
			RegistBetPoint(pair.Key, pair.Value, pos, new Vector2(grid.x * 2f, grid.y));
			index++;
		}
	}

	void RegistBetPoint(string name, List<int> numbers, Vector3 pos, Vector2 size)
	{
		m_BetPointMap[name] = new RouletteBetPoint(name, numbers, pos, size);
	}

	public void ResetOdds(Dictionary<string, object> odds)
	{
		foreach (var betPoint in m_BetPointMap.Values)
		{
			betPoint.SetOdds(odds);
		}
	}

	public void ShowHighRight(RouletteBetPoint betPoint)
	{
		ShowMark(m_highlight, betPoint);
	}

	public void ShowWiningPoint(int winningNumber)
	{
		Singleton<SoundManager>.I.PlaySound(323, false, false, 1f);
		ShowMark(m_winMark, GetBetPoint(winningNumber == CasinoRouletteView.ZERO_ZERO ? "n_00" : "n_" + winningNumber));
	}

	/// <summary>Lays a mark over a point, sized to it.</summary>
	void ShowMark(Transform mark, RouletteBetPoint betPoint)
	{
		if (betPoint == null)
		{
			mark.gameObject.SetActive(false);
			return;
		}
		mark.position = betPoint.GetPosition();
		mark.localScale = new Vector3(betPoint.size.x, betPoint.size.y, 1f);
		mark.gameObject.SetActive(true);
	}

	public void HideEffect()
	{
		m_highlight.gameObject.SetActive(false);
		m_winMark.gameObject.SetActive(false);
		foreach (var betPoint in m_BetPointMap.Values)
		{
			betPoint.Effected = false;
		}
	}

	/// <summary>Stacks each point's chips bottom up, freezing them first.</summary>
	public void RepositionChips()
	{
		SicBoBetTableController.RepositionChips(chipsRoot);
	}
}
