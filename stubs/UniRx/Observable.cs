// Stand-in for UniRx's Observable (UniRx): the timers (Timer in scaled seconds, TimerFrame in
// frames, both on the player loop) and the Do and Delay operators. Each subscription is cold: the
// wait starts when it is subscribed and stops when it is disposed.
using System;

namespace UniRx
{
    public static class Observable
    {
        /// <summary>Sends 0 once dueTime of scaled time has passed, then completes.</summary>
        public static IObservable<long> Timer(TimeSpan dueTime)
        {
            return new AnonymousObservable<long>(observer => LoopScheduler.AfterSeconds((float)dueTime.TotalSeconds, () =>
            {
                observer.OnNext(0L);
                observer.OnCompleted();
            }));
        }

        /// <summary>Sends 0 once dueTimeFrameCount frames have passed, then completes.</summary>
        public static IObservable<long> TimerFrame(int dueTimeFrameCount)
        {
            return new AnonymousObservable<long>(observer => LoopScheduler.AfterFrames(dueTimeFrameCount, () =>
            {
                observer.OnNext(0L);
                observer.OnCompleted();
            }));
        }

        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext)
        {
            return new AnonymousObservable<T>(observer => source.Subscribe(new AnonymousObserver<T>(
                x =>
                {
                    onNext(x);
                    observer.OnNext(x);
                },
                observer.OnError,
                observer.OnCompleted)));
        }

        /// <summary>Passes on each value and the completion dueTime of scaled time later; errors at once.</summary>
        public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime)
        {
            float seconds = (float)dueTime.TotalSeconds;
            return new AnonymousObservable<T>(observer =>
            {
                var subscriptions = new CompositeDisposable();
                subscriptions.Add(source.Subscribe(new AnonymousObserver<T>(
                    x => subscriptions.Add(LoopScheduler.AfterSeconds(seconds, () => observer.OnNext(x))),
                    e =>
                    {
                        subscriptions.Dispose();
                        observer.OnError(e);
                    },
                    () => subscriptions.Add(LoopScheduler.AfterSeconds(seconds, observer.OnCompleted)))));
                return subscriptions;
            });
        }
    }

    public static class ObservableExtensions
    {
        /// <summary>Without an onError, an error is thrown on, as UniRx does.</summary>
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
        {
            return source.Subscribe(new AnonymousObserver<T>(onNext, e => throw e, () => { }));
        }
    }

    internal sealed class AnonymousObservable<T> : IObservable<T>
    {
        private readonly Func<IObserver<T>, IDisposable> subscribe;

        public AnonymousObservable(Func<IObserver<T>, IDisposable> subscribe)
        {
            this.subscribe = subscribe;
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            return subscribe(observer);
        }
    }

    // Passes values on until the sequence ends (OnError or OnCompleted) or the subscription is disposed.
    internal sealed class AnonymousObserver<T> : IObserver<T>
    {
        private readonly Action<T> onNext;
        private readonly Action<Exception> onError;
        private readonly Action onCompleted;
        private bool stopped;

        public AnonymousObserver(Action<T> onNext, Action<Exception> onError, Action onCompleted)
        {
            this.onNext = onNext;
            this.onError = onError;
            this.onCompleted = onCompleted;
        }

        public void OnNext(T value)
        {
            if (!stopped)
            {
                onNext(value);
            }
        }

        public void OnError(Exception error)
        {
            if (!stopped)
            {
                stopped = true;
                onError(error);
            }
        }

        public void OnCompleted()
        {
            if (!stopped)
            {
                stopped = true;
                onCompleted();
            }
        }
    }
}
