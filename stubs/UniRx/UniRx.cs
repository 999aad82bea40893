// Stand-in for UniRx: ReactiveProperty and its typed forms, ReactiveDictionary and the
// operators the game uses. The operators are handed on to System.Reactive, referenced through
// the extern alias Rx so that its System.ObservableExtensions does not clash with these.
extern alias Rx;

using System;
using System.Collections.Generic;
using RxLinq = Rx::System.Reactive.Linq.Observable;
using RxSubjects = Rx::System.Reactive.Subjects;

namespace UniRx
{
	/// Gives its current value to each new subscriber, and publishes a set value only when it differs.
	public class ReactiveProperty<T> : IObservable<T>
	{
		readonly RxSubjects.BehaviorSubject<T> i_subject;

		public ReactiveProperty(T _initial = default(T)) { i_subject = new RxSubjects.BehaviorSubject<T>(_initial); }

		public T Value {
			get { return i_subject.Value; }
			set { if (!EqualityComparer<T>.Default.Equals(i_subject.Value, value)) { i_subject.OnNext(value); } }
		}

		public IDisposable Subscribe(IObserver<T> _observer) { return i_subject.Subscribe(_observer); }
	}

	public class BoolReactiveProperty : ReactiveProperty<bool> { public BoolReactiveProperty(bool _initial = false) : base(_initial) {} }
	public class IntReactiveProperty : ReactiveProperty<int> { public IntReactiveProperty(int _initial = 0) : base(_initial) {} }
	public class DoubleReactiveProperty : ReactiveProperty<double> { public DoubleReactiveProperty(double _initial = 0) : base(_initial) {} }
	public class StringReactiveProperty : ReactiveProperty<string> { public StringReactiveProperty(string _initial = null) : base(_initial) {} }

	public class ReactiveDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IDisposable
	{
		public void Dispose() {}
	}

	public static class Observable
	{
		public static IObservable<T> DistinctUntilChanged<T>(this IObservable<T> _source) { return RxLinq.DistinctUntilChanged(_source); }
		public static IObservable<T> Where<T>(this IObservable<T> _source, Func<T, bool> _predicate) { return RxLinq.Where(_source, _predicate); }
	}

	public static class ObservableExtensions
	{
		public static IDisposable Subscribe<T>(this IObservable<T> _source, Action<T> _on_next)
		{
			return Rx::System.ObservableExtensions.Subscribe(_source, _on_next);
		}
	}
}
