// Stand-in for the Unity engine (not Unity's code): WWW makes real requests (http/https through HttpClient, file:// from
// disk) and reports errors in Unity's words. The setting UNITY_WWW_HOSTS="host=127.0.0.1:port,..." points a host that
// the code names at an address on this machine; without it the URL is used as written.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly Task<byte[]> request;
        Texture2D image;

        public WWW(string url)
        {
            request = Fetch(url);
        }

        public bool isDone => request.IsCompleted;
        public byte[] bytes => isDone && !request.IsFaulted ? request.Result : new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);
        public string error => !isDone ? null : request.IsFaulted ? Message(request.Exception.GetBaseException()) : null;

        // As Unity, data that is not an image gives its 8x8 placeholder texture.
        public Texture2D texture
        {
            get
            {
                if (image != null || !isDone) return image;
                image = new Texture2D(2, 2);
                if (!image.LoadImage(bytes)) image = new Texture2D(8, 8);
                return image;
            }
        }

        static async Task<byte[]> Fetch(string url)
        {
            var uri = new Uri(url);
            if (uri.IsFile) return await File.ReadAllBytesAsync(uri.LocalPath);
            string map = Environment.GetEnvironmentVariable("UNITY_WWW_HOSTS") ?? "";
            string target = map.Split(',').Select(p => p.Split('=')).Where(p => p.Length == 2 && p[0].Trim() == uri.Host).Select(p => p[1].Trim()).FirstOrDefault();
            if (target != null) uri = new Uri(uri.Scheme == "https" ? "http://" + target + uri.PathAndQuery : uri.Scheme + "://" + target + uri.PathAndQuery);
            using HttpResponseMessage answer = await client.GetAsync(uri);
            if (!answer.IsSuccessStatusCode) throw new HttpRequestException((int)answer.StatusCode + " " + answer.ReasonPhrase);
            return await answer.Content.ReadAsByteArrayAsync();
        }

        static string Message(Exception e)
        {
            for (Exception x = e; x != null; x = x.InnerException)
                if (x is SocketException s)
                    return s.SocketErrorCode == SocketError.HostNotFound || s.SocketErrorCode == SocketError.TryAgain || s.SocketErrorCode == SocketError.NoData
                        ? "Cannot resolve destination host" : "Cannot connect to destination host";
            if (e is FileNotFoundException || e is DirectoryNotFoundException) return "Cannot find file";
            if (e is TaskCanceledException) return "Request timeout";
            return e.Message;
        }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }
}
