/*
 * Gives an NGUI widget an event registry keyed by type string, with one multicast delegate per
 * type. Adding skips a handler already chained for that type, and removing drops the type once its
 * last handler is gone. Dispatching invokes every handler for the type in the order they were
 * registered, or does nothing when the type is unknown.
 */
using System;
using System.Collections.Generic;

namespace DragonBones
{
    /// <summary>
    /// The UIDragonBones custom mono event for NGUI
    /// </summary>
    public class UIEventDispatcher_UIWidget<T> : UIWidget
    {
        /// <summary>
        /// Only types with at least one handler stay as keys, which HasEventListener relies on.
        /// </summary>
        private readonly Dictionary<string, ListenerDelegate<T>> _listeners = new Dictionary<string, ListenerDelegate<T>>();

        public UIEventDispatcher_UIWidget()
        {
            
        }

        #region IEventDispatcher

        /// <summary>
        /// dispatch a dispatch.
        /// type a type of dispatch.
        /// eventObject a event object. 
        /// </summary>
        public void DispatchEvent(string type, T eventObject)
        {
            if (!_listeners.ContainsKey(type))
                return;

            // Handlers run one after another; an exception in one stops the rest, as for any
            // multicast delegate call.
            _listeners[type](type, eventObject);
        }
        /// <summary>
        /// Determines whether the dispatch has an event with the specified type.
        /// </summary>
        /// <returns><c>true</c> if has event with the specified type; otherwise, <c>false</c>.</returns>
        public bool HasEventListener(string type)
        {
            return _listeners.ContainsKey(type);
        }
        /// <summary>
        /// Adds an event listener. (Add event function)
        /// </summary>
        /// <param name="type">Type.</param>
        /// <param name="listener">Listener.</param>
        public void AddEventListener(string type, ListenerDelegate<T> listener)
        {
            if (_listeners.ContainsKey(type))
            {
                // The invocation list is scanned by delegate equality (same target and method), so
                // a duplicate add leaves the chain unchanged.
                if (Array.IndexOf(_listeners[type].GetInvocationList(), listener as ListenerDelegate<T>) < 0)
                {
                    _listeners[type] = _listeners[type] + listener;
                }
            }
            else
            {
                _listeners.Add(type, listener);
            }
        }
        /// <summary>
        /// Removes an event listener. (Via type Remove function In dictionary)
        /// </summary>
        /// <param name="type">Type.</param>
        /// <param name="listener">Listener.</param>
        public void RemoveEventListener(string type, ListenerDelegate<T> listener)
        {
            if (!_listeners.ContainsKey(type))
            {
                return;
            }
            if (Array.IndexOf(_listeners[type].GetInvocationList(), listener as ListenerDelegate<T>) >= 0)
            {
                _listeners[type] = _listeners[type] - listener;
            }
            // Subtracting the final handler yields null, so the key is removed rather than left
            // holding nothing.
            if (_listeners[type] == null)

            {
                _listeners.Remove(type);
            }
        }
        #endregion
    }
}
