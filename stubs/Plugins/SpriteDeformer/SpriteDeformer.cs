// Stand-in for the Sprite Deformer plugin: SpriteDeformerStatic and SpritePoint.
using System.Collections.Generic;
using UnityEngine;

namespace Medvedya.SpriteDeformerTools
{
    /// <summary>
    /// A named point of the deformed sprite: its place in sprite space (0..1 across the sprite's
    /// bounds) and the offset that moves it.
    /// </summary>
    [System.Serializable]
    public class SpritePoint
    {
        public string name = "";
        public Vector2 spritePosition;
        public Vector3 offset;

        public Vector2 offset2d
        {
            get { return new Vector2(offset.x, offset.y); }
            set { offset = new Vector3(value.x, value.y, offset.z); }
        }
    }

    /// <summary>
    /// Draws the sprite as a mesh with one vertex per point; when dirty_offset is set, the vertices
    /// are moved to their points' offset places at LateUpdate.
    /// </summary>
    public class SpriteDeformerStatic : MonoBehaviour
    {
        public Sprite sprite;
        public List<SpritePoint> points = new List<SpritePoint>();
        public bool dirty_offset;

        void Start()
        {
            UpdateMesh();
        }

        void LateUpdate()
        {
            if (!dirty_offset)
                return;
            UpdateMesh();
            dirty_offset = false;
        }

        private Vector3 SpritePositionToLocal(Vector2 spritePosition)
        {
            Bounds b = SpriteBounds();
            return new Vector3(b.min.x + spritePosition.x * b.size.x, b.min.y + spritePosition.y * b.size.y, 0f);
        }

        private Vector2 LocalPositionToSpritePosition(Vector3 local)
        {
            Bounds b = SpriteBounds();
            return new Vector2((local.x - b.min.x) / b.size.x, (local.y - b.min.y) / b.size.y);
        }

        public Vector3 SpritePositionToGlobal(Vector2 spritePosition)
        {
            return transform.TransformPoint(SpritePositionToLocal(spritePosition));
        }

        public Vector2 GlobalPositionToSpritePosition(Vector2 global)
        {
            return LocalPositionToSpritePosition(transform.InverseTransformPoint(new Vector3(global.x, global.y, transform.position.z)));
        }

        private Bounds SpriteBounds()
        {
            if (sprite != null && sprite.bounds.size.x > 0f && sprite.bounds.size.y > 0f)
                return sprite.bounds;
            return new Bounds(Vector3.zero, new Vector3(1f, 1f, 0f));
        }

        private void UpdateMesh()
        {
            MeshFilter filter = GetComponent<MeshFilter>();
            if (filter == null)
                filter = gameObject.AddComponent<MeshFilter>();
            Vector3[] vertices = new Vector3[points.Count];
            Vector2[] uv = new Vector2[points.Count];
            for (int i = 0; i < points.Count; i++)
            {
                vertices[i] = SpritePositionToLocal(points[i].spritePosition + points[i].offset2d);
                uv[i] = points[i].spritePosition;
            }
            filter.mesh.vertices = vertices;
            filter.mesh.uv = uv;
            filter.mesh.RecalculateBounds();
        }
    }
}
