// The app's version.
namespace OneLine
{
    public static class Version
    {
        public const string BundleVersion = "1.0.0";
    }
}
