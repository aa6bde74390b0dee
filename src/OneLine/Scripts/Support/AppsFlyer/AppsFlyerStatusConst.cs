// The values of "af_status" in AppsFlyer's conversion data.
public static class AppsFlyerStatusConst
{
    public const string Organic = "Organic";
    /// <summary>
    /// Spelled with a hyphen and a lowercase "o", unlike Organic.
    /// </summary>
    public const string NonOrganic = "Non-organic";
}
