// Stand-in for Unity's networking (WWW, Ping), Caching and asset bundles. WWW does real HTTP through
// HttpClient (and reads file:// URLs from disk); there is no network here, so a download fails the way an
// offline phone's does (error set, isDone once the request has failed) and the code's offline paths run.
// Ping sends nothing (no run may call a fixed address the code names): like a ping from an offline phone it
// never completes. There are no asset bundles: the cache is empty and a manifest lists none.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_Client = new HttpClient();

        readonly string m_Url;
        readonly Task m_Task;
        volatile bool m_Done;
        byte[] m_Bytes = new byte[0];
        string m_Error;
        Dictionary<string, string> m_ResponseHeaders = new Dictionary<string, string>();

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData) : this(url, postData, null) { }

        /// <summary>A GET, or a POST of postData (non-null) with the given headers, sent at once.</summary>
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            m_Url = url;
            m_Task = Task.Run(() => Send(url, postData, headers));
        }

        async Task Send(string url, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                Uri uri;
                if (!Uri.TryCreate(url, UriKind.Absolute, out uri)) throw new InvalidOperationException("<url> malformed");
                if (uri.IsFile)
                {
                    if (!File.Exists(uri.LocalPath)) throw new FileNotFoundException("Couldn't open file " + uri.LocalPath);
                    m_Bytes = File.ReadAllBytes(uri.LocalPath);
                    return;
                }
                var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, uri);
                if (postData != null) req.Content = new ByteArrayContent(postData);
                if (headers != null)
                {
                    foreach (var h in headers)
                    {
                        if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null) req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                }
                using (var resp = await s_Client.SendAsync(req).ConfigureAwait(false))
                {
                    m_Bytes = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    var rh = new Dictionary<string, string>();
                    rh["STATUS"] = "HTTP/1.1 " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
                    foreach (var h in resp.Headers.Concat(resp.Content.Headers)) rh[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
                    m_ResponseHeaders = rh;
                    if (!resp.IsSuccessStatusCode) m_Error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                var inner = e;
                while (inner.InnerException != null) inner = inner.InnerException;
                m_Error = inner.Message;
                m_Bytes = new byte[0];
            }
            finally
            {
                m_Done = true;
            }
        }

        public string url { get { return m_Url; } }
        public bool isDone { get { return m_Done; } }
        public float progress { get { return m_Done ? 1f : 0f; } }
        public float uploadProgress { get { return m_Done ? 1f : 0f; } }
        public string error { get { return m_Done ? m_Error : null; } }
        public byte[] bytes { get { return m_Done ? m_Bytes : new byte[0]; } }
        public int bytesDownloaded { get { return bytes.Length; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public Dictionary<string, string> responseHeaders { get { return m_Done ? m_ResponseHeaders : new Dictionary<string, string>(); } }
        public override bool keepWaiting { get { return !m_Done; } }

        public Texture2D texture { get { return new Texture2D(2, 2); } }


        public static string EscapeURL(string s) { return Uri.EscapeDataString(s ?? ""); }
        public static string UnEscapeURL(string s) { return Uri.UnescapeDataString(s ?? ""); }

        public void Dispose() { }
    }

    /// <summary>Sends nothing: like a ping from an offline phone, it never completes.</summary>
    public sealed class Ping
    {
        readonly string m_Ip;

        public Ping(string address) { m_Ip = address; }

        public string ip { get { return m_Ip; } }
        public bool isDone { get { return false; } }
        public int time { get { return -1; } }
        public void DestroyPing() { }
    }

    /// <summary>The asset bundle cache: a folder under persistentDataPath (empty: nothing is ever downloaded).</summary>
    public static class Caching
    {
        static string Folder { get { return Application.persistentDataPath + "/UnityCache"; } }

        public static bool ready { get { return true; } }
        public static bool enabled { get; set; } = true;
        public static long maximumAvailableDiskSpace { get; set; } = long.MaxValue;

        public static long spaceOccupied
        {
            get { return Directory.Exists(Folder) ? new DirectoryInfo(Folder).GetFiles("*", SearchOption.AllDirectories).Sum(f => f.Length) : 0L; }
        }

        /// <summary>Deletes everything cached; false if a file could not be deleted.</summary>
        public static bool CleanCache()
        {
            try
            {
                if (Directory.Exists(Folder)) Directory.Delete(Folder, true);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }

        public static bool ClearCache() { return CleanCache(); }
    }

    /// <summary>The manifest of a bundle build: the bundles and their dependencies (none here).</summary>
    public class AssetBundleManifest : Object
    {
        public string[] GetAllAssetBundles() { return new string[0]; }
        public string[] GetAllAssetBundlesWithVariant() { return new string[0]; }
        public string[] GetAllDependencies(string assetBundleName) { return new string[0]; }
        public string[] GetDirectDependencies(string assetBundleName) { return new string[0]; }
    }

    /// <summary>
    /// An asset bundle. No bundle is ever built or downloaded here: LoadFromFile answers null for a missing
    /// file (as Unity does), and a file that exists holds no asset this stand-in can read, so its loads answer null.
    /// </summary>
    public class AssetBundle : Object
    {
        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            return new AssetBundle { name = Path.GetFileName(path) };
        }

        public Object LoadAsset(string name, Type type) { return null; }

        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            var request = new AssetBundleRequest();
            request.Complete();
            return request;
        }

        public void Unload(bool unloadAllLoadedObjects) { Destroy(this); }
    }

    /// <summary>The answer of AssetBundle.LoadAssetAsync.</summary>
    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }
}
