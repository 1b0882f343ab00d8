// Stand-in for the Unity engine: WWW, a real fetch of http(s) and file:// urls in the background.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient http = new HttpClient();
        byte[] data;
        string fault;
        volatile bool done;
        long received, size = -1;
        AssetBundle bundle;

        public WWW(string url)
        {
            this.url = url;
            Task.Run(Fetch);
        }

        public string url { get; }

        public bool isDone => done;

        public float progress => done ? 1 : size > 0 ? (float)received / size : 0;

        public string error => done ? fault : null;

        public byte[] bytes => done && data != null ? data : new byte[0];

        public string text => TextAsset.Decode(bytes);

        public Texture2D texture
        {
            get
            {
                Texture2D t = new Texture2D(2, 2);
                return t.LoadImage(bytes) ? t : null;
            }
        }

        public AssetBundle assetBundle
        {
            get
            {
                byte[] b = bytes;
                if ((object)bundle == null && b.Length > 3 && b[0] == 'P' && b[1] == 'K')
                {
                    bundle = new AssetBundle(b);
                }
                return bundle;
            }
        }

        async Task Fetch()
        {
            try
            {
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    data = File.ReadAllBytes(new Uri(url).LocalPath);
                    return;
                }
                using (HttpResponseMessage r = await http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead))
                {
                    if (!r.IsSuccessStatusCode)
                    {
                        fault = (int)r.StatusCode + " " + r.ReasonPhrase;
                        return;
                    }
                    size = r.Content.Headers.ContentLength ?? -1;
                    MemoryStream m = new MemoryStream();
                    using (Stream s = await r.Content.ReadAsStreamAsync())
                    {
                        byte[] buffer = new byte[65536];
                        int n;
                        while ((n = await s.ReadAsync(buffer, 0, buffer.Length)) > 0)
                        {
                            m.Write(buffer, 0, n);
                            received += n;
                        }
                    }
                    data = m.ToArray();
                }
            }
            catch (Exception e)
            {
                fault = e.Message;
            }
            finally
            {
                done = true;
            }
        }

        /// <summary>
        /// Does nothing here, so the background fetch runs on; Unity's Dispose aborts the download
        /// and frees it.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
