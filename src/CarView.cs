/*
 * Runs one traffic vehicle on the resort field, on top of the path movement inherited from
 * PathAgentView. InitAsync calls Init, then asynchronously instantiates the model under m_root3d
 * and loads its texture through SetTextureAsync. Only when both loads finish does it run Loaded,
 * which sets up shaders, color, animator, button, the trigger collider and the marker transforms,
 * and then sets the state to Standing. Each frame, Update advances the state machine, counts down
 * the accident-free distance and starts the category-icon fade cycle; iTween drives that cycle by
 * calling methods by name. StartWait, EndWait and the chara-wait pair stop and resume the car
 * relative to other cars and characters, and LateUpdate eases an optional field camera toward the
 * car.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CarView : PathAgentView
{
	/// <summary>
	/// Default has the same underlying value as Red, so the two compare equal.
	/// </summary>
	public enum BusColor
	{
		Red,
		Blue,
		Default = 0
	}

	/// <summary>
	/// Invoked once, after the model and its texture have loaded and Loaded has run.
	/// </summary>
	public delegate void InstantiatedCallback(CarView instantiatedCarView);

	/// <summary>
	/// Maps a car model id to the sound name given to the button in Loaded; ids not listed get
	/// "52".
	/// </summary>
	private static Dictionary<int, string> SoundList;

	/// <summary>
	/// The instantiated model, null until InitAsync's load callback runs; Destroy removes only this
	/// object.
	/// </summary>
	private GameObject m_model;

	private int m_carId;

	public bool m_charaEvent;

	private int m_carModelId;

	[SerializeField]
	private GameObject m_root3d;

	[SerializeField]
	private GameObject m_cateroryIconRoot;

	[SerializeField]
	private GameObject m_iconHotel;

	[SerializeField]
	private GameObject m_iconCasino;

	[SerializeField]
	private GameObject m_iconShop;

	[SerializeField]
	private GameObject m_iconFood;

	[SerializeField]
	private GameObject m_iconLeisure;

	[SerializeField]
	private GameObject m_shadow;

	[SerializeField]
	private GameObject m_frontRight;

	[SerializeField]
	private GameObject m_frontLeft;

	[SerializeField]
	private GameObject m_front;

	/// <summary>
	/// Remaining travel distance during which IsAccidentNoneDistance reports true; Update subtracts
	/// the distance moved each frame and clamps the value at zero.
	/// </summary>
	[SerializeField]
	private float m_accidentNoneDistance;

	private Button m_button;

	private SoundHelper m_soundHelper;

	/// <summary>
	/// Read only in Loaded to choose the shader, so a change after loading has no effect on the
	/// model.
	/// </summary>
	private bool m_outlineActive;

	[SerializeField]
	private GameObject m_effect;

	public IEnumerator m_startBusstopCoroutine;

	public IEnumerator m_endBusstopCoroutine;

	public int m_disableBusstopId = -1;

	public int m_disableBusstopModelPosId = -1;

	public bool m_disableGetoffAndRideDisable;

	[SerializeField]
	private GameObject m_delayPos;

	[SerializeField]
	public Transform m_accidentFront;

	[SerializeField]
	public Transform m_accidentRear;

	[SerializeField]
	private int m_nowPassengers;

	public bool m_notFirstBusstop;

	protected List<UVKeyAnimation> m_uvKeyAnimationList = new List<UVKeyAnimation>();

	/// <summary>
	/// Smoothed point the field camera follows; seeded from the camera's position when the camera
	/// is taken over.
	/// </summary>
	private Vector3 m_cameraPos = Vector3.zero;

	/// <summary>
	/// Passed to Init, but InitAsync then overwrites speed with carSpeed.
	/// </summary>
	private float m_defaultBusSpeed = 3f;

	/// <summary>
	/// Remembered so that a color set before the model exists is still applied in Loaded.
	/// </summary>
	private Color m_carColor = Color.white;

	private Renderer[] m_modelRenderers;

	private BusAnimator m_busAnimator;

	public CarHitView m_hitView;

	/// <summary>
	/// Requested visibility, kept even while a chara event hides the car so SetCharaEvent(false)
	/// can restore it.
	/// </summary>
	private bool m_visible = true;

	/// <summary>
	/// True when this model supports m_effect; Play, StopRoutine and the visibility methods only
	/// toggle m_effect while it is true.
	/// </summary>
	private bool m_effectEnabled = true;

	public ResortFieldCamera m_fieldCamera;

	private Camera m_camera2d;

	private Camera m_camera3d;

	private GameInformationView.GameInformationViewCallback m_gameInformationViewCallback;

	private bool m_showHotel;

	private bool m_showCasino;

	private bool m_showShop;

	private bool m_showFood;

	private bool m_showLeisure;

	/// <summary>
	/// Enabled category icons in the fixed order hotel, casino, shop, food, leisure;
	/// m_currentShowIconIndex indexes into it.
	/// </summary>
	private List<GameObject> m_showIcons = new List<GameObject>();

	private int m_currentShowIconIndex;

	/// <summary>
	/// True while a fade cycle is running; Update starts a new cycle when icons exist and this is
	/// false.
	/// </summary>
	private bool m_playIconAnime;

	private PathAgentView.State m_oldState;

	private int m_disableCount;

	/// <summary>
	/// Seconds spent in WaitReady; Update resumes the car once this passes one second.
	/// </summary>
	private float m_walkingWaitTime;

	private GameObject m_objDelayEffect;

	private GameObject m_objAccidentEffect;

	private GameObject m_objRepairEffect;

	public int carId
	{
		get
		{
			return m_carId;
		}
	}

	public GameObject cateroryIconRoot
	{
		get
		{
			return m_cateroryIconRoot;
		}
	}

	public Button button
	{
		get
		{
			return m_button;
		}
	}

	public SoundHelper soundHelper
	{
		get
		{
			return m_soundHelper;
		}
	}

	public int NowPassengers
	{
		get
		{
			return m_nowPassengers;
		}
		set
		{
			m_nowPassengers = value;
		}
	}

	static CarView()
	{
		SoundList = new Dictionary<int, string>();
		SoundList.Add(10301, "53");
		SoundList.Add(10302, "53");
		SoundList.Add(10101, "52");
		SoundList.Add(10102, "52");
		SoundList.Add(10201, "53");
		SoundList.Add(10202, "53");
	}

	/// <summary>
	/// Expects a SoundHelper on the same object; the sound source fades linearly between 20 and 70
	/// units.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		m_soundHelper = GetComponent<SoundHelper>();
		m_soundHelper.seAudioSource.rolloffMode = AudioRolloffMode.Linear;
		m_soundHelper.seAudioSource.minDistance = 20f;
		m_soundHelper.seAudioSource.maxDistance = 70f;
		// sharedMaterial is shared by every renderer using that material, so this render queue
		// applies to all of them, not only this car's shadow.
		m_shadow.transform.GetComponentInChildren<Renderer>().sharedMaterial.renderQueue = 1008;
		HiddenBuldingCategoryIcons();
		m_nowPassengers = 0;
	}

	public void SetGameInformationViewCallback(GameInformationView.GameInformationViewCallback callback)
	{
		m_gameInformationViewCallback = callback;
	}

	/// <summary>
	/// Includes inactive children; Renderer.material gives each renderer its own material instance
	/// before the texture is set.
	/// </summary>
	private void RefreshTexture(Texture texture)
	{
		Renderer[] componentsInChildren = m_model.transform.GetComponentsInChildren<Renderer>(true);
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			componentsInChildren[i].material.mainTexture = texture;
		}
	}

	/// <summary>
	/// Runs only after the texture is applied, and relies on m_model being the same object as
	/// instantiatedObject.
	/// </summary>
	private void Loaded(GameObject instantiatedObject, int modelId = 10100)
	{
		Shader shader = (!m_outlineActive) ? Shader.Find("Custom/Albedo") : Shader.Find("Custom/Outline");
		m_modelRenderers = instantiatedObject.transform.GetComponentsInChildren<Renderer>(true);
		Renderer[] modelRenderers = m_modelRenderers;
		foreach (Renderer renderer in modelRenderers)
		{
			renderer.material.shader = shader;
		}
		SetCarColor(m_carColor);
		// Takes the first Animator found; a model without one makes this index throw.
		Animator animator = instantiatedObject.GetComponentsInChildren<Animator>(true)[0];
		m_busAnimator = base.gameObject.AddComponent<BusAnimator>();
		m_busAnimator.AttachAnimator(animator);
		// An existing button is reused, so setting the name and sound below also refreshes it.
		if (m_button == null)
		{
			m_button = instantiatedObject.AddComponent<Button>();
		}
		m_button.SetBtnName("Bus");
		m_hitView = instantiatedObject.AddComponent<CarHitView>();
		m_hitView.view = this;
		BoxCollider component = instantiatedObject.GetComponent<BoxCollider>();
		float num = component.center.x - component.size.x / 2f;
		// The original box width and center are captured before widening, so the accident markers
		// use the unwidened size.
		float x = component.size.x;
		float x2 = component.center.x;
		component.isTrigger = true;
		// Widening by 1.3 while shifting the center by -0.65 keeps the +x face fixed and extends
		// only the -x side: a box with center 0 and size 4 spans -2..2 and becomes -3.3..2.
		component.size = new Vector3(component.size.x + 1.3f, component.size.y, component.size.z);
		component.center = new Vector3(component.center.x - 0.65f, component.center.y, component.center.z);
		// Default effect height; a child named "EffectEnable" overrides it and re-enables the
		// effect even if InitAsync disabled it.
		float y = m_effect.transform.localPosition.y;
		if (m_effectEnabled)
		{
			m_effect.SetActive(false);
			m_effectEnabled = false;
		}
		Transform[] componentsInChildren = m_model.transform.GetComponentsInChildren<Transform>(true);
		foreach (Transform transform in componentsInChildren)
		{
			if (transform.name == "EffectEnable")
			{
				y = transform.localPosition.y;
				m_effect.SetActive(true);
				m_effectEnabled = true;
			}
		}
		// Places the effect on the +x face, which the widening left unchanged: center -0.65, size
		// 5.3 gives x = 2.65 - 0.65 = 2.
		m_effect.transform.localPosition = new Vector3(component.size.x / 2f + component.center.x, y, m_effect.transform.localPosition.z);
		// A kinematic, gravity-free Rigidbody lets the trigger collider report contacts without
		// physics moving the car.
		Rigidbody rigidbody = instantiatedObject.AddComponent<Rigidbody>();
		rigidbody.isKinematic = true;
		rigidbody.useGravity = false;
		// Front markers sit on the widened -x face at ±half depth in z; with the example box that
		// face is at x = -3.3, and m_front below lands at -0.65 - 1.325 = -1.975.
		m_frontLeft.transform.localPosition = new Vector3(component.center.x - component.size.x / 2f, instantiatedObject.transform.localPosition.y, instantiatedObject.transform.localPosition.z - component.size.z / 2f);
		m_frontRight.transform.localPosition = new Vector3(component.center.x - component.size.x / 2f, instantiatedObject.transform.localPosition.y, instantiatedObject.transform.localPosition.z + component.size.z / 2f);
		m_front.transform.localPosition = new Vector3(component.center.x - component.size.x / 4f, instantiatedObject.transform.localPosition.y, instantiatedObject.transform.localPosition.z + component.size.z / 2f);
		m_delayPos.transform.localPosition = new Vector3(component.center.x - component.size.x / 3f, instantiatedObject.transform.localPosition.y + component.center.y, instantiatedObject.transform.localPosition.z);
		// Accident markers are placed a third of the original width either side of the original
		// center, e.g. -1.33 and +1.33 for a width of 4.
		m_accidentFront.transform.localPosition = new Vector3(x2 - x / 3f, instantiatedObject.transform.localPosition.y, instantiatedObject.transform.localPosition.z);
		m_accidentRear.transform.localPosition = new Vector3(x2 + x / 3f, instantiatedObject.transform.localPosition.y, instantiatedObject.transform.localPosition.z);
		UVKeyAnimation[] componentsInChildren2 = instantiatedObject.GetComponentsInChildren<UVKeyAnimation>(true);
		if (componentsInChildren2 != null && componentsInChildren2.Length > 0)
		{
			m_uvKeyAnimationList.AddRange(componentsInChildren2);
		}
		if (SoundList.ContainsKey(m_carModelId))
		{
			m_button.SetSoundName(SoundList[m_carModelId]);
		}
		else
		{
			m_button.SetSoundName("52");
		}
	}

	public void SetCarColor(Color color)
	{
		m_carColor = color;
		if (m_modelRenderers != null)
		{
			Renderer[] modelRenderers = m_modelRenderers;
			foreach (Renderer renderer in modelRenderers)
			{
				renderer.material.color = color;
			}
		}
	}

	public static void LoadAsync(int carResourceId)
	{
		ResortTrafficModelParser resortTrafficModelParser = new ResortTrafficModelParser(carResourceId);
		string assetBundleName = PartialAssetBundleLabel.TrafficModels__.ToString() + resortTrafficModelParser.prefabId;
		Singleton<ResourceManager>.I.LoadAsync<GameObject>(assetBundleName, resortTrafficModelParser.prefabName, delegate
		{
		}, null, null, false, PosType.TAIL, true);
	}

	/// <summary>
	/// Call order inside: Init, field setup, model instantiation, texture load, Loaded, callback,
	/// camera takeover, and only then Standing.
	/// </summary>
	public virtual void InitAsync(int carId, int carModelId, float carSpeed, Camera camera2d, Camera camera3d, ResortFieldCamera fieldCamera, InstantiatedCallback instantiatedCallback, bool outlineActive = false, bool shadowActive = true)
	{
		Init(m_defaultBusSpeed, Vector3.forward, false, true);
		rotSpeed = 20f;
		m_shadow.SetActive(shadowActive);
		m_outlineActive = outlineActive;
		m_carId = carId;
		m_carModelId = carModelId;
		m_camera2d = camera2d;
		m_camera3d = camera3d;
		speed = carSpeed;
		ResortTrafficModelParser resortTrafficModelParser = new ResortTrafficModelParser(carModelId);
		// The Other category starts with the effect off; Loaded can still turn it back on.
		if (resortTrafficModelParser.category == ResortTrafficModelParser.Category.Other)
		{
			m_effect.SetActive(false);
			m_effectEnabled = false;
		}
		// The root stays hidden until the texture is applied, so the model never shows untextured.
		m_root3d.gameObject.SetActive(false);
		string assetBundleName = PartialAssetBundleLabel.TrafficModels__.ToString() + resortTrafficModelParser.prefabId;
		string assetBundleName2 = PartialAssetBundleLabel.TrafficTextures__.ToString() + resortTrafficModelParser.resourceId;
		Singleton<ResourceManager>.I.InstantiateGameObjectAsync(assetBundleName, resortTrafficModelParser.prefabName, delegate(GameObject instantiatedObject)
		{
			m_model = instantiatedObject;
			instantiatedObject.transform.localPosition = new Vector3(0f, 0.08f, 0f);
			instantiatedObject.transform.localScale = Vector3.one;
			instantiatedObject.transform.localEulerAngles = Vector3.zero;
			SetTextureAsync(carModelId, delegate
			{
				m_root3d.gameObject.SetActive(true);
				Loaded(m_model, carModelId);
				if (instantiatedCallback != null)
				{
					instantiatedCallback(this);
				}
				// The camera is taken only when a camera is supplied, CheckCarAutoCameraFlag
				// returns 0, carAutoCameraEnable is set, and the end tutorial id is not yet
				// recorded. carAutoCameraEnable is cleared and the flag is set whether or not the
				// camera was taken.
				if (fieldCamera != null && Singleton<LocalDataManager>.I.CheckCarAutoCameraFlag() == 0)
				{
					if (Singleton<LocalDataManager>.I.carAutoCameraEnable)
					{
						if (!Singleton<ServerDataManager>.I.ExistUserTutorial((int)Singleton<TutorialManager>.I.GetEndTutorialId()))
						{
							m_fieldCamera = fieldCamera;
							m_fieldCamera.SetDisable(true);
							m_cameraPos = fieldCamera.transform.position;
							ResortController component = Singleton<CasinoApp>.I.currentController.GetComponent<ResortController>();
							if (component != null)
							{
								component.ShowResortUI(false);
							}
						}
						Singleton<LocalDataManager>.I.carAutoCameraEnable = false;
					}
					Singleton<LocalDataManager>.I.SetCarAutoCameraFlag();
				}
				else
				{
					m_fieldCamera = null;
				}
				// Standing is set last; Update acts only on WalkingReady and WaitReady, so the car
				// does not start moving on its own.
				m_state = State.Standing;
			});
		}, delegate
		{
		}, m_root3d.transform, Vector3.zero, false, PosType.TAIL, true);
	}

	/// <summary>
	/// Overwrites m_carModelId, so a later Loaded picks its sound using this id; the texture is
	/// loaded by the id's string from the bundle named after it.
	/// </summary>
	public void SetTextureAsync(int resourceId, Action successAction = null)
	{
		m_carModelId = resourceId;
		ResortTrafficModelParser resortTrafficModelParser = new ResortTrafficModelParser(m_carModelId);
		string text = resourceId.ToString();
		string assetBundleName = PartialAssetBundleLabel.TrafficTextures__.ToString() + text;
		Singleton<ResourceManager>.I.LoadAsync<Texture>(assetBundleName, text, delegate(Texture assetObject)
		{
			// Unity's overloaded null check skips the update when this view was destroyed before
			// the load finished.
			if (!(this == null))
			{
				RefreshTexture(assetObject);
				if (successAction != null)
				{
					successAction();
				}
			}
		}, delegate
		{
		}, null, true, PosType.TAIL, true);
	}

	public override void Play()
	{
		base.Play();
		// The animator exists only after Loaded, so before that only the UV animations are
		// toggled.
		if ((bool)m_busAnimator)
		{
			m_busAnimator.SetBool("Play", null);
			if (m_effectEnabled)
			{
				m_effect.SetActive(true);
			}
		}
		_SetEnableUVKeyAnimation(true);
	}

	private void StopRoutine()
	{
		if ((bool)m_busAnimator)
		{
			m_busAnimator.SetBool("Stop", null);
			if (m_effectEnabled)
			{
				m_effect.SetActive(false);
			}
		}
		_SetEnableUVKeyAnimation(false);
	}

	public override void Stop()
	{
		base.Stop();
		StopRoutine();
	}

	/// <summary>
	/// Unpausing resumes animation only if the base reports the agent as playing.
	/// </summary>
	public override void Pause(bool pause)
	{
		base.Pause(pause);
		if (pause)
		{
			StopRoutine();
		}
		else if (m_play)
		{
			Play();
		}
	}

	protected void _SetEnableUVKeyAnimation(bool bEnable)
	{
		if (m_uvKeyAnimationList.Count <= 0)
		{
			return;
		}
		foreach (UVKeyAnimation uvKeyAnimation in m_uvKeyAnimationList)
		{
			uvKeyAnimation.enabled = bEnable;
		}
	}

	public bool showIconHotel
	{
		get
		{
			return m_showHotel;
		}
	}

	public bool showIconCasino
	{
		get
		{
			return m_showCasino;
		}
	}

	public bool showIconShop
	{
		get
		{
			return m_showShop;
		}
	}

	public bool showIconFood
	{
		get
		{
			return m_showFood;
		}
	}

	public bool showIconLeisure
	{
		get
		{
			return m_showLeisure;
		}
	}

	/// <summary>
	/// Does nothing unless at least one flag changes. Otherwise it hides the icon now showing,
	/// stops every iTween on this object, and rebuilds the list; hotel and food, for example, give
	/// [hotel, food]. Any enabled icon greys the car, and none restores white.
	/// </summary>
	public void SetShowIcons(bool showHotel, bool showCasino, bool showShop, bool showFood, bool showLeisure)
	{
		if (m_showHotel != showHotel || showCasino != m_showCasino || showShop != m_showShop || showFood != m_showFood || showLeisure != m_showLeisure)
		{
			if (m_playIconAnime)
			{
				m_showIcons[m_currentShowIconIndex].SetActive(false);
			}
			m_playIconAnime = false;
			iTween.Stop(base.gameObject);
			m_currentShowIconIndex = 0;
			m_showIcons.Clear();
			m_showHotel = showHotel;
			m_showCasino = showCasino;
			m_showShop = showShop;
			m_showFood = showFood;
			m_showLeisure = showLeisure;
			if (m_showHotel)
			{
				m_showIcons.Add(m_iconHotel);
			}
			if (m_showCasino)
			{
				m_showIcons.Add(m_iconCasino);
			}
			if (m_showShop)
			{
				m_showIcons.Add(m_iconShop);
			}
			if (m_showFood)
			{
				m_showIcons.Add(m_iconFood);
			}
			if (m_showLeisure)
			{
				m_showIcons.Add(m_iconLeisure);
			}
			if (!m_showHotel && !m_showCasino && !m_showShop && !m_showFood && !m_showLeisure)
			{
				HiddenBuldingCategoryIcons();
			}
			else
			{
                SetCarColor(new Color(0.5f, 0.5f, 0.5f, 1f));
			}
		}
	}

	/// <summary>
	/// Also resets the car color to white, overriding any color set through SetCarColor.
	/// </summary>
	private void HiddenBuldingCategoryIcons()
	{
		m_currentShowIconIndex = 0;
		m_showIcons.Clear();
		m_iconHotel.SetActive(false);
		m_iconCasino.SetActive(false);
		m_iconShop.SetActive(false);
		m_iconFood.SetActive(false);
		m_iconLeisure.SetActive(false);
		SetCarColor(Color.white);
	}

	public void Destroy()
	{
		UnityEngine.Object.Destroy(m_model);
	}

	/// <summary>
	/// iTween calls UpdateHandler, CompleteFadeIn and CompleteFadeOut by their string names on this
	/// object, so renaming them breaks the cycle. Each icon fades in over one second and out over
	/// one second.
	/// </summary>
	private void FadeInCurrentIcon()
	{
		m_playIconAnime = true;
		m_showIcons[m_currentShowIconIndex].SetActive(true);
		m_showIcons[m_currentShowIconIndex].GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f, 0f);
		iTween.ValueTo(base.gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 1f, "onupdate", "UpdateHandler", "oncomplete", "CompleteFadeIn"));
	}

	private void CompleteFadeIn()
	{
		iTween.ValueTo(base.gameObject, iTween.Hash("from", 1f, "to", 0f, "time", 1f, "onupdate", "UpdateHandler", "oncomplete", "CompleteFadeOut"));
	}

	private void CompleteFadeOut()
	{
		m_showIcons[m_currentShowIconIndex].SetActive(false);
		// The index wraps around: with 3 icons, index 2 becomes 3 and resets to 0.
		if (++m_currentShowIconIndex >= m_showIcons.Count)
		{
			m_currentShowIconIndex = 0;
		}
		// An empty list ends the cycle instead of indexing past it.
		if (m_showIcons.Count <= 0)
		{
			m_playIconAnime = false;
		}
		else
		{
			FadeInCurrentIcon();
		}
	}

	private void UpdateHandler(float value)
	{
		m_showIcons[m_currentShowIconIndex].GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f, value);
	}

	protected override void Update()
	{
		// Keeps the icons at world identity rotation so they do not turn with the car.
		m_cateroryIconRoot.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
		// Position and direction are captured before base.Update so the distance moved and any
		// turn during this frame can be measured.
		Vector3 position = base.transform.position;
		Vector3 direction = m_direction;
		base.Update();
		if (pause)
		{
			return;
		}
		float num = Vector3.Distance(base.transform.position, position);
		if (m_showIcons.Count > 0 && !m_playIconAnime)
		{
			FadeInCurrentIcon();
		}
		switch (m_state)
		{
		case State.WalkingReady:
			Play();
			m_state = State.Walking;
			break;
		// A waiting car resumes once more than one second has accumulated, about 61 frames at 60
		// fps.
		case State.WaitReady:
			m_walkingWaitTime += Time.deltaTime;
			if (m_walkingWaitTime > 1f)
			{
				Play();
				m_state = State.Walking;
			}
			break;
		}
		// For example, a distance of 5 at 0.1 units per frame runs out after 50 frames.
		if (m_accidentNoneDistance > 0f)
		{
			m_accidentNoneDistance -= num;
			if (m_accidentNoneDistance <= 0f)
			{
				m_accidentNoneDistance = 0f;
			}
		}
		// Any change in heading, such as a turn along the path, restarts a short protection
		// distance of 1.
		if (m_direction != direction)
		{
			SetAccidentNoneDistance(1f);
		}
	}

	public void SetAccidentNoneDistance(float distance = 5f)
	{
		m_accidentNoneDistance = distance;
	}

	public bool IsAccidentNoneDistance()
	{
		return m_accidentNoneDistance > 0f;
	}

	/// <summary>
	/// Runs after movement in Update. The step is squared distance / 100, clamped to 1..10: a gap
	/// of 20 moves 4, a gap of 50 moves 10, and a gap of 5 moves 1. Because the gap is over 1
	/// whenever the step applies, the camera never overshoots; within 1 unit it snaps.
	/// </summary>
	protected override void LateUpdate()
	{
		if (m_fieldCamera != null)
		{
			Vector3 position = base.transform.position;
			Vector3 vector = position - m_cameraPos;
			if (vector.sqrMagnitude > 1f)
			{
				float num = vector.sqrMagnitude / 100f;
				if (num < 1f)
				{
					num = 1f;
				}
				if (num > 10f)
				{
					num = 10f;
				}
				m_cameraPos += vector.normalized * num;
			}
			else
			{
				m_cameraPos = position;
			}
			m_fieldCamera.SetDeirectWorldPosXZ(m_cameraPos.x, m_cameraPos.z, 0f);
		}
	}

	/// <summary>
	/// A moving car stops only when the other car is not Disable and lies within 45° of its
	/// heading. Within 5° of the same heading it always waits; otherwise it waits only if the other
	/// is not already in Wait, Wait2 or Wait3.
	/// </summary>
	public void StartWait(CarView other)
	{
		if (state == State.Walking || state == State.WalkingReady)
		{
			if (other.state != State.Disable)
			{
				float num = Mathf.Atan2(m_direction.z, m_direction.x);
				Vector3 vector = Vector3.Normalize(other.pos - pos);
				float num2 = Mathf.Atan2(vector.z, vector.x);
				float num3 = Mathf.Abs(Mathf.DeltaAngle(num * Mathf.Rad2Deg, num2 * Mathf.Rad2Deg)) * Mathf.Deg2Rad;
				if (num3 <= Mathf.PI / 4f)
				{
					float num4 = Mathf.Atan2(other.m_direction.z, other.m_direction.x);
					if (Mathf.Abs(Mathf.DeltaAngle(num * Mathf.Rad2Deg, num4 * Mathf.Rad2Deg)) * Mathf.Deg2Rad <= Mathf.PI / 36f)
					{
						state = State.Wait;
						Stop();
					}
					else if (other.state != State.Wait && other.state != State.Wait2 && other.state != State.Wait3)
					{
						state = State.Wait;
						Stop();
					}
				}
				return;
			}
		}
		// A car already waiting resumes at once when the other is Disable. When both are waiting
		// it moves to WaitReady, which restarts it after one second; otherwise it keeps waiting.
		if (state == State.Wait || state == State.Wait2 || state == State.Wait3)
		{
			if (other.state == State.Disable)
			{
				state = State.Walking;
				Play();
			}
			else if (other.state == State.Wait || other.state == State.Wait2 || other.state == State.Wait3)
			{
				state = State.WaitReady;
				m_walkingWaitTime = 0f;
			}
		}
	}

	/// <summary>
	/// Wait goes to WaitReady; Wait2 and Wait3 are left unchanged here. A Disable car re-enables
	/// only if a 2-unit ray along its Y-rotation heading, cast from 0.5 above its position, hits no
	/// other car outside Disable.
	/// </summary>
	public void EndWait()
	{
		if (state == State.Wait)
		{
			state = State.WaitReady;
			m_walkingWaitTime = 0f;
		}
		else if (state == State.Disable)
		{
			float num = base.transform.localEulerAngles.y * ((float)Math.PI / 180f);
			Vector3 direction = new Vector3(Mathf.Sin(num), 0f, Mathf.Cos(num));
			float maxDistance = 2f;
			Vector3 origin = new Vector3(base.transform.position.x, base.transform.position.y + 0.5f, base.transform.position.z);
			RaycastHit[] array = Physics.RaycastAll(origin, direction, maxDistance);
			RaycastHit[] array2 = array;
			foreach (RaycastHit raycastHit in array2)
			{
				CarHitView component = raycastHit.transform.gameObject.GetComponent<CarHitView>();
				if (component != null && component.view != this)
				{
					if (component.view.state != State.Disable)
					{
						return;
					}
				}
			}
			state = State.Enable;
		}
	}

	/// <summary>
	/// True when the point is within 1 unit of either front-corner marker.
	/// </summary>
	public bool IsCarStop(Vector3 charaPos)
	{
		float num = Vector3.Distance(m_frontLeft.transform.position, charaPos);
		float num2 = Vector3.Distance(m_frontRight.transform.position, charaPos);
		if (num <= 1f || num2 <= 1f)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Character waits use Wait3, which only EndCharaWait releases.
	/// </summary>
	public void StartCharaWait()
	{
		if (state == State.Walking)
		{
			state = State.Wait3;
			Stop();
		}
	}

	public void EndCharaWait()
	{
		if (state == State.Wait3)
		{
			state = State.WaitReady;
			m_walkingWaitTime = 0f;
		}
	}

	/// <summary>
	/// Toggles the children of the model, not the model object itself, so its collider and
	/// CarHitView stay active. It requires Loaded to have run, because m_hitView is set there.
	/// </summary>
	private void setVisibleSub(bool bEnable)
	{
		for (int i = 0; i < m_hitView.transform.childCount; i++)
		{
			Transform child = m_hitView.transform.GetChild(i);
			child.gameObject.SetActive(bEnable);
		}
		m_shadow.gameObject.SetActive(bEnable);
		if (m_effectEnabled)
		{
			m_effect.gameObject.SetActive(bEnable);
		}
		if ((bool)m_objAccidentEffect)
		{
			m_objAccidentEffect.SetActive(bEnable);
		}
	}

	/// <summary>
	/// The request is always remembered but applied only when no chara event is hiding the car.
	/// </summary>
	public void SetVisible(bool bEnable)
	{
		if (!m_charaEvent)
		{
			setVisibleSub(bEnable);
		}
		m_visible = bEnable;
	}

	public bool IsVisible()
	{
		return m_visible;
	}

	public void SetDelayEffect()
	{
	}

	private IEnumerator delayEffectDelete()
	{
		yield return new WaitForSeconds(1f);
		// Clears only the reference after one second; the effect object itself is not destroyed
		// here.
		m_objDelayEffect = null;
	}

	public float GetFrontPosX()
	{
		return m_front.transform.position.x;
	}

	/// <summary>
	/// Removes any accident effect, then shows the repair effect once, parented to the model's
	/// parent. The effect is destroyed after 2 seconds, and the coroutine then sets WalkingReady so
	/// Update restarts the car. If the prefab is missing, the car is never set back to walking.
	/// </summary>
	public void Repair()
	{
        if (m_objAccidentEffect != null)
        {
            UnityEngine.Object.Destroy(m_objAccidentEffect);
            m_objAccidentEffect = null;
        }
        UnityEngine.Object obj = Resources.Load("Prefabs/Effect/Accident/AccidentRepair");
		if (null == obj)
		{
			return;
		}
		if (m_objRepairEffect == null)
		{
			m_objRepairEffect = (GameObject)UnityEngine.Object.Instantiate(obj);
			m_objRepairEffect.transform.parent = m_hitView.transform.parent;
			m_objRepairEffect.transform.localPosition = Vector3.zero;
			m_objRepairEffect.transform.localEulerAngles = Vector3.zero;
			UnityEngine.Object.Destroy(m_objRepairEffect, 2f);
			StartCoroutine(repairEffectDelete());
		}
	}

	private IEnumerator repairEffectDelete()
	{
		yield return new WaitForSeconds(2f);
		m_objRepairEffect = null;
		m_state = State.WalkingReady;
	}

	/// <summary>
	/// A chara event always hides the car; clearing it restores the last visibility requested
	/// through SetVisible.
	/// </summary>
	public void SetCharaEvent(bool charaEvent)
	{
		m_charaEvent = charaEvent;
		bool bEnable = ((!m_charaEvent) ? m_visible : false);
		setVisibleSub(bEnable);
	}

	public void DeleteAccidentEffect()
	{
		if (m_objAccidentEffect != null)
		{
			UnityEngine.Object.Destroy(m_objAccidentEffect);
			m_objAccidentEffect = null;
		}
	}
}
