// Stand-in for UnityEngine.MonoBehaviour and ScriptableObject (Unity engine, not available here): script messages and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool m_started;
        [NonSerialized] internal readonly List<Coroutine> m_coroutines = new List<Coroutine>();

        internal override void EngineAwake() { Messages.Call(this, "Awake"); }
        internal override void EngineEnable() { Messages.Call(this, "OnEnable"); }
        internal override void EngineDisable() { Messages.Call(this, "OnDisable"); }
        internal override void EngineDestroy() { Messages.Call(this, "OnDestroy"); }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) return null;
            if (m_go == null || !m_go.Live)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutine.Start(this, routine);
        }

        /// <summary>
        /// This stub can stop a coroutine only by the IEnumerator it was started with. Unity also
        /// accepts the Coroutine that StartCoroutine returned, or a method name. Unity also has a
        /// StartCoroutine that takes a string, which is absent here.
        /// </summary>
        public void StopCoroutine(IEnumerator routine) { foreach (Coroutine c in m_coroutines.ToArray()) if (c.m_routine == routine) c.Stop(); }
        public void StopAllCoroutines() { foreach (Coroutine c in m_coroutines.ToArray()) c.Stop(); }
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.Created();
            return so;
        }
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        internal void Created() { Messages.Call(this, "Awake"); Messages.Call(this, "OnEnable"); }
    }

    // Finds script methods by name on the script's class and its base classes, any access level, as Unity does.
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo[]> s_cache = new Dictionary<(Type, string), MethodInfo[]>();
        static readonly Assembly s_engine = typeof(Object).Assembly;

        internal static MethodInfo[] Find(Type type, string name)
        {
            lock (s_cache)
            {
                if (s_cache.TryGetValue((type, name), out MethodInfo[] r)) return r;
                var l = new List<MethodInfo>();
                for (Type t = type; t != null && t.Assembly != s_engine; t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == name && !m.IsGenericMethodDefinition) l.Add(m);
                return s_cache[(type, name)] = l.ToArray();
            }
        }

        internal static MethodInfo Pick(Type type, string name, object arg)
        {
            MethodInfo none = null;
            foreach (MethodInfo m in Find(type, name))
            {
                ParameterInfo[] p = m.GetParameters();
                if (p.Length == 1 && arg != null && p[0].ParameterType.IsInstanceOfType(arg)) return m;
                if (p.Length == 0 && none == null) none = m;
            }
            return none;
        }

        internal static object Call(object target, string name)
        {
            foreach (MethodInfo m in Find(target.GetType(), name))
                if (m.GetParameters().Length == 0) return Invoke(m, target, null);
            return null;
        }

        internal static bool Has(Type type, string name)
        {
            foreach (MethodInfo m in Find(type, name)) if (m.GetParameters().Length == 0) return true;
            return false;
        }

        internal static bool Send(Component c, string name, object arg)
        {
            MethodInfo[] all = Find(c.GetType(), name);
            if (all.Length == 0) return false;
            MethodInfo m = Pick(c.GetType(), name, arg);
            if (m == null)
                Debug.LogError("Failed to call function " + name + " of class " + c.GetType().Name + " (parameters do not match)");
            else
                Invoke(m, c, m.GetParameters().Length == 0 ? null : new[] { arg });
            return true;
        }

        internal static object Invoke(MethodInfo m, object target, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }
    }
}
