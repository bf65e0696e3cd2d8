/*
 * Hides registered objects farther from a camera than a fixed distance and shows those within it.
 * Init sets the camera and distance and empties the list, so objects must be added after it;
 * Culling() then checks every registered object against the squared distance.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// カリング管理
/// </summary>
public class CullingObjectManager : Singleton<CullingObjectManager>
{
	#region フィールド.

	Camera m_camera = null;

	float m_distance = 0f;
	float m_sqrDistance = 0f;
	List<CullingObjView> m_cullingObjects = new List<CullingObjView>();

	#endregion	// フィールド.

	#region 関数.

	/// <summary>
	/// カリング管理初期化.
	/// </summary>
	/// <param name="camera">カメラ.</param>
	public void Init(Camera camera, float distance)
	{
		m_camera = camera;
		m_distance = distance;
		// Squared once here so IsVisible can compare SqrMagnitude without a square root, e.g.
		// distance 10 gives 100.
		m_sqrDistance = distance * distance;
		m_cullingObjects.Clear();
	}

	/// <summary>
	/// カリングオブジェクトを追加.
	/// </summary>
	/// <param name="cullingObject">追加したいカリングオブジェクト.</param>
	public void Add(CullingObjView cullingObject)
	{
		m_cullingObjects.Add(cullingObject);
	}

	/// <summary>
	/// カリングオブジェクトを削除.
	/// </summary>
	/// <param name="cullingObject">削除したいカリングオブジェクト.</param>
	public void Remove(CullingObjView cullingObject)
	{
		m_cullingObjects.Remove(cullingObject);
	}

	/// <summary>
	/// カリングを行う.
	/// </summary>
	/// <param name="cullingObject">実行したいカリングオブジェクト.</param>
	public void Culling(CullingObjView cullingObject)
	{
		if (m_camera == null)
		{
			return;
		}

		if (cullingObject == null)
		{
			return;
		}

		// Objects with culling disabled keep whatever state they had.
		if (cullingObject.cullingEnabled == false)
		{
			return;
		}

		// An object exactly at the distance counts as visible, since the comparison is <=.
		if (IsVisible(cullingObject.gameObject))
		{
			cullingObject.Culling(false);
		}
		else
		{
			cullingObject.Culling(true);
		}
	}

	/// <summary>
	/// カリングを行る.
	/// 登録したオブジェクトに対して実行
	/// </summary>
	public void Culling()
	{
		foreach (var cullingObject in m_cullingObjects)
		{
			Culling(cullingObject);
		}
	}

	/// <summary>
	/// 表示可能かの判断.
	/// </summary>
	/// <param name="gameObject">判断したいオブジェクト</param>
	/// <returns>表示可能ならtrue</returns>
	public bool IsVisible(GameObject gameObject)
	{
		return Vector3.SqrMagnitude(m_camera.transform.position - gameObject.transform.position) <= m_sqrDistance;
	}

	#endregion	// 関数.
}
