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
    /// The profiles opened in the multiple login, their connections and the
    /// active profile.
    /// </summary>
    public class OpenConnectionRegistry
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private readonly List<ConnectionProfile> m_profiles;
        private readonly Dictionary<string, IELOIXWrapper> m_connections = new Dictionary<string, IELOIXWrapper>(StringComparer.OrdinalIgnoreCase);
        private readonly bool m_rememberCredentials;
        private ConnectionProfile m_activeProfile = null;

        /// <param name="rememberCredentials">Remember users/passwords entered in the login dialog in the profile.</param>
        public OpenConnectionRegistry(IEnumerable<ConnectionProfile> profiles, bool rememberCredentials)
        {
            m_profiles = profiles.Where(p => p != null).ToList();
            m_rememberCredentials = rememberCredentials;
        }

        /// <summary>The active profile has changed.</summary>
        public event EventHandler ActiveProfileChanged;

        public IEnumerable<ConnectionProfile> Profiles
        {
            get { return m_profiles; }
        }

        /// <summary>The profile connected last; null before the first connection.</summary>
        public ConnectionProfile ActiveProfile
        {
            get { return m_activeProfile; }
        }

        /// <summary>
        /// Same keys for the same type, server and user, across program starts.
        /// </summary>
        public static string GetProfileKey(ConnectionProfile profile)
        {
            if (profile == null)
                return string.Empty;
            string type = string.IsNullOrWhiteSpace(profile.Type) ? "ELO" : profile.Type;
            return (type + "|" + (profile.IndexServerURL ?? string.Empty).TrimEnd('/') + "|" + (profile.UserName ?? string.Empty)).ToLowerInvariant();
        }

        /// <summary>Display name of a profile: its name, else the server URL.</summary>
        public static string GetDisplayName(ConnectionProfile profile)
        {
            if (profile == null)
                return string.Empty;
            return string.IsNullOrWhiteSpace(profile.ProfileName) ? profile.IndexServerURL ?? string.Empty : profile.ProfileName;
        }

        /// <summary>A profile without a type counts as ELO (older profiles).</summary>
        public static bool IsEloProfile(ConnectionProfile profile)
        {
            return profile == null
                || string.IsNullOrWhiteSpace(profile.Type)
                || string.Equals(profile.Type, "ELO", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The open profile with this display name; null when none matches.</summary>
        public ConnectionProfile FindProfile(string displayName)
        {
            return m_profiles.FirstOrDefault(p => string.Equals(GetDisplayName(p), displayName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Connects the profile (an existing connection is reused) and makes it the
        /// active profile. ELO profiles log in with the saved credentials, else, when
        /// withLogin is set, through the login dialog. Returns the Index Server connection; null
        /// for other profile types or when the login fails (the active profile then stays).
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
                // The script interface works with the active connection.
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
        /// Shows the login dialog (single login) with the profile preset.
        /// </summary>
        private IELOIXWrapper LoginWithDialog(ConnectionProfile profile, IWin32Window owner)
        {
            IELOIXWrapper before = Program.ELOIXWrapper;
            bool multiMode = Program.MultiMode;
            // The dialog opens in single login, even when the program is logged in multiple times.
            Program.MultiMode = false;
            try
            {
                using (FormLogin dlg = new FormLogin())
                {
                    bool stored = Program.ProfileManager != null && Program.ProfileManager.Profiles.Contains(profile);
                    dlg.IndexServerURL = stored ? (object)profile : profile.IndexServerURL;
                    if (!string.IsNullOrEmpty(profile.UserName))
                        dlg.ELOUserName = profile.UserName;
                    // FormLogin sets Program.ELOIXWrapper only after a successful login.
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
