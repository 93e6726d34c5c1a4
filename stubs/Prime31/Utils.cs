// Stand-in for Prime31's Utils.logObject: writes an object (lists and dictionaries included) to the log as
// indented JSON.
using Newtonsoft.Json;

namespace Prime31
{
    public static class Utils
    {
        public static void logObject(object obj)
        {
            var settings = new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore, Formatting = Formatting.Indented };
            UnityEngine.Debug.Log(obj == null ? "null" : JsonConvert.SerializeObject(obj, settings));
        }
    }
}
