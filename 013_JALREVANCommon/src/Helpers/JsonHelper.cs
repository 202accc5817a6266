using Newtonsoft.Json;

namespace JALREVAN.Common.Helpers
{
    /// <summary>
    /// JSON text of objects, by Newtonsoft.Json.
    /// </summary>
    public static class JsonHelper
    {
        public static string Serialize<T>(T value)
        {
            return JsonConvert.SerializeObject(value);
        }

        /// <summary>
        /// Throws JsonException on text that is not JSON of T.
        /// </summary>
        public static T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
