// Stand-in for the DragonBones runtime core (Armature, Bone, Slot, Animation, AnimationState, EventObject,
// WorldClock and the proxy/dispatcher interfaces), written for this project's callers in src/DragonBones.
// Plain: bones pose from their setup transform plus the sampled bone timelines, slots follow their bone and
// the display/colour timelines, and call the overridable _Update* hooks of the engine slot (UISlot).
using System.Collections.Generic;

namespace DragonBones
{
    public interface IEventDispatcher<T>
    {
        bool HasDBEventListener(string type);
        void DispatchDBEvent(string type, T eventObject);
        void AddDBEventListener(string type, ListenerDelegate<T> listener);
        void RemoveDBEventListener(string type, ListenerDelegate<T> listener);
    }

    public interface IArmatureProxy : IEventDispatcher<EventObject>
    {
        void DBInit(Armature armature);
        void DBClear();
        void DBUpdate();
        void Dispose(bool disposeProxy = true);
        Armature armature { get; }
        Animation animation { get; }
    }

    public class EventObject
    {
        public const string START = "start";
        public const string LOOP_COMPLETE = "loopComplete";
        public const string COMPLETE = "complete";

        public string type;
        public Armature armature;
        public AnimationState animationState;
    }

    public abstract class BaseObject
    {
        protected abstract void _OnClear();

        /// <summary>
        /// In this stub ReturnToPool only clears the object. The library's ReturnToPool also puts
        /// it in a per-type pool so that a later borrow reuses it; here nothing is ever handed out
        /// again.
        /// </summary>
        public void ReturnToPool()
        {
            _OnClear();
        }
    }

    public class WorldClock : IAnimatable
    {
        private readonly List<IAnimatable> _animatables = new List<IAnimatable>();
        private WorldClock _clock;

        public WorldClock clock
        {
            get { return _clock; }
            set
            {
                if (_clock == value)
                {
                    return;
                }
                var old = _clock;
                _clock = value;
                if (old != null) old.Remove(this);
                if (value != null) value.Add(this);
            }
        }

        /// <summary>
        /// Here a negative passedTime counts as 0. The library's WorldClock instead uses the real
        /// time elapsed since its previous call. This stub also has no timeScale, so the time is
        /// passed on unscaled.
        /// </summary>
        public void AdvanceTime(float passedTime)
        {
            if (passedTime < 0.0f)
            {
                passedTime = 0.0f;
            }
            foreach (var animatable in _animatables.ToArray())
            {
                if (_animatables.Contains(animatable))
                {
                    animatable.AdvanceTime(passedTime);
                }
            }
        }

        public void Add(IAnimatable value)
        {
            if (value != null && !_animatables.Contains(value))
            {
                _animatables.Add(value);
                value.clock = this;
            }
        }

        public void Remove(IAnimatable value)
        {
            if (_animatables.Remove(value) && value.clock == this)
            {
                value.clock = null;
            }
        }
    }

    public abstract class TransformObject : BaseObject
    {
        public readonly Matrix globalTransformMatrix = new Matrix();
        public readonly Transform global = new Transform();
        // The animation pose, relative to the setup pose (translation and angles added, scales multiplied).
        public readonly Transform offset = new Transform();
        protected internal Armature _armature;
        protected bool _globalDirty;

        public void UpdateGlobalTransform()
        {
            if (_globalDirty)
            {
                _globalDirty = false;
                global.FromMatrix(globalTransformMatrix);
            }
        }

        protected override void _OnClear()
        {
            globalTransformMatrix.CopyFrom(new Matrix());
            global.Identity();
            offset.Identity();
            _armature = null;
            _globalDirty = false;
        }
    }

    public class Bone : TransformObject
    {
        public bool visible = true;
        internal BoneData _boneData;
        internal Bone _parent;
        private readonly Transform _local = new Transform();

        /// <summary>
        /// Here a bone always takes its parent's full transform. The library's bone honours the
        /// bone data's inherit-translation, inherit-rotation and inherit-scale flags, IK
        /// constraints and the armature's flipX and flipY, and this stub reads none of them.
        /// </summary>
        internal void _Update()
        {
            var origin = _boneData.transform;
            _local.x = origin.x + offset.x;
            _local.y = origin.y + offset.y;
            _local.rotation = origin.rotation + offset.rotation;
            _local.skew = origin.skew + offset.skew;
            _local.scaleX = origin.scaleX * offset.scaleX;
            _local.scaleY = origin.scaleY * offset.scaleY;
            _local.ToMatrix(globalTransformMatrix);
            if (_parent != null)
            {
                globalTransformMatrix.Concat(_parent.globalTransformMatrix);
            }
            _globalDirty = true;
        }

