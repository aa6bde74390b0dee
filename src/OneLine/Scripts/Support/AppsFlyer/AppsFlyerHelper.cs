// Reads AppsFlyer's conversion data (a flat JSON object) into a dictionary of plain values.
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
                result[property.Name] = ToValue(property.Value);
            }
        }
        return result;
    }

    static object ToValue(JsonElement element)
    {
        switch (element.ValueKind)
        {
            case JsonValueKind.String: return element.GetString();
            case JsonValueKind.Number:
                long integer;
                return element.TryGetInt64(out integer) ? (object)integer : element.GetDouble();
            case JsonValueKind.True: return true;
            case JsonValueKind.False: return false;
            case JsonValueKind.Null: return null;
            default: return element.GetRawText();
        }
    }
}
