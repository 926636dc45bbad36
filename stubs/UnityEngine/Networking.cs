// Stand-in for UnityEngine.Networking's UnityWebRequest and WWWForm (Unity is not available here): real HTTP with
// HttpClient. The setting PROGRAM_SERVER (an environment variable such as http://127.0.0.1:8017) replaces the
// scheme, host and port of every request, so that no run calls a host that the code names.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<(string name, string value)> fields = new List<(string, string)>();
        internal readonly List<(string name, byte[] data, string file, string type)> files = new List<(string, byte[], string, string)>();
        public void AddField(string fieldName, string value) { fields.Add((fieldName, value)); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            files.Add((fieldName, contents, fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
        }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        internal byte[] bytes = new byte[0];
        internal Encoding encoding = Encoding.UTF8; // the answer's charset, as Unity reads it
        public byte[] data { get { return bytes; } }
        public string text { get { return encoding.GetString(bytes); } }
        public bool isDone { get; internal set; }
        public void Dispose() { }
    }
    public class DownloadHandlerBuffer : DownloadHandler { }

    public class UploadHandler : IDisposable
    {
        internal HttpContent content;
        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }
        static readonly HttpClient client = new HttpClient();

        public string url { get; set; }
        public string method { get; set; }
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandlerBuffer();
        public UploadHandler uploadHandler { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public Result result { get; private set; }
        public bool isDone { get; private set; }
        public bool isNetworkError { get { return result == Result.ConnectionError; } }
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();

        public UnityWebRequest() { }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, "GET"); }
        public static UnityWebRequest Post(string uri, WWWForm form)
        {
            UnityWebRequest r = new UnityWebRequest(uri, "POST") { uploadHandler = new UploadHandler() };
            if (form.files.Count == 0)
            {
                StringBuilder b = new StringBuilder();
                foreach (var (name, value) in form.fields)
                    b.Append(b.Length > 0 ? "&" : "").Append(Uri.EscapeDataString(name)).Append('=').Append(Uri.EscapeDataString(value ?? ""));
                r.uploadHandler.content = new StringContent(b.ToString(), Encoding.UTF8, "application/x-www-form-urlencoded");
            }
            else
            {
                // the part names in quotes, as Unity writes them (HttpClient leaves them bare)
                MultipartFormDataContent m = new MultipartFormDataContent();
                foreach (var (name, value) in form.fields) m.Add(new StringContent(value ?? ""), "\"" + name + "\"");
                foreach (var (name, data, file, type) in form.files)
                {
                    ByteArrayContent c = new ByteArrayContent(data ?? new byte[0]);
                    c.Headers.TryAddWithoutValidation("Content-Type", type);
                    m.Add(c, "\"" + name + "\"", "\"" + file + "\"");
                }
                r.uploadHandler.content = m;
            }
            return r;
        }

        // the request's address with the scheme, host and port of the PROGRAM_SERVER setting
        public static string redirect(string address)
        {
            string server = Environment.GetEnvironmentVariable("PROGRAM_SERVER");
            if (string.IsNullOrEmpty(server) || !Uri.TryCreate(address, UriKind.Absolute, out Uri u)) return address;
            Uri s = new Uri(server);
            return new UriBuilder(u) { Scheme = s.Scheme, Host = s.Host, Port = s.Port }.Uri.AbsoluteUri;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            UnityWebRequestAsyncOperation op = new UnityWebRequestAsyncOperation { webRequest = this };
            Task.Run(async () =>
            {
                try
                {
                    HttpRequestMessage m = new HttpRequestMessage(new HttpMethod(method), redirect(url));
                    if (uploadHandler != null) m.Content = uploadHandler.content;
                    foreach (var h in headers) m.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    using var cts = new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(timeout > 0 ? timeout : 100));
                    HttpResponseMessage resp = await client.SendAsync(m, cts.Token);
                    responseCode = (long)resp.StatusCode;
                    downloadHandler.bytes = await resp.Content.ReadAsByteArrayAsync();
                    string charset = resp.Content.Headers.ContentType?.CharSet;
                    if (!string.IsNullOrEmpty(charset)) downloadHandler.encoding = Encoding.GetEncoding(charset.Trim('"'));
                    result = resp.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
                    if (!resp.IsSuccessStatusCode) error = "HTTP/1.1 " + responseCode + " " + resp.ReasonPhrase;
                }
                catch (Exception e)
                {
                    result = Result.ConnectionError;
                    error = e.Message;
                }
                downloadHandler.isDone = true;
                isDone = true;
                op.complete();
            });
            return op;
        }

        public void Dispose() { }
    }
}
