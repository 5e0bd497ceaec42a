/*
 * Runs an out-of-process COM server alongside a local HTTP endpoint in the same process. ComAPI
 * sets process-wide COM security and then registers one class object for ELOComServer. With no
 * class id it registers through RegistrationServices; with an explicit class id it registers
 * ELOComClassFactory through CoRegisterClassObject. It keeps the resulting cookie so
 * RevokeClassObject can undo whichever path was taken. ELOComOpenSaveDialog exposes WinForms file
 * dialogs to script clients through a number-keyed default property. ELOComServerREST starts a
 * Grapevine listener, and the routes in ELOComServerRESTRoute turn query strings and request
 * bodies into script runs or changes to the shared static state on ELOComServerStack.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Text;
using log4net;
using System.Threading;
using Belveza.GrapevineWrapper;
using System.Windows.Forms;

namespace ECMCommander.ComServer
{
    public static class ComAPI
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Starts as ELOComServer's GUID. InitComSecurity overwrites it with the class id it
        /// actually registers, so it may differ after a registration with an explicit id.
        /// </summary>
        public static Guid CLSID_MyObject = typeof(ELOComServer).GUID;
        public const int RPC_C_AUTHN_LEVEL_PKT_PRIVACY = 6;
        public const int RPC_C_AUTHN_LEVEL_DEFAULT = 0;
        /// <summary>
        /// Identify lets a server read the caller's identity; impersonate also lets it act as the
        /// caller. InitComSecurity passes the impersonate level.
        /// </summary>
        public const int RPC_C_IMP_LEVEL_IDENTIFY = 2;
        public const int RPC_C_IMP_LEVEL_IMPERSONATE = 3;

        /// <summary>
        /// Local-server context means clients activate the class out of process. Multiple-use lets
        /// one registered class object serve every client.
        /// </summary>
        public const int CLSCTX_LOCAL_SERVER = 0x4;
        public const int REGCLS_MULTIPLEUSE = 1;
        public const uint COINIT_MULTITHREADED = 0x0;

        public const int EOAC_DISABLE_AAA = 0x1000;
        public const int EOAC_NO_CUSTOM_MARSHAL = 0x2000;
        public const int EOAC_SECURE_REFS = 0x2;

        /// <summary>
        /// These HRESULTs have the high bit set, so unchecked is needed to store them as negative
        /// ints. The factory returns CLASS_E_NOAGGREGATION when a caller asks for aggregation.
        /// </summary>
        public const int CLASS_E_NOAGGREGATION = unchecked((int)0x80040110);
        public const int E_NOINTERFACE = unchecked((int)0x80004002);

        /// <summary>
        /// Well-known interface ids of IClassFactory, IUnknown and IDispatch, in string form.
        /// </summary>
        public const string guidIClassFactory = "00000001-0000-0000-C000-000000000046";
        public const string guidIUnknown = "00000000-0000-0000-C000-000000000046";
        public const string guidIDispatch = "00020400-0000-0000-C000-000000000046";

        [DllImport("OLE32.DLL")]
        static extern uint CoInitializeSecurity(IntPtr securityDescriptor, int cAuth, IntPtr asAuthSvc, IntPtr reserved, uint AuthLevel, uint ImpLevel, IntPtr pAuthList, uint Capabilities, IntPtr reserved3);

        [DllImport("ole32.dll")]
        static extern uint CoInitializeEx(IntPtr pvReserved, uint dwCoInit);

        [DllImport("ole32.dll")]
        static extern void CoUninitialize();

        /// <summary>
        /// The factory is marshaled as a COM interface pointer. lpdwRegister receives the cookie
        /// that CoRevokeClassObject needs later.
        /// </summary>
        [DllImport("ole32.dll")]
        static extern uint CoRegisterClassObject(ref Guid rclsid, [MarshalAs(UnmanagedType.Interface)] IClassFactory pUnkn, int dwClsContext, int flags, out int lpdwRegister);

        [DllImport("ole32.dll")]
        static extern uint CoRevokeClassObject(int dwRegister);
          
        /// <summary>
        /// A nonzero cookie means a registration is active. It guards InitComSecurity against
        /// registering twice and is the key used to revoke.
        /// </summary>
        private static int _cookie = 0;
        private static IClassFactory _classFactory = null;
        private static RegistrationServices _registrationServices = null;
        /// <summary>
        /// Records which API produced the cookie, so revocation calls the matching unregister API.
        /// </summary>
        private static bool _registeredWithRegistrationServices = false;
        /// <summary>
        /// RevokeClassObject signals and joins this worker and its stop event.
        /// </summary>
        private static Thread _registrationThread = null;
        private static ManualResetEvent _registrationStop = null;

        /// <summary>
        /// Appends one line to a fixed log file in the user's temp folder, prefixed with an ISO
        /// 8601 round-trip timestamp. Any I/O error is swallowed so tracing never interrupts
        /// activation. The class factory calls it too.
        /// </summary>
        internal static void ActivationTrace(string message)
        {
            try
            {
                File.AppendAllText(Path.Combine(Path.GetTempPath(), "ECMCommander_COMActivation.log"), DateTime.Now.ToString("O") + " " + message + Environment.NewLine);
            }
            catch
            {
            }
        }

        public static void InitComSecurity(string clsId = "")
        {
            // A null security descriptor and cAuth of -1 let COM pick the authentication services.
            // The HRESULT is only traced; a nonzero result does not stop the registration below.
            uint securityResult = ComAPI.CoInitializeSecurity(IntPtr.Zero, -1, IntPtr.Zero, IntPtr.Zero, ComAPI.RPC_C_AUTHN_LEVEL_DEFAULT, ComAPI.RPC_C_IMP_LEVEL_IMPERSONATE, IntPtr.Zero, 0, IntPtr.Zero);
            ActivationTrace("CoInitializeSecurity hr=0x" + securityResult.ToString("X"));

            
            // Security setup runs on every call, but registration happens only while no cookie is
            // held. A second call returns here.
            if (_cookie != 0) return;

            // A null or empty id selects ELOComServer's own GUID. Otherwise the string is parsed,
            // and the Guid constructor throws FormatException if it is malformed.
            Guid classId = string.IsNullOrEmpty(clsId) ? typeof(ELOComServer).GUID : new Guid(clsId);
            CLSID_MyObject = classId;
            
            if (string.IsNullOrEmpty(clsId))
            {
                _registrationServices = new RegistrationServices();
                // Activations of ELOComServer are served through the runtime's own class factory,
                // and the call returns the cookie.
                _cookie = _registrationServices.RegisterTypeForComClients(typeof(ELOComServer), RegistrationClassContext.LocalServer, RegistrationConnectionType.MultipleUse);
                _registeredWithRegistrationServices = true;
                ActivationTrace("RegisterTypeForComClients " + typeof(ELOComServer).GUID.ToString() + " cookie=" + _cookie.ToString());

                if (log.IsInfoEnabled)
                    log.Info("ECMCommander COM type registered for " + typeof(ELOComServer).GUID.ToString());
            }
            else
            {
                // With an explicit class id, the custom factory maps that id to new ELOComServer
                // instances. It is held in a static field until RevokeClassObject clears it.
                _classFactory = new ELOComClassFactory();
                
                uint hr = CoRegisterClassObject(ref classId, _classFactory, CLSCTX_LOCAL_SERVER, REGCLS_MULTIPLEUSE, out _cookie);
                ActivationTrace("CoRegisterClassObject " + classId.ToString() + " hr=0x" + hr.ToString("X") + " cookie=" + _cookie.ToString());
                // A nonzero HRESULT aborts with the code in hex in the exception message.
                if (hr != 0)
                    throw new ApplicationException("CoRegisterClassObject failed" + hr.ToString("X"));

                if (log.IsInfoEnabled)
                    log.Info("ECMCommander COM class object registered for " + classId.ToString());
            }
        }

        /// <summary>
        /// Undoes the registration made by InitComSecurity, then stops the registration worker if
        /// one exists.
        /// </summary>
        public static void RevokeClassObject()
        {
            if (_cookie != 0)
            {
                if (_registeredWithRegistrationServices && _registrationServices != null)
                    _registrationServices.UnregisterTypeForComClients(_cookie);
                else
                    CoRevokeClassObject(_cookie);
                // Resetting the cookie lets a later InitComSecurity register again.
                _cookie = 0;
            }
            _registeredWithRegistrationServices = false;
            _registrationServices = null;
            _classFactory = null;

            if (_registrationThread != null)
            {
                if (_registrationStop != null)
                    _registrationStop.Set();

                // Waits at most five seconds. If the thread has not ended by then, both fields are
                // kept so a later call can signal and join again.
                if (_registrationThread.Join(5000))
                {
                    _registrationThread = null;
                    _registrationStop.Dispose();
                    _registrationStop = null;
                }
            }
        }
    }

    /// <summary>
    /// Class factory for the explicit-class-id path. Each CreateInstance call builds a fresh
    /// ELOComServer.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    class ELOComClassFactory : IClassFactory
    {
        public int CreateInstance(IntPtr pUnkOuter, ref Guid riid, out IntPtr ppvObject)
        {
            // The out pointer is cleared first, so every failing return leaves the caller with
            // null.
            ppvObject = IntPtr.Zero;
            if (pUnkOuter != IntPtr.Zero)
                return ComAPI.CLASS_E_NOAGGREGATION;

            ComAPI.ActivationTrace("CreateInstance IID=" + riid.ToString());
            if (log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType).IsInfoEnabled)
                log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType).Info("ECMCommander COM CreateInstance requested IID " + riid.ToString());

            // GetIUnknownForObject adds a reference, and a successful QueryInterface adds another
            // for the requested IID. The finally releases the first one, so the caller ends up
            // owning the only reference. If the IID is unsupported, QueryInterface returns its
            // failing HRESULT and the object is left unreferenced.
            object instance = new ELOComServer();
            IntPtr unknown = IntPtr.Zero;
            try
            {
                unknown = Marshal.GetIUnknownForObject(instance);
                int hr = Marshal.QueryInterface(unknown, ref riid, out ppvObject);
                return hr;
            }
            finally
            {
                if (unknown != IntPtr.Zero)
                    Marshal.Release(unknown);
            }
        }

        /// <summary>
        /// Lock requests are acknowledged with S_OK but not counted, so they do not affect how long
        /// the process lives.
        /// </summary>
        public int LockServer(bool lockIt)
        {
            return 0;
        }
    }

    /// <summary>
    /// Holds file-dialog settings and results as strings for COM clients. The indexer is DispId 0,
    /// the default member, so a script can write dlg(3) = "name".
    /// </summary>
    [ComVisible(true)]
    [Guid("097B3915-9C0C-4522-9498-C9B19886DF27")]
    public class ELOComOpenSaveDialog
    {
        private string m_defaultExt = string.Empty;

        private string m_fileName = string.Empty;
        /// <summary>
        /// Starts empty, so index 4 reports "0" before any dialog has been shown.
        /// </summary>
        private string[] m_fileNames = new string[0];
        private string m_filter = string.Empty;
        private int m_filterIndex = 0;
        private string m_initialDir = string.Empty;
        private string m_options = string.Empty;
        private string m_title = string.Empty;

        /// <summary>
        /// Index map: 1 default extension, 3 file name, 4 selected-file count (read-only), 5
        /// filter, 6 filter index, 7 initial directory, 8 options, 9 title, and 100+n the n-th
        /// selected file. Index 2 and any other unmapped index read as empty.
        /// </summary>
        [DispId(0)]
        public string this[int index]
        {
            get
            {
                string result = string.Empty;

                switch (index)
                {
                    case 1:
                        result = m_defaultExt;
                        break;
                    case 3:
                        result = m_fileName;
                        break;
                    case 4:
                        // The count comes back as text: after three files are picked this returns
                        // "3".
                        int count = m_fileNames.Length;
                        result = count.ToString();
                        break;
                    case 5:
                        result = m_filter;
                        break;
                    case 6:
                        result = m_filterIndex.ToString();
                        break;
                    case 7:
                        result = m_initialDir;
                        break;
                    case 8:
                        result = m_options;
                        break;
                    case 9:
                        result = m_title;
                        break;
                    default:
                        // Example: index 102 gives i = 2, the third selected file. If fewer than
                        // three files were selected, the empty default is returned. Indices from
                        // 10 to 99 and negative ones also read as empty.
                        if (index >= 100)
                        {
                            int i = index - 100;
                            if (i < m_fileNames.Length)
                                result = m_fileNames[i];
                        }
                        break;
                }

                return result;
            }
            set
            {
                // Writes to 4, to 100 and above, or to any unmapped index are ignored without
                // error.
                switch (index)
                {
                    case 1:
                        m_defaultExt = value;
                        break;
                    case 3:
                        m_fileName = value;
                        break;
                    case 5:
                        m_filter = value;
                        break;
                    case 6:
                        // Convert.ToInt32 turns null into 0 and throws FormatException for
                        // non-numeric text.
                        m_filterIndex = Convert.ToInt32(value);
                        break;
                    case 7:
                        m_initialDir = value;
                        break;
                    case 8:
                        m_options = value;
                        break;
                    case 9:
                        m_title = value;
                        break;
                }
            }
        }

        /// <summary>
        /// m_options is a pipe-separated list matched whole-token and case-insensitively, with no
        /// trimming. In "FileMustExist|ReadOnly", "readonly" matches, but " ReadOnly" with a
        /// leading space would not.
        /// </summary>
        private bool checkForOption(string optionName)
        {
            bool result = false;
            string[] optlist = m_options.Split('|');

            for (int i = 0; i < optlist.Length; ++i)
            {
                if (string.Compare(optionName, optlist[i], true) == 0)
                {
                    result = true;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Only options present in the list change a property. Anything absent keeps the FileDialog
        /// default. Filter, initial directory and title are copied only when non-empty.
        /// </summary>
        private void setDlgOptions(FileDialog fd)
        {
            if (!string.IsNullOrEmpty(m_filter))
                fd.Filter = m_filter;
            
            if (!string.IsNullOrEmpty(m_initialDir))
                fd.InitialDirectory = m_initialDir;

            if (!string.IsNullOrEmpty(m_title))
                fd.Title = m_title;

            if (checkForOption("FileMustExist"))
                fd.CheckFileExists = true;

            if (checkForOption("NoDereferenceLinks"))
                fd.DereferenceLinks = false;

            if (checkForOption("NoValidate"))
                fd.ValidateNames = false;

            if (checkForOption("PathMustExist"))
                fd.CheckPathExists = true;

            if (checkForOption("ShowHelp"))
                fd.ShowHelp = true;

            // Unlike the other settings, the filter index is always assigned. It is 0 unless index
            // 6 was set.
            fd.FilterIndex = m_filterIndex;
        }

        /// <summary>
        /// Shows a modal save dialog. Afterwards it copies the file name(s) back even when the user
        /// cancels, so indices 3, 4 and 100+ always reflect the last dialog shown.
        /// </summary>
        public DialogResult ShowSaveDialog()
        {
            DialogResult result = DialogResult.None;

            using (SaveFileDialog sfd = new SaveFileDialog())
            {
                setDlgOptions(sfd);

                if (checkForOption("CreatePrompt"))
                    sfd.CreatePrompt = true;

                if (checkForOption("OverwritePrompt"))
                    sfd.OverwritePrompt = true;

                // Blocks the calling thread until the dialog closes.
                result = sfd.ShowDialog();
                m_fileName = sfd.FileName;
                m_fileNames = sfd.FileNames;
            }

            return result;
        }

        public DialogResult ShowOpenDialog()
        {
            DialogResult result = DialogResult.None;

            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                setDlgOptions(ofd);

                // Multi-select and the read-only checkbox exist only on the open dialog, so they
                // are applied here rather than in setDlgOptions.
                if (checkForOption("AllowMultiSelect"))
                    ofd.Multiselect = true;

                if (checkForOption("ReadOnly"))
                    ofd.ReadOnlyChecked = true;

                result = ofd.ShowDialog();
                m_fileName = ofd.FileName;
                m_fileNames = ofd.FileNames;
            }

            return result;
        }

        /// <summary>
        /// Reads and writes the same field as indexer 9.
        /// </summary>
        public string Title
        {
            get { return m_title; }
            set { m_title = value; }
        }
    }

    /// <summary>
    /// Grapevine-based HTTP server. Constructing it configures and starts listening at once, and
    /// m_singleton is set only if startup succeeds.
    /// </summary>
    public class ELOComServerREST : GrapevineWrapper
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static ELOComServerREST m_singleton = null;
        
        /// <summary>
        /// "0" is not a positive port, so the default constructor keeps the port chosen by the
        /// built settings.
        /// </summary>
        public ELOComServerREST()
            :this("0")
        {

        }
        private FileStream m_portFile = null;
        private string m_portFileName = null;
        /// <summary>
        /// Each instance gets a new session id, which is passed into the settings builder.
        /// </summary>
        private readonly Guid m_sessionId = Guid.NewGuid();
        
        public ELOComServerREST(string port)
        {
            try
            {
                var settings = RestServerSettings.BuildByApp("ECMCommander", m_sessionId.ToString(), false);

                // Without a configured listener prefix, the given port is used.
                if (settings != null && string.IsNullOrEmpty(settings.ListenerPrefix)
                    && int.TryParse(port, out int portValue) && portValue > 0)
                {
                    // Applies only when no listener prefix is configured and the text parses as a
                    // positive int. "8090" sets port 8090, while "0", "abc" or "-5" leave the
                    // built port unchanged.
                    settings.Port = portValue;
                }

                Configure(settings);
                Start();
                m_singleton = this;
            }
            catch (Exception ex)
            {
                if (log.IsErrorEnabled)
                    log.Error($"Unable to start COM REST server on prefix {ListenerPrefix}: ", ex);

                // A ReflectionTypeLoadException usually means a dependent assembly could not be
                // loaded. Each loader message, plus the fusion log when present, is collected into
                // one log entry before the exception is rethrown.
                if (ex.InnerException is ReflectionTypeLoadException)
                {
                    var sb = new System.Text.StringBuilder();
                    log.Info("Detected ReflectionTypeLoadException.");

                    var typeLoadException = (ReflectionTypeLoadException)ex.InnerException;

                    foreach (var loaderEx in typeLoadException.LoaderExceptions)
                    {
                        sb.AppendLine(loaderEx.Message);
                        var fileNotFoundException = loaderEx as FileNotFoundException;

                        if (fileNotFoundException != null)
                        {
                            if (!string.IsNullOrEmpty(fileNotFoundException.FusionLog))
                            {
                                sb.AppendLine("Fusion Log:");
                                sb.AppendLine(fileNotFoundException.FusionLog);
                            }
                        }

                        sb.AppendLine();
                    }

                    string errorMsg = sb.ToString();

                    log.Info(errorMsg);
                }

                throw ex;
            }
        }

        /// <summary>
        /// The base dispose runs first. Then the port file handle is closed and the file deleted,
        /// but only if LockPortFile was called. Delete errors are ignored.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            if (m_portFile != null)
            {
                m_portFile.Dispose();
                m_portFile = null;

                try
                {
                    if (File.Exists(m_portFileName))
                        File.Delete(m_portFileName);
                }
                catch (Exception)
                { 
                    //if delete fails, that's not a problem
                }
                
            }
        }

        /// <summary>
        /// Writes the current ListenerPrefix, in the system default ANSI encoding, to a file that
        /// is created or truncated. The stream stays open with FileShare.Read, so other processes
        /// can read the prefix but cannot write or delete the file until Dispose.
        /// </summary>
        public void LockPortFile(string portFileName)
        {
            Encoding enc = Encoding.Default;
            var data = enc.GetBytes(ListenerPrefix);

            m_portFile = new FileStream(portFileName, FileMode.Create, FileAccess.Write, FileShare.Read);
            m_portFile.Write(data, 0, data.Length);
            m_portFile.Flush();
            m_portFileName = portFileName;
        }
    }

    /// <summary>
    /// Grapevine finds this class by its RestResource attribute and maps each RestRoute method to a
    /// path. Every handler sends a response and returns the same context.
    /// </summary>
    [Grapevine.Server.Attributes.RestResource]
    public class ELOComServerRESTRoute
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// GET / answers with an empty body.
        /// </summary>
        [Grapevine.Server.Attributes.RestRoute(HttpMethod = Grapevine.Shared.HttpMethod.GET, PathInfo = "/")]
        public Grapevine.Interfaces.Server.IHttpContext InfoCall(Grapevine.Interfaces.Server.IHttpContext context)
        {
            var comInst = new ELOComServer();
            var response = new System.Text.StringBuilder();

            context.Response.SendResponse(response.ToString());     
            return context;
        }

        /// <summary>
        /// A missing scriptname gives 400. With sync=1 the script runs on the request thread and
        /// its result is returned as text. Otherwise "1" is sent straight away while the script
        /// runs on a separate thread.
        /// </summary>
        [Grapevine.Server.Attributes.RestRoute(HttpMethod = Grapevine.Shared.HttpMethod.ALL, PathInfo = "/runscript")]
        public Grapevine.Interfaces.Server.IHttpContext RunScriptRestCall(Grapevine.Interfaces.Server.IHttpContext context)
        {
            var scriptName = context.Request.QueryString["scriptname"];
            var sync = context.Request.QueryString["sync"];
            var comInst = new ELOComServer();

            if (string.IsNullOrEmpty(scriptName))
            {
                context.Response.SendResponse(Grapevine.Shared.HttpStatusCode.BadRequest, "Parameter script name must not be empty");
            }
            else
            {
                string tmpRes = "1";

                if (log.IsInfoEnabled)
                    log.InfoFormat("Running ELO script " + scriptName + " through REST server (Sync := " + sync + ")");

                // Only the exact string "1" selects synchronous mode; "true" or "01" run
                // asynchronously.
                if (!string.IsNullOrEmpty(sync) && sync.CompareTo("1") == 0)
                {
                    tmpRes = comInst.RunEloScript(scriptName).ToString();
                }
                else
                {
                    // Test ELOIX query
                    try
                    {
                        if (log.IsInfoEnabled)
                            log.Info("Keep alive connection test ...");

                        // GetArcName works as a connection probe. If it throws, the wrapper logs
                        // out, ignoring errors, and logs back in. A failed Login propagates out of
                        // this handler.
                        Program.ELOIXWrapper.GetArcName();
                    }
                    catch (Exception ex)
                    {
                        if (log.IsErrorEnabled)
                            log.Error("Keep alive test failed. Trying to repair connection: ", ex);

                        var tmpCfg = Program.ELOIXWrapper.Config;

                        try
                        {
                            Program.ELOIXWrapper.Logout();
                        }
                        catch (Exception)
                        {
                            //do nothing
                        }
                        Program.ELOIXWrapper.Login();
                    }
                    
                    // The script runs on its own thread with its own ELOComServer instance.
                    // Exceptions are caught and logged inside the thread, because an unhandled
                    // exception on a thread ends the process.
                    Thread t = new Thread(delegate()
                    {
                        try
                        {
                            ELOComServer localComInst = new ELOComServer();

                            if (localComInst.RunEloScript(scriptName) != 0)
                                tmpRes = "0";
                        }
                        catch (Exception otherException)
                        {
                            if (log.IsErrorEnabled)
                                log.Error("Error running Script " + scriptName + ": ", otherException);
                        }
                    });

                    // The apartment state must be set before Start. STA is the model
                    // single-threaded COM and UI components expect.
                    t.SetApartmentState(ApartmentState.STA);
                    t.Start();
                }

                context.Response.SendResponse(tmpRes);
            }

            return context;
        }

        /// <summary>
        /// A missing name gives 400. Otherwise the value is stored as given under that name, even
        /// when it is empty or absent.
        /// </summary>
        [Grapevine.Server.Attributes.RestRoute(HttpMethod = Grapevine.Shared.HttpMethod.ALL, PathInfo = "/cookie")]
        public Grapevine.Interfaces.Server.IHttpContext CookieRestCall(Grapevine.Interfaces.Server.IHttpContext context)
        {
            var name = context.Request.QueryString["name"];
            var value = context.Request.QueryString["value"];

            if (string.IsNullOrEmpty(name))
            {
                context.Response.SendResponse(Grapevine.Shared.HttpStatusCode.BadRequest, 
                    "Name must not be empty");
            }
            else
            {
                if (!string.IsNullOrEmpty(value))
                    ELOComServerStack.Cookies[name] = value;
                else
                    ELOComServerStack.Cookies[name] = value;

                context.Response.SendResponse("Cookie " + name + " has been set");
            }

            return context;
        }

        [Grapevine.Server.Attributes.RestRoute(HttpMethod = Grapevine.Shared.HttpMethod.ALL, PathInfo = "/status")]
        public Grapevine.Interfaces.Server.IHttpContext StatusRestCall(Grapevine.Interfaces.Server.IHttpContext context)
        {
            // Answers "Ready" or an HTTP 500 with no text, depending on the stack's readiness
            // flag.
            if (ELOComServerStack.IsReady)
            {
                context.Response.SendResponse("Ready");
            }
            else
            {
                context.Response.SendResponse(Grapevine.Shared.HttpStatusCode.InternalServerError);
            }

            return context;
        }

        [Grapevine.Server.Attributes.RestRoute(HttpMethod = Grapevine.Shared.HttpMethod.ALL, PathInfo = "/shutdown")]
        public Grapevine.Interfaces.Server.IHttpContext ShutdownCall(Grapevine.Interfaces.Server.IHttpContext context)
        {
            if (ELOComServerStack.HasMainForm())
            {
                context.Response.SendResponse("Shutdown");
                // BeginInvoke runs Close on the form's UI thread without waiting, so the
                // "Shutdown" response is not held up by the form closing.
                ELOComServerStack.MainForm.BeginInvoke(new MethodInvoker(ELOComServerStack.MainForm.Close), null);
            }
            else
            {
                context.Response.SendResponse(Grapevine.Shared.HttpStatusCode.InternalServerError);
            }
            
            return context;
        }

        /// <summary>
        /// Two independent updates. A POST body replaces the virtual postbox list, and query
        /// parameters set or clear the selection values.
        /// </summary>
        [Grapevine.Server.Attributes.RestRoute(HttpMethod = Grapevine.Shared.HttpMethod.ALL, PathInfo = "/selection")]
        public Grapevine.Interfaces.Server.IHttpContext SelectionRestCall(Grapevine.Interfaces.Server.IHttpContext context)
        {
            var setObjId = context.Request.QueryString["objectid"];
            var setFltId = context.Request.QueryString["flowid"];
            var setNodeId = context.Request.QueryString["nodeid"];
            var setViewId = context.Request.QueryString["viewid"];
            var setWinHnd = context.Request.QueryString["windowhandle"];
            var setCbPort = context.Request.QueryString["callbackport"];

            if (context.Request.HttpMethod == Grapevine.Shared.HttpMethod.POST && context.Request.HasEntityBody)
            {
                // Clearing first means each POST replaces the whole list. Requests without a POST
                // body clear it too, in the else branch.
                ELOComServerStack.VirtualPostboxEntries.Clear();

                int selCnt = 0;
                using (System.IO.Stream PostData = ((Grapevine.Interfaces.Server.HttpRequest)context.Request).Advanced.InputStream)
                using (var reader = new System.IO.StreamReader(PostData, System.Text.Encoding.UTF8))
                {
                    while (true)
                    {
                        string s = reader.ReadLine();

                        if (s == null)
                            break;
                        else if (!string.IsNullOrEmpty(s))
                        {
                            // Each non-empty line must have at least three pipe-separated fields:
                            // name, file name, selected flag. For example "Invoice|C:\in\a.pdf|1"
                            // adds a selected entry and raises selCnt to 1. Any flag other than
                            // "1" adds the entry unselected.
                            string[] tmpLine = s.Split('|');
                            VirtualPostboxEntry tmpEntry = new VirtualPostboxEntry();
                            tmpEntry.Name = tmpLine[0];
                            tmpEntry.FileName = tmpLine[1];

                            if (tmpLine[2] == "1")
                            {
                                tmpEntry.Selected = true;
                                selCnt++;
                            }
                            
                            ELOComServerStack.VirtualPostboxEntries.Add(tmpEntry);
                        }
                    }

                    if (log.IsInfoEnabled)
                        log.InfoFormat("Applied {0} virtual postbox entries. Selection count := {1} ", ELOComServerStack.VirtualPostboxEntries.Count, selCnt);
                }
            }
            else
            {
                ELOComServerStack.VirtualPostboxEntries.Clear();
                if (log.IsInfoEnabled)
                    log.Info("No postbox lines given. Resetting collection");
            }

            // The clear-all branch runs only when all five of these are absent. callbackport is
            // neither checked nor cleared here.
            if (string.IsNullOrEmpty(setObjId) && 
                string.IsNullOrEmpty(setFltId) && 
                string.IsNullOrEmpty(setNodeId) && 
                string.IsNullOrEmpty(setViewId) &&
                string.IsNullOrEmpty(setWinHnd))
            {
                ELOComServerStack.SelectedObjectId = null;
                ELOComServerStack.SelectedNodeId = null;
                ELOComServerStack.SelectedFlowId = null;
                ELOComServerStack.SelectedViewIndex = null;
                ELOComServerStack.SelectedWindowHandle = IntPtr.Zero;

                if (log.IsInfoEnabled)
                    log.Info("Selection variables have been cleared");

                context.Response.SendResponse("Selection variables have been cleared");
            }
            else
            {
                System.Collections.Generic.List<string> responseMessages = new System.Collections.Generic.List<string>();

                if (!string.IsNullOrEmpty(setObjId))
                {
                    // "-1" clears the value to null. Other text must be an integer, so
                    // objectid=4711 stores 4711, while non-numeric text throws FormatException.
                    // The same rule applies to the parameters below.
                    ELOComServerStack.SelectedObjectId = setObjId == "-1" ? null : (int?)Convert.ToInt32(setObjId);
                    responseMessages.Add("Setting object id to " + setObjId);
                }

                if (!string.IsNullOrEmpty(setFltId))
                {
                    ELOComServerStack.SelectedFlowId = setFltId == "-1" ? null : (int?)Convert.ToInt32(setFltId);
                    responseMessages.Add("Setting flow id to " + setFltId);
                }

                if (!string.IsNullOrEmpty(setNodeId))
                {
                    ELOComServerStack.SelectedNodeId = setNodeId == "-1" ? null : (int?)Convert.ToInt32(setNodeId);
                    responseMessages.Add("Setting node id to " + setNodeId);
                }

                if (!string.IsNullOrEmpty(setViewId))
                {
                    ELOComServerStack.SelectedViewIndex = setViewId == "-1" ? null : (int?)Convert.ToInt32(setViewId);
                    responseMessages.Add("Setting view index to " + setViewId);
                }

                if (!string.IsNullOrEmpty(setWinHnd))
                {
                    // The handle is parsed as a 64-bit integer so it fits handles on 64-bit
                    // processes. "-1" maps to IntPtr.Zero.
                    ELOComServerStack.SelectedWindowHandle = setWinHnd == "-1" ? IntPtr.Zero : new IntPtr(Convert.ToInt64(setWinHnd));
                    responseMessages.Add("Setting window handle to " + setWinHnd);
                }

                if (!string.IsNullOrEmpty(setCbPort))
                {
                    ELOComServerStack.CallbackPort = setCbPort == "-1" ? null : (int?)Convert.ToInt32(setCbPort);
                    responseMessages.Add("Setting callback port to " + setCbPort);
                }

                if (log.IsInfoEnabled)
                {
                    foreach (string rspMsg in responseMessages)
                    {
                        log.Info(rspMsg);
                    }
                }

                // One line per changed value, joined with CRLF.
                context.Response.SendResponse(string.Join("\r\n", responseMessages.ToArray()));
            }

            return context;
        }

        /// <summary>
        /// If the stack is ready and UserInfo is set, fresh user info for the active user name is
        /// fetched from the wrapper and returned as JSON. If UserInfo is null the answer is "{}",
        /// and if the stack is not ready it is HTTP 500.
        /// </summary>
        [Grapevine.Server.Attributes.RestRoute(HttpMethod = Grapevine.Shared.HttpMethod.ALL, PathInfo = "/user")]
        public Grapevine.Interfaces.Server.IHttpContext UserInfoRestCall(Grapevine.Interfaces.Server.IHttpContext context)
        {
            if (ELOComServerStack.IsReady)
            {
                if (ELOComServerStack.UserInfo != null)
                {
                    var responseObject = Program.ELOIXWrapper.GetUserInfo(Program.ELOIXWrapper.ActiveUserName);
                    context.Response.SendResponse(Newtonsoft.Json.JsonConvert.SerializeObject(responseObject));
                }
                else
                {
                    context.Response.SendResponse("{}");
                }
            }
            else
            {
                context.Response.SendResponse(Grapevine.Shared.HttpStatusCode.InternalServerError);
            }

            return context;
        }
    }
}
