/*
 * Shared enums and plain data structs for text layout, overflow, masking and per-vertex mesh data;
 * none of them has behaviour, so each value only means what the code reading it does with it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;


namespace TMPro
{
    public enum TextureMappingOptions { Character = 0, Line = 1, Paragraph = 2, MatchAspect = 3 }

    public enum TextOverflowModes { Overflow = 0, Ellipsis = 1, Masking = 2, Truncate = 3, ScrollRect = 4, Page = 5 };

    /// <summary>
    /// Apart from Render, which is zero, each value is its own power of two, so flags can be
    /// combined with bitwise OR and Render means no bit is set.
    /// </summary>
    public enum TextRenderFlags { Render = 0x0, DontRender = 0x1, GetPreferredSizes = 0x2 };

    public enum MaskingOffsetMode { Percentage, Pixel }
    public enum MaskingTypes { MaskOff = 0, MaskHard = 1, MaskSoft = 2 }
    public enum Compute_DistanceTransform_EventTypes { Processing, Completed }

    public enum TMP_CharacterType { Character = 0, Sprite = 1 }

    /// <summary>
    /// Parallel arrays where one index addresses the same vertex in every array; the struct itself
    /// does not keep their lengths equal.
    /// </summary>
    public struct TMP_MeshInfo
    {
        public Vector3[] vertices;
        public Vector2[] uv0s;
        public Vector2[] uv2s;
        public Color32[] vertexColors;
        public Vector3[] normals;
        public Vector4[] tangents;
    }

    public struct TMP_PageInfo
    {
        public int firstCharacterIndex;
        public int lastCharacterIndex;
        public float ascender;
        public float baseLine;
        public float descender;
    }

    public struct TMP_SpriteInfo
    {
        public int spriteIndex;
        public int characterIndex;
        public int vertexIndex;
    }

    public struct TMP_Vertex
    {
        public Vector3 position;
        public Vector2 uv;
        public Vector2 uv2;
        public Color32 color;
        public Vector3 normal;
        public Vector4 tangent;
    }

    public struct TMP_WordInfo
    {
        public int firstCharacterIndex;
        public int lastCharacterIndex;
        public int characterCount;
        public float length;
    }
}
