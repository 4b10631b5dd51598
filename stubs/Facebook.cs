// Stand-in for the Facebook SDK (Facebook.Unity): not the real sign-in service and no network.
// No sign-in can be had here, so IsLoggedIn is false; only a test's own call sets it.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public enum HttpMethod { POST }

    public delegate void FacebookDelegate<T>(T result);

    public interface IGraphResult
    {
        string Error { get; }
        string RawResult { get; }
    }

    public static class FB
    {
        class GraphResult : IGraphResult
        {
            public string Error { get; set; }
            public string RawResult { get; set; }
        }

        public static bool IsLoggedIn;

        // The calls made while logged in, as the service would have them.
        public static readonly List<(string query, HttpMethod method, IDictionary<string, string> formData)> Calls =
            new List<(string, HttpMethod, IDictionary<string, string>)>();

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, IDictionary<string, string> formData)
        {
            if (!IsLoggedIn)
            {
                callback(new GraphResult { Error = "not logged in" });
                return;
            }
            Calls.Add((query, method, formData));
            callback(new GraphResult { RawResult = "{\"success\":true}" });
        }
    }
}
