// Stand-in for UniRx's CompositeDisposable (UniRx), kept internal: the subscriptions of one chain
// disposed together; anything added after disposal is disposed at once.
using System;
using System.Collections.Generic;

namespace UniRx
{
    internal sealed class CompositeDisposable : IDisposable
    {
        private readonly List<IDisposable> items = new List<IDisposable>();
        private bool disposed;

        public void Add(IDisposable item)
        {
            if (disposed)
            {
                item.Dispose();
                return;
            }
            items.Add(item);
        }

        public void Dispose()
        {
            if (disposed)
            {
                return;
            }
            disposed = true;
            foreach (var item in items)
            {
                item.Dispose();
            }
            items.Clear();
        }
    }
}
