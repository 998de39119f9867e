// Stand-in for the Unity engine (not Unity itself): UI components as plain data (no layout, no drawing),
// UnityEvent, and web requests (WWW, WWWForm, UnityWebRequest) over HttpClient.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Events
{
    /// <summary>
    /// Listeners run from a copy of the list, so a listener that adds or removes listeners during
    /// Invoke changes only later calls.
    /// </summary>
    public class UnityEvent
    {
        List<Action> listeners = new List<Action>();
        public void AddListener(Action a) => listeners.Add(a);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke() { foreach (var l in listeners.ToList()) l(); }
        internal UnityEvent Copy() { var e = (UnityEvent)MemberwiseClone(); e.listeners = listeners.ToList(); return e; }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour { public Color color = Color.white; }
    public class Text : Graphic { public string text = ""; public int fontSize = 14; }
    public class Image : Graphic { public Sprite sprite; }
    public class Button : Behaviour
    {
        public class ButtonClickedEvent : UnityEvent { }
        public bool interactable = true;
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        /// <summary>
        /// A cloned button keeps copies of every listener added with AddListener; in Unity,
        /// Instantiate carries over only listeners set up in the editor, not ones added at run
        /// time.
        /// </summary>
        internal override void Cloned(Dictionary<Object, Object> map) => onClick = (ButtonClickedEvent)onClick.Copy();
    }
    public class LayoutGroup : Behaviour { public TextAnchor childAlignment; }
    public class GridLayoutGroup : LayoutGroup { public Vector2 cellSize = new Vector2(100, 100), spacing; }
    public class HorizontalLayoutGroup : LayoutGroup { }
    /// <summary>
    /// Horizontal scrolling is off by default in this stub and there is no vertical flag, whereas
    /// Unity's ScrollRect enables both horizontal and vertical scrolling by default.
    /// </summary>
    public class ScrollRect : Behaviour { public bool horizontal; public RectTransform content; }
}

namespace UnityEngine
{
    /// <summary>GAME_WEB_ROUTE (scheme://host:port) takes the place of every http(s) address's scheme, host and port.</summary>
    static class Web
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
        internal static string Route(string url)
        {
            var route = Environment.GetEnvironmentVariable("GAME_WEB_ROUTE");
            if (string.IsNullOrEmpty(route) || !url.StartsWith("http")) return url;
            var u = new Uri(url);
            return route.TrimEnd('/') + u.PathAndQuery;
        }

        internal static async Task<(byte[] body, string error, long code)> Send(string url, HttpContent form)
        {
            try
            {
                if (url.StartsWith("file://")) return (File.ReadAllBytes(new Uri(url).LocalPath), null, 200);
                using var response = form == null ? await client.GetAsync(Route(url)) : await client.PostAsync(Route(url), form);
                var body = await response.Content.ReadAsByteArrayAsync();
                return response.IsSuccessStatusCode ? (body, null, (long)response.StatusCode) : (new byte[0], $"{(int)response.StatusCode} {response.ReasonPhrase}", (long)response.StatusCode);
            }
            catch (Exception e) { return (new byte[0], e.InnerException?.Message ?? e.Message, 0); }
        }
    }

    public class WWWForm
    {
        internal List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string name, string value) => fields.Add(new KeyValuePair<string, string>(name, value));
        public void AddField(string name, int value) => AddField(name, value.ToString());
        internal HttpContent Content() => new FormUrlEncodedContent(fields);
    }

    public class WWW
    {
        internal Task<(byte[] body, string error, long code)> task;
        public WWW(string url) { task = Web.Send(url, null); }
        public byte[] bytes => task.Result.body;
        public string text => System.Text.Encoding.UTF8.GetString(task.Result.body);
        public string error => task.Result.error;
        public void LoadImageIntoTexture(Texture2D tex) => tex.ReadPng(bytes);
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest
    {
        string url; WWWForm form;
        public string error;
        public bool isNetworkError, isHttpError;
        public static UnityWebRequest Post(string uri, WWWForm form) => new UnityWebRequest { url = uri, form = form };
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation();
            op.task = Web.Send(url, form.Content()).ContinueWith(t =>
            {
                (_, error, var code) = t.Result;
                isNetworkError = code == 0; isHttpError = code >= 400;
            });
            return op;
        }
    }
}
