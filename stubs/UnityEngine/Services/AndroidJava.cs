// Stand-in for UnityEngine.AndroidJavaObject / AndroidJavaClass (Unity's Java bridge; not rebuilt): a device that answers
// android_id and the device id from env ANDROID_ID and ANDROID_IMEI; the TelephonyManager comes only from
// getSystemService("phone") (constructing one throws, as Java has no public constructor for it); other calls give a
// bare object or the default.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        private readonly string className;

        private const string TelephonyManager = "android.telephony.TelephonyManager";

        public AndroidJavaObject(string className, params object[] args) : this(className)
        {
            if (className == TelephonyManager)
            {
                throw new InvalidOperationException("java.lang.NoSuchMethodError: no public constructor in " + className);
            }
        }

        private AndroidJavaObject(string className)
        {
            this.className = className;
        }

        public T Call<T>(string methodName, params object[] args) => Answer<T>(methodName, args);

        public T CallStatic<T>(string methodName, params object[] args) => Answer<T>(methodName, args);

        public T GetStatic<T>(string fieldName) => Answer<T>(fieldName, new object[0]);

        /// <summary>
        /// Frees nothing here; Unity frees the held Java reference.
        /// </summary>
        public void Dispose()
        {
        }

        private T Answer<T>(string member, object[] args)
        {
            // Never null here, unlike Unity, which gives null when Java returns null.
            if (typeof(T) == typeof(AndroidJavaObject))
            {
                return (T)(object)new AndroidJavaObject(member == "getSystemService" && "phone".Equals(args[0]) ? TelephonyManager : className + "." + member);
            }
            string answer = null;
            if (className == "android.provider.Settings$Secure" && member == "getString" && args.Length > 1 && "android_id".Equals(args[1]))
            {
                answer = Environment.GetEnvironmentVariable("ANDROID_ID");
            }
            else if (className == TelephonyManager && member == "getDeviceId")
            {
                answer = Environment.GetEnvironmentVariable("ANDROID_IMEI");
            }
            return answer is T t ? t : default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
