// Stand-in for UnityEngine.Events (Unity is not here): events with runtime listeners, invoked in the order added; copies made by Instantiate start without runtime listeners, as in Unity.
using System;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	[Serializable]
	public abstract class UnityEventBase<D> where D : Delegate
	{
		protected D calls;
		public void AddListener(D call) => calls = (D)Delegate.Combine(calls, call);
		public void RemoveListener(D call) => calls = (D)Delegate.Remove(calls, call);
		public void RemoveAllListeners() => calls = null;
		public int listenerCount => calls == null ? 0 : calls.GetInvocationList().Length;
	}

	[Serializable] public class UnityEvent : UnityEventBase<UnityAction> { public void Invoke() => calls?.Invoke(); }
	[Serializable] public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>> { public void Invoke(T0 a) => calls?.Invoke(a); }
	[Serializable] public class UnityEvent<T0, T1> : UnityEventBase<UnityAction<T0, T1>> { public void Invoke(T0 a, T1 b) => calls?.Invoke(a, b); }
}
