/*
 * Shows one casino player as a 3D character model with a 2D name plate that follows it on screen.
 * The name plate holds the name, league rank icon, skill icon and optional zawa effect. Use Create
 * to get the view, then InitAsync, which loads the rank icon and model and starts the model
 * refresh. The refresh callback shows the name plate, attaches items, notifies the caller and adds
 * the animator. Each LateUpdate projects the plate from the 3D camera to the 2D camera, applies
 * pending rank layout once ready, and steps autonomous walking. Move drives stick-controlled
 * movement through the CharacterController.
 */
using UnityEngine;
using System.Collections.Generic;

public class CasinoPlayerView : PlayerView {

	/// <summary>
	/// In Move, a motion vector shorter than this counts as no input, so the character stands and
	/// its items go back to rest rotation.
	/// </summary>
	protected const float m_roundingOffMagnitude = 20.0f;
	/// <summary>
	/// Stick magnitude at or above this selects running; below it, walk speed is scaled by
	/// magnitude divided by this value.
	/// </summary>
	protected const float m_runMagnitude = 100.0f;

	private CharaModelView m_model;
	public CharaModelView model { get { return m_model; } }
   
    [SerializeField]
	private GameObject m_root2d;
	[SerializeField]
	private GameObject m_root3d;

	[SerializeField]
	private Camera m_camera2d;
	[SerializeField]
	private Camera m_camera3d;
	[SerializeField]
	private CharacterController m_characterController;

	[SerializeField]
	private GameObject m_nameRoot;
	[SerializeField]
	private UILabel m_nameText;
	[SerializeField]
	private Transform m_nameTarget;
	[SerializeField]
	private LeagueRankIconView m_leagueRankIconView;
    [SerializeField]
    private CasinoUI2DSprite m_skillIcon;
	[SerializeField]
	private float m_rotateSpeed = 1.0f;
	[SerializeField]
	private bool m_walking = false;
    /// <summary>
    /// Direction for autonomous walking, added times m_walkSpeed to the position once per
    /// LateUpdate, so the step is per frame rather than per second.
    /// </summary>
    private Vector3 m_direction = new Vector3(-1f, 0f, 0f);
    [SerializeField]
	private float m_walkSpeed = 0.05f;
	[SerializeField]
	private float m_runSpeed = 0.15f;

	private OnlineGame.Type m_playingOnlineGameType;
	public OnlineGame.Type playingOnlineGameType { get { return m_playingOnlineGameType; } }

	private int m_charaResourceId;
	private GameObject m_zawaEffect;
	private CasinoCharaAnimator m_casinoCharaAnimator;
	/// <summary>
	/// Set only when a non-empty rank is known; LateUpdate consumes it once the model is ready and
	/// then clears it.
	/// </summary>
	private bool m_leagueRankUpdate = false;
	private string m_leagueRank;
	/// <summary>
	/// Seconds the stick has been held at run magnitude; it drives the run speed ramp and resets as
	/// soon as the stick drops below it.
	/// </summary>
	private float m_runningTimer = 0.0f;

	public delegate void InstantiatedCallback(CasinoPlayerView instantiatedCasinoPlayerView);

	public static CasinoPlayerView Create(Transform parent, Vector3? localPosition = null) {
		CasinoPlayerView resource = null;
		Util.GetResourceObject<CasinoPlayerView>(ref resource, "Prefabs/View/Character/CasinoPlayerView", parent, localPosition);
		return resource;
	}

    /// <summary>
    /// The name plate stays hidden until the model finishes loading and LateUpdate decides it is on
    /// screen.
    /// </summary>
    private void Awake() {
		m_root2d.SetActive(false);
    }

