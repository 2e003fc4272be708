// Stand-in for UniShare.Json: the global namespace Json that `Json.JsonReader` reaches after `using UniShare;`; hands on to UniShare.Json.
namespace Json
{
    public class JsonReader
    {
        public static T Deserialize<T>(string value)
        {
            return UniShare.Json.JsonReader.Deserialize<T>(value);
        }
    }

    public class JsonWriter
    {
        public static string Serialize(object value)
        {
            return UniShare.Json.JsonWriter.Serialize(value);
        }
    }
}
