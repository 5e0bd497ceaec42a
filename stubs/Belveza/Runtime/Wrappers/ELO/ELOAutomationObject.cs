// Stand-in for the late-bound automation object of the classic repository client
// (Belveza.Runtime.Wrappers.ELO.ELOAutomationObject): it attaches to the COM server of a ProgID.
// Where that client is not registered (any system without it, e.g. under Mono), there is no
// object and the client counts as not logged in (ActiveUserId -1).
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Belveza.Runtime.Wrappers.ELO
{
    public class ELOAutomationObject : IDisposable
    {
        private object m_com;

        public ELOAutomationObject(string progId)
        {
            Type t = Type.GetTypeFromProgID(progId, false);
            if (t != null)
                m_com = Activator.CreateInstance(t);
        }

        private object call(string name, params object[] args)
            => m_com.GetType().InvokeMember(name, BindingFlags.InvokeMethod | BindingFlags.GetProperty, null, m_com, args);

        public int ActiveUserId => m_com == null ? -1 : Convert.ToInt32(call("ActiveUserId"));

        public int CreatePreSharedKey(string path, string userName, string password, string options)
        {
            if (m_com == null) throw new InvalidOperationException("Der Client ist nicht verfügbar.");
            return Convert.ToInt32(call("CreatePreSharedKey", path, userName, password, options));
        }

        public void Dispose()
        {
            if (m_com != null && Marshal.IsComObject(m_com))
                Marshal.ReleaseComObject(m_com);
            m_com = null;
        }
    }
}
