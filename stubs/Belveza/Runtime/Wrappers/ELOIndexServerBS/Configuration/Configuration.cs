// Stand-in for the connection configuration of the repository wrapper
// (Belveza.Runtime.Wrappers.ELOIndexServerBS.Configuration): the settings of one Index Server
// login and the connection profiles offered at login (one per repository in the stand-in store).
using System;
using System.Collections.Generic;
using System.Linq;
using EloixClient.Server;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Configuration
{
    /// <summary>The settings of one Index Server login.</summary>
    public interface IELOIXConfig
    {
        string IndexServerURL { get; set; }
        string UserName { get; set; }
        string Password { get; set; }
        bool UseSSO { get; set; }
        string RunAs { get; set; }
        string Language { get; set; }
        string Country { get; set; }
        string ApplicationID { get; set; }
        string ApplicationVersion { get; set; }
    }

    public class ELOIXConfig : IELOIXConfig
    {
        public string IndexServerURL { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public bool UseSSO { get; set; }
        public string RunAs { get; set; }
        public string Language { get; set; }
        public string Country { get; set; }
        public string ApplicationID { get; set; }
        public string ApplicationVersion { get; set; }

        /// <summary>Ticket of a running session; with it no password is needed.</summary>
        public string TicketNumber { get; set; }
    }

    /// <summary>Settings of a repository reached by a database connection string instead of an Index Server URL.</summary>
    public class ELOIXConfigXpo : ELOIXConfig
    {
    }

    /// <summary>A connection profile: a name and the settings it logs in with.</summary>
    public class ELOIXProfile
    {
        private readonly string m_url;

        public ELOIXProfile(string baseName, string url)
        {
            BaseName = baseName;
            m_url = url;
        }

        public string BaseName { get; }

        /// <summary>A new config for this profile: URLs go to the Index Server, other connection strings to the database.</summary>
        public IELOIXConfig GetConfig()
        {
            bool http = m_url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || m_url.StartsWith("https://", StringComparison.OrdinalIgnoreCase);
            return http ? new ELOIXConfig { IndexServerURL = m_url } : new ELOIXConfigXpo { IndexServerURL = m_url };
        }

        public override string ToString() => BaseName;
    }

    /// <summary>Lists the profiles: one per repository known to the stand-in store.</summary>
    public class ELOIXProfileManager
    {
        public ELOIXProfile[] GetProfiles()
        {
            var ret = new List<ELOIXProfile>();
            foreach (string url in IXRepository.KnownUrls().OrderBy(u => u, StringComparer.OrdinalIgnoreCase))
            {
                IXRepository repo = IXRepository.Open(url, false);
                ret.Add(new ELOIXProfile(repo?.Data.Name + " (" + url + ")", url));
            }
            return ret.ToArray();
        }
    }
}