	/// <summary>
	/// A speed of 0 keeps the serialized walk speed. The rank icon is parented to the name text
	/// before RefreshModelAsync, which reads the icon's sprite size.
	/// </summary>
	public virtual void InitAsync(OnlineGame.Type playingOnlineGameType, Camera camera2d, Camera camera3d, int charaResourceId, float speed, InstantiatedCallback instantiatedAction) {
		m_playingOnlineGameType = playingOnlineGameType;
		m_camera2d = camera2d;
		m_camera3d = camera3d;

		Util.GetResourceObject(ref m_leagueRankIconView, "Prefabs/View/Casino/LeagueRankIconView", m_nameText.transform, Vector3.zero);

		if (speed != 0.0f) m_walkSpeed = speed;
        Util.GetResourceObject<CharaModelView>(ref m_model, "Prefabs/CharaModels/CasinoCharaModel", m_root3d.transform, Vector3.zero);
		m_root2d.SetActive(false);
		RefreshModelAsync(charaResourceId, instantiatedAction);
	}

	private void createCharaItem(int charaResourceId, CharaModelView view) {
		CharaItemManager.I.CreateCharaItem(view, charaResourceId, false, null);
	}

	/// <summary>
	/// Does nothing before InitAsync has created the model. The resource id is stored first because
	/// RotItem and the zawa lookup read it later.
	/// </summary>
	public void RefreshModelAsync(int charaResourceId, InstantiatedCallback instantiatedAction = null) {
		if (m_model == null) {
			return;
		}
		m_charaResourceId = charaResourceId;

		m_root2d.gameObject.SetActive(false);

		m_model.RefreshModelAsync(charaResourceId, 
			delegate(CharaModelView modelView) {
				// The caller's callback runs before AddAnimator, so the animator is not yet
				// attached when that callback fires.
				m_root2d.gameObject.SetActive(true);

				createCharaItem(charaResourceId, modelView);

				if(instantiatedAction != null) {
					instantiatedAction.Invoke(this);
				}

				AddAnimator();
			},
			CharaModelView.ShaderKind.Outline,
			-1,
			PosType.HEAD,
			true
		);
		Avatar avatar = ServerDataManager.I.GetAvatarByModelId( charaResourceId );
		CasinoSkill skill = ServerDataManager.I.GetCasinoSkill( avatar.casinoSkillId );
		
		// The name offset of 0.3 times the icon width matches the one LateUpdate uses when it lays
		// out the rank.
		SetSkillIcon(skill, m_skillIcon, m_nameText, 0.3f * m_leagueRankIconView.spriteSize.x);
		SetZawaEffect(charaResourceId, m_nameText.transform, false);
	}

	/// <summary>
	/// Loads the effect only when the avatar has the zawa flag. A load error, or the flag being
	/// off, destroys any existing instance. The null check on success keeps repeated loads from
	/// creating a second copy.
	/// </summary>
	private void setZawaEffect(){
		var avatar = ServerDataManager.I.GetAvatarByModelId(m_charaResourceId);
		if(avatar != null && avatar.zawa) {
			ResourceManager.I.LoadAsync<GameObject>(AssetBundleLabel.Effects__Chara.ToString(), "ZawaEffect",
				delegate(GameObject instantiateObject) {
					if(m_zawaEffect == null) {
						m_zawaEffect = (GameObject)Instantiate(instantiateObject);
						m_zawaEffect.transform.parent = m_nameText.transform;
						m_zawaEffect.transform.localPosition = Vector3.zero;
						m_zawaEffect.transform.localEulerAngles = Vector3.one;
					}
				},
				delegate(NetworkErrorCode errorCode) {
					if(m_zawaEffect != null) {
						Destroy(m_zawaEffect);
						m_zawaEffect = null;
					}
				},
				null,
				true,
				PosType.TAIL,
				true
			);
		} else {
			if(m_zawaEffect != null) {
				Destroy(m_zawaEffect);
				m_zawaEffect = null;
			}
		}
	}

	void OnDestroy() {
		m_zawaEffect = null;
	}

	/// <summary>
	/// Attaches the animator to the model and starts it in the Stand state with items at rest
	/// rotation.
	/// </summary>
	public CasinoCharaAnimator AddAnimator() {
		m_casinoCharaAnimator = m_model.SetAnimator<CasinoCharaAnimator>();
		m_casinoCharaAnimator.SetBool("Stand");
		RotItem(true);

		return m_casinoCharaAnimator;
	}