        protected override void _OnClear()
        {
            base._OnClear();
            visible = true;
            _boneData = null;
            _parent = null;
        }
    }

    public abstract class Slot : TransformObject
    {
        protected internal Bone _parent;
        protected internal Armature _childArmature;
        protected internal readonly ColorTransform _colorTransform = new ColorTransform();
        protected internal TextureData _textureData;
        protected internal int _displayIndex = -1;
        protected internal MeshDisplayData _meshData;
        protected internal readonly List<Bone> _meshBones = new List<Bone>();
        protected internal readonly List<float> _ffdVertices = new List<float>();
        protected internal bool _displayDirty, _zOrderDirty, _blendModeDirty, _colorDirty, _visibleDirty;
        protected internal float _pivotX, _pivotY;
        protected internal BlendMode _blendMode;
        internal int _zOrder;
        internal SlotData _slotData;
        internal DisplayData _displayData;
        internal readonly List<DisplayData> _displayDatas = new List<DisplayData>();

        protected abstract void _OnUpdateDisplay();
        protected abstract void _AddDisplay();
        protected abstract void _ReplaceDisplay(object value);
        protected abstract void _RemoveDisplay();
        protected abstract void _UpdateZOrder();
        internal abstract void _UpdateVisible();
        internal abstract void _UpdateBlendMode();
        protected abstract void _UpdateColor();
        protected abstract void _UpdateFrame();
        protected abstract void _UpdateMesh();
        protected abstract void _UpdateTransform(bool isSkinnedMesh);

        internal void _SetDisplayIndex(int value)
        {
            if (_displayIndex != value)
            {
                _displayIndex = value;
                _displayDirty = true;
            }
        }

        internal void _SetColor(ColorTransform value)
        {
            _colorTransform.CopyFrom(value);
            _colorDirty = true;
        }

        /// <summary>
        /// This stub does not handle child-armature displays, because nothing sets _childArmature.
        /// The library's slot can show and advance a nested armature.
        /// </summary>
        internal void _Update()
        {
            if (_displayDirty)
            {
                _displayDirty = false;
                _UpdateDisplay();
            }
            if (_zOrderDirty)
            {
                _zOrderDirty = false;
                _UpdateZOrder();
            }
            if (_visibleDirty)
            {
                _visibleDirty = false;
                _UpdateVisible();
            }
            if (_blendModeDirty)
            {
                _blendModeDirty = false;
                _UpdateBlendMode();
            }
            if (_colorDirty)
            {
                _colorDirty = false;
                _UpdateColor();
            }
            if (_displayData == null)
            {
                return;
            }
            var isSkinnedMesh = _meshData != null && _meshData.weight != null;
            if (_meshData != null && _textureData != null && (isSkinnedMesh || _ffdVertices.Count > 0))
            {
                _UpdateMesh();
            }
            if (!isSkinnedMesh)
            {
                _displayData.transform.ToMatrix(globalTransformMatrix);
                if (_parent != null)
                {
                    globalTransformMatrix.Concat(_parent.globalTransformMatrix);
                }
                _globalDirty = true;
            }
            _UpdateTransform(isSkinnedMesh);
        }

        private void _UpdateDisplay()
        {
            var previous = _displayData;
            _displayData = _displayIndex >= 0 && _displayIndex < _displayDatas.Count ? _displayDatas[_displayIndex] : null;
            var image = _displayData as ImageDisplayData;
            _meshData = _displayData as MeshDisplayData;
            _textureData = image != null ? image.texture : _meshData != null ? _meshData.texture : null;
            _meshBones.Clear();
            _ffdVertices.Clear();
            if (_meshData != null && _meshData.weight != null)
            {
                foreach (var boneData in _meshData.weight.bones)
                {
                    _meshBones.Add(boneData != null ? _armature.GetBone(boneData.name) : null);
                }
            }
            _pivotX = _pivotY = 0.0f;
            if (image != null && _textureData != null)
            {
                // Pivot from the image's top-left, in the y-up quad: measured from its bottom.
                var scale = _armature._armatureData.scale;
                _pivotX = image.pivot.x * _textureData.region.width * scale;
                _pivotY = (1.0f - image.pivot.y) * _textureData.region.height * scale;
            }
            _OnUpdateDisplay();
            if (previous != _displayData)
            {
                if (previous == null)
                {
                    _AddDisplay();
                }
                else if (_displayData == null)
                {
                    _RemoveDisplay();
                }
                else
                {
                    _ReplaceDisplay(previous);
                }
            }
            // The frame decides visibility: it hides an empty display and flags a drawn one.
            _visibleDirty = false;
            _UpdateFrame();
        }

