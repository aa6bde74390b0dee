// The URL of the ad configuration: one per app version, chosen by the install's conversion (organic or its media source).
using System;

public static class ConfigUrlBuilder
{
    const string BaseUrl = "https://storage.example/1line/adconfig/android/";

    public static string Build()
    {
        var url = BaseUrl + OneLine.Version.BundleVersion + "/config.json";
        var conversion = MetricsPersistanceInfo.Instance.ConversionValue();
        return string.IsNullOrEmpty(conversion) ? url : url + "?conversion=" + Uri.EscapeDataString(conversion);
    }
}