	/// <summary>
	/// Handles each item of this character whose rotY flag is set and that the model has an
	/// instance for. It sets the Y rotation of every child mesh renderer to 0 when zero is true
	/// (standing) or -180 when walking or running.
	/// </summary>
	private void RotItem(bool zero) {
		if (m_model.m_charaItems != null) {
			Dictionary<int, CharaItem> items = ServerDataManager.I.GetCharaItem(m_charaResourceId);
			foreach (KeyValuePair<int, CharaItem> charaItem in items) {
				CharaItem item = charaItem.Value;
				GameObject model = null;
				if (item != null && item.rotY && m_model.m_charaItems.TryGetValue(charaItem.Key, out model)) {
					MeshRenderer[] renders = model.transform.GetComponentsInChildren<MeshRenderer>();
					foreach (var renderer in renders) {
						renderer.transform.localEulerAngles = new Vector3(
							renderer.transform.localEulerAngles.x,
							(zero) ? 0f : -180f,
							renderer.transform.localEulerAngles.z
						);
					}
				}
			}
		}
	}

	/// <summary>
	/// Picks the walk direction toward x = 0, e.g. starting at x = 5 gives direction -x. The
	/// character faces the point on the x = 0 plane at its own height and depth.
	/// </summary>
	void InitLookAt() {
		if (this.transform.position.x > 0) {
            m_direction = new Vector3(-1f, 0f, 0f);
			this.transform.LookAt(new Vector3(0f, transform.position.y, transform.position.z));
		} else {
            m_direction = new Vector3(1f, 0f, 0f);
            this.transform.LookAt(new Vector3(0f, transform.position.y, transform.position.z));
		}
	}

    /// <summary>
    /// Flips only past ±8, so between those bounds the current direction is kept. A walker starting
    /// at x = 3 moves left until x passes -8, then turns right.
    /// </summary>
    void UpdateLookAt() {
        if (this.transform.position.x > 8f) {
            m_direction = new Vector3(-1f, 0f, 0f);
            this.transform.LookAt(new Vector3(0f, transform.position.y, transform.position.z));
        } else if (this.transform.position.x < -8f) {
            m_direction = new Vector3(1f, 0f, 0f);
            this.transform.LookAt(new Vector3(0f, transform.position.y, transform.position.z));
        }
    }

	public void SetPlayerName(string playerName) {
		m_nameText.text = playerName;
		SetLeagueRankUpdateFlag();
	}

	public void SetLeagueRank(string leagueRank) {
		m_leagueRank = leagueRank;
		SetLeagueRankUpdateFlag();
	}

	public void SetPlayerNameActive(bool active) {
		m_nameRoot.gameObject.SetActive(active);
	}

	private void SetLeagueRankUpdateFlag() {
		if (!string.IsNullOrEmpty(m_leagueRank)) m_leagueRankUpdate = true;
	}

    public bool ready {
            get {
            if (m_model == null || !m_model.ready) return false;
			return true; 
		}
	}

	public int charaId {
		get { 
			if (m_model == null) return 0;
			return m_model.charaId;
		}
	}

