// Stand-in for the DragonBones runtime core parsers (ObjectDataParser, BinaryDataParser), written for this project's
// callers: it reads the DragonBones JSON (5.x: armature, bone, slot, skin, display image/mesh/armature/boundingBox,
// animation bone/slot timelines) as parsed by MiniJSON (Dictionary<string, object>, List<object>, long/double/bool)
// into the model of Model.cs.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace DragonBones
{
    public class ObjectDataParser
    {
        private readonly List<short> _ints = new List<short>();
        private readonly List<float> _floats = new List<float>();
        private readonly List<float> _frames = new List<float>();
        private float _scale;
        private float _frameRate;

        public virtual DragonBonesData ParseDragonBonesData(object rawData, float scale = 1.0f)
        {
            var raw = rawData as Dictionary<string, object>;
            if (raw == null)
            {
                throw new ArgumentException("DragonBones data must be a JSON object");
            }
            _ints.Clear();
            _floats.Clear();
            _frames.Clear();
            _scale = scale;
            var data = new DragonBonesData();
            data.name = Str(raw, "name", "");
            data.version = Str(raw, "version", "");
            data.frameRate = (uint)Num(raw, "frameRate", 24);
            foreach (var item in Items(raw, "armature"))
            {
                var armature = ParseArmature(item, data);
                data.armatures[armature.name] = armature;
                data.armatureNames.Add(armature.name);
                if (data.stage == null)
                {
                    data.stage = armature;
                }
            }
            data.intArray = _ints.ToArray();
            data.floatArray = _floats.ToArray();
            data.frameFloatArray = _frames.ToArray();
            // These three arrays are always left empty, because this stub writes every timeline
            // into frameFloatArray; the DragonBones parser fills frameArray, frameIntArray and
            // timelineArray with the timeline data.
            data.frameIntArray = new short[0];
            data.frameArray = new short[0];
            data.timelineArray = new ushort[0];
            return data;
        }

        private ArmatureData ParseArmature(Dictionary<string, object> raw, DragonBonesData data)
        {
            var armature = new ArmatureData();
            armature.parent = data;
            armature.name = Str(raw, "name", "");
            armature.frameRate = (uint)Num(raw, "frameRate", data.frameRate);
            armature.scale = _scale;
            _frameRate = armature.frameRate > 0 ? armature.frameRate : 24.0f;
            var canvas = Map(raw, "canvas") ?? Map(raw, "aabb");
            armature.canvas = new CanvasData
            {
                x = Num(canvas, "x") * _scale, y = Num(canvas, "y") * _scale,
                width = Num(canvas, "width") * _scale, height = Num(canvas, "height") * _scale
            };

            var parents = new List<string>();
            foreach (var item in Items(raw, "bone"))
            {
                var bone = new BoneData();
                bone.name = Str(item, "name", "");
                bone.length = Num(item, "length") * _scale;
                bone.inheritTranslation = Bool(item, "inheritTranslation", true);
                bone.inheritRotation = Bool(item, "inheritRotation", true);
                bone.inheritScale = Bool(item, "inheritScale", true);
                bone.inheritReflection = Bool(item, "inheritReflection", true);
                ParseTransform(Map(item, "transform"), bone.transform);
                armature.sortedBones.Add(bone);
                armature.bones[bone.name] = bone;
                parents.Add(Str(item, "parent", null));
            }
            for (var i = 0; i < parents.Count; i++)
            {
                BoneData parent;
                if (parents[i] != null && armature.bones.TryGetValue(parents[i], out parent))
                {
                    armature.sortedBones[i].parent = parent;
                }
            }

            foreach (var item in Items(raw, "slot"))
            {
                var slot = new SlotData();
                slot.name = Str(item, "name", "");
                slot.displayIndex = (int)Num(item, "displayIndex", 0);
                slot.zOrder = armature.sortedSlots.Count;
                BlendMode blendMode;
                if (Enum.TryParse(Str(item, "blendMode", "normal"), true, out blendMode))
                {
                    slot.blendMode = blendMode;
                }
                ParseColor(Map(item, "color"), slot.color);
                BoneData parent;
                if (armature.bones.TryGetValue(Str(item, "parent", ""), out parent))
                {
                    slot.parent = parent;
                }
                armature.sortedSlots.Add(slot);
                armature.slots[slot.name] = slot;
            }

            foreach (var item in Items(raw, "skin"))
            {
                var skin = new SkinData();
                skin.parent = armature;
                skin.name = Str(item, "name", "");
                if (skin.name == "")
                {
                    skin.name = "default";
                }
                foreach (var slotItem in Items(item, "slot"))
                {
                    var list = new List<DisplayData>();
                    foreach (var displayItem in Items(slotItem, "display"))
                    {
                        var display = ParseDisplay(displayItem, armature);
                        if (display != null)
                        {
                            display.parent = skin;
                            list.Add(display);
                        }
                    }
                    skin.displays[Str(slotItem, "name", "")] = list;
                }
                armature.skins[skin.name] = skin;
                if (armature.defaultSkin == null || skin.name == "default")
                {
                    armature.defaultSkin = skin;
                }
            }

            // Only bone and slot timelines are read, and of the default actions only gotoAndPlay
            // is read. IK constraints, events, and z-order, deform and constraint timelines are
            // never parsed, so zOrderTimeline and actionTimeline stay null and constraintTimelines
            // stays empty; the DragonBones parser builds all of these.
            foreach (var item in Items(raw, "animation"))
            {
                var animation = ParseAnimation(item);
                animation.parent = armature;
                armature.animations[animation.name] = animation;
                armature.animationNames.Add(animation.name);
            }
            foreach (var action in Items(raw, "defaultActions"))
            {
                var name = Str(action, "gotoAndPlay", null);
                if (name != null && armature.animations.ContainsKey(name))
                {
                    armature.defaultAnimation = armature.animations[name];
                }
            }
            if (armature.defaultAnimation == null && armature.animationNames.Count > 0)
            {
                armature.defaultAnimation = armature.animations[armature.animationNames[0]];
            }
            return armature;
        }

        private DisplayData ParseDisplay(Dictionary<string, object> raw, ArmatureData armature)
        {
            DisplayData display;
            switch (Str(raw, "type", "image"))
            {
                case "image":
                    var image = new ImageDisplayData();
                    var pivot = Map(raw, "pivot");
                    image.pivot.x = Num(pivot, "x", 0.5f);
                    image.pivot.y = Num(pivot, "y", 0.5f);
                    display = image;
                    break;
                case "armature":
                    display = new ArmatureDisplayData();
                    break;
                case "mesh":
                    display = ParseMesh(raw, armature);
                    break;
                case "boundingBox":
                    var box = new BoundingBoxDisplayData();
                    BoundingBoxType boxType;
                    box.boundingBox.type = Enum.TryParse(Str(raw, "subType", "rectangle"), true, out boxType) ? boxType : BoundingBoxType.Rectangle;
                    box.boundingBox.width = Num(raw, "width") * _scale;
                    box.boundingBox.height = Num(raw, "height") * _scale;
                    display = box;
                    break;
                default:
                    return null;
            }
            display.name = Str(raw, "name", "");
            display.path = Str(raw, "path", display.name);
            ParseTransform(Map(raw, "transform"), display.transform);
            return display;
        }

        private MeshDisplayData ParseMesh(Dictionary<string, object> raw, ArmatureData armature)
        {
            var mesh = new MeshDisplayData();
            var vertices = Floats(raw, "vertices");
            var uvs = Floats(raw, "uvs");
            var triangles = Floats(raw, "triangles");
            var vertexCount = vertices.Count / 2;
            mesh.offset = _ints.Count;
            _ints.Add((short)vertexCount);
            _ints.Add((short)(triangles.Count / 3));
            _ints.Add(unchecked((short)_floats.Count));
            _ints.Add(-1);
            foreach (var index in triangles)
            {
                _ints.Add((short)index);
            }
            _floats.AddRange(vertices);
            for (var i = 0; i < vertexCount * 2; i++)
            {
                _floats.Add(i < uvs.Count ? uvs[i] : 0.0f);
            }

            var weights = Floats(raw, "weights");
            if (weights.Count == 0)
            {
                return mesh;
            }
            var slotPose = ToMatrix(Floats(raw, "slotPose"), 0);
            var bonePose = Floats(raw, "bonePose");
            var inversePoses = new Dictionary<int, Matrix>();
            for (var i = 0; i + 6 < bonePose.Count; i += 7)
            {
                inversePoses[(int)bonePose[i]] = ToMatrix(bonePose, i + 1).Invert();
            }
            var weight = new WeightData();
            var boneIndices = new List<int>();
            for (var i = 0; i < weights.Count; i += 1 + 2 * (int)weights[i])
            {
                for (var j = 0; j < (int)weights[i]; j++)
                {
                    var boneIndex = (int)weights[i + 1 + j * 2];
                    if (!boneIndices.Contains(boneIndex))
                    {
                        boneIndices.Add(boneIndex);
                        weight.bones.Add(armature.sortedBones[boneIndex]);
                    }
                }
            }
            weight.offset = _ints.Count;
            _ints[mesh.offset + (int)BinaryOffset.MeshWeightOffset] = (short)weight.offset;
            _ints.Add((short)boneIndices.Count);
            _ints.Add(unchecked((short)_floats.Count));
            foreach (var boneIndex in boneIndices)
            {
                _ints.Add((short)boneIndex);
            }
            var point = new Point();
            for (int v = 0, i = 0; v < vertexCount && i < weights.Count; v++)
            {
                var count = (int)weights[i++];
                _ints.Add((short)count);
                slotPose.TransformPoint(vertices[v * 2], vertices[v * 2 + 1], point);
                float x = point.x, y = point.y;
                for (var j = 0; j < count; j++)
                {
                    var boneIndex = (int)weights[i++];
                    _ints.Add((short)boneIndices.IndexOf(boneIndex));
                    _floats.Add(weights[i++]);
                    Matrix inverse;
                    if (!inversePoses.TryGetValue(boneIndex, out inverse))
                    {
                        inverse = new Matrix();
                    }
                    inverse.TransformPoint(x, y, point);
                    _floats.Add(point.x);
                    _floats.Add(-point.y);
                    weight.count++;
                }
            }
            mesh.weight = weight;
            return mesh;
        }

        private AnimationData ParseAnimation(Dictionary<string, object> raw)
        {
            var animation = new AnimationData();
            animation.name = Str(raw, "name", "");
            var frames = Num(raw, "duration", 1);
            animation.frameCount = (uint)frames;
            animation.duration = frames / _frameRate;
            animation.playTimes = (uint)Num(raw, "playTimes", 1);
            animation.scale = Num(raw, "scale", 1);
            animation.fadeInTime = Num(raw, "fadeInTime", 0);
            foreach (var item in Items(raw, "bone"))
            {
                var list = new List<TimelineData>();
                AddTimeline(list, TimelineType.BoneTranslate, Items(item, "translateFrame"), true, f => new[] { Num(f, "x") * _scale, -Num(f, "y") * _scale });
                AddTimeline(list, TimelineType.BoneRotate, Items(item, "rotateFrame"), true, f => new[] { -Num(f, "rotate") * Transform.DEG_RAD, -Num(f, "skew") * Transform.DEG_RAD });
                AddTimeline(list, TimelineType.BoneScale, Items(item, "scaleFrame"), true, f => new[] { Num(f, "x", 1), Num(f, "y", 1) });
                AddTimeline(list, TimelineType.BoneAll, Items(item, "frame"), true, f =>
                {
                    var t = new Transform();
                    ParseTransform(Map(f, "transform"), t);
                    return new[] { t.x, t.y, t.rotation, t.skew, t.scaleX, t.scaleY };
                });
                animation.boneTimelines[Str(item, "name", "")] = list;
            }
            foreach (var item in Items(raw, "slot"))
            {
                var list = new List<TimelineData>();
                AddTimeline(list, TimelineType.SlotDisplay, Items(item, "displayFrame"), false, f => new[] { Num(f, "value") });
                AddTimeline(list, TimelineType.SlotColor, Items(item, "colorFrame"), true, f => Color(Map(f, "value")));
                AddTimeline(list, TimelineType.SlotDisplay, Items(item, "frame"), false, f => new[] { Num(f, "displayIndex") });
                AddTimeline(list, TimelineType.SlotColor, Items(item, "frame"), true, f => Color(Map(f, "color")));
                animation.slotTimelines[Str(item, "name", "")] = list;
            }
            return animation;
        }

        private void AddTimeline(List<TimelineData> list, TimelineType type, List<Dictionary<string, object>> frames, bool tweens, Func<Dictionary<string, object>, float[]> values)
        {
            if (frames.Count == 0)
            {
                return;
            }
            list.Add(new TimelineData { type = type, offset = (uint)_frames.Count });
            _frames.Add(frames.Count);
            var position = 0.0f;
            foreach (var frame in frames)
            {
                _frames.Add(position / _frameRate);
                _frames.Add(tweens && (frame.ContainsKey("curve") || (frame.ContainsKey("tweenEasing") && frame["tweenEasing"] != null)) ? 1.0f : 0.0f);
                var v = values(frame);
                for (var i = 0; i < TimelineData.FRAME_SIZE - 2; i++)
                {
                    _frames.Add(i < v.Length ? v[i] : 0.0f);
                }
                position += Num(frame, "duration", 1);
            }
        }

        private void ParseTransform(Dictionary<string, object> raw, Transform transform)
        {
            if (raw == null)
            {
                return;
            }
            transform.x = Num(raw, "x") * _scale;
            transform.y = -Num(raw, "y") * _scale;
            var skewY = Num(raw, "skY") * Transform.DEG_RAD;
            transform.rotation = -skewY;
            transform.skew = -Transform.NormalizeRadian(Num(raw, "skX") * Transform.DEG_RAD - skewY);
            transform.scaleX = Num(raw, "scX", 1);
            transform.scaleY = Num(raw, "scY", 1);
        }

        private static void ParseColor(Dictionary<string, object> raw, ColorTransform color)
        {
            var v = Color(raw);
            color.alphaMultiplier = v[0]; color.redMultiplier = v[1]; color.greenMultiplier = v[2]; color.blueMultiplier = v[3];
            color.alphaOffset = (int)Num(raw, "aO"); color.redOffset = (int)Num(raw, "rO");
            color.greenOffset = (int)Num(raw, "gO"); color.blueOffset = (int)Num(raw, "bO");
        }

        private static float[] Color(Dictionary<string, object> raw)
        {
            return new[] { Num(raw, "aM", 100) * 0.01f, Num(raw, "rM", 100) * 0.01f, Num(raw, "gM", 100) * 0.01f, Num(raw, "bM", 100) * 0.01f };
        }

        private static Matrix ToMatrix(List<float> v, int i)
        {
            var m = new Matrix();
            if (v.Count >= i + 6)
            {
                m.a = v[i]; m.b = v[i + 1]; m.c = v[i + 2]; m.d = v[i + 3]; m.tx = v[i + 4]; m.ty = v[i + 5];
            }
            return m;
        }

        private static object Get(Dictionary<string, object> raw, string key)
        {
            object value;
            return raw != null && raw.TryGetValue(key, out value) ? value : null;
        }

        private static float Num(Dictionary<string, object> raw, string key, float def = 0.0f)
        {
            var value = Get(raw, key);
            return value is IConvertible && !(value is string) ? Convert.ToSingle(value, CultureInfo.InvariantCulture) : def;
        }

        private static bool Bool(Dictionary<string, object> raw, string key, bool def)
        {
            var value = Get(raw, key);
            return value is IConvertible && !(value is string) ? Convert.ToBoolean(value, CultureInfo.InvariantCulture) : def;
        }

        private static string Str(Dictionary<string, object> raw, string key, string def)
        {
            var value = Get(raw, key);
            return value != null ? Convert.ToString(value, CultureInfo.InvariantCulture) : def;
        }

        private static Dictionary<string, object> Map(Dictionary<string, object> raw, string key)
        {
            return Get(raw, key) as Dictionary<string, object>;
        }

        private static List<Dictionary<string, object>> Items(Dictionary<string, object> raw, string key)
        {
            var result = new List<Dictionary<string, object>>();
            var list = Get(raw, key) as List<object>;
            if (list != null)
            {
                foreach (var item in list)
                {
                    if (item is Dictionary<string, object>)
                    {
                        result.Add((Dictionary<string, object>)item);
                    }
                }
            }
            return result;
        }

        private static List<float> Floats(Dictionary<string, object> raw, string key)
        {
            var result = new List<float>();
            var list = Get(raw, key) as List<object>;
            if (list != null)
            {
                foreach (var item in list)
                {
                    result.Add(Convert.ToSingle(item, CultureInfo.InvariantCulture));
                }
            }
            return result;
        }
    }

    public class BinaryDataParser : ObjectDataParser
    {
        public override DragonBonesData ParseDragonBonesData(object rawData, float scale = 1.0f)
        {
            // Byte arrays are rejected here; the DragonBones BinaryDataParser reads the .dbbin
            // binary format.
            if (rawData is byte[])
            {
                throw new NotSupportedException("DragonBones binary data (.dbbin) is not read; export the data as JSON");
            }
            return base.ParseDragonBonesData(rawData, scale);
        }
    }
}
