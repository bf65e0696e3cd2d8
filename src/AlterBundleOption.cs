using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An option of the server's bundle info: a list of values given as strings.
/// </summary>
[Serializable]
public class AlterBundleOption
{
	[SerializeField]
	private List<string> m_valueStrs;

	public AlterBundleOption(object values)
	{
		m_valueStrs = Util.ConvertListString(values);
	}

	public List<string> valueStrs { get { return m_valueStrs; } }
}
