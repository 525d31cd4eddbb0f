// Stand-in for the DragonBones runtime core data model (geometry, armature/bone/slot/skin/display/animation data),
// written for this project's callers in src/DragonBones and src/DragonBonesParser.cs.
// Lengths are already multiplied by the parse scale; the model is y-up (y, rotation and skew negated at parse);
// mesh vertices and UVs stay as in the file, in the shared arrays laid out as BinaryOffset says.
using System;
using System.Collections.Generic;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Game")]

namespace DragonBones
{
    public enum BlendMode
    {
        Normal, Add, Alpha, Darken, Difference, Erase, HardLight, Invert, Layer, Lighten, Multiply, Overlay, Screen, Subtract
    }

    // Layout of a mesh record and a weight record in DragonBonesData.intArray.
    public enum BinaryOffset
    {
        MeshVertexCount = 0,
        MeshTriangleCount = 1,
        MeshVertexOffset = 2,
        MeshWeightOffset = 3,
        MeshVertexIndices = 4,
        WeigthBoneCount = 0,
        WeigthMeshVertextCount = 1,
        WeigthBoneIndices = 2
    }

    // DragonBonesData.intArray: the shared short array, read as int values (so a caller can widen an offset
    // past 32767 by adding 65536); converts to and from short[].
    public sealed class ShortArray
    {
        public readonly short[] items;

        public ShortArray(short[] items)
        {
            this.items = items;
        }

        public int this[int index]
        {
            get { return items[index]; }
        }

        public static implicit operator ShortArray(short[] items)
        {
            return items != null ? new ShortArray(items) : null;
        }

        public static implicit operator short[](ShortArray array)
        {
            return array != null ? array.items : null;
        }
    }

    public class Point
    {
        public float x;
        public float y;
    }

    public class Rectangle
    {
        public float x;
        public float y;
        public float width;
        public float height;
    }

    public class Matrix
    {
        public float a = 1.0f, b = 0.0f, c = 0.0f, d = 1.0f, tx = 0.0f, ty = 0.0f;

        public Matrix CopyFrom(Matrix m)
        {
            a = m.a; b = m.b; c = m.c; d = m.d; tx = m.tx; ty = m.ty;
            return this;
        }

        // this = parent * this (parent applied after this).
        public Matrix Concat(Matrix p)
        {
            float na = p.a * a + p.c * b, nb = p.b * a + p.d * b;
            float nc = p.a * c + p.c * d, nd = p.b * c + p.d * d;
            float ntx = p.a * tx + p.c * ty + p.tx, nty = p.b * tx + p.d * ty + p.ty;
            a = na; b = nb; c = nc; d = nd; tx = ntx; ty = nty;
            return this;
        }

        public Matrix Invert()
        {
            float det = a * d - b * c;
            if (det == 0.0f)
            {
                a = d = 1.0f; b = c = tx = ty = 0.0f;
                return this;
            }
            float na = d / det, nb = -b / det, nc = -c / det, nd = a / det;
            float ntx = -(na * tx + nc * ty), nty = -(nb * tx + nd * ty);
            a = na; b = nb; c = nc; d = nd; tx = ntx; ty = nty;
            return this;
        }

        public void TransformPoint(float x, float y, Point result)
        {
            result.x = a * x + c * y + tx;
            result.y = b * x + d * y + ty;
        }
    }

    public class Transform
    {
        public const float PI = 3.14159265358979f;
        public const float PI_D = PI * 2.0f;
        public const float DEG_RAD = PI / 180.0f;
        public const float RAD_DEG = 180.0f / PI;

        public float x, y, skew, rotation, scaleX = 1.0f, scaleY = 1.0f;

        public static float NormalizeRadian(float value)
        {
            value = (value + PI) % PI_D;
            value += value > 0.0f ? -PI : PI;
            return value;
        }

        public Transform CopyFrom(Transform t)
        {
            x = t.x; y = t.y; skew = t.skew; rotation = t.rotation; scaleX = t.scaleX; scaleY = t.scaleY;
            return this;
        }

        public Transform Identity()
        {
            x = y = skew = rotation = 0.0f;
            scaleX = scaleY = 1.0f;
            return this;
        }

        public Transform ToMatrix(Matrix m)
        {
            m.a = (float)Math.Cos(rotation) * scaleX;
            m.b = (float)Math.Sin(rotation) * scaleX;
            m.c = -(float)Math.Sin(rotation + skew) * scaleY;
            m.d = (float)Math.Cos(rotation + skew) * scaleY;
            m.tx = x;
            m.ty = y;
            return this;
        }

        public Transform FromMatrix(Matrix m)
        {
            x = m.tx;
            y = m.ty;
            scaleX = (float)Math.Sqrt(m.a * m.a + m.b * m.b);
            scaleY = (float)Math.Sqrt(m.c * m.c + m.d * m.d);
            rotation = (float)Math.Atan2(m.b, m.a);
            skew = NormalizeRadian((float)Math.Atan2(-m.c, m.d) - rotation);
            if (m.a * m.d - m.b * m.c < 0.0f)
            {
                // A mirrored matrix: keep the skew small by flipping the y scale.
                scaleY = -scaleY;
                skew = NormalizeRadian(skew - PI);
            }
            return this;
        }
    }

    public class ColorTransform
    {
        public float alphaMultiplier = 1.0f, redMultiplier = 1.0f, greenMultiplier = 1.0f, blueMultiplier = 1.0f;
        public int alphaOffset, redOffset, greenOffset, blueOffset;

