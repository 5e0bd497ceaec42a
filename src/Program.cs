using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Configuration;
using ECMCommander.ComServer;
using ECMCommander.Configuration;
using ECMCommander.Forms;
using ECMCommander.Interfaces;
using ECMCommander.Localization;
using log4net;

namespace ECMCommander
{
    /// <summary>
    /// Program start: read switches, load settings and connection profiles,
    /// log in, main window.
    /// </summary>
    /// <remarks>
    /// Switches (with / or -):
    /// /clsid {guid} /progid name  COM server under this id (this is how RegisterCOMServer registers the start)
    /// /embedding                  started by the COM system (COM server, hidden)
    /// /hidden                     hidden (login and main window invisible, only the tray icon)
    /// /multi                      opens the login dialog in multi-login mode
    /// /scanclient [file]          scan client mode with the filing targets of the file
    /// /scriptindirect             starts scripts through the external script host
    /// </remarks>
    public static class Program
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>The switches of the command line (an absolute path under Mono also starts with "/").</summary>
        private static readonly string[] m_switches = { "clsid", "progid", "embedding", "hidden", "multi", "scriptindirect", "scanclient" };

        /// <summary>The connection to the index server; set by the login.</summary>
        public static IELOIXWrapper ELOIXWrapper { get; set; }

        public static ConnectionProfileManager ProfileManager { get; set; }

        /// <summary>The open profiles of the multi-login; null for a single login.</summary>
        public static OpenConnectionRegistry ConnectionRegistry { get; set; }

        /// <summary>The login profile (with multi-login the first connected one).</summary>
        public static ConnectionProfile ConnectionProfile { get; set; }

        public static ECMCommanderConfig Config { get; set; }

        public static ImageList TreeViewImages
        {
            get { return AppEngine.TreeViewImages; }
        }

        public static bool HiddenMode { get; private set; }

        public static bool ScanClientMode { get; private set; }

        public static ScanClientConfig ScanClientConfig { get; private set; }

        /// <summary>The login dialog opens in multi-login mode.</summary>
        public static bool MultiMode { get; set; }

        public static bool ScriptIndirectMode { get; private set; }

        public static string SkinName { get; private set; }

