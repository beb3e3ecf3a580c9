// Lenient reads of the client's JSON: SimpleJSON may send numbers as strings ("_nid":"7").
using System;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
    public static class Json
    {
        public static long Long(JsonNode node, long def = 0)
        {
            if (node is not JsonValue v) return def;
            if (v.TryGetValue<long>(out var l)) return l;
            if (v.TryGetValue<int>(out var i)) return i;
            if (v.TryGetValue<double>(out var d)) return (long)d;
            if (v.TryGetValue<bool>(out var b)) return b ? 1 : 0;
            if (v.TryGetValue<string>(out var s))
            {
                s = s.Trim();
                if (long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out l)) return l;
                if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return (long)d;
            }
            if (v.TryGetValue<JsonElement>(out var e))
            {
                if (e.ValueKind == JsonValueKind.Number && e.TryGetInt64(out l)) return l;
                if (e.ValueKind == JsonValueKind.Number) return (long)e.GetDouble();
                if (e.ValueKind == JsonValueKind.String && long.TryParse(e.GetString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out l)) return l;
                if (e.ValueKind == JsonValueKind.True) return 1;
            }
            return def;
        }

        public static int Int(JsonNode node, int def = 0) => (int)Long(node, def);

        public static string Str(JsonNode node, string def = null)
        {
            if (node == null) return def;
            if (node is JsonValue v)
            {
                if (v.TryGetValue<string>(out var s)) return s;
                if (v.TryGetValue<JsonElement>(out var e) && e.ValueKind == JsonValueKind.String) return e.GetString();
            }
            return node.ToJsonString();
        }

        public static JsonNode Get(JsonObject obj, string key) =>
            obj != null && obj.TryGetPropertyValue(key, out var n) ? n : null;

        /// Parses the `d` field. The head may come closed before `,"data":` (SimpleJSON's `_ToJsonString(false)`
        /// is meant to leave it open); that form is mended.
        public static JsonObject ParseRequest(string d)
        {
            if (string.IsNullOrWhiteSpace(d)) return null;
            d = d.Trim();
            try { if (JsonNode.Parse(d) is JsonObject o) return o; } catch (JsonException) { }
            int idx = d.IndexOf(",\"data\":", StringComparison.Ordinal);
            if (idx < 0) idx = d.IndexOf(", \"data\":", StringComparison.Ordinal);
            if (idx > 0)
            {
                int close = idx - 1;
                while (close > 0 && char.IsWhiteSpace(d[close])) close--;
                if (d[close] == '}')
                {
                    var mended = d.Remove(close, 1);
                    try { if (JsonNode.Parse(mended) is JsonObject o) return o; } catch (JsonException) { }
                }
            }
            return null;
        }
    }
}
