/*
 * Shared JSON serialization with Newtonsoft, using camelCase property names and writing enums as
 * their names rather than numbers. ApiClientBaseClass uses it for request bodies and for JSON
 * responses.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;


namespace Brimerel.Adapt.BaseModel
{
    public class JsonSerializeHelper
    {
        static JsonSerializerSettings _settings;

        public static T Deserialize<T>(string str)
        {
            return JsonConvert.DeserializeObject<T>(str, GetSettings());
        }

        public static string Serialize(object obj)
        {
            return JsonConvert.SerializeObject(obj, GetSettings());
        }

        private static JsonSerializerSettings GetSettings()
        {
            // The settings are built on first use and then reused by every later call.
            if (_settings == null)
            {
                _settings = new JsonSerializerSettings
                {
                    ContractResolver = new CamelCasePropertyNamesContractResolver(),
                    Converters = { new StringEnumConverter() }
                };
            }

            return _settings;
        }
    }
}
