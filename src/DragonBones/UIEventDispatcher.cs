/*
 * Holds one multicast delegate per event type string on a Unity component and invokes it on
 * dispatch. AddEventListener creates the entry on first use and appends only handlers not already
 * present. RemoveEventListener subtracts a handler and deletes the entry when none remain, so
 * HasEventListener is true exactly while a handler is registered.
 */
using System;
using System.Collections.Generic;
 
using UnityEngine;

namespace DragonBones
{
    /// <summary>
    /// The UIDragonBones all mono class event listener and call back.
    /// </summary>
    public class UIEventDispatcher<T> : MonoBehaviour
     {
        /// <summary>
        /// Each value may chain several handlers, which run in the order they were added.
        /// </summary>
        private readonly Dictionary<string,ListenerDelegate<T>> _listeners = new Dictionary<string,ListenerDelegate<T>>();

        /// <summary>
        /// dispatch a dispatch.
        /// type a type of dispatch.
        /// eventObject a event object. 
        /// </summary>
        public void DispatchEvent(string type,T eventObject)
        {
            // An unregistered type is ignored, so dispatching with no listeners does nothing.
            if(!_listeners.ContainsKey(type))
                return ;
            _listeners[type](type,eventObject);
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
                // Delegate equality compares target and method, so registering the same handler
                // twice for one type still makes it fire only once per dispatch.
                if (Array.IndexOf(_listeners[type].GetInvocationList(),listener as ListenerDelegate<T>) <0)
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
            if (!_listeners.ContainsKey (type)) {
                return;
            }
            if (Array.IndexOf (_listeners [type].GetInvocationList (), listener as ListenerDelegate<T>) >= 0) {
                _listeners [type] = _listeners [type] - listener;
            }
            // Removing the last handler leaves null; deleting the key keeps DispatchEvent and
            // later GetInvocationList calls off a null delegate.
            if (_listeners[type] == null)
                
            {
                _listeners.Remove(type);
            }
        }
    }
}