        public void CopyFrom(ColorTransform v)
        {
            alphaMultiplier = v.alphaMultiplier; redMultiplier = v.redMultiplier;
            greenMultiplier = v.greenMultiplier; blueMultiplier = v.blueMultiplier;
            alphaOffset = v.alphaOffset; redOffset = v.redOffset; greenOffset = v.greenOffset; blueOffset = v.blueOffset;
        }
    }

    /// <summary>
    /// A plain class in this stub, built with new; in the DragonBones runtime the data classes
    /// derive from BaseObject and are borrowed and returned through its object pool.
    /// </summary>
    public class DragonBonesData
    {
        public bool autoSearch;
        public uint frameRate;
        public string version;
        public string name;
        public ArmatureData stage;
        public List<uint> frameIndices = new List<uint>();
        public readonly List<string> armatureNames = new List<string>();
        public readonly Dictionary<string, ArmatureData> armatures = new Dictionary<string, ArmatureData>();
        public ShortArray intArray;
        public float[] floatArray;
        public short[] frameIntArray;
        public float[] frameFloatArray;
        public short[] frameArray;
        public ushort[] timelineArray;
    }

    public class CanvasData
    {
        public float x, y, width, height;
    }

    public class ArmatureData
    {
        public uint frameRate;
        public float scale = 1.0f;
        public string name;
        public CanvasData canvas;
        public AnimationData defaultAnimation;
        public SkinData defaultSkin;
        public readonly List<string> animationNames = new List<string>();
        public readonly List<BoneData> sortedBones = new List<BoneData>();
        public readonly List<SlotData> sortedSlots = new List<SlotData>();
        public Dictionary<string, BoneData> bones = new Dictionary<string, BoneData>();
        public Dictionary<string, SlotData> slots = new Dictionary<string, SlotData>();
        public Dictionary<string, SkinData> skins = new Dictionary<string, SkinData>();
        public Dictionary<string, AnimationData> animations = new Dictionary<string, AnimationData>();
        public DragonBonesData parent;
    }

    public class BoneData
    {
        public bool inheritTranslation = true, inheritRotation = true, inheritScale = true, inheritReflection = true;
        public float length;
        public string name;
        public readonly Transform transform = new Transform();
        public BoneData parent;
    }

    public class SlotData
    {
        public static ColorTransform CreateColor()
        {
            return new ColorTransform();
        }

        public BlendMode blendMode = BlendMode.Normal;
        public int displayIndex;
        public int zOrder;
        public string name;
        public ColorTransform color = new ColorTransform();
        public BoneData parent;
    }

    public class SkinData
    {
        public string name;
        public Dictionary<string, List<DisplayData>> displays = new Dictionary<string, List<DisplayData>>();
        public ArmatureData parent;
    }

    public abstract class DisplayData
    {
        public DisplayType type;
        public string name;
        public string path;
        public readonly Transform transform = new Transform();
        public SkinData parent;
    }

    public class ImageDisplayData : DisplayData
    {
        public readonly Point pivot = new Point();
        // Set by the armature builder: the region this image shows.
        public TextureData texture;
        public ImageDisplayData() { type = DisplayType.Image; }
    }

    public class ArmatureDisplayData : DisplayData
    {
        public ArmatureDisplayData() { type = DisplayType.Armature; }
    }

    public class MeshDisplayData : DisplayData
    {
        public int offset;
        public WeightData weight;
        // Set by the armature builder: the region this mesh maps its UVs into.
        public TextureData texture;
        public MeshDisplayData() { type = DisplayType.Mesh; }
    }

    public class BoundingBoxDisplayData : DisplayData
    {
        public readonly BoundingBoxData boundingBox = new BoundingBoxData();
        public BoundingBoxDisplayData() { type = DisplayType.BoundingBox; }
    }

    public class WeightData
    {
        public int count;
        public int offset;
        public readonly List<BoneData> bones = new List<BoneData>();
    }

    /// <summary>
    /// A single concrete class holding only a type and a size, with no hit testing; the DragonBones
    /// runtime has an abstract BoundingBoxData with rectangle, ellipse and polygon subclasses that
    /// test points and segments.
    /// </summary>
    public class BoundingBoxData
    {
        public BoundingBoxType type = BoundingBoxType.None;
        public float width;
        public float height;
    }

    public class TextureData
    {
        public readonly Rectangle region = new Rectangle();
    }

    public class AnimationData
    {
        public uint frameIntOffset;
        public uint frameFloatOffset;
        public uint frameOffset;
        public uint frameCount;
        public uint playTimes;
        public float duration;
        public float scale = 1.0f;
        public float fadeInTime;
        public string name;
        public TimelineData actionTimeline;
        public TimelineData zOrderTimeline;
        public Dictionary<string, List<TimelineData>> boneTimelines = new Dictionary<string, List<TimelineData>>();
        public Dictionary<string, List<TimelineData>> slotTimelines = new Dictionary<string, List<TimelineData>>();
        public Dictionary<string, List<TimelineData>> constraintTimelines = new Dictionary<string, List<TimelineData>>();
        public ArmatureData parent;
    }

    // offset: index in DragonBonesData.frameFloatArray of the timeline's frame count, followed by
    // that many records of FRAME_SIZE floats (position in seconds, tween flag, up to six values).
    public class TimelineData
    {
        public const int FRAME_SIZE = 8;
        public TimelineType type;
        public uint offset;
        public int frameIndicesOffset = -1;
    }
}
