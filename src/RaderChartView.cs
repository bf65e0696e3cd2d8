/*
 * Draws a filled five-point chart as a mesh made of a centre vertex and five outer points. Each
 * outer point is a serialized base position scaled by its own factor and by a shared rate. The
 * mesh is rebuilt when SetScale, SetColor or scaleRate is used. Update, which also runs in the
 * editor, rebuilds it whenever the serialized rate differs from the value seen last.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class RaderChartView : MonoBehaviour
{
	/// <summary>
	/// Working copies of the outer points; UpdateMesh resets them from the local points before
	/// scaling, so scaling never compounds.
	/// </summary>
	private Vector2 m_p0 = new Vector2();
	private Vector2 m_p1 = new Vector2();
	private Vector2 m_p2 = new Vector2();
	private Vector2 m_p3 = new Vector2();
	private Vector2 m_p4 = new Vector2();

	[SerializeField]
	private Vector2 m_localP0;

	[SerializeField]
	private Vector2 m_localP1;

	[SerializeField]
	private Vector2 m_localP2;

	[SerializeField]
	private Vector2 m_localP3;

	[SerializeField]
	private Vector2 m_localP4;

	private Mesh m_mesh = null;

	[SerializeField]
	private float m_scaleRate = 1.0f;

	private float m_preScaleRate = 1.0f;

	[SerializeField]
	public float m_scaleP0 = 1.0f;

	[SerializeField]
	public float m_scaleP1 = 1.0f;

	[SerializeField]
	public float m_scaleP2 = 1.0f;

	[SerializeField]
	public float m_scaleP3 = 1.0f;

	[SerializeField]
	public float m_scaleP4 = 1.0f;

	private Color m_color = Color.white;

	public float scaleRate
	{
		set
		{
			m_scaleRate = value;
			UpdateMesh();
		}
	}

	private void Awake()
	{
		if (Application.isPlaying)
		{
			UpdateMesh();
		}
	}

	private void Update()
	{
		if (m_preScaleRate != m_scaleRate)
		{
			m_preScaleRate = m_scaleRate;
			UpdateMesh();
		}
	}

	private void UpdateMesh()
	{
		m_p0 = m_localP0;
		m_p1 = m_localP1;
		m_p2 = m_localP2;
		m_p3 = m_localP3;
		m_p4 = m_localP4;

		UpdateScaledPositions();

		// Reuses the MeshFilter's shared mesh and creates one if the filter has none.
		if (m_mesh == null)
		{
			var meshFilter = GetComponent<MeshFilter>();
			if (meshFilter.sharedMesh == null)
			{
				meshFilter.sharedMesh = new Mesh();
			}
			m_mesh = meshFilter.sharedMesh;
		}
		m_mesh.Clear();
		m_mesh.name = "RaderChartPlane";
		m_mesh.vertices = new Vector3[]{ Vector3.zero, new Vector3(m_p0.x, m_p0.y, 0) , new Vector3(m_p1.x, m_p1.y, 0) , new Vector3(m_p2.x, m_p2.y, 0) , new Vector3(m_p3.x, m_p3.y, 0) , new Vector3(m_p4.x, m_p4.y, 0) };
		m_mesh.uv = new Vector2[]{ Vector2.zero, Vector2.zero, Vector2.zero, Vector2.zero, Vector2.zero, Vector2.zero };
		// Five triangles fan out from the centre vertex; the last one, 0-5-1, closes the shape
		// back to the first point.
		m_mesh.triangles =  new int[]{ 0, 1, 2, 0, 2, 3, 0, 3, 4, 0, 4, 5, 0, 5, 1};
		m_mesh.colors = new Color[]{ m_color, m_color, m_color, m_color, m_color, m_color };
		m_mesh.RecalculateNormals();
		GetComponent<MeshFilter>().sharedMesh = m_mesh;
	}

	protected void UpdateScaledPositions()
	{
		// Each point is multiplied componentwise: a local point (0, 100) with scale 0.5 and rate 2
		// stays at (0, 100).
		m_p0.Scale(new Vector2(m_scaleP0, m_scaleP0) * m_scaleRate);
		m_p1.Scale(new Vector2(m_scaleP1, m_scaleP1) * m_scaleRate);
		m_p2.Scale(new Vector2(m_scaleP2, m_scaleP2) * m_scaleRate);
		m_p3.Scale(new Vector2(m_scaleP3, m_scaleP3) * m_scaleRate);
		m_p4.Scale(new Vector2(m_scaleP4, m_scaleP4) * m_scaleRate);
	}

	public void SetScale(float scaleP0, float scaleP1, float scaleP2, float scaleP3, float scaleP4)
	{
		m_scaleP0 = scaleP0;
		m_scaleP1 = scaleP1;
		m_scaleP2 = scaleP2;
		m_scaleP3 = scaleP3;
		m_scaleP4 = scaleP4;
		UpdateMesh();
	}

	public void SetColor(Color color)
	{
		m_color = color;
		UpdateMesh();
	}
}
