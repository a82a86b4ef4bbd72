// Stand-in for the MiniJSON helper: hands on to System.Text.Json.
using System.Collections.Generic;
using System.Text.Json;

namespace MiniJSON
{
    public static class Json
    {
        public static string Serialize(object obj) { return JsonSerializer.Serialize(obj); }
        /// <summary>An object comes back as a Dictionary&lt;string, object&gt;.</summary>
        public static object Deserialize(string json) { return JsonSerializer.Deserialize<Dictionary<string, object>>(json); }
    }
}
