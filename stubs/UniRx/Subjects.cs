// Stand-in for UniRx's Unit, ISubject<T>, Subject<T> and StringReactiveProperty (UniRx; Subject hands on to System.Reactive).
using System;

namespace UniRx
{
    [Serializable]
    public struct Unit
    {
        public static Unit Default => default(Unit);
    }

    public interface ISubject<T> : IObserver<T>, IObservable<T>
    {
    }

    public sealed class Subject<T> : ISubject<T>
    {
        readonly System.Reactive.Subjects.Subject<T> inner = new System.Reactive.Subjects.Subject<T>();

        public void OnNext(T value) => inner.OnNext(value);
        public void OnError(Exception error) => inner.OnError(error);
        public void OnCompleted() => inner.OnCompleted();
        public IDisposable Subscribe(IObserver<T> observer) => inner.Subscribe(observer);
    }

    // The game only creates one; nothing reads or sets its value.
    [Serializable]
    public class StringReactiveProperty
    {
    }
}
