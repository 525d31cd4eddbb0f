/*
 * Renders a skeletal armature as NGUI widget geometry and drives when its clip plays. Assigning a
 * clip rebuilds the armature only when the armature data changes, swaps the texture and primes a
 * stopped animation state. The play methods reset the run counters and the pause, then OnUpdate
 * advances armature time and calls playClipIfRequired, which ends runs, waits a random pause,
 * starts the next run and fires the one-shot finish callback. OnFill fits the armature canvas to
 * the widget size, re-sorts slots by z-order when flagged and emits padded quads. A static warm-up
 * builds and throws away one armature, at most once while its flag stays set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DragonBones;
using DragonBones.Unity;

namespace DragonBones.Unity
{
    [ExecuteInEditMode]
    public class UIDragonBones : DragonBoneUIEventDispatcher_UIWidget, IEventDispatcher<EventObject>, IArmatureProxy, IDragonBonesRenderer
    {
        private Texture2D renderedTexture;
        private String renderedClipName;
        private Armature renderedArmature;

        /// <summary>
        /// When true, runs repeat with no limit and remainingTimes is ignored.
        /// </summary>
        private bool isInfinitePlayMode;
        /// <summary>
        /// Set when a run starts and cleared once playClipIfRequired sees that run's state stopped;
        /// OnUpdate advances armature time only while it is true.
        /// </summary>
        private bool isPlaying;

        private float timeScale = 1.0f;
        /// <summary>
        /// Seconds left before the next run may start, drawn from the clip's pause range.
        /// </summary>
        private float remainingPause;
        /// <summary>
        /// Runs not yet started; it drops when a run starts, so it is already 0 while the last run
        /// plays.
        /// </summary>
        private int remainingTimes;

        /// <summary>
        /// Public so other code can request a re-sort; OnFill rebuilds slotsOrder only while this
        /// is true.
        /// </summary>
        [System.NonSerialized]
        public bool zOrderDirty = true;
        [System.NonSerialized]
        private readonly List<int> slotsOrder = new List<int>();

		[SerializeField]
        private DragonBonesClip activeClip;
		[SerializeField, HideInInspector]
		private UnityEngine.Shader mShader;

        /// <summary>
        /// Shared by all instances, so warmUpWithClip does its work only once.
        /// </summary>
        static bool isDragonBonesWarmedUp = false;

        /// <summary>
        /// Origin and size of the armature canvas, read when a new armature is built.
        /// </summary>
        Vector2 canvasXY = Vector2.zero;
        Vector2 canvasSize = Vector2.zero;
        /// <summary>
        /// Widget size used for the last transform, kept to detect a resize in OnFill.
        /// </summary>
        Vector2Int widgetSize = Vector2Int.zero;
        Matrix4x4 finalTransform = Matrix4x4.identity;

        private AnimationState activeAnimationState = null;

        private CallbackVoid finishCallback;

        /// <summary>
        /// Forces OnFill to recompute the transform for a new armature even if the widget size is
        /// unchanged.
        /// </summary>
        private bool canvasDirty = false;

        new public DragonBonesClip clip
        {
            get { return activeClip; }
            set { setNewClip(value); }
        }

        private void setNewClip(DragonBonesClip newClip)
        {
            // Assigning the clip already active does nothing, so replaying it goes through
            // playCurrentClip instead.
            if (this.activeClip != newClip)
            {
                this.activeClip = newClip;
                updateActiveClip();
            }
        }

        private void updateActiveClip()
        {
            // Any missing piece clears rendering rather than drawing a half-set clip.
            if (activeClip == null || activeClip.parentFile == null || activeClip.clipName == null)
            {
                stopRendering();
            }
            else
            {
                // The armature must be built first because refreshClip needs renderedArmature.
                refreshArmature();
                refreshTexture();
                refreshClip();
            }
        }

        private void stopRendering()
        {
            // Marks the widget changed only if something was drawn; the armature itself is kept.
            if (renderedTexture != null || renderedClipName != null)
            {
                renderedTexture = null;
                renderedClipName = null;
                this.MarkAsChanged();
            }

            activeAnimationState = null;
        }

        private void refreshArmature()
        {
            if (activeClip != null)
            {
                var parentFile = activeClip.parentFile;
                if (parentFile != null)
                {
                    // Clips sharing the same armature data reuse the built armature, and only a
                    // different data set rebuilds it.
                    if (renderedArmature == null || renderedArmature.armatureData != parentFile.armatureData)
                    {
                        destroyActiveArmature();
                        renderedArmature = UIDragonBonesManager.buildArmature(parentFile, this, new UISlotCreator());
                        if (renderedArmature == null)
                        {
                            Debug.LogWarning("Failed to create Armature");
                        }
                        else
                        {
                        CanvasData canvasData = renderedArmature._armatureData.canvas;
                        canvasSize = new Vector2(canvasData.width, canvasData.height);
                        canvasXY = new Vector2(canvasData.x, canvasData.y);
                        // OnFill reads this flag and recomputes the scale for the new canvas.
                        canvasDirty = true;
                        }
                        this.MarkAsChanged();
                    }
                }
            }
        }

        override protected void Awake()
        {
            base.Awake();

            updateActiveClip();

            this.MarkAsChanged();
        }

        override protected void OnInit()
        {
            // Seeds the first pause from the clip's range.
            remainingPause = randomPause();

            base.OnInit();
        }

        private void destroyActiveArmature()
        {
            if (renderedArmature != null)
            {
                renderedArmature.Dispose();
                renderedArmature = null;
                // The clip and its state belonged to that armature; a new one loads the clip again.
                renderedClipName = null;
                activeAnimationState = null;
            }
        }

        private void refreshTexture()
        {
            if (activeClip != null && activeClip.parentFile != null)
            {
                var parentFile = activeClip.parentFile;
                Texture2D texture = parentFile.texture;
                if (texture != renderedTexture)
                {
                    renderedTexture = texture;
                    this.MarkAsChanged();
                }
            }
            else if (renderedTexture != null)
            {
                renderedTexture = null;
                this.MarkAsChanged();
            }
        }

        private void refreshClip()
        {
            // load new clip
            if (activeClip != null && activeClip.clipName != null && this.renderedArmature != null)
            {
                if (this.renderedClipName != activeClip.clipName)
                {
                    Animation animationInternal = renderedArmature.animation;
                    renderedClipName = activeClip.clipName;
                    // Playing and stopping at once leaves a non-null but stopped state, which
                    // playClipIfRequired needs before it starts any run.
                    activeAnimationState = animationInternal.Play(renderedClipName, -1);
                    animationInternal.Stop(null);
                }
            }
            // clear currently loaded clip
            else if (renderedClipName != null)
            {
                // The armature may be gone, so only the local clip state is cleared in that case.
                if (this.renderedArmature != null)
                {
                    Animation animationInternal = renderedArmature.animation;
                    animationInternal.Stop(null);
                }

                renderedClipName = null;
                activeAnimationState = null;
            }
        }

        public Animation animation
        {
            get { return renderedArmature != null ? renderedArmature.animation : null; }
        }

        public Armature armature
        {
            get { return renderedArmature; }
        }

        public void DBClear()
        {
            Debug.Log("DragonBones::DBClear");
        }

        public void DBInit(Armature newArmature)
        {
        }

        /// <summary>
        /// The armature reports changes here, and marking the widget changed makes NGUI call OnFill
        /// again.
        /// </summary>
        public void DBUpdate()
        {
            this.MarkAsChanged();
        }

        /// <summary>
        /// The disposeProxy flag is ignored; only the armature is disposed.
        /// </summary>
        public void Dispose(bool disposeProxy = true)
        {
            destroyActiveArmature();
        }

        /// <summary>
        /// Example with times 2: the first call finds the state stopped, counts the pause down, and
        /// at zero sets remainingTimes to 1 and plays once. When that run ends, a new pause is
        /// drawn and, with 1 left, no callback fires. The next start drops it to 0, and when that
        /// run ends the callback is taken.
        /// </summary>
        private void playClipIfRequired()
        {
            // The callback is held locally and called last, so it sees settled state, and one that
            // starts new playback keeps its own new callback because the field was cleared first.
            CallbackVoid callButton = null;

            if (activeAnimationState != null && !activeAnimationState.isPlaying)
            {
                if (isPlaying)
                {
                    remainingPause = randomPause();
                    isPlaying = false;

                    if (remainingTimes <= 0)
                    {
                        callButton = this.finishCallback;
                        this.finishCallback = null;
                    }
                }

                if (!isPlaying)
                {
                    // The pause was just redrawn in this same call when a run ended, so this
                    // frame's time already counts against it.
                    remainingPause -= Time.deltaTime;
                }

                if (isInfinitePlayMode || remainingTimes > 0)
                {
                    if (remainingPause <= 0.0f)
                    {
                        if (renderedClipName != null && renderedArmature != null)
                        {
                            // Infinite mode leaves remainingTimes at 0 and never decrements it.
                            if (remainingTimes > 0)
                            {
                                remainingTimes--;
                            }

                            Animation animationInternal = renderedArmature.animation;
                            // One play per run; repeats come from this method starting the next
                            // run.
                            activeAnimationState = animationInternal.Play(renderedClipName, 1);

                            isPlaying = true;
                        }
                    }
                }
            }

            if (callButton != null)
            {
                callButton();
            }
        }

        /// <summary>
        /// With times of zero or less no run starts.
        /// </summary>
        public void playCurrentClip(int times = 1, CallbackVoid callback = null)
        {
            isInfinitePlayMode = false;
            remainingPause = randomPause();
            isPlaying = false;

            if (activeAnimationState != null)
            {
                // Stopping makes the state non-playing so the next run can start, and since
                // isPlaying was cleared first, the interrupted run does not count as finished or
                // fire a callback.
                activeAnimationState.Stop();
            }

            this.finishCallback = callback;

            remainingTimes = times;
            playClipIfRequired();
        }

        public void playClip(DragonBonesClip newClip, int times = 1, CallbackVoid callback = null)
        {
            // The setter goes through setNewClip, so passing the active clip keeps its loaded
            // state.
            this.clip = newClip;
            this.playCurrentClip(times, callback);
        }

        public void playInfiniteCurrentClip()
        {
            isInfinitePlayMode = true;
            remainingPause = randomPause();
            isPlaying = false;

            if (activeAnimationState != null)
            {
                activeAnimationState.Stop();
            }

            this.finishCallback = null;

            // The count stays 0, so only the infinite flag keeps runs repeating.
            remainingTimes = 0;
            playClipIfRequired();
        }

        public void playInifiniteClip(DragonBonesClip newClip)
        {
            this.clip = newClip;
            this.playInfiniteCurrentClip();
        }

        /// <summary>
        /// Scales only the armature time in OnUpdate; pauses count down in unscaled deltaTime.
        /// </summary>
        public void setTimeScale(float scale)
        {
            timeScale = scale;
        }

        override protected void OnUpdate()
        {
            if (isPlaying)
            {
                if (renderedArmature != null)
                {
                    renderedArmature._dragonBones.AdvanceTime(Time.deltaTime * timeScale);
                }
            }

            playClipIfRequired();

            base.OnUpdate();
        }

        /// <summary>
        /// Unity's float Random.Range includes both ends; with no clip the pause is 0, so the next
        /// run is due at once.
        /// </summary>
        private float randomPause()
        {
            if (activeClip != null)
            {
                return UnityEngine.Random.Range(activeClip.minPause, activeClip.maxPause);
            }

            return 0.0f;
        }

		public override UnityEngine.Shader shader
		{
			get
			{
				// A custom material's shader wins; otherwise NGUI's default shader is looked up by
				// name once and cached.
				if (mMat != null) return mMat.shader;
				if (mShader == null) mShader = UnityEngine.Shader.Find("Unlit/Transparent Colored");
				return mShader;
			}
			set
			{
				if (mShader != value)
				{
					// If this widget alone uses the draw call and has no custom material, the
					// shader is swapped in place; otherwise the widget leaves the panel and
					// MarkAsChanged gets it a draw call with the new shader.
					if (drawCall != null && drawCall.widgetCount == 1 && mMat == null)
					{
						mShader = value;
						drawCall.shader = value;
					}
					else
					{
						RemoveFromPanel();
						mShader = value;
						mMat = null;
						MarkAsChanged();
					}
				}
			}
		}

        /// <summary>
        /// The atlas texture of the current file; OnFill emits nothing while it is null.
        /// </summary>
        override public UnityEngine.Texture mainTexture
        {
            get
            {
                return renderedTexture;
            }
        }

        /// <summary>
        /// Indices reset to 0..n-1 only when the slot count changes; otherwise the previous order
        /// is sorted again. Example: z-orders 2, 0, 1 give the order 1, 2, 0. List.Sort is not
        /// stable, so slots with equal z-order may swap.
        /// </summary>
        private void refreshSlotsOrder(List<Slot> slots)
        {
            if (slotsOrder.Count != slots.Count)
            {
                slotsOrder.Clear();
                for (var i = 0; i < slots.Count; i++)
                {
                    slotsOrder.Add(i);
                }
            }

            List<UISlot> uislots = new List<UISlot>();
            foreach(Slot slot in slots)
            {
                uislots.Add(slot as UISlot);
            }
            slotsOrder.Sort((int id1, int id2) =>
            {
                var uislot1 = uislots[id1];
                var uislot2 = uislots[id2];
                return uislot1._zOrder - uislot2._zOrder;
            });

            this.zOrderDirty = false;
        }

        public override void OnFill(List<Vector3> verts, List<Vector2> uvs, List<Color> cols)
        {
            // Start of this widget's vertices, passed to onPostFill.
            int startVertexId = verts.Count;
            if (renderedTexture != null && renderedArmature != null)
            {
                if (this.width != widgetSize.x || this.height != widgetSize.y || this.canvasDirty)
                {
                    widgetSize.x = this.width;
                    widgetSize.y = this.height;
                    // Uses the smaller ratio so the whole canvas fits and keeps its aspect.
                    // Example: widget 200x100 and canvas 400x400 give 0.5 and 0.25, so the scale
                    // is 0.25.
                    float scale = Math.Min((float)widgetSize.x / canvasSize.x, (float)widgetSize.y / canvasSize.y);
                    // Points are shifted by the canvas origin first, then scaled.
                    finalTransform = Matrix4x4.Scale(new Vector3(scale, scale, scale)) * Matrix4x4.Translate(canvasXY);
                    canvasDirty = false;
                }
                List<Slot> slots = renderedArmature.GetSlots();
                if (this.zOrderDirty)
                {
                    this.refreshSlotsOrder(slots);
                }
                // Widget tint with the panel-adjusted alpha, multiplied into every slot vertex
                // color.
                Color mainColor = color;
                mainColor.a = finalAlpha;
                for (int s_i = 0; s_i < slots.Count; s_i++)
                {
                    // Slots are visited in z-order, not list order.
                    var uiSlot = slots[slotsOrder[s_i]] as UISlot;
                    if (uiSlot != null && uiSlot.isVisible && uiSlot.finalVertices != null && uiSlot.finalUvs != null && uiSlot.finalColors != null)
                    {
                        Vector3[] finalVertices = uiSlot.finalVertices;
                        var localTransform = uiSlot.getLocalTransformMatrix();
                        // Slot-local transform first, then the canvas fit.
                        var matrix = finalTransform * localTransform;
                        for (int localVI = 0; localVI < finalVertices.Length; localVI++)
                        {
                            var vertex = finalVertices[localVI];
                            vertex = matrix.MultiplyPoint3x4(vertex);
                            verts.Add(vertex);
                            uvs.Add(uiSlot.finalUvs[localVI]);
                            cols.Add(uiSlot.finalColors[localVI] * mainColor);
                        }
                        // Widget geometry is filled as quads, so a count that is not a multiple of
                        // 4 is padded by repeating the last vertex. Example: 6 vertices give 6 % 4
                        // = 2, so 2 copies are added, making 8.
                        if (finalVertices.Length > 0 && finalVertices.Length % 4 != 0)
                        { // triangles -> quads
                            var addCount = 4 - finalVertices.Length % 4;
                            var i = verts.Count - 1;
                            for (var addI = 0; addI < addCount; addI++)
                            {
                                verts.Add(verts[i]);
                                uvs.Add(uvs[i]);
                                cols.Add(cols[i]);
                            }
                        }
                    }
                }
            }
            // Lets other code edit this widget's vertices from startVertexId onward.
            if (onPostFill != null)
                onPostFill(this, startVertexId, verts, uvs, cols);
        }

        /// <summary>
        /// Builds a throwaway armature on an object placed far out of view, plays and stops the
        /// clip to load it, then destroys the object. Unity's Destroy is deferred to the end of the
        /// frame. An invalid clip returns before the flag is set, so a later call can still warm
        /// up.
        /// </summary>
        public static void warmUpWithClip(DragonBonesClip clip)
        {
            if (isDragonBonesWarmedUp)
            {
                return;
            }

            if (!DragonBonesClip.isValid(clip))
            {
                Debug.LogError("UIDragonBones::warmUpWithClip() DragonBonesClip is not valid");
                return;
            }

            GameObject templateObject = new GameObject();
            templateObject.transform.position = new Vector3(-10000.0f, -10000.0f, 0.0f);
            UIDragonBones templateDragonBones = templateObject.AddComponent<UIDragonBones>();
            Armature templateArmature = UIDragonBonesManager.buildArmature(clip.parentFile, templateDragonBones, new UISlotCreator());
            Animation templateAnimation = templateArmature.animation;
            templateAnimation.Play(clip.clipName, -1);
            templateAnimation.Stop(null);
            UnityEngine.Object.Destroy(templateObject);
            isDragonBonesWarmedUp = true;
        }
    }
}
