// Stand-in for the Grapevine 4 REST server library (Grapevine.Interfaces.Server and
// Grapevine.Server): the request context that the routes of src/ComServer/ComAPI.cs get, and a
// REST server on the framework's HttpListener that routes requests to [RestResource] classes.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using Grapevine.Server.Attributes;
using Grapevine.Shared;
using HttpStatusCode = Grapevine.Shared.HttpStatusCode;
using HttpMethod = Grapevine.Shared.HttpMethod;

namespace Grapevine.Interfaces.Server
{
    public interface IHttpContext
    {
        IHttpRequest Request { get; }
        IHttpResponse Response { get; }
    }

    public interface IHttpRequest
    {
        NameValueCollection QueryString { get; }
        HttpMethod HttpMethod { get; }
        bool HasEntityBody { get; }
        string PathInfo { get; }
    }

    public interface IHttpResponse
    {
        bool ResponseSent { get; }
        void SendResponse(string response);
        void SendResponse(HttpStatusCode statusCode, string response = null);
    }

    public class HttpRequest : IHttpRequest
    {
        public HttpRequest(HttpListenerRequest request)
        {
            Advanced = request;
        }

        /// <summary>The underlying listener request, e.g. for the body stream.</summary>
        public HttpListenerRequest Advanced { get; }

        public NameValueCollection QueryString => Advanced.QueryString;

        public HttpMethod HttpMethod
        {
            get
            {
                HttpMethod method;
                return Enum.TryParse(Advanced.HttpMethod, true, out method) ? method : HttpMethod.ALL;
            }
        }

        public bool HasEntityBody => Advanced.HasEntityBody;

        public string PathInfo => Advanced.Url.AbsolutePath;
    }

    public class HttpResponse : IHttpResponse
    {
        private readonly HttpListenerResponse m_response;

        public HttpResponse(HttpListenerResponse response)
        {
            m_response = response;
        }

        public bool ResponseSent { get; private set; }

        public void SendResponse(string response)
        {
            SendResponse(HttpStatusCode.Ok, response);
        }

        public void SendResponse(HttpStatusCode statusCode, string response = null)
        {
            if (ResponseSent)
                return;
            byte[] data = Encoding.UTF8.GetBytes(response ?? statusCode.ToString());
            m_response.StatusCode = (int)statusCode;
            m_response.ContentType = "text/plain; charset=utf-8";
            m_response.ContentLength64 = data.Length;
            m_response.OutputStream.Write(data, 0, data.Length);
            m_response.OutputStream.Close();
            ResponseSent = true;
        }
    }

    public class HttpContext : IHttpContext
    {
        public HttpContext(HttpListenerContext context)
        {
            Request = new HttpRequest(context.Request);
            Response = new HttpResponse(context.Response);
        }

        public IHttpRequest Request { get; }
        public IHttpResponse Response { get; }
    }
}

namespace Grapevine.Server
{
    using Grapevine.Interfaces.Server;

    /// <summary>
    /// Serves HTTP on Host:Port and calls, for each request, the first [RestRoute] method of a
    /// [RestResource] class in the loaded assemblies whose PathInfo and HttpMethod match.
    /// </summary>
    public class RestServer : IDisposable
    {
        private HttpListener m_listener;
        private Thread m_thread;
        private readonly List<KeyValuePair<RestRoute, MethodInfo>> m_routes = new List<KeyValuePair<RestRoute, MethodInfo>>();

        public string Host { get; set; } = "127.0.0.1";

        /// <summary>0 takes a free port at Start.</summary>
        public int Port { get; set; }

        public bool IsListening => m_listener != null && m_listener.IsListening;

        public string ListenerPrefix => "http://" + Host + ":" + Port + "/";

        public void Start()
        {
            if (Port <= 0)
            {
                var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                Port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }

            ScanAssemblies();
            m_listener = new HttpListener();
            m_listener.Prefixes.Add(ListenerPrefix);
            m_listener.Start();
            m_thread = new Thread(Listen) { IsBackground = true, Name = "RestServer " + ListenerPrefix };
            m_thread.Start();
        }

        public void Stop()
        {
            if (m_listener == null)
                return;
            try { m_listener.Stop(); m_listener.Close(); } catch (ObjectDisposedException) { }
            m_listener = null;
        }

        public void Dispose()
        {
            Stop();
        }

        private void ScanAssemblies()
        {
            m_routes.Clear();
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                // Only assemblies built against this library can hold routes.
                if (assembly.IsDynamic || (assembly != typeof(RestServer).Assembly && !assembly.GetReferencedAssemblies().Any(n => n.Name == "Grapevine")))
                    continue;
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (ReflectionTypeLoadException ex) { types = ex.Types.Where(t => t != null).ToArray(); }
                foreach (Type type in types.Where(t => t.IsClass && t.GetCustomAttributes(typeof(RestResource), false).Length > 0))
                    foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static))
                        foreach (RestRoute route in method.GetCustomAttributes(typeof(RestRoute), false))
                            m_routes.Add(new KeyValuePair<RestRoute, MethodInfo>(route, method));
            }
        }

        private void Listen()
        {
            HttpListener listener = m_listener;
            while (listener != null && listener.IsListening)
            {
                HttpListenerContext listenerContext;
                try { listenerContext = listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Route(new HttpContext(listenerContext)));
            }
        }

        private void Route(IHttpContext context)
        {
            try
            {
                string path = context.Request.PathInfo.TrimEnd('/');
                // Paths are compared here as plain text, ignoring case and any trailing slash, so
                // a route such as /items/[id] matches only that exact text. Grapevine itself
                // treats such bracketed parts as path parameters that match any value.
                var match = m_routes.FirstOrDefault(r =>
                    string.Equals(r.Key.PathInfo.TrimEnd('/'), path, StringComparison.OrdinalIgnoreCase)
                    && (r.Key.HttpMethod == HttpMethod.ALL || r.Key.HttpMethod == context.Request.HttpMethod));
                if (match.Value == null)
                {
                    context.Response.SendResponse(HttpStatusCode.NotFound);
                    return;
                }

                object target = match.Value.IsStatic ? null : Activator.CreateInstance(match.Value.DeclaringType);
                match.Value.Invoke(target, new object[] { context });
                if (!context.Response.ResponseSent)
                    context.Response.SendResponse(HttpStatusCode.Ok, string.Empty);
            }
            catch (Exception ex)
            {
                Exception inner = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                try { context.Response.SendResponse(HttpStatusCode.InternalServerError, inner.Message); } catch { }
            }
        }
    }
}
