/*
 * Loads a fixed character model under this object and drives its animator with trigger names taken
 * from AnimationKind. InitAsync loads the model asynchronously. Once the model is ready, the
 * stored animation kind is applied, the caller's callback runs, and ready turns true, which gates
 * the per-frame OnUpdate hook for subclasses.
 */
using UnityEngine;

public class SecretaryCharaView : MonoBehaviour
{
	public enum AnimationKind
	{
		/// <summary>
		/// None means no trigger. Any other value is sent as its own name; for example, Yorokobi
		/// sends the trigger "Yorokobi".
		/// </summary>
		None = -1,
		StandLoop,
		Stand1,
		Stand2,
		Stand3,
		Ikari,
		Gakkari,
		Yorokobi,
	}

	public delegate void InstantiatedCallback(SecretaryCharaView instantiatedSecretaryCharaView);

	public static readonly int s_charaResourceId = 3010101;

	CharaModelView m_model;
	public CharaModelView Model
	{
		get
		{
			return m_model;
		}
	}

	public int charaId
	{
		get
		{
			return m_model.charaId;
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

	CharaModelFileParser m_modelParser;

	AnimationKind m_animationKind = AnimationKind.None;

	public static SecretaryCharaView Create(Transform parent, Vector3? localPosition = null)
	{
		// After loading, the transform is reset to zero position, zero rotation and unit scale.
		SecretaryCharaView temp = null;
		Util.GetResourceObject(ref temp, "Prefabs/View/Character/SecretaryCharaView", parent, localPosition);
		temp.transform.localPosition = Vector3.zero;
		temp.transform.localEulerAngles = Vector3.zero;
		temp.transform.localScale = Vector3.one;
		return temp;
	}

	public virtual void InitAsync(InstantiatedCallback instantiatedAction)
	{
		m_modelParser = new CharaModelFileParser(s_charaResourceId);
		Util.GetResourceObject(ref m_model, "Prefabs/CharaModels/SecretaryCharaModel", transform, Vector3.zero);
		m_model.transform.localScale = new Vector3(200f, 200f, 200f);
		m_model.transform.localEulerAngles = Vector3.zero;
		// The kind is reset, so no trigger is sent until SetAnimationKind is called. A kind set
		// before the load completes is kept and sent from the load callback.
		m_animationKind = AnimationKind.None;
		m_model.InitAsync(s_charaResourceId, (instantiatedObj) =>
		{
			RefreshAnimationKind();

			if (instantiatedAction != null)
			{
				instantiatedAction(this);
			}

			m_ready = true;
		}, CharaModelView.ShaderKind.Rim, -1, PosType.HEAD, true);
	}

	public T SetAnimator<T>() where T : AnimatorAbstract
	{
		return m_model.SetAnimator<T>();
	}

	public void SetAnimationKind(AnimationKind kind)
	{
		m_animationKind = kind;
		RefreshAnimationKind();
	}

	/// <summary>
	/// Skips silently when there is no model, no animator yet, or the kind is None.
	/// </summary>
	void RefreshAnimationKind()
	{
		if (m_model != null && m_model.animatorAbstract != null && m_animationKind != AnimationKind.None)
		{
			m_model.animatorAbstract.SetTrigger(m_animationKind.ToString());
		}
	}

	void Update()
	{
		if (!m_ready)
		{
			return;
		}

		OnUpdate();
	}

	protected virtual void OnUpdate()
	{

	}

	/// <summary>
	/// Iterating a Transform visits only its direct children, so deeper descendants keep their
	/// layer.
	/// </summary>
	public void SetLayer(int layer)
	{
		foreach (Transform _joint in m_model.GetComponent<CharaModelView>().animatorAbstract.transform)
		{
			_joint.gameObject.layer = layer;
		}
	}
}
