/*
 * Draws an outline around a TextMesh by creating eight copies of it as children, each shifted one
 * step in a different direction, placed behind it and drawn in the outline color. Awake builds the
 * copies once; m_Initialized and m_Children are serialized, so copies made in the editor are
 * reused. LateUpdate keeps their text, color, offsets, font size and character size in line with
 * the parent, and OnDestroy removes them. ExecuteInEditMode makes all of this run in the editor as
 * well.
 */
using UnityEngine;

[RequireComponent(typeof(TextMesh))]
[ExecuteInEditMode]
public class TextMeshOutline : MonoBehaviour
{
	[SerializeField]
	Color m_OutlineColor = Color.black;
		
	[SerializeField]
	TextMesh m_Parent;
		
	Color mCurrentColor;

	[SerializeField, HideInInspector]
	TextMesh[] m_Children;

	[SerializeField]
	float m_Weight = 1.5f;

	string mCurrentText;

	float m_CurrentWeight;

	[SerializeField, HideInInspector]
	bool m_Initialized;
	
	public Color color
	{
		get
		{
			return m_OutlineColor;
		}
		set
		{
			// Setting the current color does nothing; a new color recolors the copies at once
			// instead of waiting for LateUpdate.
			if (m_OutlineColor != value)
			{
				UpdateColor(value);
			}
		}
	}
	
	void Awake()
	{
		if (!m_Initialized)
		{
			m_Parent = gameObject.GetComponent<TextMesh>();
			
			m_Children = new TextMesh[8];
			
			for(int i = 0, count = m_Children.Length; i < count; i++)
			{
				var childGO = new GameObject("outline-" + i);
				childGO.layer = m_Parent.gameObject.layer;
				var childRenderer = childGO.AddComponent<MeshRenderer>();
				// The copies use the parent font's material so they draw from the same glyph
				// texture.
				childRenderer.material = m_Parent.font.material;
				childRenderer.castShadows = false;
				childRenderer.receiveShadows = false;

				var outlineTextMesh = childGO.AddComponent<TextMesh>();
				outlineTextMesh.alignment = m_Parent.alignment;
				outlineTextMesh.anchor = m_Parent.anchor;
				outlineTextMesh.characterSize = m_Parent.characterSize;
				outlineTextMesh.font = m_Parent.font;
				outlineTextMesh.fontSize = m_Parent.fontSize;
				outlineTextMesh.lineSpacing = m_Parent.lineSpacing;
				outlineTextMesh.richText = m_Parent.richText;
				outlineTextMesh.tabSize = m_Parent.tabSize;
				m_Children[i] = outlineTextMesh;
			}
			UpdateOffset();

			m_Initialized = true;
		}
		// Text and color are pushed on every Awake because mCurrentText and mCurrentColor are not
		// serialized.
		UpdateText(m_Parent.text);
		UpdateColor(m_OutlineColor);
	}
	
	void OnDestroy()
	{
		for(int i = 0, count = m_Children.Length; i < count; i++)
		{
			// Destroy only works in play mode, so the editor path uses DestroyImmediate.
			if ( Application.isPlaying )
			{
				Destroy(m_Children[i].gameObject);
			}
			else
			{
				DestroyImmediate(m_Children[i].gameObject);
			}
		}
		m_Children = null;
	}

	void LateUpdate()
	{
		if(m_Parent.text != mCurrentText)
		{
			UpdateText(m_Parent.text);
		}
		
		if(m_OutlineColor != mCurrentColor)
		{
			UpdateColor(m_OutlineColor);
		}

		if(m_CurrentWeight != m_Weight)
		{
			UpdateOffset();
		}

		foreach(var child in m_Children)
		{
			if(child.fontSize != m_Parent.fontSize)
			{
				child.fontSize = m_Parent.fontSize;
			}
			if(child.characterSize != m_Parent.characterSize)
			{
				child.characterSize = m_Parent.characterSize;
			}
		}
	}
	
	void UpdateOffset()
	{
		for(int i = 0, count = m_Children.Length; i < count; i++)
		{
			// With the default weight 1.5, index 0 gets local position (-1.5, -1.5, 0.5) and an
			// offsetZ of the parent's value plus 1.5.
			var offset = GetOffset(i) * m_Weight;
			m_Children[i].transform.parent = m_Parent.transform;
			m_Children[i].transform.localPosition = new Vector3(offset.x, offset.y, 0.5f);
			m_Children[i].offsetZ = m_Parent.offsetZ + offset.z;
		}
	}
	
	void UpdateText(string text)
	{
		foreach(var child in m_Children)
		{
			child.text = text;
		}
		mCurrentText = text;
	}
	
	void UpdateColor(Color color)
	{
		foreach(var child in m_Children)
		{
			child.color = color;
		}
		m_OutlineColor = mCurrentColor = color;
	}

	/// <summary>
	/// Indexes 0 to 7 walk the eight neighbours of a 3x3 grid row by row, from (-1,-1) to (1,1),
	/// skipping the centre; any other index gets (0,0).
	/// </summary>
	static Vector3 GetOffset(int index)
	{
		Vector3 offset = Vector3.zero;
		switch(index)
		{
			case 0:
				offset = new Vector3(-1.0f, -1.0f, 1.0f);
				break;
			case 1:
				offset = new Vector3(0.0f, -1.0f, 1.0f);
				break;
			case 2:
				offset = new Vector3(1.0f, -1.0f, 1.0f);
				break;
			case 3:
				offset = new Vector3(-1.0f, 0.0f, 1.0f);
				break;
			case 4:
				offset = new Vector3(1.0f, 0.0f, 1.0f);
				break;
			case 5:
				offset = new Vector3(-1.0f, 1.0f, 1.0f);
				break;
			case 6:
				offset = new Vector3(0.0f, 1.0f, 1.0f);
				break;
			case 7:
				offset = new Vector3(1.0f, 1.0f, 1.0f);
				break;
		}
		// z is forced to 1 for every index, including the default case.
		offset.z = 1.0f;
		return offset;
	}
}
