// Stand-in for the ex2D sprites (exSprite, exSpriteBorder, exSpriteFont, exAtlas, exBitmapFont): they keep their values and draw nothing.
using System.Collections.Generic;
using UnityEngine;

public class exAtlas
{
	List<string> m_names = new List<string>();

	// The art is not here: every name asked for stands in the atlas as a blank element.
	public int GetIndexByName(string name)
	{
		if (!m_names.Contains(name)) m_names.Add(name);
		return m_names.IndexOf(name);
	}
}

public class exBitmapFont
{
	public int size = 32;
}

public class exSpriteBase : MonoBehaviour
{
	public Camera renderCamera { get; set; }
	public Color color = Color.white;
	public Vector2 scale = Vector2.one;
}

public class exSprite : exSpriteBase
{
	public exAtlas atlas = new exAtlas();
	public int index;

	public void SetSprite(exAtlas atlas, int index, bool useTextureOffset)
	{
		this.atlas = atlas;
		this.index = index;
	}
}

public class exSpriteBorder : exSpriteBase
{
	public float width = 100f;
	public float height = 100f;
}

public class exSpriteFont : exSpriteBase
{
	public string text = "";
	public exBitmapFont fontInfo = new exBitmapFont();
	public Color topColor = Color.white;
	public Color botColor = Color.white;
	public Color outlineColor = Color.black;
	public float outlineWidth = 1f;
	public bool useOutline;

	// Centred on the object: as wide as the text at the font's size and scale.
	public Rect boundingRect
	{
		get
		{
			float w = text.Length * fontInfo.size * scale.x, h = fontInfo.size * scale.y;
			return new Rect(-w / 2f, -h / 2f, w, h);
		}
	}

	public void Commit()
	{
	}
}
