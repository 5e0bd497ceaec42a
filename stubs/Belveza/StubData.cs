// Where the stand-ins of servers (NGX document server, SharePoint site) keep their data: under the
// folder named by ECMCOMMANDER_STUB_DATA, by default <ApplicationData>/ECMCommanderStub.
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace Belveza
{
    internal static class StubData
    {
        /// <summary>The folder of one server, e.g. ngx/http_localhost_8000 for "http://localhost:8000/".</summary>
        public static string GetServerFolder(string kind, string url)
        {
            string baseFolder = Environment.GetEnvironmentVariable("ECMCOMMANDER_STUB_DATA");
            if (string.IsNullOrEmpty(baseFolder))
                baseFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ECMCommanderStub");
            string safe = Regex.Replace((url ?? string.Empty).Trim().ToLowerInvariant(), "[^a-z0-9.-]+", "_").Trim('_');
            string folder = Path.Combine(baseFolder, kind, string.IsNullOrEmpty(safe) ? "_" : safe);
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
