// Stand-in for UnityEngine.Events (UnityEvent, UnityAction) and UnityEditor.Events.UnityEventTools (Unity; plain working replacement).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    // A call set up on the object itself (Unity: from the inspector): the target is remapped when the tree is cloned.
    [Serializable]
    public class PersistentCall
    {
        [SerializeField] internal Object target;
        [SerializeField] internal string methodName;

        internal void Invoke()
        {
            if (target == null)
            {
                return;
            }
            var m = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            m?.Invoke(target, null);
        }
    }

    [Serializable]
    public class UnityEvent
    {
        [SerializeField] internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] private List<UnityAction> runtimeCalls;

        public void AddListener(UnityAction call)
        {
            (runtimeCalls ??= new List<UnityAction>()).Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            runtimeCalls?.Remove(call);
        }

        public void Invoke()
        {
            if (m_PersistentCalls != null)
            {
                foreach (var p in m_PersistentCalls.ToArray())
                {
                    p.Invoke();
                }
            }
            if (runtimeCalls != null)
            {
                foreach (var call in runtimeCalls.ToArray())
                {
                    call();
                }
            }
        }
    }
}

namespace UnityEditor.Events
{
    using UnityEngine.Events;

    // Unity's editor tool for wiring a persistent call (target object + method name), as a scene or prefab holds it.
    public static class UnityEventTools
    {
        public static void AddPersistentListener(UnityEvent unityEvent, UnityAction call)
        {
            if (!(call.Target is UnityEngine.Object target))
            {
                throw new ArgumentException("a persistent call needs a method of a UnityEngine.Object", nameof(call));
            }
            unityEvent.m_PersistentCalls.Add(new PersistentCall { target = target, methodName = call.Method.Name });
        }
    }
}
