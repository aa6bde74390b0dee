// Stand-in for Unity IAP's receipt validation (UnityEngine.Purchasing.Security and the generated tangles; not rebuilt): only receipts the stand-in store issued pass.
using System;

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message)
        {
        }
    }

    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
        }

        public void Validate(string unityIAPReceipt)
        {
            if (!StandInStore.IsIssued(unityIAPReceipt))
            {
                throw new IAPSecurityException("receipt not issued by the store");
            }
        }
    }

    public static class GooglePlayTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }

    public static class AppleTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }
}
