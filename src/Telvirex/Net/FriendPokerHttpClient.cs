using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using FriendPokerDelegates;
using Newtonsoft.Json.Linq;

namespace Telvirex.Net
{
    /// <summary>
    /// HTTP requests for the scripts. They run in the background; the JSON replies and the errors
    /// are handed on by releaseMessage, on the main thread.
    /// </summary>
    public sealed class FriendPokerHttpClient
    {
        private static FriendPokerHttpClient m_pInstance = null;

        public static FriendPokerHttpClient getInstance()
        {
            if (m_pInstance == null)
            {
                m_pInstance = new FriendPokerHttpClient();
            }
            return m_pInstance;
        }

        public event Action<string, object> ReceiveHttpHandler;
        public event ObjectDelegate HttpErrorHandler;

        private static readonly HttpClient http = new HttpClient();
        private readonly MainThreadQueue messages = new MainThreadQueue();

        /// <summary>
        /// GET when postData is empty, else POST of postData as a form.
        /// </summary>
        public void Request(string id, string url, string postData)
        {
            Task.Run(async () =>
            {
                Action message;
                try
                {
                    HttpResponseMessage reply = string.IsNullOrEmpty(postData)
                        ? await http.GetAsync(url)
                        : await http.PostAsync(url, new StringContent(postData, Encoding.UTF8, "application/x-www-form-urlencoded"));
                    reply.EnsureSuccessStatusCode();
                    JToken json = JToken.Parse(await reply.Content.ReadAsStringAsync());
                    message = () => ReceiveHttpHandler?.Invoke(id, json);
                }
                catch (Exception e)
                {
                    message = () => HttpErrorHandler?.Invoke(url, e.Message);
                }
                messages.Post(message);
            });
        }

        public void releaseMessage()
        {
            messages.Release();
        }
    }
}
