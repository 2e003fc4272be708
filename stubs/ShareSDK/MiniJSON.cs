// Stand-in for ShareSDK: ShareSdkMiniJson.MiniJSON (JSON text of a value, through the UniShare.Json writer).
namespace ShareSdkMiniJson
{
    public class MiniJSON
    {
        public static string jsonEncode(object json)
        {
            return UniShare.Json.JsonWriter.Serialize(json);
        }
    }
}
