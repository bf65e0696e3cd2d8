/*
 * Builds a flat quad mesh centered on the origin, sized by width and height, with a configurable
 * UV rectangle and vertex color. In play mode it is built in Awake and rebuilt whenever width or
 * height changes. SetUV and SetColor rebuild it immediately.
 */
using UnityEngine;
 
[RequireComponent (typeof (MeshFilter))]
[RequireComponent (typeof (MeshRenderer))]
[ExecuteInEditMode]
public class SimplePlane : MonoBehaviour {
	
	public float width = 1.0f;
	public float height = 1.0f;

	/// <summary>
	/// The cache starts at 0, so the first Update also rebuilds the mesh and stores the current
	/// size.
	/// </summary>
	float m_width = 0.0f;
	float m_height = 0.0f;
	Vector2 m_uv0 = new Vector2(0.0f, 0.0f);
	Vector2 m_uv1 = new Vector2(1.0f, 1.0f);
	Color m_color = Color.white;

	Mesh m_mesh = null;

	void Awake() {
		// In edit mode no mesh is generated here despite ExecuteInEditMode.
		if( Application.isPlaying ) {
			UpdateMesh();
		}
	}

	void Update() {
		if( Application.isPlaying ) {
			if( width != m_width || height != m_height ) {
				UpdateMesh();

				m_width = width;
				m_height = height;
			}
		}
	}

	/// <summary>
	/// Vertices run top-left, top-right, bottom-left, bottom-right, so triangles 0-1-2 and 3-2-1
	/// cover the quad. For example, width 2 and height 1 put the corners at x ±1 and y ±0.5. The
	/// top vertices take v from m_uv1 and the bottom ones from m_uv0.
	/// </summary>
	void UpdateMesh() {
		// The filter's sharedMesh is edited in place, so any other renderer using the same Mesh
		// asset changes too.
		if( m_mesh == null ) {
			// 現在のメッシュを取得
			MeshFilter meshFilter = GetComponent<MeshFilter>();

			// メッシュがなければ新規作成
			if( meshFilter.sharedMesh == null ) {
				meshFilter.sharedMesh = new Mesh();
			}

			// メッシュを取得
			m_mesh = meshFilter.sharedMesh;
		}

		// メッシュクリア
		m_mesh.Clear();

		// メッシュの名前
		m_mesh.name = "SimplePlane";

		// 頂点の設定
		m_mesh.vertices = new Vector3[] {
			new Vector3( -width / 2.0f, +height / 2.0f, 0.0f ),
			new Vector3( +width / 2.0f, +height / 2.0f, 0.0f ),
			new Vector3( -width / 2.0f, -height / 2.0f, 0.0f ),
			new Vector3( +width / 2.0f, -height / 2.0f, 0.0f ),
		};
		
		// UVの設定
		m_mesh.uv = new Vector2[] {
			new Vector2( m_uv0.x, m_uv1.y ),
			new Vector2( m_uv1.x, m_uv1.y ),
			new Vector2( m_uv0.x, m_uv0.y ),
			new Vector2( m_uv1.x, m_uv0.y ),
		};

		// 面の設定
		m_mesh.triangles = new int[] { 0, 1, 2, 3, 2, 1 };

		// 頂点カラーの設定
		m_mesh.colors = new Color[] {
			m_color, m_color, m_color, m_color,
		};

		// 法線ベクトルの計算
		m_mesh.RecalculateNormals();

		// 作成したメッシュを対象オブジェクトに設定
		GetComponent<MeshFilter>().sharedMesh = m_mesh;
	}

	/// <summary>
	/// Rebuilds at once, even outside play mode.
	/// </summary>
	public void SetUV( float u0, float v0, float u1, float v1 ) {
		m_uv0.x = u0;
		m_uv0.y = v0;
		m_uv1.x = u1;
		m_uv1.y = v1;

		UpdateMesh();
	}

	public void SetColor( Color color ) {
		m_color = color;

		UpdateMesh();
	}

}
