// Stand-in for the Unity engine: web requests, done as real HTTP GETs with System.Net.Http.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text => data == null ? null : Encoding.UTF8.GetString(data);
    }

    // Done once the transfer has ended, successfully or not.
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        private readonly Task task;

        internal UnityWebRequestAsyncOperation(Task task) { this.task = task; }

        public override bool isDone => task.IsCompleted;
        public override float progress => task.IsCompleted ? 1f : 0f;
    }

    public class UnityWebRequest : IDisposable
    {
        private static readonly HttpClient client = new HttpClient();

        public string url { get; set; }
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();
        public long responseCode { get; private set; }
        // True only for a transport failure (refused connection, unknown host, timeout); not for HTTP error codes.
        public bool isError { get; private set; }
        public string error { get; private set; }

        private UnityWebRequestAsyncOperation operation;

        public static UnityWebRequest Get(string url) => new UnityWebRequest { url = url };

        // Starts the transfer; the operation is done when it has ended.
        public UnityWebRequestAsyncOperation Send()
        {
            if (operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent.");
            operation = new UnityWebRequestAsyncOperation(Task.Run(Transfer));
            return operation;
        }

        private async Task Transfer()
        {
            try
            {
                using var response = await client.GetAsync(url);
                byte[] body = await response.Content.ReadAsByteArrayAsync();
                downloadHandler.data = body;
                responseCode = (long)response.StatusCode;
            }
            catch (Exception e)    // refused connection, unknown host, bad URL, timeout
            {
                isError = true;
                error = e.Message;
            }
        }

        public void Dispose() { }
    }
}
