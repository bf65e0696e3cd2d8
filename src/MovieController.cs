/*
 * Plays an optional how-to-play movie for an online game, then hands control to a preset next
 * controller. OnInit reads the game type and next-controller settings from a dictionary. OnLoaded
 * asks the player whether to watch, and OnUpdate advances a state machine each frame: it tracks
 * the bundle download, then plays the movie through coroutines that first wait out any active
 * popup. Declining, or having no movie bundle, switches controllers and records the type as
 * watched unless it is Top.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class MovieController : ControllerAbstruct {
	CasinoApp.SwitchControllerParam m_switchControllerParam;
	OnlineGame.Type				m_onlineGameType;
	[SerializeField]
	State						m_state;	

	protected override BgmId GetMainBgmId() { return BgmId.None;}

	public override void OnInit(object param) {

		Dictionary<string, object> dicParam = param as Dictionary<string, object>;

		if (dicParam != null) {
			object switchControllerParam;

			if (dicParam.TryGetValue("nextControllerParam", out switchControllerParam)) {
				m_switchControllerParam	= switchControllerParam as CasinoApp.SwitchControllerParam;
			}

			object onlineGameType;

			if (dicParam.TryGetValue("onlineGameType", out onlineGameType)) {
				m_onlineGameType	= (OnlineGame.Type)Util.ConvertInt(onlineGameType);
			}
		}

		AddLoadingAssetBundleLabels(OnlineGameControllerAbstruct.loadingAssetBundlePathes);

		// Idle keeps OnUpdate inert until OnLoaded chooses Loading or NoWatch.
		m_state				= State.Idle;
	}

	public static bool HasMovie(OnlineGame.Type onlineGameType) {
		return Singleton<AssetBundleManifestManager>.I.Contains(GetMovieBundlePath(onlineGameType));
	}

	protected override void OnLoaded(object param) {
		base.OnLoaded(param);

		// Top never gets the prompt, and neither does a type whose bundle is absent from the
		// manifest.
		if (m_onlineGameType != OnlineGame.Type.Top && HasMovie(m_onlineGameType)) {
			Singleton<CommonUIManager>.I.ShowPopupYesNo(Util.GetString("SEE_HOW_TO_PLAY"), false,
            () => {             
				Singleton<PostUIView>.I.nowloadingView.ShowNowloading(true);
				Singleton<PostUIView>.I.nowloadingView.SetNowloadingRate(0);

				Singleton<ResourceManager>.I.LoadAssetBundleAsyncWithoutClearCache(new List<string>(){GetMovieBundlePath(m_onlineGameType)}, null, false);
				// From here OnUpdate polls the load each frame.
				m_state	= State.Loading;
			}, () => {
				m_state	= State.NoWatch;
			}, null);
		}
		else {
			m_state				= State.NoWatch;
		}
	}
	
	static string GetMovieAssetName(OnlineGame.Type onlineGameType) {
		// Zero-pads the enum's integer value to two digits, so a value of 3 gives "03".
		return ((int)onlineGameType).ToString("D2");
	}

	static string GetMovieBundlePath(OnlineGame.Type onlineGameType) {
		// Bundle path is the label text followed by the two-digit asset name.
		return PartialAssetBundleLabel.Movies__CasinoTutorials__.ToString() + GetMovieAssetName(onlineGameType);
	}

	protected override void OnUpdate() {
		base.OnUpdate();

		switch (m_state) {
		case State.Idle:
			return;

		case State.NoWatch:
			SwitchController();
			return;

		case State.Loading:
			// Progress is pushed every frame until the bundle reports loaded, then forced to 1.
			Singleton<PostUIView>.I.nowloadingView.SetNowloadingRate(Singleton<ResourceManager>.I.loadingProgress);
			if (!Singleton<AssetBundleManager>.I.IsLoaded(GetMovieBundlePath(m_onlineGameType))) {
				return;
			}
			Singleton<PostUIView>.I.nowloadingView.SetNowloadingRate(1);
			m_state	= State.Watch;
			return;
		
		case State.Watch:
			Singleton<PostUIView>.I.nowloadingView.Hidden();
			// Moving to Watching before PlayMovie makes this branch run once, so only one
			// coroutine chain starts.
			m_state	= State.Watching;
			PlayMovie();
			return;
		
		case State.Watching:
			return;
		}
	}

	void AddWatchedCasinoTutorialMovie() {
		if (m_onlineGameType != OnlineGame.Type.Top) {
			Singleton<LocalDataManager>.I.AddWatchedCasinoTutorialMovie(m_onlineGameType);
		}
	}

	void SwitchController() {
		AddWatchedCasinoTutorialMovie();
		Singleton<CasinoApp>.I.SwitchController(m_switchControllerParam.controllerName, m_switchControllerParam.param, m_switchControllerParam.switchedAction, m_switchControllerParam.fadeSpeed, false, false);
	}

	void PlayMovie() {
		StartCoroutine(PlayMovieCoroutine());
	}

	System.Collections.IEnumerator PlayMovieCoroutine () {
		while (Singleton<CommonUIManager>.I.IsActive()) yield return null;

		// Recorded on every play, including replays.
		AddWatchedCasinoTutorialMovie();
		Movie.Play(GetMovieBundlePath(m_onlineGameType), GetMovieAssetName(m_onlineGameType));

		StartCoroutine(ShowHowToPlayPopup(Util.GetString("SEE_HOW_TO_PLAY_AGAIN")));
	}

	System.Collections.IEnumerator ShowHowToPlayPopup(string text) {
		while (Singleton<CommonUIManager>.I.IsActive()) yield return null;

		if (m_onlineGameType == OnlineGame.Type.Top) {
			// Top skips the replay offer.
			SwitchController();
			yield break;
		}

		Singleton<CommonUIManager>.I.ShowPopupYesNo(text, false,
			() => {
				// Accepting restarts the play chain, so the movie repeats until the player
				// declines.
				PlayMovie();
			}, () => {
				SwitchController();
			}, null);
	}

	enum State {
		Idle,
		NoWatch,
		Loading,
		Watch,
		Watching,
	}
}
