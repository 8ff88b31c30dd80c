// Stand-in for ResourceManagement's DelegateList (UnityEngine.ResourceManagement.Util): the
// Completed callbacks of an operation, removable by the delegate that was added, each run in
// order with its exceptions logged rather than thrown into the player loop.
using System;
using System.Collections.Generic;

namespace UnityEngine.ResourceManagement.Util
{
    public class DelegateList<T>
    {
        private readonly List<(Delegate key, Action<T> call)> _calls = new List<(Delegate, Action<T>)>();

        public void Add(Delegate key, Action<T> call)
        {
            _calls.Add((key, call));
        }

        public void Remove(Delegate key)
        {
            int index = _calls.FindLastIndex(x => Equals(x.key, key));
            if (index >= 0)
            {
                _calls.RemoveAt(index);
            }
        }

        // Runs and forgets every callback: each is called once.
        public void Invoke(T arg)
        {
            List<(Delegate key, Action<T> call)> calls = new List<(Delegate, Action<T>)>(_calls);
            _calls.Clear();
            foreach ((Delegate _, Action<T> call) in calls)
            {
                try
                {
                    call(arg);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