        /// <summary>Folder of the postbox (%APPDATA%\ECMCommander\Postbox).</summary>
        public static string PostboxPath
        {
            get { return ensureDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ECMCommander", "Postbox")); }
        }

        /// <summary>Temporary folder of the program.</summary>
        public static string TempPath
        {
            get { return ensureDirectory(Path.Combine(Path.GetTempPath(), "ECMCommander")); }
        }

        private static string ensureDirectory(string dir)
        {
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Version for title and login: the product version of the program, else the assembly version.
        /// </summary>
        public static string GetDisplayVersion()
        {
            Assembly assembly = typeof(Program).Assembly;
            AssemblyInformationalVersionAttribute info = assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>();
            return info != null && !string.IsNullOrEmpty(info.InformationalVersion) ? info.InformationalVersion : assembly.GetName().Version.ToString();
        }

        /// <summary>
        /// A new file name in the cache folder that does not exist yet (without extension; the download
        /// appends it).
        /// </summary>
        public static string GenerateCacheFileName()
        {
            return Path.Combine(ensureDirectory(Path.Combine(TempPath, "Cache")), Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// Rebuilds the script cache of the connection (the scripts of the repository).
        /// </summary>
        public static void AttachIXWrapperScriptMods(ELOIXWrapper wrapper)
        {
            wrapper.ScriptManager.RefreshScripts();
        }

        [STAThread]
        public static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            string clsId = null;
            string progId = null;
            bool embedding = false;
            string scanClientFile = null;
            for (int i = 0; i < args.Length; i++)
            {
                string next = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i].TrimStart('/', '-').ToLowerInvariant())
                {
                    case "clsid": clsId = next; i++; break;
                    case "progid": progId = next; i++; break;
                    case "embedding": embedding = true; HiddenMode = true; break;
                    case "hidden": HiddenMode = true; break;
                    case "multi": MultiMode = true; break;
                    case "scriptindirect": ScriptIndirectMode = true; break;
                    case "scanclient":
                        ScanClientMode = true;
                        if (next != null && !((next.StartsWith("/") || next.StartsWith("-")) && m_switches.Contains(next.TrimStart('/', '-').ToLowerInvariant())))
                        {
                            scanClientFile = next;
                            i++;
                        }
                        break;
                }
            }

            Config = ECMCommanderConfig.Load();
            ProfileManager = ConnectionProfileManager.Load();
            SkinName = Config.SkinName;
            MultiMode |= Config.MultiMode;
            if (ScanClientMode)
                ScanClientConfig = ScanClientConfig.Load(scanClientFile);
            ClientPluginManager.LoadPlugins(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Plugins"));

            // As a COM server, register the class with the COM system (only present on Windows).
            if ((embedding || !string.IsNullOrEmpty(clsId)) && Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                try
                {
                    log.Info("COM-Server " + (clsId ?? typeof(ELOComServer).GUID.ToString("B")) + " " + (progId ?? string.Empty));
                    ComAPI.InitComSecurity(clsId ?? string.Empty);
                }
                catch (Exception ex)
                {
                    log.Error("COM-Server konnte nicht angemeldet werden: ", ex);
                }
            }

            try
            {
                if (!Login())
                    return;

                ELOComServerStack.IsReady = ELOIXWrapper != null;
                ELOComServerREST restServer = StartRestServer();

                // ---- Main window -------------------------------------------------------------
                FormCommander frm = new FormCommander(Program.ELOIXWrapper);
                Application.Run(frm);
                Config.MainWindowState = frm.WindowState;
                if (frm.WindowState == FormWindowState.Normal)
                    Config.MainWindowSize = frm.Size;
                // ------------------------------------------------------------------------------

                if (restServer != null)
                    restServer.Dispose();
            }
            finally
            {
                ComAPI.RevokeClassObject();
                Config.Save();
                ProfileManager.Save();
            }
        }

        /// <summary>
        /// Shows the login dialog and takes over its result: for a single login profile,
        /// user and (if wanted) password, for multi-login the selected profiles.
        /// </summary>
        /// <returns>false if the dialog was cancelled.</returns>
        public static bool Login()
        {
            using (FormLogin dlg = new FormLogin())
            {
                if (dlg.ShowDialog() != DialogResult.OK)
                    return false;

                Config.Language = dlg.SelectedLanguage;
                Config.MultiMode = dlg.MultiMode;
                MultiMode = dlg.MultiMode;
                if (dlg.MultiMode)
                    return LoginMulti(dlg);

                object selection = dlg.IndexServerURL;
                ConnectionProfile profile = selection as ConnectionProfile;
                string url = profile != null ? profile.IndexServerURL
                    : selection is ELOIXProfile ? ((ELOIXProfile)selection).GetConfig().IndexServerURL
                    : Convert.ToString(selection);
                if (profile == null)
                    profile = ProfileManager.Profiles.LookupConnectionProfile(url);
                // An address entered freely is remembered as a profile.
                if (profile == null && !string.IsNullOrWhiteSpace(url))
                {
                    profile = new ConnectionProfile { ProfileName = url, IndexServerURL = url, Type = "ELO" };
                    ProfileManager.Profiles.Add(profile);
                }

                if (profile != null && OpenConnectionRegistry.IsEloProfile(profile))
                {
                    profile.UserName = dlg.ELOUserName;
                    profile.PasswordDecrypted = dlg.RememberPassword
                        ? (string.IsNullOrEmpty(dlg.ELOPasswordCached) ? dlg.ELOPassword : dlg.ELOPasswordCached)
                        : string.Empty;
                }
                ProfileManager.LastServerURL = url;
                ConnectionProfile = profile;
                ProfileManager.Save();
                Config.Save();
                return true;
            }
        }

        private static bool LoginMulti(FormLogin dlg)
        {
            // The selection is remembered with the keys of the login dialog (ELOIXProfile: URL).
            List<ConnectionProfile> profiles = new List<ConnectionProfile>();
            List<string> selectedKeys = new List<string>();
            foreach (object item in dlg.CheckedProfiles)
            {
                ConnectionProfile profile = item as ConnectionProfile;
                if (profile != null)
                    selectedKeys.Add(OpenConnectionRegistry.GetProfileKey(profile));
                else if (item is ELOIXProfile)
                {
                    ELOIXProfile p = (ELOIXProfile)item;
                    string url = p.GetConfig().IndexServerURL;
                    selectedKeys.Add(url);
                    profile = ProfileManager.Profiles.LookupConnectionProfile(url) ?? new ConnectionProfile { ProfileName = p.BaseName, IndexServerURL = url, Type = "ELO" };
                }
                if (profile != null && !profiles.Contains(profile))
                    profiles.Add(profile);
            }

            CommanderUiSettings settings = CommanderUiSettings.Load();
            settings.MultiProfileSelectedKeys = selectedKeys;
            settings.Save();

            ConnectionRegistry = new OpenConnectionRegistry(profiles, dlg.MultiRememberCredentials);
            // The first ELO profile that can log in becomes active; without an ELO profile the first one.
            foreach (ConnectionProfile profile in profiles.Where(OpenConnectionRegistry.IsEloProfile))
            {
                if (ConnectionRegistry.Connect(profile, true, null) != null)
                {
                    ConnectionProfile = profile;
                    break;
                }
            }
            if (ConnectionProfile == null && profiles.Count > 0)
            {
                ConnectionProfile = profiles[0];
                ConnectionRegistry.Connect(ConnectionProfile, false, null);
            }
            ProfileManager.Save();
            Config.Save();
            return true;
        }

        /// <summary>
        /// Starts the REST interface on 127.0.0.1 and writes its address to
        /// %TEMP%\ECMCommander\ECMCommander.port.
        /// </summary>
        private static ELOComServerREST StartRestServer()
        {
            try
            {
                ELOComServerREST server = new ELOComServerREST(Config.RestPort.ToString());
                server.LockPortFile(Path.Combine(TempPath, "ECMCommander.port"));
                return server;
            }
            catch (Exception ex)
            {
                log.Error("REST-Schnittstelle nicht gestartet: ", ex);
                return null;
            }
        }
    }
}
