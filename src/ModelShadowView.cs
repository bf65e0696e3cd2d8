/*
 * Builds a flat quad of m_width by m_depth, lying on the local XZ plane and centred on the origin,
 * and assigns it to the MeshFilter. Meshes are cached in a static map keyed by the two dimensions,
 * so components with matching sizes reuse one mesh instead of each building its own.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
[ExecuteInEditMode]
public class ModelShadowView : MonoBehaviour {
    [SerializeField]
    float m_width = 1;
    [SerializeField]
    float m_depth = 1;
    float m_cachedWidth;
    float m_cachedDepth;
    const float WIDTH_MAX = 1000;
    const float DEPTH_MAX = 1000;
    static Dictionary<int, Mesh> m_sharedMeshMap = new Dictionary<int, Mesh>();

	void Awake() {
        UpdateMesh();
    }

    /// <summary>
    /// Combines both sizes into one number before hashing, e.g. width 2 and depth 3 give 2 + 3 ×
    /// 1000 = 3002.
    /// </summary>
    int sharedMeshKey {
        get {
            return (m_width + m_depth * WIDTH_MAX).GetHashCode();
        }
    }

    void UpdateMesh() {
        Mesh mesh;
        if (!m_sharedMeshMap.TryGetValue(sharedMeshKey, out mesh)) {
            var meshFilter = GetComponent<MeshFilter>();
            if (meshFilter.sharedMesh == null) { meshFilter.sharedMesh = new Mesh(); }
            mesh = new Mesh();
            mesh.Clear();

            mesh.name = "ShadowPlane";

            // Halving the sizes places the vertices at ±width/2 and ±depth/2, so the quad is
            // centred on the pivot.
            var width = 0.5f * m_width;
            var depth = 0.5f * m_depth;
            mesh.vertices = new [] {
                new Vector3(-width, 0f, depth),
                new Vector3( width, 0f, depth),
                new Vector3(-width, 0f, -depth),
                new Vector3( width, 0f, -depth),
            };
            // UVs map the quad's corners to the texture's corners, so the whole texture spans the
            // plane once.
            mesh.uv = new [] {
                new Vector2(0f, 1f),
                new Vector2(1f, 1f),
                new Vector2(0f, 0f),
                new Vector2(1f, 0f),
            };
            mesh.triangles = new [] {
                0, 1, 2,
                3, 2, 1,
            };
            // The map is static, so the new mesh stays cached for every later instance with the
            // same key.
            m_sharedMeshMap.Add(sharedMeshKey, mesh);
        }

        // Runs on both paths, so a cached mesh is assigned just like a freshly built one.
        GetComponent<MeshFilter>().sharedMesh = mesh;
        m_cachedWidth = m_width;
        m_cachedDepth = m_depth;
    }

    void Update() { }
}
