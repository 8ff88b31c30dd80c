// Stand-in for Unity's UnityEvent and UnityAction (UnityEngine.Events): a list of listeners,
// called in the order they were added when Invoke runs. Listeners added from code are runtime
// state, not serialized data: a cloned object starts with none, as in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        // Listeners are copied before each call, so a listener may add or remove listeners
        // (itself included) while the event runs; the change applies from the next Invoke.
        internal static List<TDelegate> Snapshot<TDelegate>(List<TDelegate> listeners)
        {
            return new List<TDelegate>(listeners);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized]
        private List<UnityAction> _runtime;

        private List<UnityAction> _listeners
        {
            get { return _runtime ?? (_runtime = new List<UnityAction>()); }
        }

        public void AddListener(UnityAction call)
        {
            _listeners.Add(call);
        }

        public void Invoke()
        {
            foreach (UnityAction listener in Snapshot(_listeners))
            {
                listener();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized]
        private List<UnityAction<T0>> _runtime;

        private List<UnityAction<T0>> _listeners
        {
            get { return _runtime ?? (_runtime = new List<UnityAction<T0>>()); }
        }

        public void AddListener(UnityAction<T0> call)
        {
            _listeners.Add(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            _listeners.RemoveAll(x => x == call);
        }

        public void RemoveAllListeners()
        {
            _listeners.Clear();
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> listener in Snapshot(_listeners))
            {
                listener(arg0);
            }
        }
    }
}
