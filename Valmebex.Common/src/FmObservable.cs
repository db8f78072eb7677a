/*
 * A small observer pair: FmObservable keeps a locked list of subscribers and passes each Update
 * value to them, and FmObserver forwards OnNext, OnError and OnCompleted to settable handlers.
 * FmObservable itself only ever calls OnNext.
 */
using System;
using System.Collections.Generic;

namespace Valmebex.Common
{
    /// <summary>
    /// A value source that hands each <see cref="Update"/> to its subscribers.
    /// </summary>
    public class FmObservable<T> : IObservable<T>
    {
        private readonly List<IObserver<T>> _observers = new List<IObserver<T>>();

        public IDisposable Subscribe(IObserver<T> observer)
        {
            lock (_observers)
            {
                // Subscribing the same observer twice adds it twice, so it gets each value twice.
                _observers.Add(observer);
            }
            return new Subscription(() => { lock (_observers) { _observers.Remove(observer); } });
        }

        public void Update(T value)
        {
            IObserver<T>[] observers;
            lock (_observers)
            {
                // Observers are called on a snapshot outside the lock, so a handler may subscribe
                // or unsubscribe without changing the list mid-loop; one removed after the
                // snapshot still gets this value. An exception from OnNext stops the loop and
                // reaches the caller of Update.
                observers = _observers.ToArray();
            }
            foreach (var observer in observers)
            {
                observer.OnNext(value);
            }
        }

        private class Subscription : IDisposable
        {
            private Action _dispose;

            public Subscription(Action dispose)
            {
                _dispose = dispose;
            }

            public void Dispose()
            {
                _dispose?.Invoke();
                // Clearing the action makes a second Dispose do nothing.
                _dispose = null;
            }
        }
    }

    /// <summary>
    /// An observer whose reactions are set as handlers; subscribes to one source at a time.
    /// </summary>
    public class FmObserver<T> : IObserver<T>
    {
        private IDisposable _subscription;

        public Action<T> OnNextHandler { get; set; }
        public Action<Exception> OnErrorHandler { get; set; }
        public Action OnCompletionHandler { get; set; }

        public void Subscribe(IObservable<T> observable)
        {
            Unsubscribe();
            // A null source leaves the observer unsubscribed, since the earlier subscription is
            // already dropped.
            _subscription = observable?.Subscribe(this);
        }

        public void Unsubscribe()
        {
            _subscription?.Dispose();
            _subscription = null;
        }

        public void OnNext(T value)
        {
            OnNextHandler?.Invoke(value);
        }

        public void OnError(Exception error)
        {
            OnErrorHandler?.Invoke(error);
        }

        public void OnCompleted()
        {
            OnCompletionHandler?.Invoke();
        }
    }
}
