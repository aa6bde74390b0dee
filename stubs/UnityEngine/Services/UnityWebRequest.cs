// Stand-in for UnityEngine.Networking.UnityWebRequest (Unity engine; not rebuilt): a real HTTP GET on a background task;
// env WEB_BASE_URL replaces the scheme and host of every request URL. Frames here outrun real time, so polling isDone
// waits for the GET: a coroutine that yields Send() resumes on the next frame with the response.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// Requests give up after 10 seconds here; Unity's UnityWebRequest timeout defaults to 0,
        /// which means no timeout.
        /// </summary>
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private readonly Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private WebRequestOperation operation;

        public UnityWebRequest(string url)
        {
            this.url = url;
        }

        public string url { get; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isError { get; private set; }

        public bool isDone
        {
            get { return operation != null && operation.isDone; }
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri);
        }

        public AsyncOperation Send()
        {
            operation = new WebRequestOperation();
            string target = url;
            string baseUrl = Environment.GetEnvironmentVariable("WEB_BASE_URL");
            if (!string.IsNullOrEmpty(baseUrl))
            {
                target = baseUrl.TrimEnd('/') + new Uri(url).PathAndQuery;
            }
            operation.task = Task.Run(() => Fetch(target));
            return operation;
        }

        public string GetResponseHeader(string name)
        {
            return headers.TryGetValue(name, out string value) ? value : null;
        }

        /// <summary>
        /// This does nothing here; Unity's Dispose tells the request to clean up the resources it
        /// holds.
        /// </summary>
        public void Dispose()
        {
        }

        private async Task Fetch(string target)
        {
            try
            {
                using (HttpResponseMessage response = await client.GetAsync(target))
                {
                    foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers)
                    {
                        headers[h.Key] = string.Join(", ", h.Value);
                    }
                    foreach (KeyValuePair<string, IEnumerable<string>> h in response.Content.Headers)
                    {
                        headers[h.Key] = string.Join(", ", h.Value);
                    }
                    downloadHandler.text = await response.Content.ReadAsStringAsync();
                    responseCode = (long)response.StatusCode;
                }
            }
            catch (Exception e)
            {
                error = e.Message;
                isError = true;
            }
        }

        private sealed class WebRequestOperation : AsyncOperation
        {
            internal Task task;

            public override bool isDone
            {
                get
                {
                    task.Wait();
                    return true;
                }
            }
        }
    }

    public class DownloadHandler
    {
        public string text { get; internal set; }
    }
}
