// Stand-in for UnityEngine.Events (UnityEngine.CoreModule): UnityAction delegates and the
// runtime-listener part of UnityEvent / UnityEvent<T0>. No persistent (editor-wired) calls.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase
	{
		readonly List<Delegate> m_Calls = new List<Delegate>();

		protected void AddCall(Delegate call) => m_Calls.Add(call);

		// Like Unity: removes every listener with the same target and method.
		protected void RemoveCall(Delegate call) =>
			m_Calls.RemoveAll(c => c != null && ReferenceEquals(c.Target, call.Target) && c.Method.Equals(call.Method));

		public void RemoveAllListeners() => m_Calls.Clear();

		// Listeners are taken as they stand when Invoke starts: ones added or removed during the
		// call take effect from the next Invoke.
		protected Delegate[] PrepareInvoke() => m_Calls.ToArray();

		// Like Unity: a listener whose target is a destroyed UnityEngine.Object is skipped.
		// A null listener throws here, as in Unity.
		protected static bool AllowInvoke(Delegate call)
		{
			object target = call.Target;
			if (target is Object o) return o != null;
			return true;
		}
	}

	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) => AddCall(call);
		public void RemoveListener(UnityAction call) => RemoveCall(call);

		public void Invoke()
		{
			foreach (Delegate d in PrepareInvoke())
				if (AllowInvoke(d)) ((UnityAction)d)();
		}
	}

	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) => AddCall(call);
		public void RemoveListener(UnityAction<T0> call) => RemoveCall(call);

		public void Invoke(T0 arg0)
		{
			foreach (Delegate d in PrepareInvoke())
				if (AllowInvoke(d)) ((UnityAction<T0>)d)(arg0);
		}
	}
}