        internal void _Dispose()
        {
            if (_displayData != null)
            {
                _RemoveDisplay();
            }
            ReturnToPool();
        }

        protected override void _OnClear()
        {
            base._OnClear();
            _parent = null;
            _childArmature = null;
            _colorTransform.CopyFrom(new ColorTransform());
            _textureData = null;
            _displayIndex = -1;
            _meshData = null;
            _meshBones.Clear();
            _ffdVertices.Clear();
            _displayDirty = _zOrderDirty = _blendModeDirty = _colorDirty = _visibleDirty = false;
            _pivotX = _pivotY = 0.0f;
            _blendMode = BlendMode.Normal;
            _zOrder = 0;
            _slotData = null;
            _displayData = null;
            _displayDatas.Clear();
        }
    }

    public class Armature : BaseObject, IAnimatable
    {
        /// <summary>
        /// Nothing in this stub reads flipX or flipY. The library mirrors the whole armature by
        /// them.
        /// </summary>
        public bool flipX;
        public bool flipY;
        internal ArmatureData _armatureData;
        internal WorldClock _dragonBones;
        private IArmatureProxy _proxy;
        private Animation _animation;
        private WorldClock _clock;
        private readonly List<Bone> _bones = new List<Bone>();
        private readonly List<Slot> _slots = new List<Slot>();
        private readonly Dictionary<string, Bone> _boneMap = new Dictionary<string, Bone>();
        private readonly Dictionary<string, Slot> _slotMap = new Dictionary<string, Slot>();
        internal readonly List<EventObject> _events = new List<EventObject>();

        public ArmatureData armatureData
        {
            get { return _armatureData; }
        }

        public IArmatureProxy proxy
        {
            get { return _proxy; }
        }

        public Animation animation
        {
            get { return _animation; }
        }

        public WorldClock clock
        {
            get { return _clock; }
            set
            {
                if (_clock == value)
                {
                    return;
                }
                var old = _clock;
                _clock = value;
                if (old != null) old.Remove(this);
                if (value != null) value.Add(this);
            }
        }

        // Builds the bones of armatureData, binds each given slot (one per armatureData.sortedSlots, in order,
        // as the slot creator made them) to its data and its default-skin displays, adds the armature to
        // dragonBones (the clock that advances it), calls proxy.DBInit and poses the setup pose. Textures must
        // already be set on the ImageDisplayData/MeshDisplayData of the skin.
        public void Init(ArmatureData armatureData, IArmatureProxy proxy, IList<Slot> slots, WorldClock dragonBones)
        {
            _armatureData = armatureData;
            _proxy = proxy;
            _dragonBones = dragonBones ?? new WorldClock();
            _animation = new Animation(this);
            foreach (var boneData in armatureData.sortedBones)
            {
                var bone = new Bone();
                bone._armature = this;
                bone._boneData = boneData;
                if (boneData.parent != null)
                {
                    bone._parent = GetBone(boneData.parent.name);
                }
                _bones.Add(bone);
                _boneMap[boneData.name] = bone;
            }
            for (var i = 0; i < armatureData.sortedSlots.Count && i < slots.Count; i++)
            {
                var slot = slots[i];
                var slotData = armatureData.sortedSlots[i];
                slot._armature = this;
                slot._slotData = slotData;
                slot._parent = slotData.parent != null ? GetBone(slotData.parent.name) : null;
                slot._zOrder = slotData.zOrder;
                slot._blendMode = slotData.blendMode;
                slot._colorTransform.CopyFrom(slotData.color);
                List<DisplayData> displays;
                if (armatureData.defaultSkin != null && armatureData.defaultSkin.displays.TryGetValue(slotData.name, out displays))
                {
                    slot._displayDatas.AddRange(displays);
                }
                slot._displayIndex = slotData.displayIndex;
                slot._displayDirty = slot._zOrderDirty = slot._blendModeDirty = slot._colorDirty = slot._visibleDirty = true;
                _slots.Add(slot);
                _slotMap[slotData.name] = slot;
            }
            _dragonBones.Add(this);
            if (_proxy != null)
            {
                _proxy.DBInit(this);
            }
            _UpdatePose();
        }

