/*
 * Runs a multi-round chip-recovery roulette. Show fills the wheel for round 0, plays an intro,
 * then enables the spin button; HandleTouchEvent runs the caller's pre-effect, which calls Spin.
 * _PlayRound drives _Spin, which turns the needle in 15° steps, slows it onto a slot holding the
 * round's result, highlights that slot and advances m_RoundIndex. Between rounds the wheel is
 * refilled behind a transition effect; after the last round the total is shown and the completion
 * callback fires. m_IsPlaying keeps spins from overlapping, and all effects come from
 * m_EffectMapping, placed over the wheel frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class ChipRecoveryView : MonoBehaviour
{
	/// <summary>
	/// Filled with a 1-based round number by ShowRoundEffect and ShowRotateEffect, so round index 0
	/// gives "round 1".
	/// </summary>
	private const string ROUND_ASSET_NAME_FMT = "round {0}";
	private const string ROTATE_ASSET_NAME_FMT = "slot_roulette_kaiten_{0}";


	/// <summary>
	/// Start stacks these by depth: background lowest, NGUI one above, overlay two above; each
	/// effect is shown under one camera's parent.
	/// </summary>
	[SerializeField]
	Camera m_BgCamera2d;
	[SerializeField]
	Camera m_NguiCamera2d;
	[SerializeField]
	Camera m_OwCamera2d;

	[SerializeField]
	Transform m_FrameTrans;
	/// <summary>
	/// Slots around the wheel. Their count sets the angle per slot in _Spin: eight slots give 45°.
	/// </summary>
	[SerializeField]
	List<RateData> m_RateDataList;
	[SerializeField]
	List<RoundData> m_RoundDataList;

	[SerializeField]
	GameObject m_SpinButton;

	[SerializeField]
	TotalChipResult m_TotalChipResult;

	[SerializeField]
	List<EffectPrefab> m_EffectPrefabs;

	/// <summary>
	/// Built in Start from m_EffectPrefabs; gets, shows and hides one effect object per EffectType.
	/// </summary>
	GameObjectMapping<EffectType, EffectPrefab> m_EffectMapping;

	/// <summary>
	/// Incremented by _Spin at the end of each spin and compared with the result count in
	/// _PlayRound to choose the next round or the finish.
	/// </summary>
	int m_RoundIndex;
	RecoveryResult m_RecoveryResult;

	Action m_OnSpinComplete;

	#region auto generated

	private Transform SlotRouletteTrans
	{
		get { return m_FrameTrans.parent.parent; }
	}

	private Transform UiParent
	{
		get { return m_NguiCamera2d.transform.parent; }
	}

	private Transform BackgroundParent
	{
		get { return m_BgCamera2d.transform.parent; }
	}

	private Transform OverwrapParent
	{
		get { return m_OwCamera2d.transform.parent; }
	}

	#endregion

	[SerializeField]
	Transform m_transPoint;
	[SerializeField]
	GameObject m_gokou;

	[SerializeField]
	private UI2DSprite m_titleRenderer;
	[SerializeField]
	private UI2DSprite m_frameRenderer;
	[SerializeField]
	private UI2DSprite m_pointRenderer;
	[SerializeField]
	private UI2DSprite m_ButtonRenderer;
	[SerializeField]
	private UI2DSprite[] m_pieceRenderer;

	[SerializeField]
	private UIPanel m_uiPanel;

	/// <summary>
	/// Read in parallel with m_pieceRenderer in Start, so that array must not be longer than this
	/// one.
	/// </summary>
	string[] m_pieceSpriteName = {
	"help_reel_rainbow",
	"help_reel_purple",
	"help_reel_sky",
	"help_reel_blue",
	"help_reel_skull",
	"help_reel_red",
	"help_reel_green",
	"help_reel_orange"
	};

	/// <summary>
	/// Maps a position in the sorted board to a slot index. The smallest value goes to slot 4, the
	/// next to slot 3, and the largest (position 7) to slot 0.
	/// </summary>
	int[] m_rateDataTable = { 4, 3, 2, 6, 7, 1, 5, 0 };

	/// <summary>
	/// Extra spin seconds, indexed by the slot the needle will stop on.
	/// </summary>
	float[] AddTime = { 0.5f, 0.5f, 0.4f, 0.3f, 0.2f, 0.0f, 0.7f, 0.6f };

	/// <summary>
	/// Set by Show. HandleTouchEvent runs it before each spin and passes it a callback that starts
	/// the spin.
	/// </summary>
	Func<Transform, Action, IEnumerator> m_preChipRecoveryEffectFunc;

	/// <summary>
	/// The object deactivates itself here, so IsOpen stays false until Show turns it on.
	/// </summary>
	void Start()
	{
		m_BgCamera2d.depth = CustomCameraDepth.SlotRouletteViewDepth;
		m_NguiCamera2d.depth = CustomCameraDepth.SlotRouletteViewDepth + 1.0f;
		m_OwCamera2d.depth = CustomCameraDepth.SlotRouletteViewDepth + 2.0f;

		m_EffectMapping = new GameObjectMapping<EffectType, EffectPrefab>(m_EffectPrefabs);

		Init();

		gameObject.SetActive(false);

		m_titleRenderer.sprite2D = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__ChipRecovery, "help_title");
		m_frameRenderer.sprite2D = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__ChipRecovery, "help_mainreel");
		m_pointRenderer.sprite2D = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__ChipRecovery, "help_mainreel_dot");
		m_ButtonRenderer.sprite2D = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__ChipRecovery, "help_btn_start");

		for (int i = 0; i < m_pieceRenderer.Length; i++)
		{
			m_pieceRenderer[i].sprite2D = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__ChipRecovery, m_pieceSpriteName[i]);
		}
	}

	/// <summary>
	/// Puts the view back in its idle state: total hidden, spin button and its effect off, needle
	/// Animator off, point sprite untinted.
	/// </summary>
	void Init()
	{
		m_TotalChipResult.Root.SetActive(false);
		EnableSpinButton(false);

		var anim = m_transPoint.GetComponent<Animator>();
		anim.enabled = false;
		m_pointRenderer.color = Color.white;

		m_gokou.SetActive(false);
	}

	public bool IsOpen()
	{
		return gameObject.activeSelf;
	}

	void SetResult(int win)
	{
		// 結果表示。
		m_TotalChipResult.TotalChipsLabel.text = Util.FormatNumber(win);
	}

	/// <summary>
	/// Ignored while the view is open, so a second call can't reset a run in progress. State is
	/// stored before the object is activated.
	/// </summary>
	public void Show(RecoveryResult recoveryResult, Action onShowComplete,
			Action onSpinComplete, Func<Transform, Action, IEnumerator> preChipRecoveryEffectFunc)
	{
		if (!IsOpen())
		{
			Init();

			// ラウンドインデックス初期化。
			m_RoundIndex = 0;
			// ルレット結果設定。
			m_RecoveryResult = recoveryResult;
			// ルレット完了コールバック設定。
			m_OnSpinComplete = onSpinComplete;
			// ルレット演出生成処理設定。
			m_preChipRecoveryEffectFunc = preChipRecoveryEffectFunc;

			SetResult(m_RecoveryResult.winChip);
			// The object must be active before StartCoroutine, because Unity won't start
			// coroutines on an inactive GameObject.
			gameObject.SetActive(true);
			StartCoroutine(_Show(onShowComplete));
		}
	}

	/// <summary>
	/// Resets the roulette root, runs its fade Animator for 0.2 + 1.2 + 0.6 = 2.0 s with two
	/// sounds, and fills the board for round 0 before the fade.
	/// </summary>
	IEnumerator _Show(Action onShowComplete)
	{
		var rouletteTrans = SlotRouletteTrans;
		rouletteTrans.localScale = Vector3.one;
		rouletteTrans.localPosition = new Vector3(100f, 600.0f, 0.0f);
		rouletteTrans.gameObject.SetActive(true);
		var fadeAnimator = rouletteTrans.GetComponent<Animator>();
		fadeAnimator.enabled = true;

		CreateSpinRoulette(0);

		yield return new WaitForSeconds(0.2f);
		Singleton<SoundManager>.I.PlaySound(615, false);
		yield return new WaitForSeconds(1.2f);
		Singleton<SoundManager>.I.PlaySound(616, false);
		yield return new WaitForSeconds(0.6f);
		fadeAnimator.enabled = false;

		StartCoroutine(_PlayRoundStart(m_RoundIndex));

		// Fires right after the round-start coroutine begins, which is 0.5 s before the spin
		// button appears.
		if(onShowComplete != null)
			onShowComplete();
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Writes one round's board values into the slot labels through m_rateDataTable. Board
	/// positions whose mapped slot is past the list end are skipped.
	/// </summary>
	void CreateSpinRoulette(int roundIndex)
	{
		var rouletteBoard = m_RecoveryResult.RouletteBoards[roundIndex];
		// Sorts the stored board in place, so the table maps ascending values to fixed slots.
		rouletteBoard.Sort();
		for (int i = 0; i < rouletteBoard.Count; ++i)
		{
			var chips = rouletteBoard[i];
			var rateDataIndex = m_rateDataTable[i];
			if (rateDataIndex < m_RateDataList.Count)
			{
				var rateData = m_RateDataList[rateDataIndex];
				rateData.Chips = chips;
				rateData.ChipsLabel.text = chips.ToString();
				// Zero or negative values keep Chips set but hide the label.
				rateData.ChipsLabel.gameObject.SetActive(0 < chips);
			}
		}
	}

	/// <summary>
	/// Shows the round's change effect, swaps the board one second in, then hides the effect a
	/// second later. m_RoundDataList needs an entry for every round index.
	/// </summary>
	IEnumerator CreateSpinRouletteWithEffect(int roundIndex)
	{
		var round = m_RoundDataList[roundIndex];
		ShowEffectToCenterRoulette(round.ChangeEffectType, OverwrapParent, m_OwCamera2d);
		yield return new WaitForSeconds(1.0f);
		CreateSpinRoulette(roundIndex);
		Singleton<SoundManager>.I.PlaySound(76, false);
		yield return new WaitForSeconds(1.0f);
		m_EffectMapping.Hide(round.ChangeEffectType);
	}

	/// <summary>
	/// m_IsPlaying stays true until _PlayRound finishes, so touches during a spin start nothing.
	/// </summary>
	public void Spin()
	{
		if (!m_IsPlaying)
		{
			StartCoroutine(_PlayRound());
		}
	}

	IEnumerator _PlayRoundStart(int roundIndex)
	{
		var round = m_RoundDataList[roundIndex];
		yield return new WaitForSeconds(0.5f);
		EnableSpinButton(true);
	}

	bool m_IsPlaying;
	/// <summary>
	/// results[m_RoundIndex] is read before the spin, and _Spin increments the index afterwards.
	/// With three results, finishing round 0 gives 1 &lt; 3, which leads to the transition;
	/// finishing round 2 gives 3, which leads to the final branch.
	/// </summary>
	IEnumerator _PlayRound()
	{
		m_IsPlaying = true;

		var results = m_RecoveryResult.RouletteResults;

		yield return StartCoroutine(_Spin(m_RoundIndex, results[m_RoundIndex]));

		if (m_RoundIndex < results.Count)
		{
			yield return StartCoroutine(CreateSpinRouletteWithEffect(m_RoundIndex));
			StartCoroutine(_PlayRoundStart(m_RoundIndex));
		}
		else if (m_OnSpinComplete != null)
		{
			// The total appears only when a completion callback was supplied.
			m_TotalChipResult.Root.SetActive(true);
			if (m_RecoveryResult.winChip > 0)
			{
				Singleton<SoundManager>.I.PlaySound(614, false);
				m_gokou.SetActive(true);
			}
			else
			{
				Singleton<SoundManager>.I.PlaySound(92, false);
			}

			Util.PlayAnimation(m_TotalChipResult.Root.animation);

			yield return new WaitForSeconds(3.0f);

			m_OnSpinComplete();
		}

		// Cleared only after the transition or the 3 s result wait, so Spin stays blocked through
		// them.
		m_IsPlaying = false;
	}

	/// <summary>
	/// Spins for a set time, then slows until the needle rests on a slot whose Chips equals the
	/// result. It then highlights the slot and increments m_RoundIndex.
	/// </summary>
	IEnumerator _Spin(int roundIndex, int chips)
	{
		var round = m_RoundDataList[roundIndex];

		var time = 0.0f;
		var speed = 0.0f;
		var curve = round.SpeedCurve;

		float actualAngleZ = m_transPoint.localEulerAngles.z;

		// 止まる場所
		var stopRate = m_RateDataList[0];

		int randomIndex = 0;
		// When several slots hold the result, one is picked at random. When none do, slot 0 is
		// used.
		var rates = m_RateDataList.FindAll(x => x.Chips == chips);
		if (rates != null && 0 < rates.Count)
		{
			randomIndex = UnityEngine.Random.Range(0, rates.Count);
			stopRate = rates[randomIndex];
		}

		// Used only to pick AddTime. Example: Time 3, slot 2 adds 0.4 s, and rand 0 gives 3.4 -
		// 0.1 = 3.3 s.
		int index = m_RateDataList.FindIndex(x => x == stopRate);


		// Sets both the ±0.1 s time change and the side of the stop offset below.
		int rand = UnityEngine.Random.Range(0, 2);

		// ルーレットを回す。
		float roundTime = round.Time + AddTime[index] + ((rand == 0) ? -0.1f : 0.1f);
		while (time < roundTime)
		{
			var perTime = time / roundTime;
			speed = round.BaseSpeed * curve.Evaluate(perTime);

			var beforeAngleZ = actualAngleZ;
			float adjustBeforeAngleZ = m_transPoint.localEulerAngles.z;
			actualAngleZ = beforeAngleZ - Time.deltaTime * speed;
			// Keeps the exact angle in actualAngleZ but shows it rounded down to 15° steps.
			// Example: -37.4 floors to -38, -38/15 floors to -3, so the needle shows -45.
			float nowAngleZ = Mathf.Floor(actualAngleZ);
			nowAngleZ = Mathf.Floor(nowAngleZ / 15.0f);
			nowAngleZ *= 15.0f;
			m_transPoint.localEulerAngles = new Vector3(0.0f, 0.0f, nowAngleZ);

			KachiKachiSound(adjustBeforeAngleZ, nowAngleZ);

			yield return null;

			time += Time.deltaTime;
		}

		// With eight slots: 45° per slot, a stop offset of 15° and a tolerance window of ±4.5°
		// around the slot's angle.
		float perAngle = (360.0f / m_RateDataList.Count);

		float randRange = perAngle / 3;

		float threshold = (perAngle * .1f);
		float maxAngleZ = stopRate.RotateTrans.localEulerAngles.z + threshold;
		float minAngleZ = stopRate.RotateTrans.localEulerAngles.z - threshold;
		// Wraps negative angles into 0–360 so they compare with the localEulerAngles value read
		// back.
		if (minAngleZ < 0.0f)
			minAngleZ = 360.0f + minAngleZ;

		float stopAngleZ = stopRate.RotateTrans.localEulerAngles.z;
		stopAngleZ += ((rand == 0) ? randRange : -randRange);
		if (stopAngleZ < 0.0f)
			stopAngleZ = 360.0f + stopAngleZ;
		var afterAngleZ = m_transPoint.localEulerAngles.z;

		float actualAngleZ2 = afterAngleZ;
		// Keeps turning at the last timed speed while the shown angle is above the stop angle or
		// outside the slot window.
		while (stopAngleZ < afterAngleZ
			   || afterAngleZ < minAngleZ || maxAngleZ < afterAngleZ)
		{
			float deltaAngleZ = Time.deltaTime * speed;

			var beforeAngleZ2 = actualAngleZ2;
			float adjastBeforeAngleZ = m_transPoint.localEulerAngles.z;
			actualAngleZ2 = beforeAngleZ2 - deltaAngleZ;
			if (actualAngleZ2 < 0.0f)
				actualAngleZ2 = 360.0f + actualAngleZ2;

			float nowAngleZ = Mathf.Floor(actualAngleZ2);
			nowAngleZ = Mathf.Floor(nowAngleZ / 15.0f);
			nowAngleZ *= 15.0f;

			m_transPoint.localEulerAngles = new Vector3(0.0f, 0.0f, nowAngleZ);
			afterAngleZ = m_transPoint.localEulerAngles.z;

			// カチカチ音
			KachiKachiSound(adjastBeforeAngleZ, afterAngleZ);

			// When the exact angle passed the stop angle during this frame, the needle is set
			// straight to the stop angle.
			var isAfterStop = (actualAngleZ2 < stopAngleZ && stopAngleZ < beforeAngleZ2);

			if (isAfterStop)
			{
				m_transPoint.localEulerAngles = new Vector3(0.0f, 0.0f, stopAngleZ);
				break;
			}

			// Within 90° of the stop angle, speed drops by 1.5 per frame, down to 1.5% of
			// BaseSpeed (6 for a BaseSpeed of 400).
			float diff = Mathf.Abs(stopAngleZ - actualAngleZ2);
			diff %= 360f;
			if (diff < 90f)
			{
				speed -= 1.5f;
				speed = Mathf.Max(speed, round.BaseSpeed * 0.015f);
			}

			yield return null;
		}

		// The needle Animator is enabled only after the needle has stopped.
		var fadeAnimator = m_transPoint.GetComponent<Animator>();
		fadeAnimator.enabled = true;

		yield return new WaitForSeconds(0.5f);

		// A win also shows an amount-based effect for 3 s. A zero result only plays a sound and
		// waits 2 s.
		if (0 < chips)
		{
			ShowAtariWaku(stopRate);
			var rateEffectType = ShowAtariEffectByRate(chips);
			yield return new WaitForSeconds(3.0f);
			m_EffectMapping.Hide(rateEffectType);
		}
		else
		{
			ShowAtariWaku(stopRate);
			Singleton<SoundManager>.I.PlaySound(614, false);
			yield return new WaitForSeconds(2.0f);
		}

		m_RoundIndex++;
	}

	/// <summary>
	/// Plays the tick sound at most once per frame, whenever the shown 15° step changed.
	/// </summary>
	void KachiKachiSound(float beforeAngleZ, float afterAngleZ)
	{
		if (beforeAngleZ != afterAngleZ)
		{
			Singleton<SoundManager>.I.PlaySound(303, false);
		}
	}

	/// <summary>
	/// Places the frame effect under the slot's rotating parent, at its ParentTrans pose and layer.
	/// The render queue is set 8 above the slot image's draw-call material, using baseMaterial when
	/// there is no dynamic material.
	/// </summary>
	void ShowAtariWaku(RateData rateData)
	{
		var waku = m_EffectMapping.Get(
			EffectType.Atari_Waku,
			rateData.RotateTrans,
			Vector3.one,
			rateData.ParentTrans.localPosition,
			rateData.ParentTrans.localRotation,
			rateData.ParentTrans.gameObject.layer);

		var dynamicMaterial = rateData.ImageSprite.drawCall.dynamicMaterial ?? rateData.ImageSprite.drawCall.baseMaterial;
		var materialRenderQueue = waku.GetOrAddComponent<MaterialRenderQueue>();
		materialRenderQueue.SetRenderQueue(dynamicMaterial.renderQueue + 8);
		var syncHelper = materialRenderQueue.gameObject.AddComponent<SyncNGUIDepthHelper>();
		syncHelper.SetTarget(m_uiPanel, 8, false);

		waku.SetActive(true);
	}
	/// <summary>
	/// A rate of 8 or more gives Atari_Low plus Atari_Gokou behind the wheel, 5–7 gives Atari_High,
	/// and lower gives Atari_Low. The returned overlay type is hidden by _Spin.
	/// </summary>
	EffectType ShowAtariEffectByRate(int rate)
	{
		var rateEffectType = EffectType.Atari_Low;
		if (8 <= rate)
		{
			rateEffectType = EffectType.Atari_Low;
			ShowEffectToCenterRoulette(EffectType.Atari_Gokou, BackgroundParent, m_BgCamera2d);
		}
		else if (5 <= rate)
		{
			rateEffectType = EffectType.Atari_High;
		}

		Singleton<SoundManager>.I.PlaySound(613, false);
		ShowEffectToCenterRoulette(rateEffectType, OverwrapParent, m_OwCamera2d);

		return rateEffectType;
	}

	/// <summary>
	/// Gives "END" for zero or negative chips.
	/// </summary>
	string GetResultText(int chips)
	{
		return (0 < chips) ? chips.ToString() : "END";
	}

	public void HandleTouchEvent()
	{
		// hitButton is read before the raycast, so a hit found on a press is seen on a later call,
		// when the release comes.
		Button button = Singleton<ButtonManager>.I.hitButton;

		if (Input.GetMouseButtonDown(0) && button == null)
		{
			Singleton<ButtonManager>.I.Raycast(Input.mousePosition, m_NguiCamera2d);
		}

		if (Input.GetMouseButtonUp(0) && button != null)
		{
			switch (button.btnName)
			{
				case "Spin":
					EnableSpinButton(false);
					// Hides the button first so the pre-effect can't be started twice. The spin
					// begins only in the callback.
					StartCoroutine(m_preChipRecoveryEffectFunc(OverwrapParent, () =>
					{
						Singleton<SoundManager>.I.PlaySound(77, false);
						Spin();
						ShowEffectToCenterRoulette(EffectType.ButtonImpact, OverwrapParent, m_OwCamera2d);
					}));
					break;
			}
		}
	}

	/// <summary>
	/// Acts only when the state changes, so the button effect is shown or hidden once per change.
	/// </summary>
	void EnableSpinButton(bool enable)
	{
		if (m_SpinButton.activeSelf != enable)
		{
			m_SpinButton.SetActive(enable);
			if (enable)
			{
				ShowEffectToCenterRoulette(EffectType.Button, OverwrapParent, m_OwCamera2d);
			}
			else
			{
				m_EffectMapping.Hide(EffectType.Button);
			}
		}
	}

	void ShowEffectToCenterRoulette(GameObject go, Transform parent, Camera camera,
			float xOffset = 0.0f, float yOffset = 0.0f, float zOffset = 0.0f)
	{
		// Converts the frame's position through the NGUI camera to screen space and back through
		// the given camera, so the effect lines up with the wheel in that camera's layer.
		var objWs = m_NguiCamera2d.WorldToScreenPoint(m_FrameTrans.position);
		var localPosOw = camera.ScreenToWorldPoint(objWs);

		var effectTrans = go.transform;
		effectTrans.parent = parent;
		effectTrans.position = localPosOw;
		// x and y offsets add to the converted position. Local z is replaced by zOffset.
		effectTrans.localPosition = new Vector3(effectTrans.localPosition.x + xOffset,
				effectTrans.localPosition.y + yOffset, zOffset);

		go.SetActive(true);
	}

	/// <summary>
	/// The caller owns the returned instance.
	/// </summary>
	GameObject ShowRotateEffect(int roundIndex)
	{
		var rotateEffectPrefab = Singleton<AssetBundleManager>.I.Get<GameObject>(AssetBundleLabel.Effects__Casino__OnlineSlot2__Rotate, string.Format(ROTATE_ASSET_NAME_FMT, roundIndex + 1));
		var rotateEffect = Util.GetInstantiateGameObject(rotateEffectPrefab);
		Util.RefreshShader(rotateEffect);

		ShowEffectToCenterRoulette(rotateEffect, BackgroundParent, m_BgCamera2d);

		return rotateEffect;
	}

	GameObject ShowRoundEffect(int roundIndex)
	{
		var roundEffectPrefab = Singleton<AssetBundleManager>.I.Get<GameObject>(AssetBundleLabel.Effects__Casino__OnlineSlot2__RoundV46, string.Format(ROUND_ASSET_NAME_FMT, roundIndex + 1));
		var roundEffect = Util.GetInstantiateGameObject(roundEffectPrefab);
		Util.RefreshShader(roundEffect);

		// Placed 60 units above the wheel centre.
		ShowEffectToCenterRoulette(roundEffect, OverwrapParent, m_OwCamera2d, 0.0f, 60.0f, 0.0f);

		return roundEffect;
	}

	void ShowEffectToCenterRoulette(EffectType type, Transform parent, Camera camera,
			float xOffset = 0.0f, float yOffset = 0.0f, float zOffset = 0.0f)
	{
		var effect = m_EffectMapping.Get(type);
		ShowEffectToCenterRoulette(effect, parent, camera, xOffset, yOffset, zOffset);
	}

	/// <summary>
	/// Clears the prefab list and disposes the mapping. Each step is skipped if its object was
	/// never created.
	/// </summary>
	protected virtual void OnDestroy()
	{
		if (m_EffectPrefabs != null)
		{
			m_EffectPrefabs.Clear();
		}

		if (m_EffectMapping != null)
		{
			m_EffectMapping.Dispose();
		}
	}

	/// <summary>
	/// One wheel slot. RotateTrans is the parent of ParentTrans, and the child label and sprite are
	/// looked up on first use.
	/// </summary>
	[Serializable]
	class RateData
	{
		public int Chips;
		public Transform ParentTrans;
		UILabel m_CachedChipsLabel;
		UI2DSprite m_CachedImageSprite;

		public Transform RotateTrans
		{
			get { return ParentTrans.parent; }
		}

		public UI2DSprite ImageSprite
		{
			get
			{
				// A destroyed Unity object also compares equal to null here, so the lookup runs
				// again.
				if (m_CachedImageSprite == null)
				{
					m_CachedImageSprite = ParentTrans.GetComponentInChildren<UI2DSprite>();
				}
				return m_CachedImageSprite;
			}
		}

		public UILabel ChipsLabel
		{
			get
			{
				if (m_CachedChipsLabel == null)
				{
					m_CachedChipsLabel = ParentTrans.GetComponentInChildren<UILabel>();
				}
				return m_CachedChipsLabel;
			}
		}
	}

	/// <summary>
	/// One round's spin settings. Time is in seconds, BaseSpeed is in degrees per second,
	/// SpeedCurve is sampled over normalised time from 0 to 1, and ChangeEffectType is shown when
	/// the board changes to this round.
	/// </summary>
	[Serializable]
	class RoundData
	{
		public float Time;
		public float BaseSpeed;
		public AnimationCurve SpeedCurve;
		public EffectType ChangeEffectType;
	}

	[Serializable]
	class TotalChipResult
	{
		public GameObject Root;
		public UILabel TotalChipsLabel;
	}

	enum EffectType
	{
		None,
		Button,
		ButtonImpact,
		Atari_Low,
		Atari_Middle,
		Atari_High,
		Atari_Gokou,
		Atari_Waku,
	}

	[Serializable]
	class EffectPrefab : GameObjectPrefab<EffectType>
	{

	}
}
