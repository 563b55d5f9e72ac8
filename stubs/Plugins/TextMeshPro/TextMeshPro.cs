// Stand-in for the TextMesh Pro plugin: TextMeshPro, the text component drawn by a MeshRenderer in the scene.
using UnityEngine;

namespace TMPro
{
    [RequireComponent(typeof(MeshRenderer))]
    [RequireComponent(typeof(MeshFilter))]
    public class TextMeshPro : TMP_Text
    {
        [System.NonSerialized] Mesh m_mesh;

        public override Mesh mesh
        {
            get
            {
                if (m_mesh == null)
                {
                    m_mesh = new Mesh();
                    MeshFilter filter = GetComponent<MeshFilter>();
                    if (filter != null)
                    {
                        filter.sharedMesh = m_mesh;
                    }
                }
                return m_mesh;
            }
        }

        // Each text object draws its own mesh: a copy made by Instantiate drops the one it copied.
        void Awake()
        {
            m_mesh = null;
            ForceMeshUpdate();
        }
    }
}
