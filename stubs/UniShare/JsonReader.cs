// Stand-in for UniShare.Json (JsonFx-style): JsonReader.Deserialize<T> into the game's types or untyped dictionaries/arrays.
namespace UniShare.Json
{
    public class JsonReader
    {
        /// <summary>
        /// Typed: public fields/properties, arrays, lists, dictionaries, enums by name or number.
        /// Untyped (object, Dictionary&lt;string,object&gt;): objects give Dictionary&lt;string,object&gt;, arrays object[],
        /// integral numbers int (long if too big), other numbers double. An empty string gives default.
        /// </summary>
        public static T Deserialize<T>(string value)
        {
            object result = JsonValues.Parse(value, typeof(T));
            return result == null ? default(T) : (T)result;
        }
    }
}
