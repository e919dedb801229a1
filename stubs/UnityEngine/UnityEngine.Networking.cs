// Stand-in for Unity's UnityEngine.Networking, not the engine: real HTTP, done inside SendWebRequest.
// WEB_HOST=http://127.0.0.1:PORT sends every request there, path and query kept.
namespace UnityEngine.Networking;

public class UnityWebRequest : IDisposable
{
    public enum Result { Success, ConnectionError, ProtocolError, DataProcessingError }

    static readonly HttpClient client = new();
    string uri;
    HttpContent content;
    public Result result;
    public string error;
    public DownloadHandler downloadHandler = new();

    public static UnityWebRequest Get(string uri) => new() { uri = uri };
    public static UnityWebRequest Post(string uri, WWWForm form) => new() { uri = uri, content = new FormUrlEncodedContent(form.fields) };

    /// <summary>
    /// Blocks until the reply arrives and returns itself; Unity returns an asynchronous operation
    /// at once.
    /// </summary>
    public UnityWebRequest SendWebRequest()
    {
        var target = new Uri(uri);
        if (Environment.GetEnvironmentVariable("WEB_HOST") is string host) target = new Uri(new Uri(host), target.PathAndQuery);
        try
        {
            var response = (content == null ? client.GetAsync(target) : client.PostAsync(target, content)).GetAwaiter().GetResult();
            downloadHandler.text = response.Content.ReadAsStringAsync().Result;
            result = response.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
            // Set on success too; Unity leaves error null then.
            error = "HTTP " + (int)response.StatusCode;
        }
        catch (Exception e)
        {
            result = Result.ConnectionError;
            error = e.Message;
        }
        return this;
    }

    public void Dispose() { }
}

public class DownloadHandler
{
    public string text = "";
}

public class WWWForm
{
    internal readonly Dictionary<string, string> fields = new();
    public void AddField(string fieldName, string value) => fields[fieldName] = value;
}
