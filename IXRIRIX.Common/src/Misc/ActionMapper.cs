/*
 * Dispatches an object to the action registered for its exact runtime type, else to the first
 * registered type that GetParentTypes yields, else to Fallback. On calls chain, and registering
 * the same type twice keeps the later action.
 */
using System;
using System.Collections.Generic;
using IXRIRIX.Common.Extensions;

namespace IXRIRIX.Common.Misc
{
    public class ActionMapper
    {
        private readonly Dictionary<Type, Delegate> _map = new Dictionary<Type, Delegate>();

        public ActionMapper On<T>(Action<T> action)
        {
            _map[typeof(T)] = action;
            return this;
        }

        public Action<object> Fallback { get; set; }

        /// <summary>
        /// Passing null throws on obj.GetType(), before any lookup runs.
        /// </summary>
        public void MapObject(object obj)
        {
            if (_map.TryGetValue(obj.GetType(), out var a))
            {
                a.DynamicInvoke(obj);
                return;
            }
            foreach (var i in obj.GetType().GetParentTypes())
            {
                if (_map.TryGetValue(i, out var b))
                {
                    b.DynamicInvoke(obj);
                    return;
                }
            }
            Fallback?.Invoke(obj);
        }
    }
}
