/*
 * Tracks one seated player's bets per BetPoint and builds the 3D chip objects that show them on
 * the table. Bet checks the amount against m_currentChips, adds it to a PlayerBet that GetBet
 * creates on demand, refreshes the total label and stacks one chip under a root named after the
 * point. BackupBet snapshots the amounts so CanBetFromBefore and GetSendBeforeMapping can reuse
 * the last round. At resolution, CreateHitChip and CreateWinChips rebuild the stacks and spawn
 * effects. Win then hands the chips to ChipCollecter and credits the winnings. SetBetParams must
 * run before any chip is made, and m_isShowChips gates visibility, sound and the win displays.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class NGUIBetGamePlayer : NGUIGamePlayerBase
{
	#region Variables

	[SerializeField] protected UISprite m_betChipBgSprite;
	[SerializeField] protected UILabel m_betChipLabel;
	/// <summary>
	/// Indexed by m_playerIndex in InstantiateChip, so each seat has its own chip look.
	/// </summary>
	[SerializeField] protected GameObject[] m_chipPrefabs;
	/// <summary>
	/// Indexed by effect level 0 to 2 in InstantiateEffect.
	/// </summary>
	[SerializeField] protected GameObject[] m_chipEffectPrefabs;

	/// <summary>
	/// Set by SetBetParams. It picks the sprite name, colour and chip prefab, and the seat passed
	/// to BetPoint.GetPosition, so it must stay within the five-entry tables below.
	/// </summary>
	protected int m_playerIndex;
	protected Transform m_chipsParent;
	/// <summary>
	/// Amounts copied by BackupBet, keyed by the same BetPoint objects as m_betMapping.
	/// </summary>
	protected Dictionary<BetPoint, long> m_beforeBetMapping = new Dictionary<BetPoint, long>();
	/// <summary>
	/// One PlayerBet per BetPoint. Entries are added lazily by GetBet(BetPoint) and removed only by
	/// ClearAllBet.
	/// </summary>
	protected Dictionary<BetPoint, PlayerBet> m_betMapping = new Dictionary<BetPoint, PlayerBet>();

	/// <summary>
	/// Parallel to betChipColors; both are indexed by m_playerIndex.
	/// </summary>
	private readonly string[] betChipSpriteNames = new string[]{
		"bar_bet_breen",
		"bar_bet_brue",
		"bar_bet_red",
		"bar_bet_yellow",
		"bar_bet_pink"
	};
	private readonly Color32[] betChipColors = new Color32[]{
		new Color32(0x13, 0x3c, 0x00, 0xff),
		new Color32(0x0a, 0x1e, 0x4a, 0xff),
		new Color32(0x39, 0x00, 0x09, 0xff),
		new Color32(0x3c, 0x2c, 0x00, 0xff),
		new Color32(0x38, 0x00, 0x40, 0xff),
	};
	/// <summary>
	/// CreateChip stops adding objects once a point's root holds more than this many children,
	/// while the bet amount keeps growing.
	/// </summary>
	private const int MAX_CREATE_CHIPS = 1000;
	/// <summary>
	/// Read by CreateChip, the win and hit displays, the bet sound and _Win; changed only through
	/// ShowChips and HideChips.
	/// </summary>
	private bool m_isShowChips = true;

	#endregion

	#region Accessor

	public string betBgSpriteName { get { return betChipSpriteNames[m_playerIndex]; } }
	public Color32 betChipColor { get { return betChipColors[m_playerIndex]; } }
	public Dictionary<BetPoint, PlayerBet> betMapping { get { return m_betMapping; } }

	#endregion

	#region Components

	[System.Serializable]
	public class PlayerBet
	{
		/// <summary>
		/// Chip amount bet on this point, not the number of chip objects; Bet adds each accepted
		/// amount here.
		/// </summary>
		public long chipCount = 0;
		public Transform chipsRoot = null;
		public BetPoint betPoint;
		public List<GameObject> chipObjectList = new List<GameObject>();

		/// <summary>
		/// Destroys every tracked chip object, but keeps chipCount and chipsRoot.
		/// </summary>
		public void ClearChipObjects()
		{
			foreach (var chipObject in chipObjectList)
			{
				Destroy(chipObject);
			}
			chipObjectList.Clear();
		}

		/// <summary>
		/// Resets the amount and the objects. chipsRoot is kept, so later chips reuse the same
		/// root.
		/// </summary>
		public void Clear()
		{
			chipCount = 0;
			ClearChipObjects();
		}
	}

	#endregion

	#region Callbacks

	#endregion

	#region Public Methods

	/// <summary>
	/// notSetChip is ignored and false is always passed to the base. Only the label is reset;
	/// existing bets stay in m_betMapping.
	/// </summary>
	public override void SetPlayer (OnlinePlayer onlinePlayer, bool notSetChip = false)
	{
		base.SetPlayer(onlinePlayer, false);

		// ベット初期化
		SetBet(0);
	}

	public bool IsAnyBet()
	{
		return m_betMapping.Values.Any(x => 0 < x.chipCount);
	}

	/// <summary>
	/// Matches by BetPoint.Name and uses the first match. Returns false when no point has that
	/// name.
	/// </summary>
	public bool IsAnyBet(string point)
	{
		var playerBet = m_betMapping
				.Where(x => x.Key.Name == point)
				.Select(x => x.Value)
				.FirstOrDefault();
		return playerBet != null && 0 < playerBet.chipCount;
	}

	/// <summary>
	/// True only when the snapshot total is positive and affordable, e.g. 300 + 200 = 500 against
	/// Chip 400 gives false.
	/// </summary>
	public bool CanBetFromBefore()
	{
		long sum = 0;
		foreach (var value in m_beforeBetMapping.Values) {
			sum += value;
		}
		return 0L < sum && sum <= Chip;
	}

	/// <summary>
	/// Must be called before CreateChip, which uses m_chipsParent and m_playerIndex.
	/// </summary>
	public void SetBetParams(int index, Transform chipsParent)
	{
		m_playerIndex = index;
		m_chipsParent = chipsParent;

		m_betChipBgSprite.spriteName = betChipSpriteNames[index];
	}

	public void SetBet(long amount)
	{
		m_betChipLabel.text = Util.FormatNumber(amount);
	}

	/// <summary>
	/// Accepts any amount up to m_currentChips and returns false without change otherwise. Each
	/// accepted call adds exactly one chip object, whatever the amount. The label shows the new
	/// total before ReduceChip runs. Other players' bets play at half volume, and only while chips
	/// are shown.
	/// </summary>
	public bool Bet(BetPoint betPoint, long amount, bool isMyPlayer = false)
	{
		bool ret = false;

		if (amount <= m_currentChips) {
			var playerBet = GetBet(betPoint);

			playerBet.chipCount += amount;

			// 面額更新
			m_betChipLabel.text = Util.FormatNumber(GetTotalBet());

			// コインを減り演出
			ReduceChip(amount, 0f);

			// チップ生成
			CreateChip(betPoint);

			if (isMyPlayer) {
				Singleton<SoundManager>.I.PlaySound(SoundId.SE__Game__Casino_Chip_Move__Bet, false, false, 1f);
			} else {
				if (m_isShowChips) {
					Singleton<SoundManager>.I.PlaySound(SoundId.SE__Game__Casino_Chip_Move__Bet, false, false, 0.5f);
				}
			}

			ret = true;
		}
		return ret;
	}

	/// <summary>
	/// Copies every entry, including points cleared back to zero, replacing the previous snapshot.
	/// </summary>
	public void BackupBet()
	{
		m_beforeBetMapping.Clear();
		foreach (var betPair in m_betMapping) {
			m_beforeBetMapping.Add(betPair.Key, betPair.Value.chipCount);
		}
	}

	/// <summary>
	/// Keys by BetPoint.Name; ToDictionary throws if two snapshot points share a name.
	/// </summary>
	public Dictionary<string, long> GetSendBeforeMapping()
	{
		return m_beforeBetMapping.ToDictionary(
			x => x.Key.Name,
			y => y.Value
		);
	}

	public long GetTotalBet()
	{
		long totalBet = 0;

		foreach (var playerBet in m_betMapping.Values) {
			totalBet += playerBet.chipCount;
		}

		return totalBet;
	}

	/// <summary>
	/// Compares by name and removes only chip objects; the amounts on the points being cleared are
	/// kept.
	/// </summary>
	public void ClearChipObjectsWithoutBet(params BetPoint[] withoutBets)
	{
		var list = m_betMapping.Where(x => !withoutBets.Any(y => x.Key.Name == y.Name));
		foreach (var pair in list) {
			pair.Value.ClearChipObjects();
		}
	}

	/// <summary>
	/// Goes through GetBet, so clearing a point that was never bet adds an empty entry for it.
	/// </summary>
	public void ClearBet(BetPoint betPoint)
	{
		// チップリセット
		GetBet(betPoint).Clear();


		// 面額更新
		m_betChipLabel.text = Util.FormatNumber(GetTotalBet());
	}

	/// <summary>
	/// Removes the objects but keeps the amount; like ClearBet, it creates the entry if it is
	/// missing.
	/// </summary>
	public void ClearChipObjects(BetPoint betPoint)
	{
		var playerBet = GetBet(betPoint);

		if (playerBet != null) {
			playerBet.ClearChipObjects();
		}
	}

	/// <summary>
	/// Creates and registers an empty PlayerBet on first access, so the result is never null.
	/// </summary>
	public PlayerBet GetBet(BetPoint betPoint)
	{
		if (!m_betMapping.ContainsKey(betPoint)) {
			var playerBet = new PlayerBet();
			playerBet.betPoint = betPoint;
			m_betMapping.Add(betPoint, playerBet);
		}
		return m_betMapping[betPoint];
	}

	/// <summary>
	/// Unlike the BetPoint overload, this never creates an entry and returns null when no name
	/// matches.
	/// </summary>
	public PlayerBet GetBet(string point)
	{
		return m_betMapping.Where(x => x.Key.Name == point)
			.Select(y => y.Value)
			.FirstOrDefault();
	}

	public IEnumerable<PlayerBet> GetValidBets()
	{
		return m_betMapping.Values.Where(x => 0L < x.chipCount);
	}

	/// <summary>
	/// ベットをキャンセルする
	/// </summary>
	public void CancelBet()
	{
		AddChip(GetTotalBet(), 0f);
		ClearAllBet();
	}

	/// <summary>
	/// ClearBet only changes existing values, so iterating the keys is not disturbed. The mapping
	/// is emptied afterwards, but the root objects stay under m_chipsParent and CreateChip finds
	/// them again by name.
	/// </summary>
	public void ClearAllBet()
	{
		foreach (var key in m_betMapping.Keys) {
			ClearBet(key);
		}
		m_betMapping.Clear();
		SetBet(0);
	}

	public void ClearAllChipObjects()
	{
		foreach (var key in m_betMapping.Keys) {
			ClearChipObjects(key);
		}
	}

	public void ClearAllChipObjects(string point)
	{
		var key = m_betMapping.Keys.Where(x => x.Name == point).FirstOrDefault();
		if (key != null) {
			ClearChipObjects(key);
		}
	}

	/// <summary>
	/// On the first chip for a point, the root is looked up by name under m_chipsParent or created
	/// there. In that branch the child list stays empty, so the chip sits at height 0.6 even if a
	/// found root already has children. Later chips rise 0.03 per child returned by
	/// GetChildren(true), e.g. 10 children give 0.9.
	/// </summary>
	public virtual void CreateChip(BetPoint betPoint)
	{
		var playerBet = GetBet(betPoint);
		List<Transform> chipObjectList = new List<Transform>();
		if (playerBet.chipsRoot != null) {
			chipObjectList = playerBet.chipsRoot.GetChildren(true);
			// (パフォーマンス対策) 1000 チップ以上はそれ以上作成しない
			if (chipObjectList != null && MAX_CREATE_CHIPS < chipObjectList.Count) return;
		}
		else {
			playerBet.chipsRoot = m_chipsParent.Find(betPoint.Name);
			if (playerBet.chipsRoot == null)
			{
				var chipsRootObject = new GameObject(betPoint.Name);
				chipsRootObject.transform.Initialize(m_chipsParent);
				playerBet.chipsRoot = chipsRootObject.transform;
			}
		}

		// 3D chip position
		var position = betPoint.GetPosition(m_playerIndex);

		float chipHeight = 0.03f * chipObjectList.Count + 0.6f;

		// create chip
		var chipObject = InstantiateChip(playerBet.chipsRoot, position);
		var chip = chipObject.transform;

		// Lays the chip flat and replaces only local y, keeping the x and z from the world
		// position set by InstantiateChip.
		chip.localRotation = Quaternion.Euler(90f, 0, 0);
		chip.localPosition = new Vector3(chip.localPosition.x, chipHeight, chip.localPosition.z);

		playerBet.chipObjectList.Add(chipObject);
		// Chips made while hidden are created inactive, so ShowChips can reveal them later.
		chipObject.SetActive(m_isShowChips);
	}

	/// <summary>
	/// Adds one anchor chip at height 0.3 on the bet spot. It then copies the anchor's first child
	/// in min(chipCount, 30) steps, with one copy at the bet spot and one at the win spot per step.
	/// Each step sits 0.03 further back along local z, so chipCount 50 gives 60 copies. The effect
	/// level comes from winChip: above 1000 is 2, above 100 is 1, otherwise 0. BetPoint.Effected
	/// limits it to once per point.
	/// </summary>
	public virtual void CreateWinChips(BetPoint betPoint, long winChip)
	{
		if (!m_isShowChips) return;

		var playerBet = GetBet(betPoint);
		if (playerBet != null && 0 < playerBet.chipCount) {
			int maxMoveChip = 30;
			var chipCount = playerBet.chipCount;
			var fromPosition = betPoint.GetPosition(m_playerIndex);
			var toPosition = betPoint.GetWinPosition(m_playerIndex);
			var chipObject = InstantiateChip(playerBet.chipsRoot, fromPosition);
			var chip = chipObject.transform;
			chip.localPosition = new Vector3(chip.localPosition.x, 0.3f, chip.localPosition.z);
			chip.localEulerAngles = new Vector3(90f, 0, 0);
			chip.rigidbody.freezeRotation = true;
			playerBet.chipObjectList.Add(chipObject);

			// 各チップを複製してチップ演出
			var firstchip = chip.GetChild(0);
			for (var i = 0; i < chipCount; i++) {
				if (maxMoveChip <= i) break;
				for (var j = 0 ; j < 2 ; j++) {
					var position = (j == 0) ? fromPosition : toPosition;
					var obj = Instantiate(firstchip) as Transform;
					obj.Initialize(chip);
					obj.collider.enabled = false;
					obj.position = position;
					obj.localPosition = new Vector3(
						obj.localPosition.x,
						obj.localPosition.y,
						obj.localPosition.z - (i + 1) * 0.03f
					);
					obj.localRotation = Quaternion.identity;
				}
			}

			if (!betPoint.Effected) {
				// チップ演出のエファクト
				int level = 0;
				if (winChip > 1000) level = 2;
				else if (winChip > 100) level = 1;
				InstantiateEffect(level, 0.1f, chip, chip.InverseTransformPoint(toPosition));
				betPoint.Effected = true;
			}
		}
	}

	/// <summary>
	/// Maps this player's UI position through UiCamera into a ray from cam3d and intersects it with
	/// the plane at height y. With the camera at y 10, y 0 and ray.direction.y -0.5, elapsed is 20.
	/// Every chip root then moves there over one second.
	/// </summary>
	public void SlideChips(int winAmount, float y, Camera cam3d)
	{
		// 3D chip position
		var position = UiCamera.WorldToViewportPoint(transform.position);
		var ray = cam3d.ViewportPointToRay(position);
		// 高さ都合 地面にいる場合は elapsed が 0 になるので 0 除算に注意
		var elapsed = (y - cam3d.transform.position.y) / ray.direction.y;
		var worldPoint = cam3d.transform.position + ray.direction * elapsed;

		foreach (var playerBet in m_betMapping.Values) {
			if (playerBet.chipsRoot != null) {
				iTween.MoveTo(playerBet.chipsRoot.gameObject, iTween.Hash(
					"position", worldPoint,
					"time", 1f,
					"easetype", iTween.EaseType.easeOutQuad
				));
			}
		}
	}

	/// <summary>
	/// Returns early when chips are hidden or the point has no amount. count is the number of
	/// existing chip objects, which are destroyed and replaced by one anchor chip whose own first
	/// child is hidden. With two or more hits the anchor is shifted 0.5 around a circle, e.g. index
	/// 1 of 4 is 90 degrees, so z gains 0.5. The start height is -0.405 * gravity.y * delay², about
	/// 3.97 for a delay of 1 under gravity -9.81.
	/// </summary>
	public void CreateHitChip(
			BetPoint betPoint,
			int hitPlayerCount,
			int hitPlayerIndex,
			float delay,
			CasinoSkill casinoSkill, Action<BetPoint, CasinoSkill> onEffect = null)
	{
		if (!m_isShowChips) return;

		var playerBet = GetBet(betPoint);

		if (playerBet.chipCount == 0) return;

		int count = playerBet.chipObjectList.Count;

		// playerBet 内のチップオブジェクトを削除(スロットごとにチップを纏めるため)
		playerBet.ClearChipObjects();

		// 位置の初期化
		var chipObject = InstantiateChip(playerBet.chipsRoot, betPoint.GetPosition(m_playerIndex));
		var chip = chipObject.transform;
		chipObject.rigidbody.freezeRotation = true;
		// 移動チップには親のチップを使わないので非表示にしておく
		chip.GetChild(0).renderer.enabled = false;
		// 角度の初期化
		chip.localRotation = Quaternion.Euler(90f, 0f, 0f);

		// 複数人当たりチップが機能しなくなるのも困るので時間軸の誤差修正部分は放置。但し座標だけワールド理想位置から離れる
		float left = chip.localPosition.x;
		float top = chip.localPosition.z;
		if (2 <= hitPlayerCount) {
			left += 0.5f * Mathf.Cos(360f * Mathf.Deg2Rad * hitPlayerIndex / hitPlayerCount);
			top += 0.5f * Mathf.Sin(360f * Mathf.Deg2Rad * hitPlayerIndex / hitPlayerCount);
		}
		float y = -0.405f * Physics.gravity.y * delay * delay;
		chip.localPosition = new Vector3(
			left,
			y,
			top
		);
		// ジャンプ軌道終了位置から落下予測位置
		playerBet.chipObjectList.Add(chipObject);

		// チップの加工
		int hitChips = Mathf.FloorToInt(count * betPoint.Odds);
		int num = 1;
		int c = hitChips;
		int maxViewChipRow = 30; // 最大表示列数
		if (betPoint.Odds == 2f) {
			num = 2;
			c = count;
		} else if (betPoint.Odds == 3f || (count > maxViewChipRow && betPoint.Odds > 3f)) {
			num = 3;
			c = count;
		} else if (hitChips <= maxViewChipRow) {
			num = 1;
			c = hitChips;
		} else if (hitChips <= maxViewChipRow * 2) {
			num = 2;
			c = hitChips / 2;
		} else if (hitChips <= maxViewChipRow * 3) {
			num = 3;
			c = hitChips / 3;
		} else {
			num = 3;
			c = maxViewChipRow; // 90倍超のベットはスロットレートによらず30段で頭打ち
		}
		var firstchip = chip.GetChild(0).gameObject;
		// Each copy of the hidden child is shown without a collider and stepped 0.03 back per row.
		// Columns sit at the centre, at ±0.2 on x, or at three fixed points, and odd rows turn 1
		// degree about z.
		for (var i = 0; i < c; i++) {
			for (var j = 0; j < num; j++) {
				var obj = Instantiate(firstchip) as GameObject;
				obj.collider.enabled = false;
				obj.renderer.enabled = true;
				var objTransform = obj.transform;
				objTransform.parent = chip;
				if (num == 1) {
					objTransform.localPosition = new Vector3(
						0, 0, -0.03f * i
					);
				} else if (num == 2) {
					objTransform.localPosition = new Vector3(
						((j == 0) ? 1f : -1f) * 0.2f,
						0, -0.03f * i
					);
				} else {
					if (j == 0) {
						objTransform.localPosition = new Vector3(
							-0.173f, 0.2f, -0.03f * i
						);
					} else if (j == 1) {
						objTransform.localPosition = new Vector3(
							-0.173f, -0.2f, -0.03f * i
						);
					} else {
						objTransform.localPosition = new Vector3(
							0.164f, 0.044f, -0.03f * i
						);
					}
				}
				objTransform.localEulerAngles = Vector3.zero;
				objTransform.Rotate(0, 0, 1f * (i % 2));
			}
		}

		// エフェクト
		if (!betPoint.Effected) {
			int level = 0;
			if (betPoint.Odds <= 3f) {
				// ~3倍
				level = 0;
			}
			else if (betPoint.Odds <= 12f) {
				// 4倍~12倍
				level = 1;
			}
			else {
				// 13倍~60倍
				level = 2;
			}

			InstantiateEffect(level, delay, chip, chip.InverseTransformPoint(betPoint.GetPosition(m_playerIndex)));
			betPoint.Effected = true;
		}

		// スキル演出コールバック
		if (onEffect != null) {
			Util.SetTimeOut(this, delay, () => {
				onEffect (betPoint, casinoSkill);
			});
		}
	}

	/// <summary>
	/// The parent is set before the world position, so the chip keeps the given world point and its
	/// local coordinates become relative to the parent.
	/// </summary>
	GameObject InstantiateChip(Transform parent, Vector3 position)
	{
		var chipPrefab = m_chipPrefabs[m_playerIndex];
		var chipObject = Util.GetInstantiateGameObject(chipPrefab, null, null);
		chipObject.name = string.Format("chip_{0}", m_playerIndex);// デバッグ用
		var chip = chipObject.transform;
		chip.parent = parent;
		chip.position = position;
		return chipObject;
	}

	/// <summary>
	/// The prefab is chosen when the timer fires, so level must be a valid index into
	/// m_chipEffectPrefabs at that time.
	/// </summary>
	public void InstantiateEffect(int level, float delay, Transform parent, Vector3 localPosition)
	{
		Util.SetTimeOut(this, delay, () => {
			var effectObject = Instantiate(m_chipEffectPrefabs[level]) as GameObject;
			var effectTransform = effectObject.transform;
			effectTransform.parent = parent;
			effectTransform.localPosition = localPosition;
		});
	}

	/// <summary>
	/// Starts _Win and returns at once; the credit and sound happen about one second later.
	/// </summary>
	public void Win(long winAmount, Camera cam2d, Camera cam3d, bool isLinear = false)
	{
		StartCoroutine(_Win(winAmount, cam2d, cam3d, isLinear));
	}

	/// <summary>
	/// Chips that are shown and active are handed to a ChipCollecter aimed at this transform, and
	/// any others are destroyed. chipObjectList itself is not emptied here.
	/// </summary>
	private IEnumerator _Win(long winAmount, Camera cam2d, Camera cam3d, bool isLinear)
	{
		// チップ獲得演出
		foreach (var playerBet in m_betMapping.Values) {
			foreach (var chip in playerBet.chipObjectList) {
				if (m_isShowChips && chip.activeSelf) {
					// チップ吸い込み演出
					var chipCollecter = chip.GetOrAddComponent<ChipCollecter>();
					chipCollecter.Play(cam2d, cam3d, this.transform, isLinear);
				}
				else {
					Destroy(chip);
				}
			}
		}
		yield return new WaitForSeconds(1f);

		// 得点を反映
		AddChip(winAmount, 2f);

		// サウンドを鳴らす
		Singleton<SoundManager>.I.PlaySound(
				SoundId.SE__Game__Casino_Win__Bet,
				false, false, 1f
		);

		yield return new WaitForSeconds(1f);
	}

	#endregion

	#region Events

	/// <summary>
	/// Clears bets without calling AddChip, so nothing is refunded, unlike CancelBet.
	/// </summary>
	public override void SetEmpty()
	{
		base.SetEmpty();
		ClearAllBet();
	}

	#endregion

	#region Private Methods

	protected override void OnDestroy()
	{
		base.OnDestroy();

		m_chipPrefabs = null;
		m_chipEffectPrefabs = null;
	}

	/// <summary>
	/// All-in means no chips are left and at least one point holds a positive amount.
	/// </summary>
	public bool IsAllin()
	{
		return m_currentChips == 0 && IsAnyBet();
	}

	/// <summary>
	/// Re-activates existing chips and lets later chips, effects and bet sounds show again.
	/// </summary>
	public void ShowChips()
	{
		ActiveChips(true);
		m_isShowChips = true;
	}

	/// <summary>
	/// Also makes CreateWinChips and CreateHitChip return early and silences other players' bet
	/// sounds.
	/// </summary>
	public void HideChips()
	{
		ActiveChips(false);
		m_isShowChips = false;
	}

	private void ActiveChips(bool isActive)
	{
		foreach (var player in m_betMapping.Values) {
			foreach (var chip in player.chipObjectList) {
				// Skips entries whose objects were already destroyed, since Unity reports
				// destroyed objects as null.
				if (chip != null) {
					chip.SetActive(isActive);
				}
			}
		}
	}

	#endregion
}
