// Stand-in for the maker's Belveza.Management.ELO: the connection profiles of a locally installed
// Java client of the Index Server, which FormLogin imports. No such client is installed on this
// machine, so there are no profiles to read.
using System;
using System.Collections.Generic;

namespace Belveza.Management.ELO
{
    public class JavaClientProfile
    {
        public string Name { get; set; }

        public string IndexServerURL { get; set; }

        /// <summary>The profiles of the local Java client: none, as no Java client is installed here.</summary>
        public static List<JavaClientProfile> GetProfiles()
        {
            return new List<JavaClientProfile>();
        }

        /// <summary>The login page of the Index Server's auth plug-in for this profile.</summary>
        public string GetOAuthLoginUrl(string configId, string clientUrl)
        {
            if (string.IsNullOrEmpty(IndexServerURL))
                return string.Empty;
            string root = IndexServerURL.TrimEnd('/');
            if (root.EndsWith("/ix", StringComparison.OrdinalIgnoreCase))
                root = root.Substring(0, root.Length - "/ix".Length);
            return root + "/plugin/de.elo.ix.plugin.auth/login/?clientUrl=" + Uri.EscapeDataString(clientUrl) + "&configId=" + Uri.EscapeDataString(configId);
        }
    }
}
