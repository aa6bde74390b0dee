// Reads AppsFlyer's conversion data (a flat JSON object) into a dictionary: strings as strings, other values as their JSON text.
using System.Collections.Generic;
using System.Text.Json;

public static class AppsFlyerHelper
{
    public static Dictionary<string, object> ParseConversion(string json)
    {
        var result = new Dictionary<string, object>();
        if (string.IsNullOrEmpty(json)) return result;

        using (var document = JsonDocument.Parse(json))
        {
            foreach (var property in document.RootElement.EnumerateObject())
            {
                var value = property.Value;
                result[property.Name] = value.ValueKind == JsonValueKind.String ? value.GetString() : value.GetRawText();
            }
        }
        return result;
    }
}
