// Stand-in for a member of LitJson as Unity projects ship it: JsonData.Contains(key), which the LitJson package
// served by NuGet names ContainsKey. Written from its callers in src/; the rest of LitJson is the real package.
namespace LitJson
{
    public static class JsonDataContains
    {
        /// <summary>Whether the object has the key; false for anything that is not an object.</summary>
        public static bool Contains(this JsonData data, string key) => data != null && data.IsObject && data.ContainsKey(key);
    }
}
