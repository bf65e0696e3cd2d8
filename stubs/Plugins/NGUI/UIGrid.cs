// Stand-in for NGUI's UIGrid and UITable: on Reposition they place their active children in cells.
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool repositionNow;

	void Start()
	{
		Reposition();
	}

	void Update()
	{
		if (repositionNow) Reposition();
	}

	/// <summary>
	/// Places active children in child order only; NGUI's UIGrid can also sort them and raises
	/// onReposition, which this stub never does.
	/// </summary>
	public void Reposition()
	{
		repositionNow = false;
		int index = 0;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			if (!child.gameObject.activeSelf) continue;
			int line = maxPerLine > 0 ? index / maxPerLine : 0;
			int cell = maxPerLine > 0 ? index % maxPerLine : index;
			int x = arrangement == Arrangement.Horizontal ? cell : line;
			int y = arrangement == Arrangement.Horizontal ? line : cell;
			child.localPosition = new Vector3(x * cellWidth, -y * cellHeight, child.localPosition.z);
			index++;
		}
	}

	public void AddChild(Transform trans)
	{
		trans.parent = transform;
		Reposition();
	}
}

public class UITable : MonoBehaviour
{
	void Start()
	{
		Reposition();
	}

	// Stacks the active children downwards, each as tall as its tallest widget.
	public void Reposition()
	{
		float y = 0f;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			if (!child.gameObject.activeSelf) continue;
			float height = 0f;
			foreach (UIWidget widget in child.GetComponentsInChildren<UIWidget>()) height = Mathf.Max(height, widget.height);
			child.localPosition = new Vector3(0f, y, child.localPosition.z);
			y -= height;
		}
	}
}
