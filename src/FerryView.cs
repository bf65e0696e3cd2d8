/*
 * Builds one ferry from a shared prefab, sizes it by resource id, then loads its model and texture
 * asynchronously before it appears. Once the texture is applied, the model gets its shaders, a
 * button, an entrance mesh for tinting and splash effects. It enters State.Standing, runs the
 * caller's callback and may take over the field camera. Each frame Update keeps the 2D label
 * upright, shows the wake effect while walking and, once the ferry reaches State.End, releases the
 * camera and may open a tutorial. While the camera is held, LateUpdate eases it toward the ferry
 * and keeps resort touches disabled.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class FerryView : PathAgentView
{
	public const float FERRY_PASSENGER_RATIO = 1.05f;

	[SerializeField]
	int m_id;
	[SerializeField]
	UserPlaneFerry m_userPlaneFerry;
	public int id { get { return m_id; } }
	public UserPlaneFerry userPlaneFerry { get { return m_userPlaneFerry; } }
	[SerializeField]
	Renderer m_mainRenderer;  // 本体
	public Renderer mainRenderer { get { return m_mainRenderer; } }
	[SerializeField]
	Renderer m_cullNoneRenderer;
	public Renderer cullNoneRenderer { get { return m_cullNoneRenderer; } }

	SoundHelper m_soundHelper;
	[SerializeField]
	GameObject m_effectRoot;
	[SerializeField]
	GameObject m_30100effect3dRootRight;
	[SerializeField]
	GameObject m_30100effect3dRootLeft;
	[SerializeField]
	GameObject m_30200effect3dRoot;
	[SerializeField]
	GameObject m_30300effect3dRoot;
	[SerializeField]
	GameObject m_root3d;
	[SerializeField]
	Transform m_root2d;
	public Transform root2d { get { return m_root2d; } }
	Vector3 m_cameraPos=Vector3.zero;
	[SerializeField]
	bool m_outlineActive;
	public bool goOutside { get { return m_goOutside; } set { m_goOutside = value; } }
	bool m_goOutside;
	[SerializeField]
	float m_limitMinX = -120.0f;
	[SerializeField]
	float m_limitMaxX =  120.0f;
	/// <summary>
	/// Raises the base offset by the ferry's planeFerryId; for example, id 3 gives (0, 0.5, -2.2),
	/// and any id other than 2 or 3 leaves the base offset unchanged.
	/// </summary>
	public Vector3 labelOffset {
		get {
			var y = 0.0f;
			switch (userPlaneFerry.planeFerryId) {
			case 1:
				y = 0.0f;
				break;
			case 2:
				y = 0.3f;
				break;
			case 3:
				y = 0.5f;
				break;
			default:
				break;
			}
			return m_labelOffset + new Vector3 (0, y, 0);
		}
	}
	ResortFieldCamera m_fieldCamera;
	[SerializeField]
	GameObject m_effect;
	[SerializeField]
	Transform m_effectTrans;
	[SerializeField]
	GameObject m_overIcon;

	float m_effectPosX;

	MeshRenderer m_meshRenderer;

	// パーティクル
	GameObject m_effectRight;
	GameObject m_effectLeft;
	GameObject m_effectCenter;

	// Model
	GameObject m_model;
	public GameObject Model { get { return m_model; } }
	AnimatorAbstract m_ferryAnimator;

	/// <summary>
	/// Swaps the shader on every child renderer, inactive ones included, to the toon shader when
	/// outlines are on and the albedo shader otherwise; setting renderer.material gives each
	/// renderer its own material instance.
	/// </summary>
	void InitMaterial(GameObject instantiatedObject){
		Shader shader = m_outlineActive ? MaterialManager.I.toonShader : MaterialManager.I.albedoShader;
		Renderer[] plts = instantiatedObject.transform.GetComponentsInChildren<Renderer>(true);
		foreach (Renderer plt in plts) {
			plt.material.shader = shader;
		}
	}

	// パーティクル生成
	void CreateEffect(int prefabId){
		// Prefab 30100 gets two splash effects on its left and right roots, and 30200 gets one on
		// its center root. The null checks stop a second call from spawning duplicates; other
		// prefab ids get none.
		switch (prefabId) {
		case 30100:
			if (m_effectRight == null) {
				Util.GetResourceGameObject(ref m_effectRight, "Prefabs/Effect/ef_water_splash/ef_water splash", m_30100effect3dRootRight.transform, Vector3.zero);
			}
			if (m_effectLeft == null) {
				Util.GetResourceGameObject(ref m_effectLeft, "Prefabs/Effect/ef_water_splash/ef_water splash", m_30100effect3dRootLeft.transform, Vector3.zero);
			}
			break;

		case 30200:
			if (m_effectCenter == null) {
				Util.GetResourceGameObject(ref m_effectCenter, "Prefabs/Effect/ef_water_splash/ef_water splash", m_30200effect3dRoot.transform, Vector3.zero);
			}
			break;

		case 30300:
			break;

		default:
			break;
		}
	}

	public delegate void InstantiatedCallback(FerryView ferryView);

	/**
	 * 生成
	 */
	Vector3 m_labelOffset = new Vector3(0.0f, 0.0f, -2.2f);
	/// <summary>
	/// Picks the scale from the resource id divided by ten; for example, 30305 / 10 = 3030 gives
	/// 1.5 and 30201 / 10 = 3020 gives 1.25. Initialization starts before the method returns, but
	/// the model only appears later, when its asynchronous loads finish.
	/// </summary>
	public static void Create( ref FerryView ferryView, UserPlaneFerry userPlaneFerry, Transform parent, int resourceId, bool outlineActive = false, ResortController ctrl=null, InstantiatedCallback callback=null) {
		Util.GetResourceObject(ref ferryView, "Prefabs/Resort/Ferry", parent, Vector3.zero);
		if (resourceId/10==3030) {
			ferryView.transform.localScale = new Vector3 (1.5f, 1.5f, 1.5f);
		} else if (resourceId/10==3020) {
			ferryView.transform.localScale = new Vector3 (1.25f, 1.25f, 1.25f);
		} else {
			ferryView.transform.localScale = Vector3.one;
		}
		ferryView.InitAsync (userPlaneFerry, resourceId, outlineActive, ctrl?ctrl.fieldCamera:null, ctrl, callback);
		ferryView.m_effectPosX = ferryView.m_effectTrans.localPosition.x;
	}

	/// <summary>
	/// With linear rolloff, ferry sounds play at full volume within 50 units of the listener and
	/// fade to silence at 100.
	/// </summary>
	protected override void Awake ()
	{
		m_soundHelper = GetComponent<SoundHelper>();
		m_soundHelper.seAudioSource.rolloffMode = AudioRolloffMode.Linear;
		m_soundHelper.seAudioSource.minDistance = 50.0f;
		m_soundHelper.seAudioSource.maxDistance = 100.0f;
	}

	public bool m_storageOutFirst;
	//--------------------------------------------------
	public void InitAsync( UserPlaneFerry userPlaneFerry, int resourceId, bool outlineActive, ResortFieldCamera fieldCamera, ResortController ctrl, InstantiatedCallback callback ){
		// Sets the movement base and records id, user data and outline choice before starting the
		// model load that the callbacks below complete.
		Init (5.0f, Vector3.forward, false, true);
		rotSpeed = 10.0f;

		m_id = userPlaneFerry.id;
		m_userPlaneFerry = userPlaneFerry;
		m_outlineActive = outlineActive;

		// The 3D root stays hidden until the texture callback re-enables it, so the model is never
		// seen untextured.
		m_root3d.gameObject.SetActive(false);

		ResortTrafficModelParser parser = new ResortTrafficModelParser ( resourceId );
		string assetBundleName = PartialAssetBundleLabel.TrafficModels__.ToString () + parser.prefabId.ToString ();
		string assetBundleTextureName = PartialAssetBundleLabel.TrafficTextures__.ToString () + parser.resourceId.ToString ();

		// The success callback places the model under m_root3d, zeroes its local rotation and
		// scale, and then requests the texture; the rest of the setup runs only once that texture
		// arrives.
		ResourceManager.I.InstantiateGameObjectAsync( assetBundleName, parser.prefabName, delegate(GameObject instantiatedObject){
			m_model = instantiatedObject;
			instantiatedObject.transform.localPosition = new Vector3(0.0f,0.08f,0.0f);
			instantiatedObject.transform.localScale    = Vector3.one;
			instantiatedObject.transform.localEulerAngles = Vector3.zero;

			SetTextureAsync (parser.resourceId, delegate {
				InitMaterial(instantiatedObject);
			
				instantiatedObject.gameObject.AddComponent<Button>();
				instantiatedObject.gameObject.GetComponent<Button>().SetBtnName("Ferry_"+m_id.ToString());

				m_root3d.gameObject.SetActive(true);

				// 船の入り口色を変える準備
				MeshRenderer[] meshRenderers = instantiatedObject.GetComponentsInChildren<MeshRenderer>(true);
				// Keeps the last mesh whose object name contains the prefab id; UpdateOverIcon
				// tints this mesh, and if none matches the field stays null.
				foreach(MeshRenderer mesh in meshRenderers){
					if (mesh.gameObject.name.Contains(parser.prefabId.ToString())){m_meshRenderer = mesh;}
				}
				
				m_state = State.Standing;
				
				if(callback != null){
					callback(this);
				}
				// The camera-follow branch runs only when the stored flag check returns 0, and it
				// sets the flag afterwards. It also clears ferryAutoCameraEnable, so the enable is
				// spent even when no camera is taken. The camera is held only when one was passed
				// in and the user has no record of the end tutorial id.
				if (Singleton<LocalDataManager>.I.CheckFerryAutoCameraFlag() == 0) {
					if (Singleton<LocalDataManager>.I.ferryAutoCameraEnable) {
						if (fieldCamera != null && !Singleton<ServerDataManager>.I.ExistUserTutorial((int)Singleton<TutorialManager>.I.GetEndTutorialId())) {
							m_fieldCamera = fieldCamera;
							m_cameraPos = fieldCamera.transform.position;
						}
						Singleton<LocalDataManager>.I.ferryAutoCameraEnable = false;
					}

					Singleton<LocalDataManager>.I.SetFerryAutoCameraFlag();
				}
				else {
					m_fieldCamera = null;
				}
				
				CreateEffect(parser.prefabId);

			});

			// アニメーター
			Animator targetAnimator = null;
			// When several animators exist, the last one found drives the added BusAnimator;
			// without any animator, Play and Stop skip animation.
			foreach(Animator animator in instantiatedObject.GetComponentsInChildren<Animator>(true)) {
				targetAnimator = animator;
			}
			m_ferryAnimator = null;
			if(targetAnimator != null) {
				m_ferryAnimator = gameObject.AddComponent<BusAnimator>();
				m_ferryAnimator.AttachAnimator(targetAnimator);
			}

		}, delegate(NetworkErrorCode failedCode){
		}, m_root3d.transform, Vector3.zero);
	}

	//--------------------------------------------------

	public void SetTextureAsync( int resourceId, Action successAction = null ){
		ResortTrafficModelParser parser = new ResortTrafficModelParser ( resourceId );
		string resourceName = resourceId.ToString ();
		string assetBundleName = PartialAssetBundleLabel.TrafficTextures__.ToString () + resourceName;
		ResourceManager.I.LoadAsync<Texture>( assetBundleName, resourceName, delegate(Texture assetObject){
			// A destroyed Unity object compares equal to null, so a texture arriving after the
			// ferry is gone is dropped before RefreshTexture touches m_model.
			if (this == null) {
				return;
			}
			RefreshTexture(assetObject);
			if(successAction != null){
				successAction();
			}
		}, delegate(NetworkErrorCode failedCode){
		}, null, true);
	}

	/// <summary>
	/// Warms the model bundle for a resource id without instantiating anything, so a later
	/// InitAsync can find it already loaded.
	/// </summary>
	public static void LoadAsync( int resourceId ) {
		ResortTrafficModelParser parser = new ResortTrafficModelParser ( resourceId );
		string assetBundleName = PartialAssetBundleLabel.TrafficModels__.ToString () + parser.prefabId.ToString ();
		ResourceManager.I.LoadAsync<GameObject>(assetBundleName, parser.prefabName, delegate(GameObject loadedObject){}, delegate(NetworkErrorCode failedCode){}, null, false);
	}

	void RefreshTexture( Texture texture )
	{
		foreach ( Renderer renderer in m_model.transform.GetComponentsInChildren<Renderer>(true) )
		{
			renderer.material.mainTexture = texture;

		}
	}

	void PlaySound()
	{
		Singleton<SoundManager>.I.PlaySoundWithHelper( m_soundHelper, 14, false, false, 1.0f ); // E_SE_MARINE_FERRY
	}

	public override void Play ()
	{
		base.Play ();
		m_effectRoot.SetActive (true);
		UpdateOverIcon ();
		if (m_ferryAnimator) m_ferryAnimator.SetBool("Play");
	}
	public override void Stop()
	{
		m_effectRoot.SetActive (false);
		if (m_ferryAnimator) m_ferryAnimator.SetBool("Stop");
	}
	public override void Pause (bool pause)
	{
		// Pausing stops effects and animation; resuming replays only if the ferry was playing, as
		// m_play records.
		base.Pause (pause);
		if (pause) {
			Stop();
		} else {
			if (m_play) {
				Play();
			}
		}
	}

	public void ResetState ()
	{
		// Ferries already marked ready keep their state; only the others return to State.Standing.
		if (ready) {
			return;
		}
		m_state = State.Standing;
	}
	public void UpdateOverIcon ()
	{
		int totalGuest = 0;
		foreach (UserBuilding ub in Singleton<ServerDataManager>.I.userBuildings) {
			if (ub == null) continue;
			if (ub.state != UserBuilding.State.Open) continue;
			totalGuest += ub.collectParameters.maxGuest;
		}
		bool activate = false;
		// The null checks cover a ferry whose model or entrance mesh has not loaded yet; the
		// entrance turns gray when activate is set and white otherwise.
		if (m_overIcon != null) {
			m_overIcon.SetActive(activate);
		}
		if (m_meshRenderer != null) {
		    m_meshRenderer.material.color =  (activate) ? Color.gray : Color.white;
		}
	}

	/// <summary>
	/// Waits the delay the tutorial manager asked for, opens the tutorial and restores default
	/// touch handling, which LateUpdate disabled while following.
	/// </summary>
	IEnumerator startTutorial(TutorialId id, float waitTime){
		yield return new WaitForSeconds (waitTime);
		Singleton<TutorialManager>.I.Open (id);
		ResortController ctrl = Singleton<CasinoApp>.I.currentController.GetComponent<ResortController> ();
		if (ctrl != null) {
			ctrl.SetDefaultTouchEventState();
		}
	}

	protected override void Update ()
	{
		base.Update ();

		m_root2d.rotation = Quaternion.identity;

		if (state == State.End) {
			// Clearing m_fieldCamera ends the camera follow in LateUpdate and makes the tutorial
			// check run only once per follow.
			if (m_fieldCamera != null) {
				m_fieldCamera = null;
				float waitTime;
				TutorialId id = Singleton<TutorialManager> . I . IsTriggerOpenFerryCameraEnd (out waitTime);
				if (id != TutorialId.None) {
					StartCoroutine (startTutorial (id, waitTime));
				}
			}
		}

		m_effect.SetActive (state == State.Walking);
		// Swings the wake effect sideways with the ferry's yaw; for example, at 90° it sits at
		// +|m_effectPosX|, at 0° on the center line, and at 270° on the opposite side.
		float zAngleRate = Mathf.Sin(transform.localEulerAngles.y * Mathf.Deg2Rad);
		m_effectTrans.localPosition = new Vector3 (Mathf.Abs(m_effectPosX) * zAngleRate , m_effectTrans.localPosition.y, m_effectTrans.localPosition.z);
	}

	protected override void LateUpdate ()
	{
		if (m_fieldCamera != null) {
			ResortController ctrl = Singleton<CasinoApp>.I.currentController.GetComponent<ResortController> ();
			if (ctrl != null && !ctrl.IsDisableTouchEventState()) {
				ctrl.SetDisableTouchEventState();
			}
			Vector3 pos = transform.position;
			Vector3 diff = pos - m_cameraPos;
			// The step grows with squared distance divided by 100, clamped to 1–10 units per
			// frame; for example, 20 units away gives 400 / 100 = 4 units. Within 1 unit the
			// camera snaps onto the ferry.
			if (diff.sqrMagnitude> 1.0f) {
				float rate = diff.sqrMagnitude / 100.0f;
				if (rate < 1.0f) rate = 1.0f;
				if (rate > 10.0f) rate = 10.0f;
				m_cameraPos += diff.normalized * rate;
			} else {
				m_cameraPos = transform.position;
			}
			m_fieldCamera.SetDeirectWorldPosXZ(m_cameraPos.x, m_cameraPos.z, 0.0f);
		}
	}
}
