/*
 * Loads a mesh by label and name through ResourceManager, puts it on this object's MeshFilter when
 * it arrives, then calls the given callback, and applies only the latest request.
 */
using System;
using UnityEngine;

/// <summary>
/// Takes this object's mesh from an asset bundle.
/// </summary>
public class CasinoMesh : MonoBehaviour
{
	private string m_label;
	private string m_name;

	public void SetLabelName(string label, string name, Action onLoaded)
	{
		m_label = label;
		m_name = name;
		Singleton<ResourceManager>.I.LoadAsync<Mesh>(label, name, mesh =>
		{
			// Unity's == null is true once the component is destroyed, and a later SetLabelName
			// changes the fields, so an older load that finishes late is dropped and its callback
			// never runs.
			if (this == null || m_label != label || m_name != name)
			{
				return;
			}
			var meshFilter = GetComponent<MeshFilter>();
			if (meshFilter != null)
			{
				meshFilter.sharedMesh = mesh;
			}
			if (onLoaded != null)
			{
				onLoaded();
			}
		}, null);
	}
}
