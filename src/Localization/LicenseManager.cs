/*
 * Decides whether the application runs licensed or as a demo by looking for files matching
 * ecmcommander*.lic in the application base folder, the entry assembly's folder and the current
 * directory, and derives a customer name from such a file. IsLicensed caches its first answer, so
 * a license file added or removed later is not noticed, while GetCustomerDisplayName scans again
 * on every call. Both walk the same candidate list, and any exception for one directory is
 * swallowed so that the next one is tried.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace ECMCommander.Localization
{
    public static class LicenseManager
    {
        /// <summary>
        /// Die Demo-Meldung, die angezeigt wird, wenn KEIN gültiges
        /// ECMCommander-Lizenz-File gefunden wurde.
        /// </summary>
        public const string DemoMessage = "This is a training / demo version of ECMCommander. Get your supported license and source code through support contract of ECMCommander by contacting sales@vendor.example.";

        /// <summary>
        /// Null until IsLicensed first runs; after that it holds the scan result for the rest of
        /// the process.
        /// </summary>
        private static bool? m_licensed;

        public static bool IsLicensed()
        {
            if (m_licensed.HasValue) return m_licensed.Value;

            bool found = false;
            foreach (string dir in CandidateDirectories())
            {
                try
                {
                    if (Directory.Exists(dir))
                    {
                        // Only the folder itself is searched, not subfolders; for example,
                        // ecmcommander-site.lic matches.
                        string[] files = Directory.GetFiles(dir, "ecmcommander*.lic", SearchOption.TopDirectoryOnly);
                        if (files != null && files.Length > 0)
                        {
                            found = true;
                            break;
                        }
                    }
                }
                catch { /* silently ignore & continue with next candidate */ }
            }
            m_licensed = found;
            return found;
        }

        public static bool IsDemo() { return !IsLicensed(); }

        /// <summary>
        /// Liefert einen vom Kunden sichtbaren Lizenz-Name.
        /// - Bei vorhandenem .lic: der im File hinterlegte Kundenname (Zeile "Customer=..." / "CustomerName=..." /
        ///   "Licensee=..." oder als Zeile ohne Schlüssel), falls verfügbar,
        ///   ansonsten der Datei-Name (ohne ".lic").
        /// - Ohne Lizenz: "Free / Unlicensed"
        /// </summary>
        public static string GetCustomerDisplayName()
        {
            foreach (string dir in CandidateDirectories())
            {
                try
                {
                    if (!Directory.Exists(dir)) continue;
                    string[] files = Directory.GetFiles(dir, "ecmcommander*.lic", SearchOption.TopDirectoryOnly);
                    if (files == null || files.Length == 0) continue;
                    // Directory.GetFiles does not guarantee an order, so with several license
                    // files in one folder, which one is used is not fixed.
                    string file = files[0];
                    string customer = ReadCustomerFromLicense(file);
                    if (!string.IsNullOrEmpty(customer)) return customer;
                    // Fallback when no name line is found, for example ecmcommander-site.lic gives
                    // ecmcommander-site.
                    string fileName = Path.GetFileNameWithoutExtension(file);
                    if (!string.IsNullOrEmpty(fileName)) return fileName;
                }
                catch { /* silently ignore & continue with next candidate */ }
            }
            // Reached only when no candidate directory yields a matching file.
            return "Free / Unlicensed";
        }

        private static string ReadCustomerFromLicense(string file)
        {
            try
            {
                string[] lines = File.ReadAllLines(file);
                foreach (string raw in lines)
                {
                    string line = (raw ?? string.Empty).Trim();
                    if (line.Length == 0) continue;
                    int eqIndex = line.IndexOf('=');
                    // eqIndex > 0 requires a non-empty key, so "Licensee = Site Ltd" returns "Site
                    // Ltd", other keys such as "Version=2" are skipped, and a line starting with
                    // '=' falls through to the raw-line check below.
                    if (eqIndex > 0)
                    {
                        string key = line.Substring(0, eqIndex).Trim();
                        if (string.Equals(key, "Customer", StringComparison.OrdinalIgnoreCase)
                            || string.Equals(key, "CustomerName", StringComparison.OrdinalIgnoreCase)
                            || string.Equals(key, "Licensee", StringComparison.OrdinalIgnoreCase))
                            return line.Substring(eqIndex + 1).Trim();
                        continue;
                    }
                    // Raw single-line licenses (no "key=value" format)
                    if (!line.StartsWith("{") && !line.StartsWith("<")) return line;
                }
            }
            catch { /* silently ignore */ }
            // Empty when no line qualifies or the file cannot be read, which makes the caller use
            // the file name.
            return string.Empty;
        }

        private static IEnumerable<string> CandidateDirectories()
        {
            List<string> dirs = new List<string>();
            // Each source is added in its own try block, so one that throws doesn't drop the
            // others.
            try { dirs.Add(AppDomain.CurrentDomain.BaseDirectory); } catch { }
            try
            {
                Assembly entry = Assembly.GetEntryAssembly();
                if (entry != null && !string.IsNullOrEmpty(entry.Location))
                    dirs.Add(Path.GetDirectoryName(entry.Location));
            }
            catch { }
            try { dirs.Add(Environment.CurrentDirectory); } catch { }
            var query = ((IEnumerable<string>)dirs).Where(d => !string.IsNullOrEmpty(d));
            // Removes case-insensitive duplicates, such as base and current directory being the
            // same folder; strings that differ only by a trailing separator count as different.
            return query.Distinct(StringComparer.OrdinalIgnoreCase);
        }
    }
}