        public Bone GetBone(string name)
        {
            Bone bone;
            return name != null && _boneMap.TryGetValue(name, out bone) ? bone : null;
        }

        public Slot GetSlot(string name)
        {
            Slot slot;
            return name != null && _slotMap.TryGetValue(name, out slot) ? slot : null;
        }

        public List<Slot> GetSlots()
        {
            return _slots;
        }

        public void AdvanceTime(float passedTime)
        {
            if (_armatureData == null)
            {
                return;
            }
            _animation._AdvanceTime(passedTime);
            _UpdatePose();
            if (_proxy != null)
            {
                _proxy.DBUpdate();
            }
            var events = _events.ToArray();
            _events.Clear();
            foreach (var eventObject in events)
            {
                if (_proxy != null)
                {
                    _proxy.DispatchDBEvent(eventObject.type, eventObject);
                }
            }
        }

        private void _UpdatePose()
        {
            foreach (var bone in _bones)
            {
                bone._Update();
            }
            foreach (var slot in _slots)
            {
                slot._Update();
            }
        }

        // Back to the setup pose: bone offsets cleared, slot displays and colours from their data.
        internal void _ResetPose()
        {
            foreach (var bone in _bones)
            {
                bone.offset.Identity();
            }
            foreach (var slot in _slots)
            {
                slot._SetDisplayIndex(slot._slotData.displayIndex);
                slot._SetColor(slot._slotData.color);
            }
        }

        public void Dispose()
        {
            if (_armatureData == null)
            {
                return;
            }
            clock = null;
            foreach (var slot in _slots)
            {
                slot._Dispose();
            }
            foreach (var bone in _bones)
            {
                bone.ReturnToPool();
            }
            if (_proxy != null)
            {
                _proxy.DBClear();
            }
            ReturnToPool();
        }

        protected override void _OnClear()
        {
            _armatureData = null;
            _dragonBones = null;
            _proxy = null;
            _animation = null;
            _bones.Clear();
            _slots.Clear();
            _boneMap.Clear();
            _slotMap.Clear();
            _events.Clear();
            flipX = flipY = false;
        }
    }

    public class Animation
    {
        private readonly Armature _armature;
        private readonly List<AnimationState> _states = new List<AnimationState>();

        internal Animation(Armature armature)
        {
            _armature = armature;
        }

        // Plays the named animation (the default one when null) from its start, replacing any other;
        // playTimes < 0 takes the animation's own, 0 loops for ever. Null when there is no such animation.
        public AnimationState Play(string animationName = null, int playTimes = -1)
        {
            var data = _armature._armatureData;
            AnimationData animationData;
            if (animationName == null)
            {
                animationData = data.defaultAnimation;
            }
            else
            {
                data.animations.TryGetValue(animationName, out animationData);
            }
            if (animationData == null)
            {
                return null;
            }
            foreach (var state in _states)
            {
                state.Stop();
            }
            _states.Clear();
            _armature._ResetPose();
            var newState = new AnimationState(_armature, animationData, playTimes < 0 ? (int)animationData.playTimes : playTimes);
            _states.Add(newState);
            return newState;
        }

        // Stops the named animation, or every one when the name is null.
        public void Stop(string animationName)
        {
            foreach (var state in _states)
            {
                if (animationName == null || state.name == animationName)
                {
                    state.Stop();
                }
            }
        }

        internal void _AdvanceTime(float passedTime)
        {
            foreach (var state in _states.ToArray())
            {
                state._AdvanceTime(passedTime);
            }
        }
    }

    public class AnimationState
    {
        public readonly string name;
        public readonly AnimationData animationData;
        public readonly int playTimes;
        private readonly Armature _armature;
        private readonly float[] _values = new float[TimelineData.FRAME_SIZE - 2];
        private bool _playing = true;
        private bool _started;
        private float _time;

        internal AnimationState(Armature armature, AnimationData data, int times)
        {
            _armature = armature;
            animationData = data;
            name = data.name;
            playTimes = times;
        }

        public int currentPlayTimes { get; private set; }
        public float currentTime { get; private set; }
        public bool isCompleted { get; private set; }

        public bool isPlaying
        {
            get { return _playing && !isCompleted; }
        }

        public void Stop()
        {
            _playing = false;
        }

