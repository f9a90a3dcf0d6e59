// Stand-in for UnityEngine.Events: UnityEvent and UnityEvent<T0> with their listeners.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        protected readonly List<Delegate> listeners = new List<Delegate>();

        /// <summary>
        /// A copy whose listeners on remapped targets call the new targets, as Instantiate needs.
        /// </summary>
        internal UnityEventBase CopyWith(Func<object, object> remap)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType());
            // Every listener is copied, including ones added with AddListener; Unity's Instantiate
            // carries over only the serialized persistent listeners, since runtime listeners are
            // not serialized.
            foreach (Delegate listener in listeners)
            {
                object target = remap(listener.Target);
                copy.listeners.Add(target == listener.Target ? listener : Delegate.CreateDelegate(listener.GetType(), target, listener.Method));
            }
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => listeners.Add(call);

        public void Invoke()
        {
            foreach (UnityAction listener in listeners.ToArray().Cast<UnityAction>())
            {
                listener();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> listener in listeners.ToArray().Cast<UnityAction<T0>>())
            {
                listener(arg0);
            }
        }
    }
}
