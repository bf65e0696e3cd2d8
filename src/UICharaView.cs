/*
 * Loads a character model for UI display, replacing any model from an earlier InitAsync call.
 * ready is false from the start of each InitAsync until the load callback has run the caller's
 * callback, and it gates the per-frame OnUpdate hook for subclasses. Trigger, color and joint
 * queries are forwarded to the loaded model.
 */
using UnityEngine;

public class UICharaView : CharaViewAbstract
{
	public delegate void InstantiatedCallback(UICharaView instantiatedUICharaView);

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

	public static UICharaView Create(Transform parent, Vector3? localPosition = null)
	{
		UICharaView temp = null;
		Util.GetResourceObject(ref temp, "Prefabs/View/Character/UICharaView", parent, localPosition);

		return temp;
	}

	public virtual void InitAsync(int charaResourceId, InstantiatedCallback instantiatedAction, int alphaRenderQueue = -1, bool showPopUpError = false, bool zawaEffect = false)
	{
		// Cleared first so OnUpdate stops until the new model is in place.
		m_ready = false;

		// An earlier model is destroyed before loading, so repeated calls leave only one model.
		if (m_model != null)
		{
			Destroy(m_model.gameObject);
			m_model = null;
		}

		Util.GetResourceObject(ref m_model, "Prefabs/CharaModels/UICharaModel", transform, Vector3.zero);
		m_model.transform.localScale = new Vector3(200f, 200f, 200f);
		m_model.transform.localEulerAngles = Vector3.zero;
		m_model.InitAsync(charaResourceId, (instantiatedObj) =>
		{
			if (instantiatedAction != null)
			{
				instantiatedAction(this);
			}

			m_ready = true;
		}, CharaModelView.ShaderKind.Albedo, alphaRenderQueue, PosType.TAIL, showPopUpError);

		// Applied right away, without waiting for the model load.
		if (zawaEffect)
		{
			SetZawaEffect(charaResourceId, transform, true);
		}
	}

	public T SetAnimator<T>() where T : AnimatorAbstract
	{
		return m_model.SetAnimator<T>();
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
	/// Does nothing before an animator is attached.
	/// </summary>
	public void SetTrigger(string name)
	{
		if (m_model != null && m_model.animatorAbstract != null)
		{
			m_model.animatorAbstract.SetTrigger(name);
		}
	}

	public void SetLayer(int layer)
	{
		// Only direct children of the animator's transform get the layer.
		foreach (Transform _joint in m_model.GetComponent<CharaModelView>().animatorAbstract.transform)
		{
			_joint.gameObject.layer = layer;
		}
	}

	public void SetColor(Color color)
	{
		m_model.SetColor(color);
	}

	public Vector3 GetJointPos(CharaModelView.Joint joint)
	{
		return m_model.GetJointPos(joint);
	}

}
