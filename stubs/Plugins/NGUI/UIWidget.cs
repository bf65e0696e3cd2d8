// Stand-in for NGUI's widgets (UIRect, UIWidget, UIBasicSprite, UISprite, UI2DSprite, UITexture, UILabel, UIFont): they keep what is set on them and draw nothing.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }

	public Transform cachedTransform { get { return transform; } }

	public UIRect parent { get { return transform.parent != null ? NGUITools.FindInParents<UIRect>(transform.parent) : null; } }
}

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	public Color color = Color.white;
	public Pivot pivot = Pivot.Center;
	public int depth;
	public int width = 100;
	public int height = 100;
	public Material material;
	public UIDrawCall drawCall = new UIDrawCall();

	/// <summary>The draw call a widget is batched into: its material as set, and no dynamic copy.</summary>
	public class UIDrawCall
	{
		public Material baseMaterial;
		public Material dynamicMaterial;
	}
	public virtual Texture mainTexture { get; set; }

	public override float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}

	public Vector2 localSize { get { return new Vector2(width, height); } }

	public UIPanel panel { get { return UIPanel.Find(transform); } }

	// Bottom-left, top-left, top-right, bottom-right, in world space.
	public Vector3[] worldCorners
	{
		get
		{
			int p = (int)pivot;
			float x0 = -(p % 3) * 0.5f * width, y0 = -(2 - p / 3) * 0.5f * height;
			return UIPanel.Corners(transform, new Rect(x0, y0, width, height));
		}
	}

	public void SetDimensions(int w, int h)
	{
		width = w;
		height = h;
	}

	public virtual void MakePixelPerfect()
	{
		if (mainTexture != null) SetDimensions(mainTexture.width, mainTexture.height);
	}
}

public class UIBasicSprite : UIWidget
{
	public enum Flip { Nothing, Horizontally, Vertically, Both }

	public Flip flip = Flip.Nothing;
}

public class UISprite : UIBasicSprite
{
	public string spriteName;
}

public class UI2DSprite : UIBasicSprite
{
	public Sprite sprite2D;

	public override Texture mainTexture
	{
		get { return sprite2D != null ? sprite2D.texture : base.mainTexture; }
		set { base.mainTexture = value; }
	}

	public override void MakePixelPerfect()
	{
		if (sprite2D != null) SetDimensions(Mathf.RoundToInt(sprite2D.rect.width), Mathf.RoundToInt(sprite2D.rect.height));
	}
}

public class UITexture : UIBasicSprite
{
	public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
}

public class UIFont : MonoBehaviour
{
}

public class UILabel : UIWidget
{
	public string text = "";
	public UIFont bitmapFont { get; set; }
	public int spacingX;

	// NGUI lays the glyphs out here; the stand-in draws nothing, so there is nothing to lay out.
	public void UpdateNGUIText()
	{
	}
}
