/*
 * Implements the login dialog that picks a connection target, fills credentials from stored
 * profiles and signs in to an index server without blocking the UI. The constructor merges
 * Java-client profiles into the shared profile list, fills the profile combo and the multi-profile
 * checklist, then applies the last used server and its stored user, password and licensee name.
 * Changing the combo value re-arms a one-shot timer that checks the server version and can trigger
 * an automatic login. OK either closes the dialog directly (multi mode or non-ELO profiles) or
 * calls DoLogin, which caches the password and arms a timer that starts a worker thread. The
 * worker builds an IELOIXConfig, logs in, publishes the wrapper to Program and talks back to the
 * form through a ThreadSafePropertySetter and members looked up by name.
 */
#region using

using ECMCommander.Controls;
using ECMCommander.Localization;
using log4net;
using Belveza.Runtime;
using Belveza.Runtime.Wrappers.ELO;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Configuration;
using Belveza.ECM.PaperlessNGX;
using Belveza.Forms;
using DevExpress.XtraEditors;
using System;
using System.Collections.Generic;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Diagnostics;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Configuration;
using ECMCommander.Configuration;

#endregion

namespace ECMCommander.Forms
{
	public class FormLogin : XtraForm
	{
        /// <summary>
        /// Source of the ELOIXProfile items that LoadLoginProfiles puts at the top of the combo,
        /// ahead of the ConnectionProfile items.
        /// </summary>
        private Belveza.Runtime.Wrappers.ELOIndexServerBS.Configuration.ELOIXProfileManager m_profileManager;

        /// <summary>
        /// Set while InitializeLanguageSelection fills and preselects cmbLanguage, so
        /// cmbLanguage_SelectedIndexChanged neither writes the config nor retranslates the form
        /// during setup.
        /// </summary>
        private bool m_suppressLanguageEvent = false;
        /// <summary>
        /// Language code sent with the login; the worker thread reads it directly, and
        /// LanguageToCountry derives the country from it.
        /// </summary>
        private string m_selectedLanguage = "de";

        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Only set between OnShown and OnClosed, so CurrentInstance is null before the dialog
        /// first appears and after it closes.
        /// </summary>
        private static FormLogin m_formLogin = null;

        #region OnShown / OnClosed Ovrride

        /// <summary>
        /// Publishes this form as CurrentInstance once it is on screen.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            m_formLogin = this;
        }

