// Stand-in for UniRx.Toolkit.ObjectPool<T> (UniRx; a queue of inactive components, preloading runs on the frame loop).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx.Toolkit
{
    /// <summary>
    /// Unlike UniRx's pool, this one is not IDisposable and has no Shrink or shrink timer, so it
    /// only grows until Clear is called.
    /// </summary>
    public abstract class ObjectPool<T> where T : Component
    {
        readonly Queue<T> pool = new Queue<T>();

        public int Count => pool.Count;

        protected abstract T CreateInstance();

        protected virtual void OnBeforeRent(T instance) => instance.gameObject.SetActive(true);

        protected virtual void OnBeforeReturn(T instance) => instance.gameObject.SetActive(false);

        protected virtual void OnClear(T instance)
        {
            if (instance != null)
            {
                UnityEngine.Object.Destroy(instance.gameObject);
            }
        }

        public T Rent()
        {
            var instance = pool.Count > 0 ? pool.Dequeue() : CreateInstance();
            OnBeforeRent(instance);
            return instance;
        }

        public void Return(T instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException(nameof(instance));
            }
            OnBeforeReturn(instance);
            pool.Enqueue(instance);
        }

        public void Clear(bool callOnBeforeRent = false)
        {
            while (pool.Count > 0)
            {
                var instance = pool.Dequeue();
                if (callOnBeforeRent)
                {
                    OnBeforeRent(instance);
                }
                OnClear(instance);
            }
        }

        // Fills the pool up to preloadCount, creating at most threshold instances a frame; then one Unit and completion.
        public IObservable<Unit> PreloadAsync(int preloadCount, int threshold)
        {
            return System.Reactive.Linq.Observable.Create<Unit>(observer =>
            {
                bool stopped = false;
                FrameLoop.Add(() =>
                {
                    if (stopped)
                    {
                        return true;
                    }
                    for (int i = 0; i < threshold && Count < preloadCount; i++)
                    {
                        Return(CreateInstance());
                    }
                    if (Count < preloadCount)
                    {
                        return false;
                    }
                    observer.OnNext(Unit.Default);
                    observer.OnCompleted();
                    return true;
                });
                return () => stopped = true;
            });
        }
    }
}
