// Stand-in for the engine's WWW and WWWForm: real HTTP GET and form POST on a background thread, file:// reads from disk.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }
    }

    // Completes without the main thread: callers busy-wait on isDone.
    public class WWW : IDisposable
    {
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        readonly string url;
        volatile bool done;
        volatile float fraction;
        byte[] data = new byte[0];
        string failure;

        public WWW(string url) : this(url, null)
        {
        }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                ReadFile(url.Substring("file://".Length));
            }
            else if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                string address = Redirect(url);
                HttpContent content = form == null ? null : new FormUrlEncodedContent(form.fields);
                Task.Run(() => Fetch(address, content));
            }
            else
            {
                Finish(null, "Unsupported URL " + url);
            }
        }

        // UNITY_WWW_BASE=http://127.0.0.1:8123 sends https://HOST/PATH to http://127.0.0.1:8123/HOST/PATH.
        static string Redirect(string url)
        {
            string baseUrl = Environment.GetEnvironmentVariable("UNITY_WWW_BASE");
            if (string.IsNullOrEmpty(baseUrl) || !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                return url;
            return baseUrl.TrimEnd('/') + "/" + url.Substring("https://".Length);
        }

        void ReadFile(string rest)
        {
            string path = "/" + Uri.UnescapeDataString(rest).TrimStart('/');
            try
            {
                Finish(File.ReadAllBytes(path), null);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                Finish(null, "Couldn't open file " + path);
            }
        }

        async Task Fetch(string address, HttpContent content)
        {
            try
            {
                using HttpRequestMessage request = new HttpRequestMessage(content == null ? HttpMethod.Get : HttpMethod.Post, address) { Content = content };
                using HttpResponseMessage response = await Networking.Http.Client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancel.Token);
                long? total = response.Content.Headers.ContentLength;
                MemoryStream body = new MemoryStream();
                using (Stream stream = await response.Content.ReadAsStreamAsync(cancel.Token))
                {
                    byte[] buffer = new byte[81920];
                    int read;
                    while ((read = await stream.ReadAsync(buffer, cancel.Token)) > 0)
                    {
                        body.Write(buffer, 0, read);
                        if (total > 0)
                            fraction = Math.Min(1f, (float)body.Length / total.Value);
                    }
                }
                if (response.IsSuccessStatusCode)
                    Finish(body.ToArray(), null);
                else
                    Finish(null, (int)response.StatusCode + " " + response.ReasonPhrase);
            }
            catch (OperationCanceledException) when (cancel.IsCancellationRequested)
            {
                Finish(null, "Request aborted");
            }
            catch (Exception e)
            {
                Finish(null, e.Message);
            }
        }

        void Finish(byte[] bytes, string error)
        {
            if (done)
                return;
            data = bytes ?? new byte[0];
            failure = error;
            fraction = 1f;
            done = true;
        }

        public bool isDone => done;

        public float progress => fraction;

        public byte[] bytes => done ? data : new byte[0];

        public string text => Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF');

        public string error => done ? failure : null;

        public AudioClip GetAudioClip(bool threeD)
        {
            string file = url.Split('?', '#')[0];
            // threeD is ignored and the bytes are always decoded as MP3, whereas Unity's WWW also
            // returns clips of other audio types.
            return AudioClip.FromMp3(Path.GetFileNameWithoutExtension(Uri.UnescapeDataString(file)), bytes);
        }

        // Stops an unfinished download; it then ends with an error.
        public void Dispose()
        {
            cancel.Cancel();
        }
    }
}
