// Stand-in for UniRx's Observable operators, Subscribe, AddTo and OnClickAsObservable (UniRx; operators hand on to System.Reactive, time runs on the frame loop).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static class Observable
    {
        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.Where(source, predicate);
        public static IObservable<R> Select<T, R>(this IObservable<T> source, Func<T, R> selector) => Rx.Select(source, selector);
        public static IObservable<T> Merge<T>(this IEnumerable<IObservable<T>> sources) => Rx.Merge(sources);

        // One Unit when every source has completed (at once if there are none).
        public static IObservable<Unit> WhenAll(this IEnumerable<IObservable<Unit>> sources)
        {
            return Rx.Select(Rx.LastOrDefaultAsync(Rx.Merge(new List<IObservable<Unit>>(sources))), _ => Unit.Default);
        }

        // 0 once the simulated time has passed (counted from the frame after subscribing).
        public static IObservable<long> Timer(TimeSpan dueTime)
        {
            return FrameLoop.Schedule<long>(() =>
            {
                int frame = EngineLoop.FrameCount;
                float left = (float)dueTime.TotalSeconds;
                return () =>
                {
                    if (EngineLoop.FrameCount != frame)
                    {
                        left -= Time.deltaTime;
                    }
                    return left <= 1e-4f;
                };
            }, 0L);
        }

        public static IObservable<Unit> NextFrame()
        {
            return FrameLoop.Schedule(() =>
            {
                int frame = EngineLoop.FrameCount;
                return () => EngineLoop.FrameCount != frame;
            }, Unit.Default);
        }
    }

    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source) => System.ObservableExtensions.Subscribe(source);
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) => System.ObservableExtensions.Subscribe(source, onNext);
    }

    public static class DisposableExtensions
    {
        // Disposes the subscription when the GameObject is destroyed.
        public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
        {
            FrameLoop.Own(gameObject, disposable);
            return disposable;
        }

        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
        {
            FrameLoop.Own(component == null ? null : component.gameObject, disposable);
            return disposable;
        }
    }

    public static class UnityUIComponentExtensions
    {
        public static IObservable<Unit> OnClickAsObservable(this Button button)
        {
            return Rx.Create<Unit>(observer =>
            {
                UnityAction call = () => observer.OnNext(Unit.Default);
                button.onClick.AddListener(call);
                return () => button.onClick.RemoveListener(call);
            });
        }
    }

    // The frame-driven part: timers, next-frame waits, pool preloading and AddTo, run after the coroutines each frame.
    internal static class FrameLoop
    {
        static readonly List<Func<bool>> jobs = new List<Func<bool>>();
        static readonly List<(GameObject owner, IDisposable item)> owned = new List<(GameObject, IDisposable)>();

        static FrameLoop()
        {
            EngineLoop.AfterCoroutines += Tick;
            EngineLoop.OnReset += () =>
            {
                jobs.Clear();
                owned.Clear();
            };
        }

        // A job runs each frame until it returns true.
        internal static void Add(Func<bool> job) => jobs.Add(job);

        // Each subscription makes a fresh wait (from `start`); when it is over, `value` then completion.
        internal static IObservable<T> Schedule<T>(Func<Func<bool>> start, T value)
        {
            return Rx.Create<T>(observer =>
            {
                bool stopped = false;
                var ready = start();
                Add(() =>
                {
                    if (stopped)
                    {
                        return true;
                    }
                    if (!ready())
                    {
                        return false;
                    }
                    observer.OnNext(value);
                    observer.OnCompleted();
                    return true;
                });
                return () => stopped = true;
            });
        }

        internal static void Own(GameObject owner, IDisposable item)
        {
            if (owner == null)
            {
                item.Dispose();
                return;
            }
            owned.Add((owner, item));
        }

        static void Tick()
        {
            for (int i = owned.Count - 1; i >= 0; i--)
            {
                // Owners are checked once a frame here, so a subscription outlives its destroyed
                // GameObject until this tick, unlike UniRx, which disposes it from the object's
                // OnDestroy.
                if (owned[i].owner == null)
                {
                    var item = owned[i].item;
                    owned.RemoveAt(i);
                    item.Dispose();
                }
            }
            foreach (var job in jobs.ToArray())
            {
                bool finished = true;
                try
                {
                    finished = job();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                if (finished)
                {
                    jobs.Remove(job);
                }
            }
        }
    }
}
