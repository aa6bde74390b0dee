// Stand-in helper shared by the SDK and billing stand-ins (not vendor API): prints their lines and runs their callbacks on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SdkStandIn
{
    internal static class SdkCalls
    {
        static List<Action> queued = new List<Action>();

        static SdkCalls()
        {
            EngineLoop.AfterCoroutines += Flush;
            EngineLoop.OnReset += () => queued.Clear();
        }

        public static void Print(string line)
        {
            Debug.Log(line);
        }

        // Runs the action after the coroutines of the next frame the loop runs (or of the current one, if called during its update).
        public static void NextFrame(Action action)
        {
            queued.Add(action);
        }

        static void Flush()
        {
            if (queued.Count == 0)
            {
                return;
            }
            var due = queued;
            queued = new List<Action>();
            foreach (var action in due)
            {
                action();
            }
        }
    }
}
