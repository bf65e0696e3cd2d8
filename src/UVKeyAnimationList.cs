using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The UV key animations of the decoration models, by model id, loaded from the decoration bundle.
/// </summary>
public class UVKeyAnimationList : DataClassBase
{
	[Serializable]
	public class UVKeyParam
	{
		public int modelId;
		public string objName;
		public Vector2[] keys = new Vector2[0];
		public float interval = 0.1f;
	}

	[SerializeField]
	private List<UVKeyParam> m_params = new List<UVKeyParam>();

	/// <summary>
	/// The parameters grouped by model id.
	/// </summary>
	public Dictionary<int, List<UVKeyParam>> map
	{
		get
		{
			var map = new Dictionary<int, List<UVKeyParam>>();
			foreach (var param in m_params)
			{
				List<UVKeyParam> list;
				if (!map.TryGetValue(param.modelId, out list))
				{
					list = new List<UVKeyParam>();
					map.Add(param.modelId, list);
				}
				list.Add(param);
			}
			return map;
		}
	}
}