        /// <summary>
        /// Only START, LOOP_COMPLETE and COMPLETE are raised here. The library also sends fade-in,
        /// fade-out and frame events, and it scales passedTime by the state's timeScale, which this
        /// stub lacks.
        /// </summary>
        internal void _AdvanceTime(float passedTime)
        {
            if (!isPlaying)
            {
                return;
            }
            var events = _armature._events;
            if (!_started)
            {
                _started = true;
                events.Add(new EventObject { type = EventObject.START, armature = _armature, animationState = this });
            }
            _time += passedTime;
            var duration = animationData.duration;
            int loops;
            if (duration <= 0.0f)
            {
                loops = playTimes > 0 ? playTimes : 1;
                isCompleted = true;
                currentTime = 0.0f;
            }
            else if (playTimes > 0 && _time >= duration * playTimes)
            {
                loops = playTimes;
                isCompleted = true;
                currentTime = duration;
            }
            else
            {
                loops = (int)(_time / duration);
                currentTime = _time - loops * duration;
            }
            while (currentPlayTimes < loops)
            {
                currentPlayTimes++;
                events.Add(new EventObject { type = EventObject.LOOP_COMPLETE, armature = _armature, animationState = this });
            }
            if (isCompleted)
            {
                events.Add(new EventObject { type = EventObject.COMPLETE, armature = _armature, animationState = this });
            }
            _Apply();
        }

        private void _Apply()
        {
            foreach (var pair in animationData.boneTimelines)
            {
                var bone = _armature.GetBone(pair.Key);
                if (bone == null)
                {
                    continue;
                }
                foreach (var timeline in pair.Value)
                {
                    var v = _values;
                    var o = bone.offset;
                    switch (timeline.type)
                    {
                        case TimelineType.BoneTranslate:
                            _Sample(timeline, -1);
                            o.x = v[0]; o.y = v[1];
                            break;
                        case TimelineType.BoneRotate:
                            _Sample(timeline, 0);
                            o.rotation = v[0]; o.skew = v[1];
                            break;
                        case TimelineType.BoneScale:
                            _Sample(timeline, -1);
                            o.scaleX = v[0]; o.scaleY = v[1];
                            break;
                        case TimelineType.BoneAll:
                            _Sample(timeline, 2);
                            o.x = v[0]; o.y = v[1]; o.rotation = v[2]; o.skew = v[3]; o.scaleX = v[4]; o.scaleY = v[5];
                            break;
                    }
                }
            }
            foreach (var pair in animationData.slotTimelines)
            {
                var slot = _armature.GetSlot(pair.Key);
                if (slot == null)
                {
                    continue;
                }
                foreach (var timeline in pair.Value)
                {
                    if (timeline.type == TimelineType.SlotDisplay)
                    {
                        _Sample(timeline, -1);
                        slot._SetDisplayIndex((int)_values[0]);
                    }
                    else if (timeline.type == TimelineType.SlotColor)
                    {
                        _Sample(timeline, -1);
                        var c = slot._colorTransform;
                        if (c.alphaMultiplier != _values[0] || c.redMultiplier != _values[1] || c.greenMultiplier != _values[2] || c.blueMultiplier != _values[3])
                        {
                            c.alphaMultiplier = _values[0]; c.redMultiplier = _values[1]; c.greenMultiplier = _values[2]; c.blueMultiplier = _values[3];
                            slot._colorDirty = true;
                        }
                    }
                }
            }
        }

        // Values of the timeline at currentTime into _values: the frame holding the time, tweened linearly towards
        // the next frame when the frame tweens. Values at angleIndex and angleIndex + 1 turn the short way.
        private void _Sample(TimelineData timeline, int angleIndex)
        {
            var frames = animationData.parent.parent.frameFloatArray;
            var offset = (int)timeline.offset;
            var count = (int)frames[offset++];
            var size = TimelineData.FRAME_SIZE;
            var index = 0;
            while (index + 1 < count && frames[offset + (index + 1) * size] <= currentTime)
            {
                index++;
            }
            var a = offset + index * size;
            var b = a;
            var progress = 0.0f;
            if (frames[a + 1] != 0.0f && index + 1 < count)
            {
                b = a + size;
                var span = frames[b] - frames[a];
                progress = span > 0.0f ? (currentTime - frames[a]) / span : 0.0f;
            }
            for (var i = 0; i < _values.Length; i++)
            {
                var from = frames[a + 2 + i];
                var delta = frames[b + 2 + i] - from;
                if (angleIndex >= 0 && (i == angleIndex || i == angleIndex + 1))
                {
                    delta = Transform.NormalizeRadian(delta);
                }
                _values[i] = from + delta * progress;
            }
        }
    }
}
