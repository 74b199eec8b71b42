// Stand-in for UnityEngine.Events.UnityEventBase (Unity engine): the listeners set in the inspector (persistent calls) and in code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    /// <summary>One listener wired in the inspector: a method, named, on an object of the scene.</summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        /// <summary>The constant argument set in the inspector (an int, float, bool or string), or null.</summary>
        public object argument;
    }

    /// <summary>
    /// The persistent calls are serialized (copied by Instantiate, set by the scene's data); the listeners
    /// added in code are not. Invoke runs the persistent calls first, then the code listeners; an exception
    /// in one is logged and the others still run.
    /// </summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        [NonSerialized]
        private List<Delegate> runtimeListeners = new List<Delegate>();

        /// <summary>Removes the listeners added in code; the inspector's stay.</summary>
        public void RemoveAllListeners() => Listeners.Clear();

        private List<Delegate> Listeners => runtimeListeners ??= new List<Delegate>();

        protected void AddRuntime(Delegate call)
        {
            if (call != null) Listeners.Add(call);
        }

        protected void RemoveRuntime(Delegate call) => Listeners.RemoveAll(d => d.Equals(call));

        /// <summary>The persistent calls, then each code listener through invoke, each guarded.</summary>
        protected void InvokeAll<TDelegate>(Type argType, object arg, Action<TDelegate> invoke) where TDelegate : Delegate
        {
            if (m_PersistentCalls != null)
            {
                foreach (PersistentCall call in m_PersistentCalls.ToList())
                {
                    if (call == null || call.target == null || string.IsNullOrEmpty(call.methodName)) continue;
                    InvokePersistent(call, argType, arg);
                }
            }
            foreach (Delegate listener in Listeners.ToList())
            {
                try
                {
                    invoke((TDelegate)listener);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        private static void InvokePersistent(PersistentCall call, Type argType, object arg)
        {
            if (call.argument != null)
            {
                argType = call.argument.GetType();
                arg = call.argument;
            }
            MethodInfo method = FindMethod(call.target.GetType(), call.methodName, argType);
            if (method == null)
            {
                Debug.LogError($"UnityEvent: no method {call.methodName} on {call.target}");
                return;
            }
            try
            {
                method.Invoke(call.target, method.GetParameters().Length == 1 ? new[] { arg } : null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        /// <summary>A method taking the event's argument if there is one, else one taking none.</summary>
        private static MethodInfo FindMethod(Type type, string name, Type argType)
        {
            MethodInfo noArgs = null;
            for (Type t = type; t != null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
                    BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name) continue;
                    ParameterInfo[] parameters = m.GetParameters();
                    if (argType != null && parameters.Length == 1 && parameters[0].ParameterType.IsAssignableFrom(argType)) return m;
                    if (parameters.Length == 0 && noArgs == null) noArgs = m;
                }
            }
            return noArgs;
        }
    }
}
