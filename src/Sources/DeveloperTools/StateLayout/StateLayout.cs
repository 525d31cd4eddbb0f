/*
 * Switches which transforms are active by a named state, and can also set their local position and
 * widget size. Serialized variants each list the nodes visible in their state. Awake's
 * rebuildCache indexes the variants by id and gives each one a hide list: every transform that
 * some variant shows but this one does not. Start marks the component started and applies
 * activeState. After that, setState applies a changed state at once; before Start it only records
 * it. The generic overload uses the enum member's name as the state id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Sources.DeveloperTools.StateLayout {
    [DisallowMultipleComponent]
    public class StateLayout : MonoBehaviour {
        [SerializeField] [HideInInspector] internal string enumType;
        [SerializeField] [HideInInspector] internal string activeState;
        /// <summary>
        /// Until Start sets it, setState records the state without touching objects.
        /// </summary>
        [NonSerialized] bool isStartCalled = false;
        /// <summary>
        /// When true, refresh only toggles active flags and skips position and size.
        /// </summary>
        [NonSerialized] internal bool debugOnlyVisibility = false;


        [SerializeField, HideInInspector] 
        internal List<StateLayoutVariant> variants = new List<StateLayoutVariant>();

        /// <summary>
        /// Derived from variants by rebuildCache and never serialized.
        /// </summary>
        [NonSerialized] readonly Dictionary<string, StateLayoutVariant> variantsCache = new Dictionary<string, StateLayoutVariant>();

        /// <summary> setState is controlling visible objects on scene by state (ussually enum) </summary>
        internal void setState(string newState) {
            // Setting the current state again does no refresh.
            if (activeState != newState) {
                activeState = newState;

                // Nothing changes if this is not properly initialized at runtime.
                // Setting in the editor is OK, though.
                if (isStartCalled)
                    refreshActiveStateView();
            }
        }

        public void setState<T>(T enumValue) where T : struct, IConvertible {
            // An undefined enum value gives null, which refresh treats as no state.
            string newState = Enum.GetName(typeof(T), enumValue);
            setState(newState);
        }

        void Awake() {
            rebuildCache();
        }

        private void Start() {
            isStartCalled = true;
            refreshActiveStateView();
        }

        internal void refreshActiveStateView() {
            // With no state set, nothing is shown or hidden.
            if (!string.IsNullOrEmpty(activeState)) {
                StateLayoutVariant variant = null;

                // A missing id leaves variant null, which is logged and ends the refresh.
                variantsCache.TryGetValue(activeState, out variant);
                
                if (variant == null) {
                    Debug.LogError("Missing layout state " + activeState);
                    return;
                }

                foreach (var node in variant.hideNodes) {
                    // Skips entries whose transform is null or destroyed.
                    if (node != null)
                        node.gameObject.SetActive(false);
                }

                foreach (var node in variant.visibleNodes) {
                    var transform = node.transform;
                    if (transform != null) {
                        transform.gameObject.SetActive(true);

                        if (!debugOnlyVisibility) {
                            if (node.changePosition) {
                                transform.localPosition = node.localPosition;
                            }

                            if (node.changeSize) {
                                // changeSize requires a UIWidget on the node's transform.
                                var widget = transform.GetComponent<UIWidget>();

                                widget.width = node.size.x;
                                widget.height = node.size.y;
                            }
                        }
                    }
                }
            }
        }

        internal void rebuildCache() {
            variantsCache.Clear();

            // Maps an instance id to its transform across all variants, each transform once.
            var visibleTransforms = new Dictionary<int, Transform>();

            foreach (var v in variants) {
                // With duplicate ids, the later variant replaces the earlier one in the cache.
                variantsCache[v.id] = v;

                // The derived lists are cleared rather than appended to, so repeated calls do not
                // pile up entries.
                if (v.visibleTransformIds == null)
                    v.visibleTransformIds = new List<int>(v.visibleNodes.Count);
                else
                    v.visibleTransformIds.Clear();

                if (v.hideNodes == null)
                    v.hideNodes = new List<Transform>();
                else
                    v.hideNodes.Clear();

                foreach (var node in v.visibleNodes) {
                    if (node.transform != null) {
                        var nodeId = node.transform.GetInstanceID();
                        v.visibleTransformIds.Add(nodeId);

                        visibleTransforms[nodeId] = node.transform;
                    }
                }
            }

            // E.g. variant A shows {x,y} and B shows {y,z}; the union is {x,y,z}, so A hides z and
            // B hides x.
            var allTransforms = new List<int>(visibleTransforms.Keys);

            foreach (var v in variants) {
                foreach (var t in allTransforms) {
                    if (!v.visibleTransformIds.Contains(t)) {
                        v.hideNodes.Add(visibleTransforms[t]);
                    }
                }
            }
        }
    }

    [AttributeUsage(AttributeTargets.Enum)]
    public class StateLayoutEnum : Attribute {
        public StateLayoutEnum() { }
    }

    [Serializable]
    internal class StateLayoutVariant {
        // state id can be string or integer, depending on the the linked type (enum or string)
        [SerializeField] public string id;
        [SerializeField] public List<StateLayoutNode> visibleNodes = new List<StateLayoutNode>();

        /// <summary>
        /// Both lists stay null until rebuildCache fills them.
        /// </summary>
        [NonSerialized] internal List<Transform> hideNodes = null;
        [NonSerialized] internal List<int> visibleTransformIds = null;
    }

    [Serializable]
    internal class StateLayoutNode {
        [SerializeField] public Transform transform;

        /// <summary>
        /// localPosition is applied only when this is set.
        /// </summary>
        [SerializeField] public bool changePosition;
        [SerializeField] public Vector3 localPosition;

        [SerializeField] public bool changeSize;
        /// <summary>
        /// x becomes the widget width and y its height.
        /// </summary>
        [SerializeField] public Vector2Int size;
    }
}
