/*
 * Loads a character model and moves this object in two ways. MoveTo sets a target that Update
 * approaches by a fixed step each frame once a TalkCharaAnimator is present. Walking starts
 * endless movement along the x axis that turns back beyond x = ±8 and faces x = 0. The ready flag,
 * set when the model finishes loading, gates walking but not MoveTo movement.
 */
using UnityEngine;

public class TalkCharaView : MonoBehaviour
{
	#region Delegates
	public delegate void InstantiatedCallback(TalkCharaView instantiatedTalkCharaView);
	#endregion

	CharaModelView m_model;
	public CharaModelView Model
	{
		get
		{
			return m_model;
		}
	}
	[SerializeField]
	int m_charaId;
	public int charaId
	{
		get
		{
			return m_charaId;
		}
	}

	bool m_ready;
	public bool ready
	{
		get
		{
			return m_ready;
		}
	}

	[SerializeField]
	float m_speed = 0.02f;
	/// <summary>
	/// The squared step is computed once in Awake, so arrival can be tested without a square root.
	/// </summary>
	float m_sqrSpeed;
	[SerializeField]
	Vector3 m_pos;
	[SerializeField]
	Vector3 m_targetPos;
	bool m_moving;
	[SerializeField]
	bool m_walking;

	CharaModelFileParser m_modelParser;

	Vector3 m_defaultScale = Vector3.one;
	public Vector3 defaultScale
	{
		get
		{
			return m_defaultScale;
		}
		set
		{
			m_defaultScale = value;
		}
	}

	/// <summary>
	/// 移動方向
	/// </summary>
	Vector3 m_direction = new Vector3(-1, 0, 0);

	void Awake()
	{
		m_sqrSpeed = m_speed*m_speed;
	}

	/// <summary>
	/// Only the scale is reset after loading.
	/// </summary>
	public static TalkCharaView Create(Transform parent, Vector3? localPosition = null)
	{
		TalkCharaView temp = null;
		Util.GetResourceObject(ref temp, "Prefabs/View/Character/TalkCharaView", parent, localPosition);
		temp.transform.localScale = Vector3.one;
		return temp;
	}

	public virtual void InitAsync(int charaResourceId, float speed, InstantiatedCallback instantiatedAction)
	{

		// The id selects both the shader and the transform set in the load callback.
		m_charaId = charaResourceId;
		m_modelParser = new CharaModelFileParser(m_charaId);

		// モデル
		Util.GetResourceObject(ref m_model, "Prefabs/CharaModels/CasinoCharaModel", transform, Vector3.zero);

		m_model.InitAsync(charaResourceId, (instantiatedObj) =>
		{
			instantiatedObj.gameObject.SetActive(true);
			// Id 3010101, the same value as SecretaryCharaView.s_charaResourceId, keeps its
			// position at scale 400, while all other ids are lowered by 120 and scaled to 600.
			// Both are turned 180 degrees about Y.
			switch (m_charaId)
			{
				case 3010101:
					{
						instantiatedObj.transform.localEulerAngles = new Vector3(0.0f, 180.0f, 0.0f);
						instantiatedObj.transform.localScale = Vector3.one * 400;
					}
					break;
				default:
					{
						instantiatedObj.transform.localPosition = new Vector3(0, -120, 0);
						instantiatedObj.transform.localEulerAngles = new Vector3(0.0f, 180.0f, 0.0f);
						instantiatedObj.transform.localScale = Vector3.one * 600;
					}
					break;
			}

			if (instantiatedAction != null)
			{
				instantiatedAction(this);
			}

			m_ready = true;
		}, (m_charaId == 3010101) ? CharaModelView.ShaderKind.Rim : CharaModelView.ShaderKind.Albedo, -1, PosType.HEAD, false);
	}

	public T AddAnimator<T>() where T : AnimatorAbstract
	{
		return m_model.SetAnimator<T>();
	}

	/// <summary>
	/// Faces toward x = 0 from whichever side the object starts on: a world x above 0 walks in -x,
	/// otherwise in +x.
	/// </summary>
	void InitLookAt()
	{
		if (transform.position.x > 0.0f)
		{
			m_direction = new Vector3(-1, 0, 0);
			transform.LookAt(new Vector3(0, transform.position.y, transform.position.z));
		}
		else 
		{
			m_direction = new Vector3(1, 0, 0);
			transform.LookAt(new Vector3(0, transform.position.y, transform.position.z));
		}
	}

	/// <summary>
	/// The direction flips only outside ±8, so the heading is kept between those bounds. For
	/// example, at x = 8.01 the direction becomes -x.
	/// </summary>
	void UpdateLookAt()
	{
		if (transform.position.x > 8.0f)
		{
			m_direction = new Vector3(-1, 0, 0);
			transform.LookAt(new Vector3(0, transform.position.y, transform.position.z));
		}
		else if (transform.position.x < -8.0f)
		{
			m_direction = new Vector3(1, 0, 0);
			transform.LookAt(new Vector3(0, transform.position.y, transform.position.z));
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		if(m_moving)
		{
			// This is the remaining offset from the tracked position, not from the current
			// transform.
			Vector3 _direction = m_targetPos - m_pos;

			TalkCharaAnimator _animator = m_model.GetAnimator<TalkCharaAnimator>();
			// Without a TalkCharaAnimator on the model, movement waits and m_moving stays set.
			if(_animator != null)
			{
				// Snaps to the target when less than one step remains. With speed 0.02, a
				// remaining 0.015 gives 0.000225 < 0.0004, so the object lands on the target.
				if(_direction.sqrMagnitude < m_sqrSpeed)
				{
					m_pos = m_targetPos;
					m_moving = false;
				}
				else
				{
					m_pos += _direction.normalized*m_speed;
				}
				transform.localPosition = m_pos;
			}
		}

		if (!m_ready)
		{
			return;
		}

		// Moves a fixed step per frame, not scaled by frame time. SetPos also cancels any MoveTo
		// in progress.
		if (m_walking)
		{
			// キャラの移動
			SetPos(transform.localPosition + m_speed * m_direction);

			// キャラの向き 
			UpdateLookAt();
		}
	}

	public void Walking()
	{
		m_walking = true;

		// 歩く方向の初期化 
		InitLookAt();
	}

	public void SetLayer(int layer)
	{
		// Only direct children of the animator's transform get the layer.
		foreach (Transform _joint in m_model.GetComponent<CharaModelView>().animatorAbstract.transform)
		{
			_joint.gameObject.layer = layer;
		}
	}

	public void SetModelPos(Vector3 localPos)
	{
		m_model.transform.localPosition = localPos;
	}

	/// <summary>
	/// Teleports the object, stops any MoveTo, and keeps m_pos in step with the transform.
	/// </summary>
	public void SetPos(Vector3 pos)
	{
		m_moving = false;
		m_pos = pos;
		transform.localPosition = pos;
	}
	/// <summary>
	/// Movement starts from m_pos, so call SetPos first if the object was placed some other way.
	/// </summary>
	public void MoveTo(Vector3 pos)
	{
		m_targetPos = pos;
		m_moving = true;
	}

	/// <summary>
	/// Sends the kind's name as a trigger; the model's animator must already be set.
	/// </summary>
	public void SetSecretaryAnimationKind(SecretaryCharaView.AnimationKind kind)
	{
		m_model.animatorAbstract.SetTrigger(kind.ToString());
	}

}
