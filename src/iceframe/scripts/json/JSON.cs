/*
 * One shared instance wraps System.Text.Json: ToObject parses text into T, and ToJSON writes an
 * object by its runtime type, so members that only a derived class declares are included.
 */
using System.Text.Json;

namespace IceEngine.Json
{
    public sealed class JSON
    {
        public static readonly JSON Instance = new JSON();

        private JSON() { }

        public T ToObject<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json);
        }

        public string ToJSON(object obj)
        {
            return JsonSerializer.Serialize(obj, obj.GetType());
        }
    }
}
