// Part of the stand-in for Unity's engine (UnityEngine): the enabled components of one kind on
// active scene objects, in the order they were enabled. A component joins on OnEnable and leaves
// on OnDisable, as Unity's subsystems track their members; destroyed ones are dropped when read.
using System.Collections.Generic;

namespace UnityEngine
{
    internal sealed class ActiveSet<T> where T : Component
    {
        private readonly List<T> _items = new List<T>();

        public ActiveSet()
        {
            Engine.OnReset += _items.Clear;
        }

        public void Add(T item)
        {
            if (!_items.Contains(item))
            {
                _items.Add(item);
            }
        }

        public void Remove(T item)
        {
            _items.Remove(item);
        }

        // A snapshot, so members may join or leave while it is walked.
        public List<T> Live()
        {
            _items.RemoveAll(x => x == null);
            return new List<T>(_items);
        }
    }
}
