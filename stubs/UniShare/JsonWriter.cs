// Stand-in for UniShare.Json (JsonFx-style): JsonWriter.Serialize of public fields/properties, lists, arrays, dictionaries.
namespace UniShare.Json
{
    public class JsonWriter
    {
        /// <summary>Enums are written by name; objects by their public fields and read/write properties.</summary>
        public static string Serialize(object value)
        {
            return JsonValues.Write(value);
        }
    }
}