        /// <summary>
        /// Clears CurrentInstance once the form has closed.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            m_formLogin = null;
        }

        /// <summary>
        /// Startet beim Sichtbarwerden den Timer fuer die Fokussierung.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // tmrEnableControl ticks after 10 ms and disables itself, so each visibility change
            // leads to one focus attempt.
            tmrEnableControl.Enabled = true;
        }

        #endregion

        #region Static properties

        /// <summary>
        /// Liefert die aktuell sichtbare Login-Instanz fuer modale Folgedialoge.
        /// </summary>
        public static FormLogin CurrentInstance
        {
            // Returns null unless a login dialog is currently shown.
            get
            {
                return m_formLogin;
            }
        }
		#endregion

        #region Public Members

		/// <summary>
		/// Real stored password behind the eight-asterisk placeholder in txtPassword;
		/// txtPassword_TextChanged empties it as soon as the field holds anything else.
		/// </summary>
		private string m_eloPasswordCached = string.Empty;
        /// <summary>
        /// Used by the worker thread to read controls and call Status, ShowFail and CloseOK on the
        /// form.
        /// </summary>
        private ThreadSafePropertySetter m_setter = null;
        /// <summary>
        /// Passed to config.UseSSO at login; only the UseSSO setter changes it.
        /// </summary>
        private bool m_useSSO = false;
        /// <summary>
        /// Default run-as user; overridden when the user name is typed as "name/runas".
        /// </summary>
        private string m_runAsUserName = null;

        /// <summary>
        /// Signalled and cleared at the end of each login attempt; DoLogin replaces it with its
        /// argument, which may be null.
        /// </summary>
        private System.Threading.AutoResetEvent m_loginFinishedEvent = new AutoResetEvent(false);
        #endregion

        #region CTor
		public FormLogin()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            // Overwrites the "{0}" placeholder title set in InitializeComponent.
            this.Text = "ECMCommander " + Program.GetDisplayVersion();
            m_profileManager = new Belveza.Runtime.Wrappers.ELOIndexServerBS.Configuration.ELOIXProfileManager();
            LoadLoginProfiles();
            // Subscribed only after LoadLoginProfiles so that filling the combo does not apply
            // profile defaults yet.
            this.cmbIndexServerURL.TextChanged += new EventHandler(cmbIndexServerURL_TextChanged);

            // Must exist before any login starts, because loginThreadCallback and
            // tmrFindVersion_Tick use it.
            m_setter = new ThreadSafePropertySetter(this);

            notifyIcon1.Icon = this.Icon;
            notifyIcon1.Visible = true;

            // With zero opacity the dialog stays invisible but still runs its timers, so version
            // check and AutoLogin can proceed unseen.
            if (Program.HiddenMode)
            {
                this.Opacity = 0;
            }

            // Sprachauswahl initialisieren und Oberfläche übersetzen
            InitializeLanguageSelection();
            InitializeDemoBanner();
            Translator.Translate(this);
            // Runs after LoadLoginProfiles because it searches the combo items for the last server
            // URL.
            ApplyLastLoginDefaults();

            // Multi-Profil-Modus initialisieren
            PopulateMultiProfileList();
            // Setting the two checks raises radioProfileMode_CheckedChanged, which shows the
            // matching single or multi panel; PopulateMultiProfileList runs first because it
            // copies the combo items.
            radioSingleProfile.Checked = !Program.MultiMode;
            radioMultiProfile.Checked = Program.MultiMode;

            // Starts the OK button in line with whatever the combo holds after the defaults were
            // applied.
            updateOkButtonState();
		}

        /// <summary>
        /// Rebuilds the combo from both profile sources while keeping the current choice:
        /// ELOIXProfile items first, then ConnectionProfile items from Program.ProfileManager.
        /// </summary>
        private void LoadLoginProfiles()
        {
            // Captured before the items are cleared so the previous selection or typed URL can be
            // restored afterwards.
            object selectedProfile = cmbIndexServerURL.EditValue;
            string selectedText = this.cmbIndexServerURL.Text;
            // Runs before the list is rebuilt so that imported Java-client profiles appear in the
            // same pass.
            ImportJavaClientProfiles();
            this.cmbIndexServerURL.Properties.Items.Clear();
            this.cmbIndexServerURL.Properties.Items.AddRange(m_profileManager.GetProfiles());
            if (Program.ProfileManager != null && Program.ProfileManager.Profiles != null)
            {
                foreach (ConnectionProfile profile in Program.ProfileManager.Profiles)
                    this.cmbIndexServerURL.Properties.Items.Add(profile);
            }
            // A selected object wins over typed text; typed text is only restored when nothing was
            // selected.
            if (selectedProfile != null)
                cmbIndexServerURL.EditValue = selectedProfile;
            else if (!string.IsNullOrEmpty(selectedText))
                this.cmbIndexServerURL.Text = selectedText;
        }

        /// <summary>
        /// Merges Java-client profiles into Program.ProfileManager.Profiles keyed by index server
        /// URL; it does not save, so the merge lives in memory unless saved later, as the Ctrl+P
        /// path does.
        /// </summary>
        private void ImportJavaClientProfiles()
        {
            if (Program.ProfileManager == null || Program.ProfileManager.Profiles == null)
                return;

            try
            {
                foreach (Belveza.Management.ELO.JavaClientProfile javaProfile in Belveza.Management.ELO.JavaClientProfile.GetProfiles())
                {
                    // Entries without a URL cannot be matched or connected, so they are skipped.
                    if (javaProfile == null || string.IsNullOrWhiteSpace(javaProfile.IndexServerURL))
                    {
                        continue;
                    }

                    // An existing profile keeps its name and MFA URL when set; only blank fields
                    // are filled, while Type is always forced to "ELO".
                    ConnectionProfile existingProfile = Program.ProfileManager.Profiles.LookupConnectionProfile(javaProfile.IndexServerURL);
                    if (existingProfile != null)
                    {
                        // Marks the matched profile so IsEloProfile treats it as a login target.
                        existingProfile.Type = "ELO";
                        if (string.IsNullOrWhiteSpace(existingProfile.ProfileName))
                            existingProfile.ProfileName = javaProfile.Name;
                        if (string.IsNullOrWhiteSpace(existingProfile.MFAUrl))
                            existingProfile.MFAUrl = javaProfile.GetOAuthLoginUrl("ELOauth", "native");
                    }
                    else
                        Program.ProfileManager.Profiles.Add(new ConnectionProfile
                        {
                            ProfileName = string.IsNullOrWhiteSpace(javaProfile.Name) ? javaProfile.IndexServerURL : javaProfile.Name,
                            IndexServerURL = javaProfile.IndexServerURL,
                            Type = "ELO",
                            MFAUrl = javaProfile.GetOAuthLoginUrl("ELOauth", "native")
                        });
                }
            }
            catch { }
        }

        /// <summary>
        /// Wendet das gemerkte Verbindungsprofil beim Oeffnen der Loginmaske an.
        /// </summary>
        private void ApplyLastLoginDefaults()
        {
            try
            {
                // No profile store means nothing to preselect; the dialog starts empty.
                if (Program.ProfileManager == null)
                    return;

                string serverUrl = Program.ProfileManager.LastServerURL;
                if (!string.IsNullOrEmpty(serverUrl))
                {
                    // Matches combo items by URL ignoring case; the first matching item becomes
                    // the selection, whether it is an ELOIXProfile or a ConnectionProfile.
                    foreach (object item in this.cmbIndexServerURL.Properties.Items)
                    {
                        string itemUrl = GetProfileIndexServerUrl(item);
                        if (string.Equals(itemUrl, serverUrl, StringComparison.OrdinalIgnoreCase))
                        {
                            this.cmbIndexServerURL.EditValue = item;
                            break;
                        }
                    }
                }

                // The stored credentials come from the ConnectionProfile with that URL, even when
                // the matched combo item was an ELOIXProfile.
                var profile = string.IsNullOrEmpty(serverUrl) ? null : Program.ProfileManager.Profiles.LookupConnectionProfile(serverUrl);
                if (profile != null)
                    ApplyConnectionProfileDefaults(profile);
            }
            catch { }
        }

        /// <summary>
        /// Uebernimmt Benutzer/Passwort und Labels eines Profils in die Eingabefelder.
        /// </summary>
        private void ApplyConnectionProfileDefaults(ConnectionProfile profile)
        {
            // Fills user, password, remember flag and licensee label from a profile; called at
            // startup and whenever the combo text resolves to a ConnectionProfile.
            if (profile == null)
                return;

            if (!string.IsNullOrEmpty(profile.UserName))
                this.ELOUserName = profile.UserName;

            // True when the user typed a real password: the field is non-empty, not the
            // placeholder, and no cached password stands behind it. Example: typed "secret" with
            // an empty cache keeps "secret" in the field and unticks remember instead of loading
            // the profile password.
            bool populatedFromCacheOnly = !string.IsNullOrEmpty(txtPassword.Text)
                && txtPassword.Text != new string('*', 8)
                && string.IsNullOrEmpty(m_eloPasswordCached);
            if (populatedFromCacheOnly)
            {
                RememberPassword = false;
            }
            else if (!string.IsNullOrEmpty(profile.Password))
            {
                // Goes through ELOPasswordCached so the field shows only the placeholder while the
                // decrypted value stays in m_eloPasswordCached.
                this.ELOPasswordCached = profile.PasswordDecrypted;
                RememberPassword = true;
            }
            else
            {
                // Kein gespeichertes Passwort im Profil: sicherstellen, dass
                // ein vorher eingetragenes Passwort nicht uebernommen wird.
                ELOPasswordCached = string.Empty;
                RememberPassword = false;
            }

            // Always overwritten, so switching to a profile without a licensee name clears the
            // label.
            LicenseeName = profile.LicenseeName;
        }

        #endregion

        #region Language Selection

        /// <summary>
        /// Befüllt die Sprachauswahl und übernimmt die gemerkte Sprache.
        /// </summary>
        private void InitializeLanguageSelection()
        {
            // Suppression must stay on until SelectedIndex is set at the end, otherwise the
            // preselection would be handled as a user change.
            m_suppressLanguageEvent = true;

            this.cmbLanguage.Properties.Items.Clear();
            foreach (string code in Translator.SupportedLanguages)
                this.cmbLanguage.Properties.Items.Add(Translator.GetDisplayName(code));

            // Gemerkte Sprache (Config) fallweise anwenden, sonst Default "de".
            string savedLanguage = "de";
            try
            {
                if (Program.Config != null && !string.IsNullOrEmpty(Program.Config.Language))
                    savedLanguage = Program.Config.Language;
            }
            catch { }

            // A saved code missing from SupportedLanguages gives -1 and falls back to index 0, the
            // first supported language, rather than to "de".
            int selectedIndex = Array.IndexOf(Translator.SupportedLanguages, savedLanguage);
            if (selectedIndex < 0) selectedIndex = 0;
            m_selectedLanguage = Translator.SupportedLanguages[selectedIndex];
            Translator.CurrentLanguage = m_selectedLanguage;
            this.cmbLanguage.SelectedIndex = selectedIndex;

            // From here on, changes in cmbLanguage come from the user.
            m_suppressLanguageEvent = false;
        }

        /// <summary>
        /// Zeigt am Login einen deutlichen Demo-Hinweis, wenn ohne Lizenz
        /// gestartet wird.
        /// </summary>
        private void InitializeDemoBanner()
        {
            // The banner text is fixed English and is not part of the translated UI.
            if (ECMCommander.Localization.LicenseManager.IsDemo())
            {
                this.lblDemoVersion.Text = "This is a training / demo version of ECMCommander. Get your supported license and source code through support contract of ECMCommander by contacting sales@vendor.example.";
                this.lblDemoVersion.Visible = true;
            }
            else
            {
                this.lblDemoVersion.Visible = false;
            }
        }

        /// <summary>
        /// Sprache wird sofort übernommen und die Oberfläche live umgebaut.
        /// </summary>
        private void cmbLanguage_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Ignores the changes InitializeLanguageSelection makes while filling the list.
            if (m_suppressLanguageEvent) return;

            int index = this.cmbLanguage.SelectedIndex;
            // Guards against a cleared selection (-1) or a combo holding more items than
            // SupportedLanguages.
            if (index < 0 || index >= Translator.SupportedLanguages.Length) return;

            m_selectedLanguage = Translator.SupportedLanguages[index];
            Translator.CurrentLanguage = m_selectedLanguage;

            // Sprache sofort in der Laufzeit-Config merken, damit jede spaetere
            // Speicherung sie schon enthaelt (Fallback neben dem Profil-Speichern).
            try { if (Program.Config != null) Program.Config.Language = m_selectedLanguage; }
            catch { }

            // Retranslates the open form at once, so the user sees the new language before logging
            // in.
            Translator.Translate(this);
        }

        /// <summary>
        /// Aktuell ausgewählter Sprachcode (de/en/fr/cs/es/sk).
        /// </summary>
        public string SelectedLanguage
        {
            get { return m_selectedLanguage; }
        }

        /// <summary>
        /// Länderkürzel (ISO-3166-Alpha-2) zum ausgewählten Sprachcode,
        /// z.B. für IXConnectParameters.Country.
        /// </summary>
        private static string LanguageToCountry(string language)
        {
            // Maps the five listed codes to their country; every other code, including "de" and
            // unknown codes, gives "DE". Example: "fr" gives "FR", "it" gives "DE".
            switch (language)
            {
                case "en": return "US";
                case "fr": return "FR";
                case "cs": return "CZ";
                case "es": return "ES";
                case "sk": return "SK";
                default: return "DE";
            }
        }

        #endregion

        #region Security Options

        /// <summary>
        /// Uebernimmt ein gespeichertes Token des Profils als Ticket oder startet die MFA-Anmeldung.
        /// </summary>
        private void ApplyRepositorySecurity(IELOIXConfig config)
        {
            try
            {
                // Runs on the login worker thread just before the wrapper is built; every failure
                // here is swallowed so the login goes on with a plain config.
                var profile = GetConnectionProfile(config);
                if (profile == null)
                    return;

                // A stored token takes precedence: it becomes the ticket number and MFA is not
                // started. This only applies when the config is an ELOIXConfig.
                if (!string.IsNullOrEmpty(profile.Token) && config is Belveza.Runtime.Wrappers.ELOIndexServerBS.Configuration.ELOIXConfig)
                {
                    ((Belveza.Runtime.Wrappers.ELOIndexServerBS.Configuration.ELOIXConfig)config).TicketNumber = profile.Token;
                    return;
                }

                // Profiles without UseMFA need nothing more beyond user and password.
                if (!profile.UseMFA)
                    return;

                // Uses the profile's MFA URL when set, otherwise one derived from the index server
                // URL.
                string mfaUrl = profile.MFAUrl;
                if (string.IsNullOrEmpty(mfaUrl))
                    mfaUrl = BuildEloAuthUrl(config.IndexServerURL);

                // Process.Start with a URL opens it in the system's default handler, so the MFA
                // sign-in happens outside this dialog.
                if (!string.IsNullOrEmpty(mfaUrl))
                    Process.Start(mfaUrl);
            }
            catch { }
        }

        /// <summary>
        /// Finds the stored ConnectionProfile for the config's URL; null when there is no profile
        /// store, no config or no URL.
        /// </summary>
        private ConnectionProfile GetConnectionProfile(IELOIXConfig config)
        {
            if (Program.ProfileManager == null || config == null || string.IsNullOrEmpty(config.IndexServerURL))
                return null;

            return Program.ProfileManager.Profiles.LookupConnectionProfile(config.IndexServerURL);
        }

        /// <summary>
        /// Erkennt ein ELO-Repository über den Verbindungstyp. Alte Profile ohne Typfeld
        /// bleiben aus Kompatibilitätsgründen ELO.
        /// </summary>
        private static bool IsEloProfile(ConnectionProfile profile)
        {
            // A null profile or a blank Type counts as ELO, so only profiles with another explicit
            // Type skip the login.
            return profile == null
                || string.IsNullOrWhiteSpace(profile.Type)
                || string.Equals(profile.Type, "ELO", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Derives the auth plugin login URL from the index server URL; empty input gives an empty
        /// string, which ApplyRepositorySecurity treats as no URL.
        /// </summary>
        private static string BuildEloAuthUrl(string indexServerUrl)
        {
            if (string.IsNullOrEmpty(indexServerUrl))
                return string.Empty;

            // Trailing slashes go first, so a URL ending in "/ix/" becomes one ending in "/ix",
            // and that segment is then removed to reach the server root.
            string root = indexServerUrl.TrimEnd('/');
            if (root.EndsWith("/ix", StringComparison.OrdinalIgnoreCase))
                root = root.Substring(0, root.Length - "/ix".Length);

            // The query asks for the "ELOauth" config with the "native" client, the same values
            // ImportJavaClientProfiles passes to GetOAuthLoginUrl.
            return root + "/plugin/de.elo.ix.plugin.auth/login/?clientUrl=native&configId=ELOauth";
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Applies stored credentials whenever the combo text changes: directly for a
        /// ConnectionProfile, by URL lookup for typed text, and not at all for an ELOIXProfile.
        /// </summary>
        private void cmbIndexServerURL_TextChanged(object sender, EventArgs e)
        {
            ConnectionProfile selectedProfile = null;
            try
            {
                // A missing Program.ProfileManager throws inside this block and is swallowed,
                // leaving the fields as they are.
                object editValue = this.cmbIndexServerURL.EditValue;
                // Ausgewaehltes Verbindungsprofil (nicht Java-Profil) uebernehmen.
                if (editValue is ConnectionProfile profile)
                {
                    selectedProfile = profile;
                }
                else if (!(editValue is ELOIXProfile))
                {
                    // URL-/Text-basiert uebernehmen
                    string url = GetProfileIndexServerUrl(this.cmbIndexServerURL.EditValue);
                    // Only an exact stored URL finds a profile, so partially typed text normally
                    // changes nothing.
                    if (!string.IsNullOrEmpty(url))
                        selectedProfile = Program.ProfileManager.Profiles.LookupConnectionProfile(url);
                }
            }
            catch { }

            if (selectedProfile != null)
                ApplyConnectionProfileDefaults(selectedProfile);
        }

        /// <summary>
        /// Both checks share a handler; the single and multi panels occupy the same area, so
        /// exactly one is shown.
        /// </summary>
        private void radioProfileMode_CheckedChanged(object sender, EventArgs e)
        {
            var multiChecked = radioMultiProfile.Checked;
            this.panelSingleProfile.Visible = !multiChecked;
            this.panelMulti.Visible = multiChecked;

        }

        /// <summary>
        /// Copies the combo items into the checklist and restores which ones were ticked in the
        /// saved UI settings.
        /// </summary>
        private void PopulateMultiProfileList()
        {
            this.chkListProfiles.Items.Clear();

            CommanderUiSettings settings = CommanderUiSettings.Load();
            // A null key list means no selection was ever saved, and then every profile starts
            // ticked.
            HashSet<string> selectedKeys = settings.MultiProfileSelectedKeys != null
                ? new HashSet<string>(settings.MultiProfileSelectedKeys, StringComparer.OrdinalIgnoreCase)
                : null;

            foreach (object item in this.cmbIndexServerURL.Properties.Items)
            {
                // Keys compare ignoring case; items whose key is empty are ticked only if an empty
                // key was saved.
                bool check = selectedKeys == null || selectedKeys.Contains(GetItemProfileKey(item));
                this.chkListProfiles.Items.Add(item, check);
            }
        }

        /// <summary>
        /// Builds the same key that is saved for ticked profiles: the registry key for a
        /// ConnectionProfile, the index server URL for an ELOIXProfile, and empty for anything
        /// else.
        /// </summary>
        private static string GetItemProfileKey(object item)
        {
            if (item is ConnectionProfile cp)
                return OpenConnectionRegistry.GetProfileKey(cp);
            if (item is ELOIXProfile ep)
            {
                // A failing GetConfig gives an empty key instead of breaking the list.
                try { return ep.GetConfig()?.IndexServerURL ?? string.Empty; }
                catch { return string.Empty; }
            }
            return string.Empty;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Autologin-Feature des Dialogfeldes aktivieren/deaktivieren.
        /// Führt nach der Versionsermittlung bei gespeichertem Passwort eine automatische Anmeldung aus.
        /// </summary>
        public bool AutoLogin
        {
            get
            {
                return m_autoLogin;
            }
            set
            {
                m_autoLogin = value;
            }
        }
        /// <summary>
        /// Read in tmrFindVersion_Tick; only together with a ticked remember check does it click OK
        /// by itself.
        /// </summary>
        private bool m_autoLogin = false;

        /// <summary>
        /// ELO-Passwort-Cache, welches das vorbelegte Passwort setzt.
        /// </summary>
        public string ELOPasswordCached
        {
            set
            {
                // The field is set before the text box, because txtPassword_TextChanged then sees
                // the placeholder and keeps the cached value.
                m_eloPasswordCached = value;
                // An empty value clears the field and, through txtPassword_TextChanged, leaves the
                // cache empty; any other value shows exactly eight asterisks whatever its length.
                if (value == string.Empty)
                    this.txtPassword.Text = string.Empty;
                else
                    this.txtPassword.Text = new String('*',8);
                
            }
            get
            {
                return m_eloPasswordCached;
            }
        }

        /// <summary>
        /// ELO-Passwort (direkte Properyt)
        /// </summary>
        public string ELOPassword
        {
            get
            {
                // Returns the raw text, which may be the eight-asterisk placeholder; the login
                // uses it only when ELOPasswordCached is empty.
                return this.txtPassword.Text;
            }
            set
            {
                this.txtPassword.Text = value;
            }

        }

        /// <summary>
        /// ELO-Username
        /// </summary>
        public string ELOUserName
        {
            get
            {
                return this.txtUserName.Text;
            }
            set
            {
                this.txtUserName.Text = value;
            }
        }

        /// <summary>
        /// Written by cmdOK_Click for non-ELO profiles and by the worker thread after each attempt.
        /// </summary>
        private bool m_loginOk = false;

        /// <summary>
        /// Liefert true, wenn Anmeldung geklappt hat, ansonsten false.
        /// </summary>
        public bool LoginOk
        {
            get
            {
                return m_loginOk;
            }
            set
            {
                m_loginOk = value;
            }
        }

        /// <summary>
        /// IndexServerURL (Combo ComboBoxEdit.EditValue)
        /// </summary>
        public object IndexServerURL
        {
            get
            {
                // May hold an ELOIXProfile, a ConnectionProfile or a typed string;
                // loginThreadCallback distinguishes these three cases.
                return this.cmbIndexServerURL.EditValue;
            }
            set
            {
                this.cmbIndexServerURL.EditValue = value;
            }
        }
        /// <summary>
        /// LicenseeName (Property)
        /// </summary>
        public string LicenseeName
        {
            get
            {
                return this.lblLicenseeName.Text;
            }
            set
            {
                this.lblLicenseeName.Text = value ;
            }
        }

        /// <summary>
        /// Liefert bzw. setzt den Namen des ausgewaehlten Verbindungsprofils.
        /// </summary>
        public string ProfileName
        {
            get
            {
                // Returns null for typed text, so DoLogin then stores no password in the
                // repository cache.
                Belveza.Runtime.Wrappers.ELOIndexServerBS.Configuration.ELOIXProfile p = this.cmbIndexServerURL.EditValue as Belveza.Runtime.Wrappers.ELOIndexServerBS.Configuration.ELOIXProfile;
                if (p != null)
                    return p.BaseName;
                if (this.cmbIndexServerURL.EditValue is ConnectionProfile cp)
                    return cp.ProfileName;
                return null;
            }
            set
            {
                // Both lists are searched; when an ELOIXProfile and a ConnectionProfile share the
                // name, the ConnectionProfile ends up selected because its loop runs second.
                if (!string.IsNullOrEmpty(value))
                {
                    foreach (object item in this.cmbIndexServerURL.Properties.Items)
                    {
                        if (item is Belveza.Runtime.Wrappers.ELOIndexServerBS.Configuration.ELOIXProfile)
                        {
                            Belveza.Runtime.Wrappers.ELOIndexServerBS.Configuration.ELOIXProfile p = (Belveza.Runtime.Wrappers.ELOIndexServerBS.Configuration.ELOIXProfile)item;
                            if (string.Compare(p.BaseName, value, true) == 0)
                            {
                                this.cmbIndexServerURL.EditValue = p;
                                break;
                            }
                        }
                    }
                    // Also search ConnectionProfile items by name
                    foreach (object item in this.cmbIndexServerURL.Properties.Items)
                    {
                        // Names compare ignoring case, as in the loop above.
                        if (item is ConnectionProfile cp)
                        {
                            if (string.Compare(cp.ProfileName, value, true) == 0)
                            {
                                this.cmbIndexServerURL.EditValue = cp;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // A null or empty name clears the selection.
                    this.cmbIndexServerURL.EditValue = null;
                }
            }
        }

        /// <summary>
        /// RememberPassword as Property.
        /// </summary>
        public bool RememberPassword
        {
            get
            {
                // Read in tmrFindVersion_Tick to decide on the automatic login.
                return this.chkRememberPassword.Checked ;
            }
            set
            {
                this.chkRememberPassword.Checked = value;
            }
        }

        /// <summary>
        /// RunAsUserName Property.
        /// </summary>
        public string RunAsUserName
        {
            get
            {
                return m_runAsUserName;
            }
            set
            {
                m_runAsUserName = value;
            }
        }

        /// <summary>
        /// UseSSO
        /// </summary>
        public bool UseSSO
        {
            get
            {
                return m_useSSO;
            }
            set
            {
                // Switching SSO on hides user, password and remember controls and shows the
                // Windows domain and user in their place.
                m_useSSO = value;
                this.lblSSOMessage.Visible = value;
                // The SSO panel is moved onto the user name box so it takes that box's place.
                this.panelSSO.Location = this.txtUserName.Location;
                this.panelSSO.Visible = value;
                this.lblSSOUserName.Text = System.Environment.UserDomainName + @"\" + System.Environment.UserName;
                this.txtUserName.Visible = !value;
                this.txtPassword.Visible = !value;
                this.lblPassword.Visible = !value;
                this.chkRememberPassword.Visible = !value;
            }
        }

        #endregion

        #region Timer Events

        /// <summary>
        /// Startup: Locate Username if any.
        /// </summary>
        private void tmrEnableControl_Tick(object sender, EventArgs e)
        {
            // One-shot: OnVisibleChanged re-enables the timer each time visibility changes.
            tmrEnableControl.Enabled = false;
            if (this.Visible)
            {
                if (this.txtUserName.Text != string.Empty)
                        this.txtPassword.Focus();
                
            
            }
        }
        #endregion


        #region Method Connections
        /// <summary>
        /// Goes through a ThreadSafePropertySetter so it can be called while a login runs; OK is
        /// only enabled when a valid target is also selected.
        /// </summary>
        public void EnableDisableButtons(bool enableDisable)
        {
            ThreadSafePropertySetter setter = new ThreadSafePropertySetter(this);
            setter.SetCtrlProperty<bool>(this.cmdOK, "Enabled", enableDisable && isLoginTargetValid());
            setter.SetCtrlProperty<bool>(this.cmdCancel, "Enabled", enableDisable); 
        }

        /// <summary>Liefert die markierten Profile im Multi-Profil-Modus.</summary>
        public DevExpress.XtraEditors.BaseCheckedListBoxControl.CheckedItemCollection CheckedProfiles =>
            this.chkListProfiles.CheckedItems;

        /// <summary>True wenn Mehrfachanmeldung gewählt ist.</summary>
        public bool MultiMode => radioMultiProfile.Checked;

        /// <summary>True wenn Benutzer/Passwort für Multi-Mode gemerkt werden sollen.</summary>
        public bool MultiRememberCredentials => chkMultiRemember.Checked;
/// <summary>
        /// Im Multi-Modus oder bei einem Nicht-ELO-Profil wird der Dialog direkt mit OK geschlossen,
        /// sonst wird die Anmeldung gestartet.
        /// </summary>
        private void cmdOK_Click(object sender, System.EventArgs e)
        {
            // In multi mode no login happens here; the caller reads CheckedProfiles and
            // MultiRememberCredentials after the dialog closes.
            if (radioMultiProfile.Checked)
            {
                // Multi-Modus: direkt schließen
                CloseOK();
            }
            else
            {
                // Einzel-Profil-Repository bleibt auch ohne geoeffnete ELO-Session ansprechbar.
                var selectedProfile = this.cmbIndexServerURL.EditValue as ConnectionProfile;
                // A ConnectionProfile with a non-ELO Type needs no session, so the dialog closes
                // at once and reports success.
                if (selectedProfile != null && !IsEloProfile(selectedProfile))
                {
                    CloseOK();
                    m_loginOk = true;
                }
                else
                    DoLogin();
            }
        }
		#endregion
	
		#region Do Login
        /// <summary>
        /// Wird für das pro Thread Calling zum Login-Event ausgelöst.
        /// </summary>
        public void DoLoginDispatcher()
        {

        }
        /// <summary>
        /// Make events work.
        /// </summary>
        /// <param name="userName">Ueberschreibt ELOUserName</param>
        /// <param name="password">Ueberschreibt ELOPassword</param>
        /// <param name="arcName">Ueberschreibt ProfileName</param>
        /// <param name="loginFinishedEvent">Wennp Full-Login ausgelöst, kann auf das Event gewartet werden.</param>
        public void DoLogin(string userName = null, string password = null, string arcName = null, AutoResetEvent loginFinishedEvent = null)
        {
            // Overrides are written through the setter so DoLogin can be called from threads other
            // than the UI thread.
            ThreadSafePropertySetter setter = new ThreadSafePropertySetter(this);

            // The caller's event, which may be null, replaces the previous one and is signalled
            // when loginThreadCallback finishes.
            m_loginFinishedEvent = loginFinishedEvent;
            if (!string.IsNullOrEmpty(userName))
                setter.SetCtrlProperty<string>(this, "ELOUserName", userName);

            if (!string.IsNullOrEmpty(password))
                setter.SetCtrlProperty<string>(this, "ELOPassword", password);

            if (!string.IsNullOrEmpty(arcName))
                setter.SetCtrlProperty<string>(this, "ProfileName", arcName);


            // The password is stored per profile name before the login thread starts; a cached
            // password is taken in place of the eight-asterisk placeholder in the field.
            string cachedPassword = setter.GetCtrlProperty(this, "ELOPasswordCached") as string;
            // The cached password is preferred, because the field holds only the eight-asterisk
            // placeholder when a cached password is in use.
            if (string.IsNullOrEmpty(cachedPassword))
                cachedPassword = setter.GetCtrlProperty(this, "ELOPassword") as string;
            // Uses the profile's name as the cache key; a typed URL has no name, so nothing is
            // cached in that case.
            string serverProfileName = setter.GetCtrlProperty(this, "ProfileName") as string;
            if (!string.IsNullOrEmpty(cachedPassword) && !string.IsNullOrEmpty(serverProfileName))
                LocalRepositoryPasswordCache.PasswordCache[serverProfileName] = cachedPassword;
            // Buttons stay disabled until ShowFail re-enables them or the dialog closes.
            EnableDisableButtons(false);
            smoothyStatusControl1.Enable();
            // Lets the disabled buttons and the progress animation paint before the login starts.
            Application.DoEvents();
            // DoLogin returns here; tmrLogin ticks after 200 ms and starts the worker thread, so
            // callers wait on loginFinishedEvent for the result.
            setter.SetCtrlProperty<bool>(this.tmrLogin, "Enabled", true);
        }

        #endregion


        #region Server Version

        private void tmrFindVersion_Tick(object sender, System.EventArgs e)
        {
            // One-shot: re-enabled by cmbIndexServerURL_EditValueChanged, and enabled at design
            // time for the first check.
            this.tmrFindVersion.Enabled = false;
            // With no target the version label is cleared and OK stays disabled.
            if (!isLoginTargetValid())
            {
                this.lblIXVersion.Text = String.Empty;
                updateOkButtonState();
                return;
            }
            // Profilobjekt aus dem EditValue ziehen.
            var url = GetProfileIndexServerUrl(this.cmbIndexServerURL.EditValue);
            // Falls back to the combo text when the selected object has no URL.
            if (string.IsNullOrWhiteSpace(url))
                url = this.cmbIndexServerURL.Text;
            // Only http and https targets are probed; other text, such as a connection string,
            // just updates the OK button.
            if (url.StartsWith("http://") || url.StartsWith("https://"))
            {
                // Non-ELO profiles show their Type instead of a version and are never probed or
                // auto-logged in.
                if (this.cmbIndexServerURL.EditValue is ConnectionProfile selectedProfile
                    && !IsEloProfile(selectedProfile))
                {
                    this.lblIXVersion.Text = selectedProfile.Type;
                    this.lblStatus.Text = Translator.T("Repository-Profil ohne ELO-IX Anmeldung");
                    updateOkButtonState();
                    return;
                }

                // If http URL is being used to find out server version.
                Application.DoEvents();
                // The probe below runs synchronously on the UI thread, so the form waits until the
                // server answers or fails.
                this.lblStatus.Text = Translator.T("Version wird ermittelt...");
                try
                {
                    string realURL = url;
                    bool isIXserver = realURL.StartsWith("http:") || realURL.StartsWith("https:");
                    // An empty result still counts as a reachable server and is shown as "Version
                    // not visible".
                    string ixVer = ELOIXWrapper.GetIXVersion(realURL);
                    if (isIXserver)
                    {
                        // In this branch realURL always starts with http or https, so this is the
                        // path taken.
                        if (string.IsNullOrEmpty(ixVer))
                            this.lblIXVersion.Text = "IX: Version not visible";
                        else
                            this.lblIXVersion.Text = "IX: " + ixVer;
                        this.lblStatus.Text = Translator.T("Bereit zur Anmeldung");
                        updateOkButtonState();
                        // Profil vorbelegt und gespeicherte Credentials da
                        // -> direkt anmelden, kein manueller OK-Klick noetig.
                        if (chkRememberPassword.Checked && AutoLogin)
                            cmdOK_Click(cmdOK, new EventArgs());
                    }
                    else
                    {
                        this.lblIXVersion.Text = "Database connection string";
                        updateOkButtonState();
                    }
                }
                catch (Exception ex)
                {
                    // Only the status and tooltip change on failure; the OK button keeps its
                    // earlier state.
                    this.lblStatus.Text = Translator.T("Fehler bei Verbindung zu IndexServer");
                    m_setter.CallMethod(this.toolTip1, "SetToolTip", new object[] { this.lblStatus, ex.Message });
                }
            }
            else
            {
                updateOkButtonState();
            }
        }
        private void cmbIndexServerURL_Validated(object sender, System.EventArgs e)
        {

        }
        #endregion

        private void cmbIndexServerURL_Click(object sender, System.EventArgs e)
        {
            
        }
        #region Threaded Login
        /// <summary>
        /// Stops itself so each DoLogin starts exactly one worker thread.
        /// </summary>
        private void tmrLogin_Tick(object sender, EventArgs e)
        {
            this.tmrLogin.Enabled = false;
            // The tray balloon gives feedback even when the form is hidden, as in HiddenMode.
            notifyIcon1.ShowBalloonTip(3000, "ECMCommander Login", Translator.T("Die Anmeldung am ELO System wird durchgeführt..."), ToolTipIcon.Info);

            // The thread is not marked as a background thread and is not tracked; its result
            // reaches the form only through the setter and LoginOk.
            Thread loginThread = new Thread(this.loginThreadCallback);
            loginThread.Start();

        }

        /// <summary>
        /// Ausgelagerten Start der Anmeldung, damit das UI während der Anmeldung reagieren kann.
        /// Diese Methode ist nicht Synchronisiert.
        /// </summary>
        private void loginThreadCallback()
        {
            // Every failure, including a non-ELO profile or a missing user name, ends in the catch
            // block, which re-enables the dialog.
            try
            {
                // Controls are read through m_setter because this runs off the UI thread.
                object URLORPROFILEOBJECT = m_setter.GetCtrlProperty(this, "IndexServerURL");
                string IndexServerURL = null;
                ELOIXProfile profile = null;

                // Starts with a plain ELOIXConfig; an ELOIXProfile replaces it with its own
                // config, which can be of another IELOIXConfig type.
                IELOIXConfig config = new ELOIXConfig();
                string assemblyLocation = config.GetType().Assembly.Location;


                // For an ELOIXProfile its config already carries the URL, so only the plain and
                // ConnectionProfile cases set it.
                if (URLORPROFILEOBJECT is ELOIXProfile)
                {
                    profile = (ELOIXProfile)URLORPROFILEOBJECT;
                    config = profile.GetConfig();
                }
                else if (URLORPROFILEOBJECT is ConnectionProfile cp)
                {
                    // The exception message becomes the status tooltip and the tray balloon text
                    // in the catch block.
                    if (!IsEloProfile(cp))
                        throw new NotSupportedException("Profil '" + cp.ProfileName + "' ist vom Typ " + cp.Type + ". Bitte ein ELO-Profil für die Anmeldung verwenden; NGX/SharePoint werden im Commander als eigene Repository-Ansichten geladen.");
                    // Use URL directly from ConnectionProfile
                    IndexServerURL = cp.IndexServerURL;
                    config.IndexServerURL = IndexServerURL;
                }
                else
                {
                    // Any EditValue other than the two profile types is cast to string; an empty
                    // string leaves the config URL untouched.
                    IndexServerURL = (string)URLORPROFILEOBJECT;
                    if (!string.IsNullOrEmpty(IndexServerURL))
                        config.IndexServerURL = IndexServerURL;
                }

                m_setter.CallMethod(this, "Status", new object[] { Translator.T("Anmeldung erfolgt...") });
                // Credentials auslesen ueber ThreadSafePropertySetter.
                string pwToUse = (string)m_setter.GetCtrlProperty(this, "ELOPasswordCached");
                if (pwToUse == string.Empty)
                    pwToUse = (string)m_setter.GetCtrlProperty(this, "ELOPassword");
                // Reads the text box; a null here makes the Contains call below throw, which is
                // handled as a failed login.
                string userName = (string)m_setter.GetCtrlProperty(this, "ELOUserName");
                string runUser = m_runAsUserName;
                // "name/runas" splits into user and run-as user, so "admin/service" logs in as
                // "admin" running as "service"; segments after the second are dropped.
                if (userName.Contains("/"))
                {
                    var us = userName.Split('/');
                    userName = us[0];
                    runUser = us[1];
                }
                // Config fuellen und Profile/Session erst danach erstellen.
                config.Password = pwToUse;
                // The config must be complete before ApplyRepositorySecurity and the wrapper
                // creation below, which read it.
                config.UserName = userName;
                config.UseSSO = m_useSSO;
                config.RunAs = runUser;
                config.Language = m_selectedLanguage;
                config.Country = LanguageToCountry(m_selectedLanguage);
                config.ApplicationID = "ECMCommander " + Program.GetDisplayVersion();
                config.ApplicationVersion = Program.GetDisplayVersion();
                // May add a ticket number to the config or open the MFA sign-in page.
                ApplyRepositorySecurity(config);

                IELOIXWrapper wrapper = null;
                // The wrapper type follows the config type: an ELOIXConfigXpo gets the Xpo
                // wrapper, any other config must be an ELOIXConfig for the cast to succeed.
                if (config is ELOIXConfigXpo xpoConfig)
                    wrapper = new Belveza.Runtime.Wrappers.ELO.Xpo.ELOIXWrapperXpo(xpoConfig, true);
                else
                    wrapper = new ELOIXWrapper((ELOIXConfig)config);
                // Throws when the login fails, which skips publishing the wrapper.
                wrapper.Login();

                // The session is handed to the rest of the program through this static before the
                // dialog closes.
                Program.ELOIXWrapper = wrapper;

                m_setter.CallMethod(this, "Status", new object[] { Translator.T("Anmeldung erfolgreich") });
                Thread.Sleep(100);
                // Status, CloseOK and ShowFail are called by name through m_setter, so renaming
                // these public methods breaks the login thread.
                m_setter.CallMethod(this, "CloseOK", new object[0]);
                m_loginOk = true;

            }
            catch (Exception ex)
            {
                // The full exception text goes to ShowFail and only the message to the tooltip and
                // the balloon.
                m_setter.CallMethod(this, "Status", new object[] { Translator.T("Fehler beim Verbinden mit Indexserver") });
                m_setter.CallMethod(this, "ShowFail", new object[] { ex.ToString() });
                m_setter.CallMethod(this.toolTip1, "SetToolTip", new object[] { this.lblStatus, ex.Message });
                // Runs on the worker thread, so the cmdOK update is marshalled to the UI thread.
                this.Invoke(new MethodInvoker(updateOkButtonState));
                m_setter.CallMethod(this.notifyIcon1, "ShowBalloonTip", new object[] { 3000, "ECMCommander Login", Translator.T("Fehler bei der Anmeldung: ") + ex.Message, ToolTipIcon.Error });
                if (log.IsErrorEnabled)
                    log.Error("Error while logging in: ", ex);
                // Reset after a failure, so a retry after an earlier success cannot report a stale
                // result.
                m_loginOk = false;
            }
            // Rueckblick signalisieren: wenn Login erolgreich war, kann es jetzt weitergehen;
            // Login ist getan.
            if (m_loginFinishedEvent != null)
            {
                // Runs after success and after failure, so a waiting caller is always released;
                // the field is cleared so the event is signalled only once.
                m_loginFinishedEvent.Set();
                m_loginFinishedEvent = null;
            }
        }
        #endregion

        /// <summary>
        /// Dialog mit OK schliessen.
        /// </summary>
 
        public void CloseOK()
        {
            // Setting DialogResult ends a modal ShowDialog; Hide also covers the case where the
            // form was shown without ShowDialog.
            this.DialogResult = DialogResult.OK;
            this.Hide();
            // The tray icon is only needed while the login dialog is active.
            notifyIcon1.Visible = false;
        }

        /// <summary>
        /// Login fehlgeschlagen: alle Steuerlemente wieder anwählbar machen.
        /// </summary>
        public void ShowFail(string exmessage)
        {
            // The message is not shown here; the caller has already put it into the status
            // tooltip.
            EnableDisableButtons(true);
            smoothyStatusControl1.Disable();
        }

        /// <summary>
        /// Status-Kurzmeldung.
        /// </summary>
        public void Status(string text)
        {
            // Called by name from the worker thread through m_setter.
            lblStatus.Text = text;
        }
        
        
        private void txtPassword_TextChanged(object sender, EventArgs e)
        {
            // Any edit that leaves something other than the placeholder makes the typed text the
            // password to use.
            if (txtPassword.Text != new String('*',8))
                m_eloPasswordCached = string.Empty;
        }

        private void cmbIndexServerURL_Closed(object sender, DevExpress.XtraEditors.Controls.ClosedEventArgs e)
        {
            // Repaints the progress strip that the dropdown may have covered.
            smoothyStatusControl1.Invalidate();
        }

        private void cmbIndexServerURL_Properties_QueryPopUp(object sender, CancelEventArgs e)
        {
           
        }

        private void cmbIndexServerURL_Leave(object sender, EventArgs e)
        {
            // In DropDown mode, Closed event does not get raised.
            this.cmbIndexServerURL_Closed(this, new DevExpress.XtraEditors.Controls.ClosedEventArgs(DevExpress.XtraEditors.PopupCloseMode.Normal));
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // The screenshot shortcut is checked before every other key.
            if (ScreenshotHelper.HandleCmdKey(this, keyData))
                return true;

            // Ctrl+P opens the profile manager modally, saves it and rebuilds the combo, keeping
            // the current selection.
            if (keyData == (Keys.P | Keys.Control))
            {
                using (FormProfileManager fpm = new FormProfileManager())
                {
                    fpm.ShowDialog();
                    Program.ProfileManager.Save();
                    LoadLoginProfiles();
                    return true;
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
            
        }

        protected override void SetVisibleCore(bool value)
        {
            base.SetVisibleCore(value);
        }



        

        private void cmbIndexServerURL_EditValueChanged(object sender, EventArgs e)
        {
            // Lowercased so the SSPI marker is found in any letter case.
            string str = this.cmbIndexServerURL.Text.ToLower();
            if (!string.IsNullOrEmpty(str))
            {
                // A connection-string style entry with integrated security switches the dialog to
                // SSO; this handler never switches it back off.
                if (str.Contains("integrated security=sspi"))
                {
                    this.UseSSO = true;
                }
            }
            updateOkButtonState();
            // Each change restarts the 50 ms version timer, so only the last of several quick
            // changes is probed.
            this.tmrFindVersion.Enabled = true;
        }

        /// <summary>
        /// Prüft, ob das ausgewählte Profil gültig ist.
        /// </summary>
        private bool isLoginTargetValid()
        {
            // A profile object is always accepted; typed text must hold something besides
            // whitespace.
            if (this.cmbIndexServerURL.EditValue is ELOIXProfile || this.cmbIndexServerURL.EditValue is ConnectionProfile)
                return true;
            return !string.IsNullOrWhiteSpace(this.cmbIndexServerURL.Text);
        }

        private void updateOkButtonState()
        {
            // Not thread-safe; the worker thread reaches it through Invoke.
            this.cmdOK.Enabled = isLoginTargetValid();
        }

        /// <summary>
        /// Gives the index server URL of a ConnectionProfile, an ELOIXProfile (null when its config
        /// is null) or a typed string, and null for any other type.
        /// </summary>
        private static string GetProfileIndexServerUrl(object profile)
        {
            if (profile is ConnectionProfile cp)
                return cp.IndexServerURL;
            if (profile is ELOIXProfile ep)
                return ep.GetConfig()?.IndexServerURL;
            return profile as string;
        }
        
        private void panelMain_Paint(object sender, PaintEventArgs e)
        {
        
        }
        #region Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Timers, tooltip and tray icon are created with the components container, so
			// disposing it releases them.
			if( disposing )
			{
                if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );

		}
        #region Control members
        private DevExpress.XtraEditors.PanelControl panelMain;
        private DevExpress.XtraEditors.SimpleButton cmdOK;
        private DevExpress.XtraEditors.SimpleButton cmdCancel;
        private DevExpress.XtraEditors.LabelControl lblIndexServerURL;
        private DevExpress.XtraEditors.LabelControl lblPassword;
        private DevExpress.XtraEditors.TextEdit txtUserName;
        
        
        
        private DevExpress.XtraEditors.LabelControl lblUserName;
        private DevExpress.XtraEditors.ComboBoxEdit cmbIndexServerURL;
		private DevExpress.XtraEditors.TextEdit txtPassword;
		/// <summary>
		/// Focus timer: 10 ms interval, started by OnVisibleChanged.
		/// </summary>
		private System.Windows.Forms.Timer tmrEnableControl;
        /// <summary>
        /// Label showing licensee (type on designer).
        /// </summary>
        private DevExpress.XtraEditors.LabelControl lblLicenseeName;
        /// <summary>
        /// Label showing processing status of async thread.
        /// </summary>
        private DevExpress.XtraEditors.LabelControl lblStatus;
        /// <summary>
        /// Asynchronous server checker.
        /// </summary>
        private System.Windows.Forms.Timer tmrFindVersion;
        /// <summary>
        /// This panel is a background for the status lable and can therefore be anchored correctly.
        /// </summary>
        private System.Windows.Forms.Panel panelStatus;

        private DevExpress.XtraEditors.LabelControl lblIXVersion;
        /// <summary>
        /// Asynchronous login notifier.
        /// </summary>
        private System.Windows.Forms.Timer tmrLogin;
        /// <summary>
        /// Progress strip started by DoLogin and stopped by ShowFail.
        /// </summary>
        private Controls.SmoothyStatusControl smoothyStatusControl1;
        private DevExpress.XtraEditors.CheckEdit chkRememberPassword;
        /// <summary>
        /// Text proposing the SSO login to the user.
        /// </summary>
        private DevExpress.XtraEditors.LabelControl lblSSOMessage;
        private DevExpress.XtraEditors.PanelControl panelSSO;
        private DevExpress.XtraEditors.LabelControl lblSSOUserName;
        private System.Windows.Forms.ToolTip toolTip1;
        /// <summary>
        /// Shown from the constructor and hidden by CloseOK; it shows balloons during and after a
        /// login.
        /// </summary>
        private System.Windows.Forms.NotifyIcon notifyIcon1;
        private DevExpress.XtraEditors.LabelControl lblLanguage;
        private DevExpress.XtraEditors.ComboBoxEdit cmbLanguage;
        private DevExpress.XtraEditors.LabelControl lblDemoVersion;
        private CheckEdit radioMultiProfile;
        private CheckEdit radioSingleProfile;
        private Panel panelSingleProfile;
        private PanelControl panelMulti;
        /// <summary>
        /// Filled by PopulateMultiProfileList; its ticked items are returned by CheckedProfiles.
        /// </summary>
        private CheckedListBoxControl chkListProfiles;
        private CheckEdit chkMultiRemember;
        #endregion

		/// <summary>
		/// Required designer variable.
		/// </summary>
        private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Builds the layout; the window title, the label texts and the OK state are overwritten
		/// later by the constructor, Translator and updateOkButtonState. tmrFindVersion starts
		/// enabled here, so the first version check runs shortly after the form starts processing
		/// messages.
		/// </summary>
		private void InitializeComponent()
		{

            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormLogin));
            this.panelMain = new DevExpress.XtraEditors.PanelControl();
            this.panelSSO = new DevExpress.XtraEditors.PanelControl();
            this.lblSSOUserName = new DevExpress.XtraEditors.LabelControl();
            this.lblSSOMessage = new DevExpress.XtraEditors.LabelControl();
            this.chkRememberPassword = new DevExpress.XtraEditors.CheckEdit();
            this.lblIXVersion = new DevExpress.XtraEditors.LabelControl();
            this.lblLicenseeName = new DevExpress.XtraEditors.LabelControl();
            this.cmbIndexServerURL = new DevExpress.XtraEditors.ComboBoxEdit();
            this.lblLanguage = new DevExpress.XtraEditors.LabelControl();
            this.cmbLanguage = new DevExpress.XtraEditors.ComboBoxEdit();
            this.lblDemoVersion = new DevExpress.XtraEditors.LabelControl();
            this.txtPassword = new DevExpress.XtraEditors.TextEdit();
            this.lblPassword = new DevExpress.XtraEditors.LabelControl();
            this.txtUserName = new DevExpress.XtraEditors.TextEdit();
            this.lblUserName = new DevExpress.XtraEditors.LabelControl();
            this.lblIndexServerURL = new DevExpress.XtraEditors.LabelControl();
            this.panelStatus = new System.Windows.Forms.Panel();
            this.lblStatus = new DevExpress.XtraEditors.LabelControl();
            this.cmdOK = new DevExpress.XtraEditors.SimpleButton();
            this.cmdCancel = new DevExpress.XtraEditors.SimpleButton();
            this.tmrEnableControl = new System.Windows.Forms.Timer(this.components);
            this.tmrFindVersion = new System.Windows.Forms.Timer(this.components);
            this.tmrLogin = new System.Windows.Forms.Timer(this.components);
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.radioSingleProfile = new DevExpress.XtraEditors.CheckEdit();
            this.radioMultiProfile = new DevExpress.XtraEditors.CheckEdit();
            this.panelSingleProfile = new System.Windows.Forms.Panel();
            this.panelMulti = new DevExpress.XtraEditors.PanelControl();
            this.chkListProfiles = new DevExpress.XtraEditors.CheckedListBoxControl();
            this.chkMultiRemember = new DevExpress.XtraEditors.CheckEdit();
            this.smoothyStatusControl1 = new ECMCommander.Controls.SmoothyStatusControl();
            ((System.ComponentModel.ISupportInitialize)(this.panelMain)).BeginInit();
            this.panelMain.SuspendLayout();
            this.panelMain.Controls.Add(this.panelMulti);
            ((System.ComponentModel.ISupportInitialize)(this.panelSSO)).BeginInit();
            this.panelSSO.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chkRememberPassword.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbIndexServerURL.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbLanguage.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtPassword.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtUserName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelMulti)).BeginInit();
            this.panelMulti.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chkListProfiles)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkMultiRemember.Properties)).BeginInit();
            this.panelStatus.SuspendLayout();
            this.panelSingleProfile.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelMain
            // 
            this.panelMain.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.panelMain.Appearance.Options.UseBackColor = true;
            this.panelMain.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Flat;
            this.panelMain.Controls.Add(this.panelSingleProfile);
            this.panelMain.Controls.Add(this.radioMultiProfile);
            this.panelMain.Controls.Add(this.radioSingleProfile);
            this.panelMain.Controls.Add(this.smoothyStatusControl1);
            this.panelMain.Controls.Add(this.lblIXVersion);
            this.panelMain.Controls.Add(this.lblLicenseeName);
            this.panelMain.Controls.Add(this.lblLanguage);
            this.panelMain.Controls.Add(this.cmbLanguage);
            this.panelMain.Controls.Add(this.lblDemoVersion);
            this.panelMain.Controls.Add(this.panelStatus);
            this.panelMain.Location = new System.Drawing.Point(9, 9);
            this.panelMain.Name = "panelMain";
            this.panelMain.Size = new System.Drawing.Size(479, 414);
            this.panelMain.TabIndex = 0;
            this.panelMain.Paint += new System.Windows.Forms.PaintEventHandler(this.panelMain_Paint);
            // 
            // panelSSO
            // 
            this.panelSSO.Controls.Add(this.lblSSOUserName);
            this.panelSSO.Location = new System.Drawing.Point(104, 29);
            this.panelSSO.Name = "panelSSO";
            this.panelSSO.Size = new System.Drawing.Size(191, 20);
            this.panelSSO.TabIndex = 15;
            this.panelSSO.Visible = false;
            // 
            // lblSSOUserName
            // 
            this.lblSSOUserName.Location = new System.Drawing.Point(5, 3);
            this.lblSSOUserName.Name = "lblSSOUserName";
            this.lblSSOUserName.Size = new System.Drawing.Size(71, 13);
            this.lblSSOUserName.TabIndex = 14;
            this.lblSSOUserName.Text = "#ssousername";
            // 
            // lblSSOMessage
            // 
            this.lblSSOMessage.Location = new System.Drawing.Point(106, 86);
            this.lblSSOMessage.Name = "lblSSOMessage";
            this.lblSSOMessage.Size = new System.Drawing.Size(196, 13);
            this.lblSSOMessage.TabIndex = 14;
            this.lblSSOMessage.Text = "Der Benutzer wird mittels SSO beglaubigt";
            this.lblSSOMessage.Visible = false;
            // 
            // chkRememberPassword
            // 
            this.chkRememberPassword.Location = new System.Drawing.Point(104, 112);
            this.chkRememberPassword.Name = "chkRememberPassword";
            this.chkRememberPassword.Properties.Caption = "Passwort speichern";
            this.chkRememberPassword.Size = new System.Drawing.Size(118, 20);
            this.chkRememberPassword.TabIndex = 12;
            // 
            // lblIXVersion
            // 
            this.lblIXVersion.Location = new System.Drawing.Point(308, 251);
            this.lblIXVersion.Name = "lblIXVersion";
            this.lblIXVersion.Size = new System.Drawing.Size(0, 13);
            this.lblIXVersion.TabIndex = 10;
            // 
            // lblLicenseeName
            // 
            this.lblLicenseeName.Appearance.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblLicenseeName.Appearance.Options.UseFont = true;
            this.lblLicenseeName.Location = new System.Drawing.Point(13, 11);
            this.lblLicenseeName.Name = "lblLicenseeName";
            this.lblLicenseeName.Size = new System.Drawing.Size(124, 19);
            this.lblLicenseeName.TabIndex = 6;
            this.lblLicenseeName.Text = "#licenseename";
            this.lblLicenseeName.UseMnemonic = false;
            // 
            // cmbIndexServerURL
            // 
            this.cmbIndexServerURL.Location = new System.Drawing.Point(111, 163);
            this.cmbIndexServerURL.Name = "cmbIndexServerURL";
            this.cmbIndexServerURL.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cmbIndexServerURL.Properties.QueryPopUp += new System.ComponentModel.CancelEventHandler(this.cmbIndexServerURL_Properties_QueryPopUp);
            this.cmbIndexServerURL.Size = new System.Drawing.Size(252, 20);
            this.cmbIndexServerURL.TabIndex = 5;
            this.cmbIndexServerURL.Closed += new DevExpress.XtraEditors.Controls.ClosedEventHandler(this.cmbIndexServerURL_Closed);
            this.cmbIndexServerURL.EditValueChanged += new System.EventHandler(this.cmbIndexServerURL_EditValueChanged);
            this.cmbIndexServerURL.Leave += new System.EventHandler(this.cmbIndexServerURL_Leave);
            // 
            // lblLanguage
            // 
            this.lblLanguage.Location = new System.Drawing.Point(15, 355);
            this.lblLanguage.Name = "lblLanguage";
            this.lblLanguage.Size = new System.Drawing.Size(39, 13);
            this.lblLanguage.TabIndex = 16;
            this.lblLanguage.Text = "Sprache";
            // 
            // cmbLanguage
            // 
            this.cmbLanguage.Location = new System.Drawing.Point(119, 353);
            this.cmbLanguage.Name = "cmbLanguage";
            this.cmbLanguage.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cmbLanguage.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cmbLanguage.Size = new System.Drawing.Size(191, 20);
            this.cmbLanguage.TabIndex = 17;
            this.cmbLanguage.SelectedIndexChanged += new System.EventHandler(this.cmbLanguage_SelectedIndexChanged);
            // 
            // lblDemoVersion
            // 
            this.lblDemoVersion.Appearance.ForeColor = System.Drawing.Color.Firebrick;
            this.lblDemoVersion.Appearance.Options.UseForeColor = true;
            this.lblDemoVersion.Appearance.Options.UseTextOptions = true;
            this.lblDemoVersion.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.lblDemoVersion.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.lblDemoVersion.Location = new System.Drawing.Point(13, 308);
            this.lblDemoVersion.Name = "lblDemoVersion";
            this.lblDemoVersion.Size = new System.Drawing.Size(455, 32);
            this.lblDemoVersion.TabIndex = 18;
            this.lblDemoVersion.Visible = false;
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new System.Drawing.Point(104, 82);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.Properties.PasswordChar = '*';
            this.txtPassword.Size = new System.Drawing.Size(191, 20);
            this.txtPassword.TabIndex = 3;
            this.txtPassword.TextChanged += new System.EventHandler(this.txtPassword_TextChanged);
            // 
            // lblPassword
            // 
            this.lblPassword.Location = new System.Drawing.Point(12, 86);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new System.Drawing.Size(44, 13);
            this.lblPassword.TabIndex = 2;
            this.lblPassword.Text = "Passwort";
            // 
            // txtUserName
            // 
            this.txtUserName.Location = new System.Drawing.Point(104, 56);
            this.txtUserName.Name = "txtUserName";
            this.txtUserName.Size = new System.Drawing.Size(191, 20);
            this.txtUserName.TabIndex = 1;
            // 
            // lblUserName
            // 
            this.lblUserName.Location = new System.Drawing.Point(12, 59);
            this.lblUserName.Name = "lblUserName";
            this.lblUserName.Size = new System.Drawing.Size(69, 13);
            this.lblUserName.TabIndex = 0;
            this.lblUserName.Text = "Benutzername";
            // 
            // lblIndexServerURL
            // 
            this.lblIndexServerURL.Location = new System.Drawing.Point(12, 166);
            this.lblIndexServerURL.Name = "lblIndexServerURL";
            this.lblIndexServerURL.Size = new System.Drawing.Size(87, 13);
            this.lblIndexServerURL.TabIndex = 4;
            this.lblIndexServerURL.Text = "Verbindungs-Profil";
            // 
            // panelStatus
            // 
            this.panelStatus.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
            this.panelStatus.Controls.Add(this.lblStatus);
            this.panelStatus.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelStatus.Location = new System.Drawing.Point(2, 388);
            this.panelStatus.Name = "panelStatus";
            this.panelStatus.Size = new System.Drawing.Size(475, 24);
            this.panelStatus.TabIndex = 9;
            // 
            // lblStatus
            // 
            this.lblStatus.Location = new System.Drawing.Point(10, 5);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(0, 13);
            this.lblStatus.TabIndex = 8;
            // 
            // cmdOK
            // 
            this.cmdOK.Enabled = false;
            this.cmdOK.Location = new System.Drawing.Point(494, 9);
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.Size = new System.Drawing.Size(94, 25);
            this.cmdOK.TabIndex = 1;
            this.cmdOK.Text = "&OK";
            this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
            // 
            // cmdCancel
            // 
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(494, 40);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(94, 25);
            this.cmdCancel.TabIndex = 2;
            this.cmdCancel.Text = "&Abbrechen";
            // 
            // tmrEnableControl
            // 
            this.tmrEnableControl.Interval = 10;
            this.tmrEnableControl.Tick += new System.EventHandler(this.tmrEnableControl_Tick);
            // 
            // tmrFindVersion
            // 
            this.tmrFindVersion.Enabled = true;
            this.tmrFindVersion.Interval = 50;
            this.tmrFindVersion.Tick += new System.EventHandler(this.tmrFindVersion_Tick);
            // 
            // tmrLogin
            // 
            this.tmrLogin.Interval = 200;
            this.tmrLogin.Tick += new System.EventHandler(this.tmrLogin_Tick);
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.Text = "ECM Commander Login";
            this.notifyIcon1.Visible = true;
            // 
            // radioSingleProfile
            // 
            this.radioSingleProfile.Location = new System.Drawing.Point(13, 73);
            this.radioSingleProfile.Name = "radioSingleProfile";
            this.radioSingleProfile.Properties.Caption = "Einzelanmeldung";
            this.radioSingleProfile.Properties.CheckStyle = ((DevExpress.XtraEditors.Controls.CheckStyles)(-1));
            this.radioSingleProfile.Properties.RadioGroupIndex = 1;
            this.radioSingleProfile.Size = new System.Drawing.Size(110, 20);
            this.radioSingleProfile.TabIndex = 19;
            this.radioSingleProfile.TabStop = true;
            this.radioSingleProfile.CheckedChanged += new System.EventHandler(this.radioProfileMode_CheckedChanged);
            // 
            // radioMultiProfile
            // 
            this.radioMultiProfile.Location = new System.Drawing.Point(129, 73);
            this.radioMultiProfile.Name = "radioMultiProfile";
            this.radioMultiProfile.Properties.Caption = "Mehrfachanmeldung";
            this.radioMultiProfile.Properties.CheckStyle = ((DevExpress.XtraEditors.Controls.CheckStyles)(-1));
            this.radioMultiProfile.Properties.RadioGroupIndex = 1;
            this.radioMultiProfile.Size = new System.Drawing.Size(130, 20);
            this.radioMultiProfile.TabIndex = 20;
            this.radioMultiProfile.TabStop = true;
            this.radioMultiProfile.CheckedChanged += new System.EventHandler(this.radioProfileMode_CheckedChanged);
            // 
            // panelSingleProfile — enthält Benutzername, Passwort, Profil usw.
            // 
            this.panelSingleProfile.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelSingleProfile.Controls.Add(this.lblSSOMessage);
            this.panelSingleProfile.Controls.Add(this.lblIndexServerURL);
            this.panelSingleProfile.Controls.Add(this.lblUserName);
            this.panelSingleProfile.Controls.Add(this.panelSSO);
            this.panelSingleProfile.Controls.Add(this.txtUserName);
            this.panelSingleProfile.Controls.Add(this.lblPassword);
            this.panelSingleProfile.Controls.Add(this.chkRememberPassword);
            this.panelSingleProfile.Controls.Add(this.txtPassword);
            this.panelSingleProfile.Controls.Add(this.cmbIndexServerURL);
            this.panelSingleProfile.Location = new System.Drawing.Point(9, 96);
            this.panelSingleProfile.Name = "panelSingleProfile";
            this.panelSingleProfile.Size = new System.Drawing.Size(459, 198);
            this.panelSingleProfile.TabIndex = 21;
            // 
            // panelMulti — Mehrfach-Anmeldung
            // 
            this.panelMulti.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Flat;
            this.panelMulti.Controls.Add(this.chkListProfiles);
            this.panelMulti.Controls.Add(this.chkMultiRemember);
            this.panelMulti.Location = new System.Drawing.Point(9, 96);
            this.panelMulti.Name = "panelMulti";
            this.panelMulti.Size = new System.Drawing.Size(459, 198);
            this.panelMulti.TabIndex = 22;
            this.panelMulti.Visible = false;
            // 
            // chkListProfiles
            // 
            this.chkListProfiles.CheckOnClick = true;
            this.chkListProfiles.Location = new System.Drawing.Point(8, 6);
            this.chkListProfiles.Name = "chkListProfiles";
            this.chkListProfiles.Size = new System.Drawing.Size(443, 164);
            this.chkListProfiles.TabIndex = 0;
            // 
            // chkMultiRemember
            // 
            this.chkMultiRemember.Location = new System.Drawing.Point(8, 174);
            this.chkMultiRemember.Name = "chkMultiRemember";
            this.chkMultiRemember.Properties.Caption = "Benutzer/Passwort merken";
            this.chkMultiRemember.Size = new System.Drawing.Size(200, 20);
            this.chkMultiRemember.TabIndex = 1;
            this.chkMultiRemember.Checked = true;
            // 
            // smoothyStatusControl1
            // 
            this.smoothyStatusControl1.Color1 = System.Drawing.Color.Gold;
            this.smoothyStatusControl1.Color2 = System.Drawing.Color.White;
            this.smoothyStatusControl1.CurrentOffset = 0;
            this.smoothyStatusControl1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.smoothyStatusControl1.Location = new System.Drawing.Point(2, 380);
            this.smoothyStatusControl1.Margin = new System.Windows.Forms.Padding(4);
            this.smoothyStatusControl1.Name = "smoothyStatusControl1";
            this.smoothyStatusControl1.Size = new System.Drawing.Size(475, 8);
            this.smoothyStatusControl1.TabIndex = 11;
            this.smoothyStatusControl1.TopLineColor = System.Drawing.Color.Gray;
            // 
            // FormLogin
            // 
            this.AcceptButton = this.cmdOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new System.Drawing.Size(597, 435);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmdOK);
            this.Controls.Add(this.panelMain);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.IconOptions.Icon = ((System.Drawing.Icon)(resources.GetObject("FormLogin.IconOptions.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormLogin";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "ECMCommander {0}";
            ((System.ComponentModel.ISupportInitialize)(this.panelMain)).EndInit();
            this.panelMain.ResumeLayout(false);
            this.panelMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelSSO)).EndInit();
            this.panelSSO.ResumeLayout(false);
            this.panelSSO.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chkRememberPassword.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbIndexServerURL.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbLanguage.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtPassword.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtUserName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelMulti)).EndInit();
            this.panelMulti.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.chkListProfiles)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkMultiRemember.Properties)).EndInit();
            this.panelStatus.ResumeLayout(false);
            this.panelStatus.PerformLayout();
            this.panelSingleProfile.ResumeLayout(false);
            this.panelSingleProfile.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion
	}
}
