// Stand-in for the UnionAssets.FLE event system used by the After Effects player: EventDispatcher and CEvent.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnionAssets.FLE
{
    /// <summary>
    /// The event passed to data listeners: its name and the data given to dispatch.
    /// </summary>
    public class CEvent
    {
        public string name { get; private set; }
        public object data { get; private set; }

        public CEvent(string name, object data)
        {
            this.name = name;
            this.data = data;
        }
    }

    /// <summary>
    /// A MonoBehaviour that keeps named listeners of both handler shapes and calls them on dispatch.
    /// </summary>
    public class EventDispatcher : MonoBehaviour
    {
        [NonSerialized] private Dictionary<string, List<EventHandlerFunction>> listeners;
        [NonSerialized] private Dictionary<string, List<DataEventHandlerFunction>> dataListeners;

        public void addEventListener(string eventName, EventHandlerFunction handler)
        {
            Add(ref listeners, eventName, handler);
        }

        public void addEventListener(string eventName, DataEventHandlerFunction handler)
        {
            Add(ref dataListeners, eventName, handler);
        }

        public void removeEventListener(string eventName, EventHandlerFunction handler)
        {
            Remove(listeners, eventName, handler);
        }

        public void removeEventListener(string eventName, DataEventHandlerFunction handler)
        {
            Remove(dataListeners, eventName, handler);
        }

        public void dispatch(string eventName)
        {
            dispatch(eventName, null);
        }

        public void dispatch(string eventName, object data)
        {
            // Both lists are copied first, so listeners added or removed by a handler take effect
            // from the next dispatch.
            List<EventHandlerFunction> plain = Copy(listeners, eventName);
            List<DataEventHandlerFunction> withData = Copy(dataListeners, eventName);
            CEvent e = new CEvent(eventName, data);
            foreach (EventHandlerFunction handler in plain)
            {
                handler();
            }
            foreach (DataEventHandlerFunction handler in withData)
            {
                handler(e);
            }
        }

        private static void Add<T>(ref Dictionary<string, List<T>> map, string eventName, T handler)
        {
            if (handler == null)
            {
                return;
            }
            if (map == null)
            {
                map = new Dictionary<string, List<T>>();
            }
            List<T> list;
            if (!map.TryGetValue(eventName, out list))
            {
                list = new List<T>();
                map[eventName] = list;
            }
            // Delegates compare by target and method, so the same handler is kept once.
            if (!list.Contains(handler))
            {
                list.Add(handler);
            }
        }

        private static void Remove<T>(Dictionary<string, List<T>> map, string eventName, T handler)
        {
            List<T> list;
            if (map != null && handler != null && map.TryGetValue(eventName, out list))
            {
                list.Remove(handler);
            }
        }

        private static List<T> Copy<T>(Dictionary<string, List<T>> map, string eventName)
        {
            List<T> list;
            if (map != null && map.TryGetValue(eventName, out list))
            {
                return new List<T>(list);
            }
            return new List<T>();
        }
    }
}
