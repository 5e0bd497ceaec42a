using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Newtonsoft.Json;

namespace ECMCommander.Configuration
{
    /// <summary>
    /// Settings the client remembers per profile.
    /// </summary>
    public class ConnectionProfileSettings
    {
        /// <summary>Last opened repository path; empty when none is remembered.</summary>
        public string LastArcPath { get; set; } = string.Empty;
    }

    /// <summary>
    /// A saved connection profile: an ELO Index Server, a Paperless NGX server or
    /// a SharePoint site. The password is stored encrypted (Belveza.Security).
    /// </summary>
    public class ConnectionProfile
    {
        [Browsable(false)]
        public Guid Id { get; set; } = Guid.NewGuid();

        [Category("Allgemein")]
        public string ProfileName { get; set; }

        /// <summary>"ELO", "NGX" or "SharePoint"; empty counts as ELO (older profiles).</summary>
        [Category("Allgemein"), TypeConverter(typeof(ProfileTypeConverter))]
        public string Type { get; set; } = "ELO";

        /// <summary>Address of the server (Index Server URL, NGX URL or SharePoint site).</summary>
        [Category("Allgemein")]
        public string IndexServerURL { get; set; }

        [Category("Anmeldung")]
        public string UserName { get; set; }

        /// <summary>The saved, encrypted password; empty when none is remembered.</summary>
        [Browsable(false)]
        public string Password { get; set; }

        /// <summary>
        /// The password in plain text. Setting it encrypts it into Password; an empty value deletes it.
        /// </summary>
        [JsonIgnore, Category("Anmeldung"), DisplayName("Password"), PasswordPropertyText(true)]
        public string PasswordDecrypted
        {
            get
            {
                if (string.IsNullOrEmpty(Password))
                    return string.Empty;
                return Belveza.Security.Utils.IsEncrypted(Password) ? Belveza.Security.Utils.DecryptPassword(Password) : Password;
            }
            set
            {
                Password = string.IsNullOrEmpty(value) ? string.Empty : Belveza.Security.Utils.EncryptPassword(value);
            }
        }

        /// <summary>Saved token (ELO ticket or NGX API token); takes precedence over the password.</summary>
        [Category("Anmeldung")]
        public string Token { get; set; }

        [Category("Anmeldung")]
        public bool UseMFA { get; set; }

        /// <summary>Login page of the multi-factor login; empty = built from the Index Server URL.</summary>
        [Category("Anmeldung")]
        public string MFAUrl { get; set; }

        [Category("Allgemein")]
        public string LicenseeName { get; set; }

        // SharePoint: app login
        [Category("SharePoint")]
        public string ClientId { get; set; }
        [Category("SharePoint"), PasswordPropertyText(true)]
        public string ClientSecret { get; set; }
        [Category("SharePoint")]
        public string TenantId { get; set; }
        [Category("SharePoint")]
        public string CertificateFile { get; set; }
        [Category("SharePoint"), PasswordPropertyText(true)]
        public string CertificatePassword { get; set; }

        // Direct database access (ELODirectConnection)
        [Category("Datenbank")]
        public string DBDSNName { get; set; }
        [Category("Datenbank")]
        public string DBUserName { get; set; }
        [Category("Datenbank"), PasswordPropertyText(true)]
        public string DBPassword { get; set; }
        [Category("Datenbank")]
        public string AccessManagerDBName { get; set; }
        [Category("Datenbank")]
        public string DocumentManagerDBName { get; set; }

        [Browsable(false)]
        public ConnectionProfileSettings Settings { get; set; } = new ConnectionProfileSettings();

        /// <summary>Shown in selection lists: the profile name, else the URL.</summary>
        public override string ToString()
        {
            return string.IsNullOrEmpty(ProfileName) ? IndexServerURL : ProfileName;
        }
    }

    /// <summary>
    /// Offers the profile types for selection in the property grid.
    /// </summary>
    public class ProfileTypeConverter : StringConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context) { return true; }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(new[] { "ELO", "NGX", "SharePoint" });
        }
    }

    /// <summary>
    /// The saved profiles.
    /// </summary>
    public class ConnectionProfileCollection : List<ConnectionProfile>
    {
        /// <summary>
        /// The first profile with this server URL (ignoring case and a
        /// trailing slash); null when none matches.
        /// </summary>
        public ConnectionProfile LookupConnectionProfile(string indexServerUrl)
        {
            if (string.IsNullOrEmpty(indexServerUrl))
                return null;
            string url = indexServerUrl.TrimEnd('/');
            return this.FirstOrDefault(p => p != null && string.Equals((p.IndexServerURL ?? string.Empty).TrimEnd('/'), url, StringComparison.OrdinalIgnoreCase));
        }
    }
}
