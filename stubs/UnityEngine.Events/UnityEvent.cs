// Stand-in for UnityEngine.Events.UnityEvent and UnityEvent<T0> (Unity engine): AddListener, RemoveListener, Invoke.
using System;

namespace UnityEngine.Events
{
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddRuntime(call);

        public void RemoveListener(UnityAction call) => RemoveRuntime(call);

        public void Invoke() => InvokeAll<UnityAction>(null, null, a => a());
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddRuntime(call);

        public void RemoveListener(UnityAction<T0> call) => RemoveRuntime(call);

        public void Invoke(T0 arg0) => InvokeAll<UnityAction<T0>>(typeof(T0), arg0, a => a(arg0));
    }
}
