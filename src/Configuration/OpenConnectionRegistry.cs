using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Configuration;
using ECMCommander.Forms;
using ECMCommander.Localization;
using log4net;

namespace ECMCommander.Configuration
{
    /// <summary>
    /// Die Profile, die in der Mehrfachanmeldung geoeffnet sind, ihre Verbindungen und das
    /// aktive Profil.
    /// </summary>
    public class OpenConnectionRegistry
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private readonly List<ConnectionProfile> m_profiles;
        private readonly Dictionary<string, IELOIXWrapper> m_connections = new Dictionary<string, IELOIXWrapper>(StringComparer.OrdinalIgnoreCase);
        private readonly bool m_rememberCredentials;
        private ConnectionProfile m_activeProfile = null;

        /// <param name="rememberCredentials">Im Anmeldedialog eingegebene Benutzer/Passwoerter im Profil merken.</param>
        public OpenConnectionRegistry(IEnumerable<ConnectionProfile> profiles, bool rememberCredentials)
        {
            m_profiles = profiles.Where(p => p != null).ToList();
            m_rememberCredentials = rememberCredentials;
        }

        /// <summary>Das aktive Profil hat gewechselt.</summary>
        public event EventHandler ActiveProfileChanged;

        public IEnumerable<ConnectionProfile> Profiles
        {
            get { return m_profiles; }
        }

        /// <summary>Das Profil, mit dem zuletzt verbunden wurde; null vor der ersten Verbindung.</summary>
        public ConnectionProfile ActiveProfile
        {
            get { return m_activeProfile; }
        }

        /// <summary>
        /// Gleiche Schluessel fuer gleichen Typ, Server und Benutzer, ueber Programmstarts hinweg.
        /// </summary>
        public static string GetProfileKey(ConnectionProfile profile)
        {
            if (profile == null)
                return string.Empty;
            string type = string.IsNullOrWhiteSpace(profile.Type) ? "ELO" : profile.Type;
            return (type + "|" + (profile.IndexServerURL ?? string.Empty).TrimEnd('/') + "|" + (profile.UserName ?? string.Empty)).ToLowerInvariant();
        }

        /// <summary>Anzeigename eines Profils: sein Name, sonst die Server-URL.</summary>
        public static string GetDisplayName(ConnectionProfile profile)
        {
            if (profile == null)
                return string.Empty;
            return string.IsNullOrWhiteSpace(profile.ProfileName) ? profile.IndexServerURL ?? string.Empty : profile.ProfileName;
        }

        /// <summary>Ein Profil ohne Typ gilt als ELO (aeltere Profile).</summary>
        public static bool IsEloProfile(ConnectionProfile profile)
        {
            return profile == null
                || string.IsNullOrWhiteSpace(profile.Type)
                || string.Equals(profile.Type, "ELO", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Das offene Profil mit diesem Anzeigenamen; null, wenn keines passt.</summary>
        public ConnectionProfile FindProfile(string displayName)
        {
            return m_profiles.FirstOrDefault(p => string.Equals(GetDisplayName(p), displayName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Verbindet das Profil (eine bestehende Verbindung wird wiederverwendet) und macht es zum
        /// aktiven Profil. ELO-Profile melden sich mit den gespeicherten Zugangsdaten an, sonst, wenn
        /// withLogin gesetzt ist, ueber den Anmeldedialog. Liefert die Indexserver-Verbindung; null
        /// bei anderen Profiltypen oder wenn die Anmeldung scheitert (das aktive Profil bleibt dann).
        /// </summary>
        public IELOIXWrapper Connect(ConnectionProfile profile, bool withLogin, IWin32Window owner)
        {
            if (profile == null)
                return null;

            IELOIXWrapper wrapper = null;
            if (IsEloProfile(profile))
            {
                string key = GetProfileKey(profile);
                if (!m_connections.TryGetValue(key, out wrapper))
                {
                    wrapper = LoginWithStoredCredentials(profile);
                    if (wrapper == null && withLogin)
                        wrapper = LoginWithDialog(profile, owner);
                    if (wrapper == null)
                        return null;
                    m_connections[key] = wrapper;
                }
                // Die Skript-Schnittstelle arbeitet mit der aktiven Verbindung.
                Program.ELOIXWrapper = wrapper;
            }

            if (!ReferenceEquals(m_activeProfile, profile))
            {
                m_activeProfile = profile;
                if (ActiveProfileChanged != null)
                    ActiveProfileChanged(this, EventArgs.Empty);
            }
            return wrapper;
        }

        private static IELOIXWrapper LoginWithStoredCredentials(ConnectionProfile profile)
        {
            if (string.IsNullOrEmpty(profile.UserName) || (string.IsNullOrEmpty(profile.Password) && string.IsNullOrEmpty(profile.Token)))
                return null;
            try
            {
                ELOIXConfig config = new ELOIXConfig();
                config.IndexServerURL = profile.IndexServerURL;
                config.UserName = profile.UserName;
                config.Password = profile.PasswordDecrypted;
                if (!string.IsNullOrEmpty(profile.Token))
                    config.TicketNumber = profile.Token;
                config.Language = Translator.CurrentLanguage;
                config.ApplicationID = "ECMCommander " + Program.GetDisplayVersion();
                config.ApplicationVersion = Program.GetDisplayVersion();
                ELOIXWrapper wrapper = new ELOIXWrapper(config);
                wrapper.Login();
                return wrapper;
            }
            catch (Exception ex)
            {
                log.Warn("Anmeldung mit gespeicherten Zugangsdaten fehlgeschlagen: " + GetDisplayName(profile), ex);
                return null;
            }
        }

        /// <summary>
        /// Zeigt den Anmeldedialog (Einzelanmeldung) mit dem Profil vorbelegt.
        /// </summary>
        private IELOIXWrapper LoginWithDialog(ConnectionProfile profile, IWin32Window owner)
        {
            IELOIXWrapper before = Program.ELOIXWrapper;
            bool multiMode = Program.MultiMode;
            // Der Dialog oeffnet in der Einzelanmeldung, auch wenn das Programm mehrfach angemeldet ist.
            Program.MultiMode = false;
            try
            {
                using (FormLogin dlg = new FormLogin())
                {
                    bool stored = Program.ProfileManager != null && Program.ProfileManager.Profiles.Contains(profile);
                    dlg.IndexServerURL = stored ? (object)profile : profile.IndexServerURL;
                    if (!string.IsNullOrEmpty(profile.UserName))
                        dlg.ELOUserName = profile.UserName;
                    // FormLogin setzt Program.ELOIXWrapper erst nach erfolgreicher Anmeldung.
                    if (dlg.ShowDialog(owner) != DialogResult.OK || Program.ELOIXWrapper == null || ReferenceEquals(Program.ELOIXWrapper, before))
                        return null;

                    if (m_rememberCredentials)
                    {
                        profile.UserName = dlg.ELOUserName;
                        profile.PasswordDecrypted = string.IsNullOrEmpty(dlg.ELOPasswordCached) ? dlg.ELOPassword : dlg.ELOPasswordCached;
                    }
                    return Program.ELOIXWrapper;
                }
            }
            finally
            {
                Program.MultiMode = multiMode;
            }
        }
    }
}
