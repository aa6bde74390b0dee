// Stand-in for UnityEngine.Assertions (Unity engine; not rebuilt): failed checks throw AssertionException.
using System;
using System.Collections.Generic;

namespace UnityEngine.Assertions
{
    public class AssertionException : Exception
    {
        public AssertionException(string message, string userMessage)
            : base(string.IsNullOrEmpty(userMessage) ? message : message + "\n" + userMessage)
        {
        }
    }

    public static class Assert
    {
        public static void IsTrue(bool condition, string message = null)
        {
            if (!condition)
            {
                throw new AssertionException("Value was False", message);
            }
        }

        public static void IsNotNull<T>(T value, string message = null) where T : class
        {
            if (value == null || (value is Object o && o == null))
            {
                throw new AssertionException("Value was Null", message);
            }
        }

        public static void AreEqual<T>(T expected, T actual, string message = null)
        {
            if (!EqualityComparer<T>.Default.Equals(expected, actual))
            {
                throw new AssertionException("Values are not equal. Expected: " + expected + " == " + actual, message);
            }
        }
    }
}
