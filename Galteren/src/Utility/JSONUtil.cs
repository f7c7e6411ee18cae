using Newtonsoft.Json;

namespace Galteren.Utility
{
    /// <summary>
    /// Json.NET with its default settings, so the Newtonsoft attributes on the data classes apply.
    /// </summary>
    public static class JSONUtil
    {
        public static string Serialize(object obj) => JsonConvert.SerializeObject(obj);

        public static T Deserialize<T>(string json) => JsonConvert.DeserializeObject<T>(json);
    }
}
