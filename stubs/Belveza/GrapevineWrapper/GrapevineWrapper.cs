// Stand-in for the maker's Belveza.GrapevineWrapper: a REST server host on the Grapevine
// stand-in, as ELOComServerREST (src/ComServer/ComAPI.cs) derives from it. It serves on
// 127.0.0.1 and the port of its settings (0: a free port).
using System;
using Grapevine.Server;

namespace Belveza.GrapevineWrapper
{
    /// <summary>Where a REST server of an application listens.</summary>
    public class RestServerSettings
    {
        public string AppName { get; set; }

        public string InstanceId { get; set; }

        public string Host { get; set; } = "127.0.0.1";

        /// <summary>0 lets the server take a free port when it starts.</summary>
        public int Port { get; set; }

        /// <summary>When set, the server listens on exactly this prefix instead of Host and Port.</summary>
        public string ListenerPrefix { get; set; }

        /// <summary>Settings for one instance of an application, bound to the loopback address.</summary>
        public static RestServerSettings BuildByApp(string appName, string instanceId, bool secure)
        {
            if (secure)
                throw new NotSupportedException("HTTPS is not available for the local REST server.");
            return new RestServerSettings { AppName = appName, InstanceId = instanceId };
        }
    }

    public class GrapevineWrapper : IDisposable
    {
        private RestServer m_server;
        private RestServerSettings m_settings;

        public void Configure(RestServerSettings settings)
        {
            m_settings = settings ?? new RestServerSettings();
            m_server = new RestServer { Host = m_settings.Host, Port = m_settings.Port };
            if (!string.IsNullOrEmpty(m_settings.ListenerPrefix))
            {
                var uri = new Uri(m_settings.ListenerPrefix);
                m_server.Host = uri.Host;
                m_server.Port = uri.Port;
            }
        }

        public void Start()
        {
            if (m_server == null)
                Configure(null);
            m_server.Start();
        }

        /// <summary>The prefix the server listens on, e.g. http://127.0.0.1:50123/; null before Configure.</summary>
        public string ListenerPrefix
        {
            get { return m_server != null ? m_server.ListenerPrefix : null; }
        }

        public virtual void Dispose()
        {
            if (m_server != null)
            {
                m_server.Dispose();
                m_server = null;
            }
        }
    }
}
