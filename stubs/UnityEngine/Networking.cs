// Stand-in for the engine's networking namespace: holds the HTTP client WWW uses, so `using UnityEngine.Networking;` compiles.
using System.Net.Http;

namespace UnityEngine.Networking
{
    internal static class Http
    {
        internal static readonly HttpClient Client = new HttpClient();
    }
}
