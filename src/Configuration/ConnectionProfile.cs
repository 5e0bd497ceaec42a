using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Newtonsoft.Json;

namespace ECMCommander.Configuration
{
    /// <summary>
    /// Einstellungen, die der Client je Profil merkt.
    /// </summary>
    public class ConnectionProfileSettings
    {
        /// <summary>Zuletzt geoeffneter Archivpfad; leer, wenn keiner gemerkt ist.</summary>
        public string LastArcPath { get; set; } = string.Empty;
    }

    /// <summary>
    /// Ein gespeichertes Verbindungsprofil: ein ELO-Indexserver, ein Paperless-NGX-Server oder
    /// eine SharePoint-Site. Das Passwort wird verschluesselt gespeichert (Belveza.Security).
    /// </summary>
    public class ConnectionProfile
    {
        [Browsable(false)]
        public Guid Id { get; set; } = Guid.NewGuid();

        [Category("Allgemein")]
        public string ProfileName { get; set; }

        /// <summary>"ELO", "NGX" oder "SharePoint"; leer gilt als ELO (aeltere Profile).</summary>
        [Category("Allgemein"), TypeConverter(typeof(ProfileTypeConverter))]
        public string Type { get; set; } = "ELO";

        /// <summary>Adresse des Servers (Indexserver-URL, NGX-URL oder SharePoint-Site).</summary>
        [Category("Allgemein")]
        public string IndexServerURL { get; set; }

        [Category("Anmeldung")]
        public string UserName { get; set; }

        /// <summary>Das gespeicherte, verschluesselte Passwort; leer, wenn keines gemerkt ist.</summary>
        [Browsable(false)]
        public string Password { get; set; }

        /// <summary>
        /// Das Passwort im Klartext. Setzen verschluesselt es in Password; ein leerer Wert loescht es.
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

        /// <summary>Gespeichertes Token (ELO-Ticket oder NGX-API-Token); hat Vorrang vor dem Passwort.</summary>
        [Category("Anmeldung")]
        public string Token { get; set; }

        [Category("Anmeldung")]
        public bool UseMFA { get; set; }

        /// <summary>Anmeldeseite der Mehrfaktor-Anmeldung; leer = aus der Indexserver-URL gebildet.</summary>
        [Category("Anmeldung")]
        public string MFAUrl { get; set; }

        [Category("Allgemein")]
        public string LicenseeName { get; set; }

        // SharePoint: App-Anmeldung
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

        // Direkter Datenbankzugriff (ELODirectConnection)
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

        /// <summary>Anzeige in Auswahllisten: der Profilname, sonst die URL.</summary>
        public override string ToString()
        {
            return string.IsNullOrEmpty(ProfileName) ? IndexServerURL : ProfileName;
        }
    }

    /// <summary>
    /// Bietet im Eigenschaftenfenster die Profiltypen zur Auswahl an.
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
    /// Die gespeicherten Profile.
    /// </summary>
    public class ConnectionProfileCollection : List<ConnectionProfile>
    {
        /// <summary>
        /// Das erste Profil mit dieser Server-URL (ohne Gross-/Kleinschreibung und
        /// abschliessenden Schraegstrich); null, wenn keines passt.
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
