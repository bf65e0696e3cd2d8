/*
 * Holds an asset bundle label and a sprite name, taken from the first two strings of the list that
 * the constructor receives.
 */
using System;
using UnityEngine;


[Serializable]
public class AlterBundleSprite
{
	[SerializeField]
	private string m_label;

	[SerializeField]
	private string m_name;

	public AlterBundleSprite(object values)
	{
		// With a one-element list only the label is set; fields without an entry stay null.
		var list = Util.ConvertListString(values);
		if (0 < list.Count) m_label = list[0];
		if (1 < list.Count) m_name = list[1];
	}

	/// <summary>
	/// 格納先のアセットバンドル名.
	/// レイアウトによって変更される.
	/// </summary>
	/// <value>The label.</value>
	public string label { get { return m_label; } }


	/// <summary>
	/// アセットバンドルに格納されたSprite名.
	/// </summary>
	/// <value>The name.</value>
	public string name { get { return m_name; } }
}
