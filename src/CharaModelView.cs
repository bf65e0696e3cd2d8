using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A character model loaded from its asset bundle by resource id, with its animator and the items it carries.
/// </summary>
public class CharaModelView : MonoBehaviour
{
	public enum ShaderKind
	{
		Albedo,
		Outline,
		Rim,
		Gold,
		Silver,
		Bronze,
	}

	public enum Joint
	{
		Head,
	}

	/// <summary>
	/// The items on the model by key, kept by CharaItemManager.
	/// </summary>
	public Dictionary<int, GameObject> m_charaItems = new Dictionary<int, GameObject>();

	private GameObject m_root;
	private AnimatorAbstract m_animatorAbstract;
	private CharaModelFileParser m_parser;
	private int m_charaId;
	private bool m_ready;
	private ShaderKind m_shaderKind;
	private int m_loadCount;

	public GameObject root { get { return m_root; } }

	public AnimatorAbstract animatorAbstract { get { return m_animatorAbstract; } }

	public int charaId { get { return m_charaId; } }

	public bool ready { get { return m_ready; } }

	public ShaderKind shaderKind { get { return m_shaderKind; } }

	/// <summary>
	/// A resource id has a prefab part and a two-digit colour number.
	/// </summary>
	public static bool IsValidCharaId(int charaId)
	{
		return charaId >= 100;
	}

	public void InitAsync(int charaId, Action<CharaModelView> callback, ShaderKind shaderKind = ShaderKind.Albedo, int alphaRenderQueue = -1, PosType posType = PosType.TAIL, bool showPopUpError = false)
	{
		m_charaId = charaId;
		m_shaderKind = shaderKind;
		m_ready = false;
		// No avatar set (model 0, as a new user's before the casino's first visit): no model to load
		if (!IsValidCharaId(charaId))
		{
			m_parser = null;
			return;
		}
		m_parser = new CharaModelFileParser(charaId);
		int loadCount = ++m_loadCount;
		Singleton<ResourceManager>.I.InstantiateGameObjectAsync(PartialAssetBundleLabel.CharaPrefabs__ + m_parser.prefabId.ToString(), m_parser.prefabName, instantiatedObject =>
		{
			// Only the last load asked for is kept.
			if (this == null || loadCount != m_loadCount)
			{
				Destroy(instantiatedObject);
				return;
			}
			m_root = instantiatedObject;
			m_root.transform.Initialize(transform);
			if (alphaRenderQueue >= 0)
			{
				foreach (var renderer in m_root.GetComponentsInChildren<Renderer>(true))
				{
					renderer.material.renderQueue = alphaRenderQueue;
				}
			}
			m_ready = true;
			if (callback != null)
			{
				callback(this);
			}
		}, errorCode =>
		{
			if (showPopUpError)
			{
				Debug.LogError("CharaModelView: model " + charaId + " failed to load: " + errorCode);
			}
		}, transform, Vector3.zero, false, posType);
	}

	/// <summary>
	/// Drops the model shown and loads another in its place.
	/// </summary>
	public void RefreshModelAsync(int charaId, Action<CharaModelView> callback, ShaderKind shaderKind = ShaderKind.Albedo, int alphaRenderQueue = -1, PosType posType = PosType.TAIL, bool showPopUpError = false)
	{
		if (m_root != null)
		{
			Destroy(m_root);
			m_root = null;
		}
		m_animatorAbstract = null;
		InitAsync(charaId, callback, shaderKind, alphaRenderQueue, posType, showPopUpError);
	}

	public T SetAnimator<T>() where T : AnimatorAbstract
	{
		var target = m_root != null ? m_root : gameObject;
		var animator = target.GetOrAddComponent<T>();
		animator.Init(m_parser != null ? m_parser.prefabId : 0, m_charaId);
		m_animatorAbstract = animator;
		return animator;
	}

	public T GetAnimator<T>() where T : AnimatorAbstract
	{
		return m_animatorAbstract as T;
	}

	public void SetColor(Color color)
	{
		if (m_root == null)
		{
			return;
		}
		foreach (var renderer in m_root.GetComponentsInChildren<Renderer>(true))
		{
			renderer.material.color = color;
		}
	}

	public void SetShader(string shaderName)
	{
		if (m_root == null)
		{
			return;
		}
		var shader = Shader.Find(shaderName);
		foreach (var renderer in m_root.GetComponentsInChildren<Renderer>(true))
		{
			renderer.material.shader = shader;
		}
	}

	/// <summary>
	/// The size of the box around all the model's renderers.
	/// </summary>
	public Vector3 GetModelBoundsSize()
	{
		var renderers = m_root != null ? m_root.GetComponentsInChildren<Renderer>(true) : new Renderer[0];
		if (renderers.Length == 0)
		{
			return Vector3.zero;
		}
		var bounds = renderers[0].bounds;
		foreach (var renderer in renderers)
		{
			bounds.Encapsulate(renderer.bounds);
		}
		return bounds.size;
	}

	/// <summary>
	/// The world position of a joint, found by name in the model; the model's own position when it has no such joint.
	/// </summary>
	public Vector3 GetJointPos(Joint joint)
	{
		if (m_root != null)
		{
			foreach (var child in m_root.GetComponentsInChildren<Transform>(true))
			{
				if (child.name == joint.ToString())
				{
					return child.position;
				}
			}
		}
		return transform.position;
	}
}
