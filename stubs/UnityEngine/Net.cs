// Stand-in for the Unity engine's WWW (a real HTTP GET through HttpClient, which goes through
// http_proxy when it is set), JsonUtility and the Android Java bridge.
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        readonly Task<HttpResponseMessage> request;
        byte[] body;
        Texture2D tex;
        string failure;
        internal static int pending;

        public WWW(string url)
        {
            this.url = url;
            var proxy = Environment.GetEnvironmentVariable("http_proxy");
            var handler = new HttpClientHandler { UseProxy = !string.IsNullOrEmpty(proxy), Proxy = string.IsNullOrEmpty(proxy) ? null : new WebProxy(proxy) };
            var client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(10) };
            System.Threading.Interlocked.Increment(ref pending);
            request = Task.Run(async () =>
            {
                try
                {
                    var r = await client.GetAsync(url);
                    body = await r.Content.ReadAsByteArrayAsync();
                    if (!r.IsSuccessStatusCode) failure = (int)r.StatusCode + " " + r.ReasonPhrase;
                    return r;
                }
                catch (Exception e) { failure = e.InnerException?.Message ?? e.Message; body = new byte[0]; return null; }
                finally { System.Threading.Interlocked.Decrement(ref pending); }
            });
        }

        public string url { get; }
        public bool isDone => request.IsCompleted;
        /// <summary>
        /// Progress here is only 0 until the request completes and then 1, unlike Unity, which
        /// reports the fraction downloaded so far.
        /// </summary>
        public float progress => isDone ? 1f : 0f;
        public string error { get { request.Wait(); return failure; } }
        public byte[] bytes { get { request.Wait(); return body; } }
        public string text => System.Text.Encoding.UTF8.GetString(bytes);
        /// <summary>The decoded picture; bytes that are no picture give Unity's 8-pixel-wide placeholder.</summary>
        public Texture2D texture
        {
            get
            {
                if (tex != null) return tex;
                tex = new Texture2D(2, 2);
                tex.LoadImage(bytes);
                return tex;
            }
        }
        /// <summary>
        /// Disposing does nothing in this stub, while Unity's Dispose aborts a download still in
        /// progress.
        /// </summary>
        public void Dispose() { }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        /// <summary>
        /// This stub also fills public properties and ignores [SerializeField] private fields,
        /// unlike Unity's JsonUtility, which reads fields only.
        /// </summary>
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }

    /// <summary>Names the Java class that a stand-in class plays (its static methods answer CallStatic).</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class JavaClassAttribute : Attribute
    {
        public readonly string name;
        public JavaClassAttribute(string name) { this.name = name; }
    }

    public class AndroidJavaObject : IDisposable
    {
        protected readonly Type type;
        internal object instance;

        /// <summary>
        /// The constructor arguments are ignored and no instance is made, so the handle has only
        /// static members, unlike Unity, which constructs the Java object.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args)
        {
            type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException) { return new Type[0]; } })
                .FirstOrDefault(t => t.GetCustomAttribute<JavaClassAttribute>()?.name == className)
                ?? throw new Exception("java.lang.ClassNotFoundException: " + className);
        }
        internal AndroidJavaObject(object instance) { this.instance = instance; type = instance.GetType(); }

        object Run(string method, object[] args, bool isStatic)
        {
            var m = type.GetMethod(method, (isStatic ? BindingFlags.Static : BindingFlags.Instance) | BindingFlags.Public)
                ?? throw new Exception("java.lang.NoSuchMethodError: " + method);
            var r = m.Invoke(isStatic ? null : instance, args);
            return r != null && !(r is string) && !r.GetType().IsPrimitive ? new AndroidJavaObject(r) : r;
        }
        public void CallStatic(string method, params object[] args) => Run(method, args, true);
        public T CallStatic<T>(string method, params object[] args) => (T)Run(method, args, true);
        public T GetStatic<T>(string field)
        {
            var v = type.GetField(field, BindingFlags.Static | BindingFlags.Public)?.GetValue(null) ?? type.GetProperty(field)?.GetValue(null);
            return v is T t ? t : (T)(object)new AndroidJavaObject(v);
        }
        /// <summary>The stand-in object behind this handle.</summary>
        public object Target => instance;
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
