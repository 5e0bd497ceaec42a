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
    /// Start des Programms: Schalter lesen, Einstellungen und Verbindungsprofile laden,
    /// anmelden, Hauptfenster.
    /// </summary>
    /// <remarks>
    /// Schalter (mit / oder -):
    /// /clsid {guid} /progid name  COM-Server unter dieser Kennung (so traegt RegisterCOMServer den Start ein)
    /// /embedding                  vom COM-System gestartet (COM-Server, verborgen)
    /// /hidden                     verborgen (Anmeldung und Hauptfenster unsichtbar, nur Tray-Symbol)
    /// /multi                      Anmeldedialog in der Mehrfachanmeldung oeffnen
    /// /scanclient [datei]         Scan-Client-Modus mit den Ablagezielen der Datei
    /// /scriptindirect             Skripte ueber den externen Skript-Host starten
    /// </remarks>
    public static class Program
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>The switches of the command line (an absolute path under Mono also starts with "/").</summary>
        private static readonly string[] m_switches = { "clsid", "progid", "embedding", "hidden", "multi", "scriptindirect", "scanclient" };

        /// <summary>Die Verbindung zum Indexserver; gesetzt von der Anmeldung.</summary>
        public static IELOIXWrapper ELOIXWrapper { get; set; }

        public static ConnectionProfileManager ProfileManager { get; set; }

        /// <summary>Die offenen Profile der Mehrfachanmeldung; null bei Einzelanmeldung.</summary>
        public static OpenConnectionRegistry ConnectionRegistry { get; set; }

        /// <summary>Das Profil der Anmeldung (bei Mehrfachanmeldung das erste verbundene).</summary>
        public static ConnectionProfile ConnectionProfile { get; set; }

        public static ECMCommanderConfig Config { get; set; }

        public static ImageList TreeViewImages
        {
            get { return AppEngine.TreeViewImages; }
        }

        public static bool HiddenMode { get; private set; }

        public static bool ScanClientMode { get; private set; }

        public static ScanClientConfig ScanClientConfig { get; private set; }

        /// <summary>Der Anmeldedialog oeffnet in der Mehrfachanmeldung.</summary>
        public static bool MultiMode { get; set; }

        public static bool ScriptIndirectMode { get; private set; }

        public static string SkinName { get; private set; }

        /// <summary>Ordner der Postbox (%APPDATA%\ECMCommander\Postbox).</summary>
        public static string PostboxPath
        {
            get { return ensureDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ECMCommander", "Postbox")); }
        }

        /// <summary>Temporaerer Ordner des Programms.</summary>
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
        /// Version fuer Titel und Anmeldung: die Produktversion des Programms, sonst die Assembly-Version.
        /// </summary>
        public static string GetDisplayVersion()
        {
            Assembly assembly = typeof(Program).Assembly;
            AssemblyInformationalVersionAttribute info = assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>();
            return info != null && !string.IsNullOrEmpty(info.InformationalVersion) ? info.InformationalVersion : assembly.GetName().Version.ToString();
        }

        /// <summary>
        /// Ein neuer, noch nicht vorhandener Dateiname im Cache-Ordner (ohne Endung; der Download
        /// haengt sie an).
        /// </summary>
        public static string GenerateCacheFileName()
        {
            return Path.Combine(ensureDirectory(Path.Combine(TempPath, "Cache")), Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// Baut den Skript-Cache der Verbindung neu auf (die Skripte des Repositorys).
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

            // Als COM-Server die Klasse beim COM-System anmelden (nur unter Windows vorhanden).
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

                // ---- Hauptfenster ------------------------------------------------------------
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
        /// Zeigt den Anmeldedialog und uebernimmt sein Ergebnis: bei Einzelanmeldung Profil,
        /// Benutzer und (falls gewuenscht) Passwort, bei Mehrfachanmeldung die gewaehlten Profile.
        /// </summary>
        /// <returns>false, wenn der Dialog abgebrochen wurde.</returns>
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
                // Eine frei eingegebene Adresse wird als Profil gemerkt.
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
            // Die Auswahl wird mit den Schluesseln des Anmeldedialogs gemerkt (ELOIXProfile: URL).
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
            // Das erste ELO-Profil, das sich anmelden laesst, wird aktiv; ohne ELO-Profil das erste.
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
        /// Startet die REST-Schnittstelle auf 127.0.0.1 und schreibt ihre Adresse in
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
