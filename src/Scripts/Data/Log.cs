/*
 * Thin static wrappers over UnityEngine.Debug: D logs formatted info, W logs warnings and E logs
 * errors. W and E each have object, string and format-plus-arguments overloads. Every method
 * carries Conditional attributes, so calls and the evaluation of their arguments disappear from
 * builds that define neither DEVELOPMENT_BUILD nor UNITY_EDITOR.
 */
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

public static class Log
{
    [Conditional("DEVELOPMENT_BUILD"), Conditional("UNITY_EDITOR")]
    public static void D(string format, params object[] args)
    {
        Debug.LogFormat(format, args);
    }

    [Conditional("DEVELOPMENT_BUILD"), Conditional("UNITY_EDITOR")]
    public static void W(object message)
    {
        Debug.LogWarning(message);
    }

    /// <summary>
    /// A string argument binds to this overload rather than W(object); both log the same way.
    /// </summary>
    [Conditional("DEVELOPMENT_BUILD"), Conditional("UNITY_EDITOR")]
    public static void W(string message)
    {
        Debug.LogWarning(message);
    }

    [Conditional("DEVELOPMENT_BUILD"), Conditional("UNITY_EDITOR")]
    public static void W(string format, params object[] args)
    {
        Debug.LogWarningFormat(format, args);
    }

    [Conditional("DEVELOPMENT_BUILD"), Conditional("UNITY_EDITOR")]
    public static void E(object message)
    {
        Debug.LogError(message);
    }

    [Conditional("DEVELOPMENT_BUILD"), Conditional("UNITY_EDITOR")]
    public static void E(string message)
    {
        Debug.LogError(message);
    }

    [Conditional("DEVELOPMENT_BUILD"), Conditional("UNITY_EDITOR")]
    public static void E(string format, params object[] args)
    {
        Debug.LogErrorFormat(format, args);
    }
};
