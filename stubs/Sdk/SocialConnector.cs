// Stand-in for the SocialConnector share plugin (OS share sheet; not rebuilt, prints the shared text).

namespace SocialConnector
{
    public static class SocialConnector
    {
        public static void Share(string text, string url = null, string textureUrl = null)
        {
            SdkStandIn.SdkCalls.Print("[Share] " + text + (url == null ? "" : " " + url) + (textureUrl == null ? "" : " " + textureUrl));
        }
    }
}