	/// <summary>
	/// Converts m_nameTarget to screen space with the 3D camera and back to world space with the 2D
	/// camera, with z flattened to 0. The plate shows only when the character's z is beyond the 3D
	/// camera's z; otherwise it is hidden.
	/// </summary>
	void LateUpdate() {
		if (m_camera2d != null && m_nameRoot.gameObject.activeSelf) {
			if (this.transform.position.z > m_camera3d.transform.position.z) {
				Vector3 worldPos = m_camera3d.WorldToScreenPoint(m_nameTarget.transform.position);
				Vector3 textPos = m_camera2d.ScreenToWorldPoint(worldPos);
				textPos.z = 0;
				m_nameRoot.transform.position = textPos;
				m_nameRoot.transform.eulerAngles = Vector3.zero;
                m_root2d.SetActive(true);
			} else {
                m_root2d.SetActive(false);
            }
		} else {
            m_root2d.SetActive(false);
        }

		if (!ready) return;

		if (m_leagueRankUpdate && m_leagueRankIconView != null) {
			m_leagueRankIconView.SetSmallLeagueRankIcon(m_leagueRank);
			Vector3 rankPos = m_leagueRankIconView.transform.localPosition;
			// With a name width of 100 and an icon width of 20, the icon goes to -0.5 × 126 = -63.
			// The name goes to 6, or to -4 if the skill icon is active.
			rankPos.x = -0.5f * (m_nameText.localSize.x + m_leagueRankIconView.spriteSize.x + 6f);
			m_leagueRankIconView.transform.localPosition = rankPos;

			Vector3 namePos = m_nameText.transform.localPosition;
			namePos.x = 0.3f * m_leagueRankIconView.spriteSize.x;
			if (m_skillIcon.gameObject.activeSelf)
				namePos.x -= 10f;
			m_nameText.transform.localPosition = namePos;
			m_leagueRankUpdate = false;
		}

		if (m_walking) {
			this.transform.position = transform.position + (m_walkSpeed * m_direction);
            UpdateLookAt();
		}
	}

	public void Walking() {
		m_walking = true;
		InitLookAt();
	}

	/// <summary>
	/// Returns identity for a zero-length vector instead of passing it to Quaternion.LookRotation.
	/// </summary>
	public static Quaternion LookRotation(Vector3 forward) {
		if(forward.sqrMagnitude <= 0.0f) return Quaternion.identity;
		return Quaternion.LookRotation(forward);
	}

	/// <summary>
	/// Example: a stick magnitude of 50 with walk speed 0.05 gives 0.5 × 0.05 = 0.025. Holding run
	/// for 0.5 s gives 0.15 × 1.15 = 0.1725.
	/// </summary>
	protected virtual float GetPlayerMoveSpeed(VirtualStick virtualStick) {
		float moveSpeed = 0f;
		if (virtualStick.StickDirection.magnitude < m_runMagnitude) {
			m_runningTimer = 0.0f;
			moveSpeed = (virtualStick.StickDirection.magnitude / m_runMagnitude) * m_walkSpeed;
		} else {
			float addRate = 0.0f;
			if (m_runningTimer < 1f) {
				m_runningTimer += Time.deltaTime;
				// The multiplier ramps from 1 to 1.3 over the first second of running, then stays
				// at 1.3.
				addRate = 1f + (m_runningTimer / 1f) * 0.3f;
				if (addRate > 1.3f) addRate = 1.3f;
			} else {
				addRate = 1.3f;
			}
			moveSpeed = m_runSpeed * addRate;
		}
		return moveSpeed;
	}


    /// <summary>
    /// Ignores input until the model is ready.
    /// </summary>
    public override void Move(Vector3 motion, VirtualStick virtualStick) {
		if (m_model == null || !m_model.ready) return;

		var magnitude = motion.magnitude;
		if(magnitude < m_roundingOffMagnitude) {
			m_casinoCharaAnimator.SetBool("Stand");
			RotItem(true);
			return;
		}

		if (virtualStick.StickDirection.magnitude < m_runMagnitude) {
			m_casinoCharaAnimator.SetBool("Walk");
			RotItem(false);
		} else {
			m_casinoCharaAnimator.SetBool("Run");
			RotItem(false);
		}

		var velocity = motion * GetPlayerMoveSpeed(virtualStick) * Time.deltaTime;

		var euler = LookRotation(velocity);
		// Turns toward the movement direction by a fraction m_rotateSpeed × deltaTime each frame,
		// rather than snapping.
		transform.rotation = Quaternion.Lerp(transform.rotation, euler, m_rotateSpeed  * Time.deltaTime);

		m_characterController.Move(velocity);
    }

	/// <summary>
	/// Toggles the name root, which LateUpdate checks before showing root2d.
	/// </summary>
	public void Show2D(bool enable) {
		m_nameRoot.gameObject.SetActive(enable);
	}

	public void Show3D(bool enable) {
		m_root3d.gameObject.SetActive(enable);
	}
}
