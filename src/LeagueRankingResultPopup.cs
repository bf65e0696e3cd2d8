/*
 * Shows the result of a league period with animation, then hands off to reward popups. Show turns
 * a server response into a DivisionResult, hides every widget, adds the rank-specific large icon
 * bundles to the load list and starts _Load. _Load waits for the bundles, then Set fills sprites
 * and labels and Play runs the animation. When the rank rises or falls, Play chains the rank
 * effect, chip reward and league result coroutines and shows a skip button once the effect ends.
 * Otherwise it shows everything at once. Input reaches a small state machine through
 * HandleTouchEvent. OK leads to the rank reward state, then the chip reward state, and the popup
 * closes when both are done.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

 public class LeagueRankingResultPopup : MonoBehaviour
{
	/// <summary>
	/// Bundle labels that are loaded for this popup and released in OnDestroy. It starts with the
	/// two fixed labels from the constructor, and Show appends the before and after large icon
	/// labels.
	/// </summary>
	private List<string> m_loadAssetBundle;

	/// <summary>
	/// Builds the fixed part of the label list here, so the list exists before Show appends to it.
	/// </summary>
	public LeagueRankingResultPopup ()
	{
		var bundleList = new List<string>();
		bundleList.Add(AssetBundleLabel.Effects__Casino__Rank.ToString());
		bundleList.Add(AssetBundleLabel.Sprites__OnlineCasino__LeagueRanking.ToString());
		
		m_loadAssetBundle = bundleList;
	}

	/// <summary>
	/// True while the result is shown or while either child reward popup is open. A caller
	/// therefore sees the whole sequence, from result through both rewards, as one open period.
	/// </summary>
	public bool IsOpen
	{
		get
		{
			return m_isOpen 
				|| (m_leagueRankingRewardPopup != null && m_leagueRankingRewardPopup.isOpen)
				|| (m_rankingRewardPopup != null && m_rankingRewardPopup.isOpen);
		}
	}
	// Result Sprites
	[SerializeField]
	private Camera m_camera2dNGUI = null;
	[SerializeField]
	private Camera m_cameraEffect = null;
	[SerializeField]
	private Animator m_leagueAnimator = null;
	[SerializeField]
	private UI2DSprite m_rankSprite;
	[SerializeField]
	private UI2DSprite m_animBeforeRankSprite;
	[SerializeField]
	private UI2DSprite m_animAfterRankSprite;
	[SerializeField]
	private UILabel m_rewardTitleLabel;
	[SerializeField]
	private UILabel m_rewardChipLabel;
	[SerializeField]
	private UI2DSprite m_resultBgSprite;
	[SerializeField]
	private UI2DSprite m_beforeRankSprite;
	[SerializeField]
	private UI2DSprite m_afterRankSprite;
	[SerializeField]
	private UI2DSprite m_arrowSprite;
	[SerializeField]
	private UILabel m_rankingLabel;
	[SerializeField]
	private GameObject m_okButton;
	[SerializeField]
	private GameObject m_skipButton;
	[SerializeField]
	private List<EffectPrefab> m_effectPrefabs = null;
	/// <summary>
	/// Built in Init from the serialized m_effectPrefabs and keyed by EffectType. PlayEffect
	/// destroys entries through it, and OnDestroy disposes it.
	/// </summary>
	private GameObjectMapping<EffectType, EffectPrefab> m_effectMapping;

	/// <summary>
	/// Loads the prefab from resources, parents it and resets its transform. It then calls Init,
	/// which leaves the object inactive, so the caller must still call Show or ShowTutorial.
	/// </summary>
	public static LeagueRankingResultPopup CreateLeagueRankingResultPopup(Transform parent)
	{
		LeagueRankingResultPopup retObject = null;
		Util.GetResourceObject(ref retObject, "Prefabs/View/Casino/LeagueRankingResultPopup", null, null);
		retObject.transform.parent = parent;
		retObject.transform.Initialize(null);
		// The reward popups created later are placed 2000 units above this local position under
		// the same parent.
		retObject.transform.localPosition = new Vector3(-2000f, 0f, 0f);
		retObject.Init();
		return retObject;
	}
	
	private void Init()
	{
		// The effect camera draws one depth above the NGUI camera, so effect instances appear over
		// the 2D widgets. The child reward popups use the effect depth plus one to draw above
		// both.
		m_camera2dNGUI.depth = CustomCameraDepth.DivisionResultPopupDepth;
		m_cameraEffect.depth = CustomCameraDepth.DivisionResultPopupDepth + 1;

		m_effectMapping = new GameObjectMapping<EffectType, EffectPrefab>(m_effectPrefabs);

		gameObject.SetActive(false);
	}

	/// <summary>
	/// Set by Show and cleared only by Close. Hiding the object on OK leaves it true.
	/// </summary>
	private bool m_isOpen = false;
	/// <summary>
	/// The ref fields hold the effect assets fetched from the bundle. The other two hold the
	/// spawned instances, which OnDestroy destroys.
	/// </summary>
	private GameObject m_refRankupPrefab;
	private GameObject m_refRankdownPrefab;
	private GameObject m_rankupPrefab;
	private GameObject m_rankdownPrefab;
	private DivisionResult m_divisionResult;

	/// <summary>
	/// Reads m_divisionResult, so it is only usable after Show or ShowTutorial.
	/// </summary>
	public string Rank
	{
		get
		{
			return m_divisionResult.afterRank;
		}
	}
	
	/// <summary>
	/// Widgets and the skip button are hidden before the object is activated, so nothing appears
	/// until Set and Play have run.
	/// </summary>
	public void Show(Dictionary<string, object> leagueResponse)
	{
		m_isOpen = true;
		this.m_divisionResult = new DivisionResult(leagueResponse);
		ActiveObjects(false);
		m_skipButton.SetActive(false);
		gameObject.SetActive(true);

		// Each label is the partial label string followed by the uppercased rank; rank "G" appends
		// "G" to it. Set later asks for these same bundle names with the rank as the asset name.
		m_loadAssetBundle.Add(PartialAssetBundleLabel.Sprites__OnlineCasino__LeagueIconLarge__.ToString() + m_divisionResult.beforeRank);
		m_loadAssetBundle.Add(PartialAssetBundleLabel.Sprites__OnlineCasino__LeagueIconLarge__.ToString() + m_divisionResult.afterRank);
		StartCoroutine(_Load());
	}
	
	/// <summary>
	/// Requests all labels without clearing the cache, then polls once per frame. Set reads
	/// LeagueRanking sprites synchronously with Get, so it runs only after IsLoaded reports every
	/// label loaded. If loading never finishes, neither Set nor Play runs.
	/// </summary>
	private IEnumerator _Load()
	{
		Singleton<ResourceManager>.I.LoadAssetBundleAsyncWithoutClearCache(m_loadAssetBundle, null, false);
		
		while(!Singleton<AssetBundleManager>.I.IsLoaded(m_loadAssetBundle)) {
			yield return null;
		}
		
		Set(m_divisionResult);
		StartCoroutine(Play(m_divisionResult));
	}

	/// <summary>
	/// Feeds Show a fixed response using the keys DivisionResult reads. diffRank 1 gives an Up
	/// result, so the full rank-up animation plays. rewardChip 0 picks the no-chip sound and opens
	/// no chip popup. onceType 0 and onceId 0 open no rank reward popup. The ranking label reads
	/// "1/1".
	/// </summary>
	public void ShowTutorial()
	{
		var leagueResponse = new Dictionary<string, object>();
		leagueResponse.Add("bRank", "ZZZ");
		leagueResponse.Add("aRank", "G");
		leagueResponse.Add("diffRank", 1);
		leagueResponse.Add("rewardChip", 0);
		leagueResponse.Add("onceType", 0);
		leagueResponse.Add("onceId", 0);
		leagueResponse.Add("evOrder", 1);
		leagueResponse.Add("totalUser", 1);
		Show(leagueResponse);
	}

	/// <summary>
	/// The three enumerators are created up front and kept in fields, so SkipPlayCoroutine can stop
	/// the same instances. The default touch state is installed first, so Skip and OK are handled
	/// during playback. The OK button appears only at the end of the sequence or when Skip is
	/// pressed.
	/// </summary>
	private IEnumerator Play(DivisionResult result)
	{
		ActiveObjects(false);
		m_skipButton.SetActive(false);
		SetTouchEventState(SimpleSingleton<DefaultTouchEventState>.I);
		switch (result.GetResultType())
		{
			case DivisionResult.ResultType.Up:
			case DivisionResult.ResultType.Down:
				tmpPlayEffectCoroutine = PlayEffect(result);		// これらをResult以外でも使用するのでEffect終了時の動きは実装しない
				tmpPlayChipRewardCoroutine = PlayChipsReward(result);
				tmpPlayLeagueResultCoroutine = PlayLeagueResult(result);
				
				yield return StartCoroutine(tmpPlayEffectCoroutine);
				m_skipButton.SetActive(true);
				yield return StartCoroutine(tmpPlayChipRewardCoroutine);
				yield return StartCoroutine(tmpPlayLeagueResultCoroutine);
				m_okButton.SetActive(true);
				m_skipButton.SetActive(false);
				break;
			// With no rank change there is no animation: every widget is shown at once, the
			// animator stays hidden and no skip button appears.
			default:
				ActiveObjects(true);
				m_leagueAnimator.gameObject.SetActive(false);
				break;
		}
	}

	// ランクの変動演出を行う（変動なしでは行わない）
	private IEnumerator PlayEffect(DivisionResult result)
	{
		// Effect instances are parented under the effect camera's parent transform.
		var rankResultPanel = m_cameraEffect.transform.parent;
		// Waits add up to 4.5 seconds for Up (0.5+1.5+0.5+1.0+0.5+0.5) and 5.5 seconds for Down
		// (0.5+1.0+0.5+1.0+1.0+1.0+0.5). The None case yields nothing and ends at once.
		switch (result.GetResultType())
		{
			case DivisionResult.ResultType.Up:
				m_leagueAnimator.gameObject.SetActive(true);
				m_leagueAnimator.SetBool("Rankup", true);
				yield return new WaitForSeconds(0.5f);
				Singleton<SoundManager>.I.PlaySound(1017, false, false, 1f);
				yield return new WaitForSeconds(1.5f);
				
				// The effect is looked up by name in the Rank effects bundle. If it is missing, no
				// instance is made and only the timing and sounds run.
				m_refRankupPrefab = Singleton<AssetBundleManager>.I.Get<GameObject>(AssetBundleLabel.Effects__Casino__Rank, "rank_up");
				if(m_refRankupPrefab != null)
				{
					m_rankupPrefab = (GameObject) GameObject.Instantiate(m_refRankupPrefab);
					m_rankupPrefab.transform.parent = rankResultPanel;
					Util.RefreshShader(m_rankupPrefab);
					// Assigning transform.parent keeps the world transform, so scale and position
					// are reset to sit at the panel's origin.
					m_rankupPrefab.transform.localScale = Vector3.one;
					m_rankupPrefab.transform.localPosition = Vector3.zero;
				}
				
				yield return new WaitForSeconds(0.5f);
				
				yield return new WaitForSeconds(1.0f);
				
				m_leagueAnimator.SetBool("Rankup", false);
				m_leagueAnimator.gameObject.SetActive(false);
				yield return new WaitForSeconds(0.5f);
				
				yield return new WaitForSeconds(0.5f);
				m_effectMapping.Destroy(EffectType.Rankup);				
				m_rankSprite.gameObject.SetActive(true);
				break;
				
			case DivisionResult.ResultType.Down:
				m_leagueAnimator.gameObject.SetActive(true);
				m_leagueAnimator.SetBool("Rankdown", true);		
				yield return new WaitForSeconds(0.5f);
				Singleton<SoundManager>.I.PlaySound(523, false, false, 1f);
				yield return new WaitForSeconds(1.0f);
				Singleton<SoundManager>.I.PlaySound(524, false, false, 1f);
				yield return new WaitForSeconds(0.5f);
				
				m_refRankdownPrefab = Singleton<AssetBundleManager>.I.Get<GameObject>(AssetBundleLabel.Effects__Casino__Rank, "rank_down");
				if(m_refRankdownPrefab != null)
				{
					m_rankdownPrefab = (GameObject) GameObject.Instantiate(m_refRankdownPrefab);
					m_rankdownPrefab.transform.parent = rankResultPanel;
					Util.RefreshShader(m_rankdownPrefab);
					m_rankdownPrefab.transform.localScale = Vector3.one;
					m_rankdownPrefab.transform.localPosition = Vector3.zero;
				}
				
				yield return new WaitForSeconds(1.0f);
				Singleton<SoundManager>.I.PlaySound(525, false, false, 1f);
				yield return new WaitForSeconds(1.0f);
				
				m_leagueAnimator.SetBool("Rankup", false);
				m_leagueAnimator.gameObject.SetActive(false);
				m_rankSprite.gameObject.SetActive(true);
				
				yield return new WaitForSeconds(1.0f);
				Singleton<SoundManager>.I.PlaySound(526, false, false, 1f);
				yield return new WaitForSeconds(0.5f);
				m_effectMapping.Destroy(EffectType.Rankdown);				
				break;
		}
	}

	// チップ報酬の演出を行う
	private IEnumerator PlayChipsReward(DivisionResult result)
	{
		// The title label and the chip label's parent slide in together over 0.5 seconds. The
		// sound plays once the slide has finished, and which sound plays depends on whether
		// rewardChip is positive.
		MoveInLeft(m_rewardTitleLabel.transform);
		MoveInLeft(m_rewardChipLabel.transform.parent);
		yield return new WaitForSeconds(0.5f);
		
		if(result.rewardChip > 0)
		{
			Singleton<SoundManager>.I.PlaySound(61, false, false, 1f);
		}else{
			Singleton<SoundManager>.I.PlaySound(330, false, false, 1f);
		}
		yield return new WaitForSeconds(0.5f);
	}

	// リーグ結果の演出を行う
	private IEnumerator PlayLeagueResult(DivisionResult result)
	{
		// Only the background's parent slides in. The ranking label and the rank icons appear at
		// once without a tween.
		MoveInLeft(m_resultBgSprite.transform.parent);
		m_rankingLabel.transform.parent.gameObject.SetActive(true);
		m_beforeRankSprite.gameObject.SetActive(true);
		m_arrowSprite.gameObject.SetActive(true);
		m_afterRankSprite.gameObject.SetActive(true);
		yield return new WaitForSeconds(0.5f);
		Singleton<SoundManager>.I.PlaySound(330, false, false, 1f);
	}

	// 演出をスキップする
	private void SkipPlayCoroutine()
	{
		// Stops the stored enumerators, then reaches the end state directly by showing every
		// widget, the OK button included. The animator stays hidden and the skip button is
		// removed.
		StopCoroutine(tmpPlayEffectCoroutine);
		StopCoroutine(tmpPlayChipRewardCoroutine);
		StopCoroutine(tmpPlayLeagueResultCoroutine);
		
		ActiveObjects(true);
		m_leagueAnimator.gameObject.SetActive(false);
		m_skipButton.SetActive(false);
	}
	
	/// <summary>
	/// Takes the current local position as the target, jumps 1000 units left and tweens back with
	/// ease-in-out. For a target of (200,50,0) it starts at (-800,50,0) and passes (-300,50,0) at a
	/// lerp value of 0.5. The target is read at call time, so a call during a running tween would
	/// capture a midway position.
	/// </summary>
	private void MoveInLeft(Transform trans, float duration = 0.5f)
	{
		var toPosition = trans.localPosition;
		var fromPosition = toPosition + Vector3.left * 1000f;
		trans.localPosition = fromPosition;
		trans.gameObject.SetActive(true);
		Util.TweenValueToWithParam(trans.gameObject, 0f, 1f, duration, new System.Action<float>((val)=>{
			trans.localPosition = Vector3.Lerp(fromPosition, toPosition, val);
		}), null, iTween.Hash("easetype", iTween.EaseType.easeInOutQuad));
	}

	// サーバのに結果によってSpriteの差し替えを行う
	private void Set(DivisionResult result)
	{
		var resultType = result.GetResultType();
		// For Up or Down, the large before and after icons go to the animation sprites. Errors in
		// every LoadAsync call here are ignored, leaving the previous sprite, and the callbacks
		// may fire after Set returns.
		if(resultType != DivisionResult.ResultType.None)
		{
			Singleton<ResourceManager>.I.LoadAsync<Sprite>(
				PartialAssetBundleLabel.Sprites__OnlineCasino__LeagueIconLarge__.ToString() + result.beforeRank,
				result.beforeRank,
				(assetObject) =>
				{
					m_animBeforeRankSprite.sprite2D = assetObject as Sprite;
				},
				(errorCode) =>
				{
				},
				null, true, PosType.TAIL, true
			);
			Singleton<ResourceManager>.I.LoadAsync<Sprite>(
				PartialAssetBundleLabel.Sprites__OnlineCasino__LeagueIconLarge__.ToString() + result.afterRank,
				result.afterRank,
				(assetObject) =>
				{
					m_animAfterRankSprite.sprite2D = assetObject as Sprite;
				},
				(errorCode) =>
				{
				},
				null, true, PosType.TAIL, true
			);
			// Up uses the "line_up_keep" background and Down uses "line_down".
			m_resultBgSprite.sprite2D = resultType == DivisionResult.ResultType.Up ? Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__OnlineCasino__LeagueRanking, "line_up_keep") : Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__OnlineCasino__LeagueRanking, "line_down");
		}

		// The large after-rank icon is loaded whatever the result type, since m_rankSprite is
		// shown in every case.
		Singleton<ResourceManager>.I.LoadAsync<Sprite>(
			PartialAssetBundleLabel.Sprites__OnlineCasino__LeagueIconLarge__.ToString() + result.afterRank,
			result.afterRank,
			(assetObject) =>
			{
				m_rankSprite.sprite2D = assetObject as Sprite;
			},
			(errorCode) =>
			{
			},
			null, true, PosType.TAIL, true
		);
		
		m_rewardChipLabel.text = Util.FormatNumber(result.rewardChip);

		// The small icons are read synchronously by rank name from the LeagueIconSmall bundle.
		Sprite bRankSprite = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__OnlineCasino__LeagueIconSmall, result.beforeRank);
		m_beforeRankSprite.sprite2D = bRankSprite;
		
		Sprite aRankSprite = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__OnlineCasino__LeagueIconSmall, result.afterRank);
		m_afterRankSprite.sprite2D = aRankSprite;

		// A positive absence term replaces the ranking with localized text. Otherwise the label
		// shows rank over total, such as myRanking 3 and allNum 120 giving "3/120".
		if (result.absenceTerm > 0) {
			m_rankingLabel.text = Util.GetString("LEAGUE_ABSENCE_TEXT");
		} else {
			m_rankingLabel.text = string.Format("{0}/{1}", result.myRanking, result.allNum);
		}
	}

	/// <summary>
	/// The chip label, result background and ranking label are toggled through their parents, the
	/// same transforms MoveInLeft slides. The skip button is not included and is set separately by
	/// the callers.
	/// </summary>
	private void ActiveObjects(bool active)
	{
		m_leagueAnimator.gameObject.SetActive(active);
		m_rankSprite.gameObject.SetActive(active);
		m_rewardTitleLabel.gameObject.SetActive(active);
		m_rewardChipLabel.transform.parent.gameObject.SetActive(active);
		m_beforeRankSprite.gameObject.SetActive(active);
		m_arrowSprite.gameObject.SetActive(active);
		m_afterRankSprite.gameObject.SetActive(active);
		m_resultBgSprite.transform.parent.gameObject.SetActive(active);
		m_rankingLabel.transform.parent.gameObject.SetActive(active);
		m_okButton.SetActive(active);
	}

	/// <summary>
	/// Child reward popups are left alone, so IsOpen stays true while either is still open.
	/// </summary>
	public void Close()
	{
		gameObject.SetActive(false);
		m_isOpen = false;
	}

	// サーバーから受けとったLeagueのデータを持つ
	private class DivisionResult
	{
		private string bRank;
		private string aRank;
		private int diffRank;
		public int absenceTerm;
		public int rewardChip;
		public Reward.Type rewardType;
		public int rewardId;
		public int myRanking;
		public int allNum;
		
		/// <summary>
		/// Uppercasing makes "g" and "G" name the same bundle and asset.
		/// </summary>
		public string beforeRank
		{
			get{
				return bRank.ToUpper();
			}
		}
		
		public string afterRank
		{
			get{
				return aRank.ToUpper();
			}
		}
	
		public DivisionResult(Dictionary<string, object> leagueResponse)
		{
			if(leagueResponse.ContainsKey("bRank"))
			{
				bRank = leagueResponse["bRank"].ToString();
			}
			if(leagueResponse.ContainsKey("aRank"))
			{
				aRank = leagueResponse["aRank"].ToString();
			}
			if(leagueResponse.ContainsKey("diffRank"))
			{
				diffRank = Util.ParseInt(leagueResponse, "diffRank", 0);
			}
			if(leagueResponse.ContainsKey("absenceTerm"))
			{
				absenceTerm = Util.ParseInt(leagueResponse, "absenceTerm", 0);
			}
			else{
				// An absent absenceTerm counts as present in the league, so Set shows the ranking
				// numbers.
				absenceTerm = 0;
			}
			if(leagueResponse.ContainsKey("rewardChip"))
			{
				rewardChip = Util.ParseInt(leagueResponse, "rewardChip", 0);
			}
			if(leagueResponse.ContainsKey("onceType"))
			{
				rewardType = (Reward.Type)Util.ParseInt(leagueResponse, "onceType", 0);
			}
			if(leagueResponse.ContainsKey("onceId"))
			{
				rewardId = Util.ParseInt(leagueResponse, "onceId", 0);
			}
			if(leagueResponse.ContainsKey("evOrder"))
			{
				myRanking = Util.ParseInt(leagueResponse, "evOrder", 0);
			}
			if(leagueResponse.ContainsKey("totalUser"))
			{
				allNum = Util.ParseInt(leagueResponse, "totalUser", 0);
			}
		}
		
		/// <summary>
		/// Only the sign of diffRank is used: 2 gives Up, -1 gives Down, and 0 or a missing key
		/// gives None.
		/// </summary>
		public ResultType GetResultType(){
			if(diffRank > 0)
			{
				return ResultType.Up;
			}else if(0 > diffRank)
			{
				return ResultType.Down;
			}else{
				return ResultType.None;
			}
		}

		// ランク報酬の有無
		public bool ExistRankReward(){
			// Needs both a type other than None and a positive id; ShowTutorial's zeros fail both
			// tests.
			return Reward.Type.None != rewardType && 0 < rewardId ;
		}
		
		// チップ報酬の有無
		public bool ExistChipReward()
		{
			return 0 < rewardChip;
		}
		
		public enum ResultType
		{
			None = 0,
			Up = 1,
			Down = 2,
		}
	}

	[System.Serializable]
	class EffectPrefab : GameObjectPrefab<EffectType>
	{
	}
	private enum EffectType
	{
		Rankup = 0,
		Rankdown = 1,
		Reward = 2,
	}

	/// <summary>
	/// HandleTouchEvent returns the next state, or null to stay in the current one. Init runs once
	/// on entry through SetTouchEventState.
	/// </summary>
	private interface TouchEventState
	{
		void Init(LeagueRankingResultPopup ctrl);
		TouchEventState HandleTouchEvent(LeagueRankingResultPopup ctrl);
	}

	// 初期状態
	private TouchEventState m_touchEventState;
	
	private IEnumerator tmpPlayEffectCoroutine;
	private IEnumerator tmpPlayChipRewardCoroutine;
	private IEnumerator tmpPlayLeagueResultCoroutine;
	/// <summary>
	/// Created by the reward states, read by IsOpen, and destroyed in OnDestroy.
	/// </summary>
	private LeagueRankingRewardPopup m_leagueRankingRewardPopup;
	private RankingRewardPopup m_rankingRewardPopup;

	// ResultのTouchEvent
	private class DefaultTouchEventState : SimpleSingleton<DefaultTouchEventState>, TouchEventState
	{
		public void Init(LeagueRankingResultPopup ctrl)
		{
		}

		public TouchEventState HandleTouchEvent(LeagueRankingResultPopup ctrl)
		{
			// Pressing raycasts against the NGUI camera to record the hit button, and releasing
			// acts on that button's name. OK hides the popup, but m_isOpen stays set, and moves to
			// the rank reward state, whose Init may open a child popup. Skip stays in this state.
			if(Input.GetMouseButtonDown(0))
			{
				Singleton<ButtonManager>.I.Raycast(Input.mousePosition, ctrl.m_camera2dNGUI);
			}
			
			if(Input.GetMouseButtonUp(0))
			{
				Button pushedButton = Singleton<ButtonManager>.I.hitButton;
				if(pushedButton != null){
					switch(pushedButton.btnName){
						case "OK":
							ctrl.gameObject.SetActive(false);
							return SimpleSingleton<LeagueRankingRewardTouchEventState>.I;
						case "Skip":
							ctrl.SkipPlayCoroutine();
							break;
					}
				}
			}
			return null;
		}
	}

	// 報酬表示中のTouchEvent
	private class LeagueRankingRewardTouchEventState : SimpleSingleton<LeagueRankingRewardTouchEventState>, TouchEventState
	{
		public void Init(LeagueRankingResultPopup ctrl)
		{
			// Without a rank reward the field stays null, so the next HandleTouchEvent goes
			// straight to the chip reward state.
			if(ctrl.m_divisionResult.ExistRankReward())
			{
				ctrl.m_leagueRankingRewardPopup = LeagueRankingRewardPopup.CreateRankRewardPopup(ctrl.transform.parent);
				ctrl.m_leagueRankingRewardPopup.SetDepth(ctrl.m_cameraEffect.depth + 1);
				ctrl.m_leagueRankingRewardPopup.transform.localPosition = Vector3Utils.AddY(ctrl.transform.localPosition, 2000f);
				ctrl.m_leagueRankingRewardPopup.Open(ctrl.m_divisionResult.afterRank, ctrl.m_divisionResult.rewardType, ctrl.m_divisionResult.rewardId);
			}
		}

		/// <summary>
		/// Forwards touches to the child popup while it is open, and advances once it is closed or
		/// was never created.
		/// </summary>
		public TouchEventState HandleTouchEvent(LeagueRankingResultPopup ctrl)
		{
			if(ctrl.m_leagueRankingRewardPopup == null)
			{
				return SimpleSingleton<RankingRewardTouchEventState>.I;
			}
			else if(!ctrl.m_leagueRankingRewardPopup.isOpen)
			{
				return SimpleSingleton<RankingRewardTouchEventState>.I;
			}
			else{
				ctrl.m_leagueRankingRewardPopup.HandleTouchEvent();
			}
			return null;
		}
	}

	// ランク報酬表示中のTouchEvent
	private class RankingRewardTouchEventState : SimpleSingleton<RankingRewardTouchEventState>, TouchEventState
	{
		public void Init(LeagueRankingResultPopup ctrl)
		{
			// Opens a chip popup for the rewardChip amount only when that amount is positive.
			if(ctrl.m_divisionResult.ExistChipReward())
			{
				ctrl.m_rankingRewardPopup = RankingRewardPopup.CreateRankingRewardPopup(ctrl.transform.parent);
				ctrl.m_rankingRewardPopup.SetDepth(ctrl.m_cameraEffect.depth + 1);
				ctrl.m_rankingRewardPopup.transform.localPosition = Vector3Utils.AddY(ctrl.transform.localPosition, 2000f);
				ctrl.m_rankingRewardPopup.Open(Reward.Type.Chip, 0, ctrl.m_divisionResult.rewardChip, true);
			}
		}

		public TouchEventState HandleTouchEvent(LeagueRankingResultPopup ctrl)
		{
			// With no chip popup open, the whole sequence ends: this popup closes and the state
			// returns to default.
			if(ctrl.m_rankingRewardPopup == null)
			{
				ctrl.Close();
				return SimpleSingleton<DefaultTouchEventState>.I;
			}
			else if(!ctrl.m_rankingRewardPopup.isOpen)
			{
				ctrl.Close();
				return SimpleSingleton<DefaultTouchEventState>.I;
			}
			else{
				ctrl.m_rankingRewardPopup.HandleTouchEvent();
			}
			return null;
		}
	}

	/// <summary>
	/// Null means stay. States are singletons, so the identity check means Init runs only on a real
	/// change of state.
	/// </summary>
	private void SetTouchEventState(TouchEventState touchEventState)
	{
		if(touchEventState == null) return;
		if(m_touchEventState == touchEventState) return;
		
		m_touchEventState = touchEventState;
		m_touchEventState.Init(this);
	}
	
	/// <summary>
	/// Called by the owner; does nothing until Play has set a state.
	/// </summary>
	public void HandleTouchEvent()
	{
		if(m_touchEventState == null)
		{
			return;
		}
		TouchEventState nextTouchEventState = m_touchEventState.HandleTouchEvent(this);
		SetTouchEventState(nextTouchEventState);
	}

	/// <summary>
	/// Releases the labels in m_loadAssetBundle, including the rank icons that Show appended. It
	/// then disposes the effect mapping and destroys any child popups and effect instances still
	/// alive.
	/// </summary>
	protected virtual void OnDestroy()
	{
		Singleton<ResourceManager>.I.StopLoadingAssetBundles();
		Singleton<AssetBundleManager>.I.Release(m_loadAssetBundle, false, true);
		if(m_effectPrefabs != null){
			m_effectPrefabs.Clear();
		}
		if(m_effectMapping != null){
			m_effectMapping.Dispose();
		}
		if (m_rankingRewardPopup != null) {
			Destroy(m_rankingRewardPopup.gameObject);
		}
		if (m_leagueRankingRewardPopup != null) {
			Destroy(m_leagueRankingRewardPopup.gameObject);
		}
		
		if (m_rankupPrefab != null) {
			Destroy(m_rankupPrefab);
		}
		m_rankupPrefab = null;
		
		if (m_rankdownPrefab != null) {
			Destroy(m_rankdownPrefab);
		}
		m_rankdownPrefab = null;
		m_refRankupPrefab = null;
		m_refRankdownPrefab = null;
	}
}
