// Stand-in for the maker's Belveza.Sharepoint client of a SharePoint site, as
// SharePointFolderViewControl uses it. The site is a local folder, sharepoint/<url made safe>
// under the stand-in data folder; its subfolders are the document libraries, its own files lie in
// the site's root folder, the parent of each library's root folder. Folder URLs are the site URL
// followed by the library and folder path, e.g. https://host/sites/a/Dokumente/2024.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.SharePoint.Client;

namespace Belveza.Sharepoint
{
    public enum AuthMode
    {
        OnlineSharePointSmart
    }

    public class SharePoint
    {
        private readonly string m_siteUrl;
        private readonly string m_root;

        /// <summary>Connects to the site at url. The local site folder asks for no credentials.</summary>
        public SharePoint(AuthMode mode, string userName, string password, string url, string clientId, string clientSecret,
            string tenantId, string certificateFile, string certificatePassword, byte[] certificateData)
        {
            if (string.IsNullOrEmpty(url))
                throw new ArgumentException("Keine SharePoint-URL angegeben.", nameof(url));
            m_siteUrl = url.TrimEnd('/');
            m_root = StubData.GetServerFolder("sharepoint", m_siteUrl);
        }

        /// <summary>The document libraries of the site, by title.</summary>
        public IEnumerable<List> GetDocLibraries()
        {
            return Directory.GetDirectories(m_root).OrderBy(d => d, StringComparer.OrdinalIgnoreCase)
                .Select(d => new List { Title = Path.GetFileName(d), RootFolder = GetFolder(m_siteUrl + "/" + Path.GetFileName(d)) })
                .ToList();
        }

        public string GetFolderUrl(Folder folder)
        {
            return m_siteUrl + folder.ServerRelativeUrl;
        }

        /// <summary>The folder at a full URL of this site; its parents reach up to the site's root folder.</summary>
        public Folder GetFolder(string fullFolderUrl)
        {
            string url = fullFolderUrl.TrimEnd('/');
            if (!url.Equals(m_siteUrl, StringComparison.OrdinalIgnoreCase) && !url.StartsWith(m_siteUrl + "/", StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("Der Ordner gehört nicht zur Site " + m_siteUrl + ": " + fullFolderUrl);
            string[] parts = url.Substring(m_siteUrl.Length).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (!Directory.Exists(LocalPath(parts)))
                throw new DirectoryNotFoundException("Ordner nicht gefunden: " + fullFolderUrl);

            Folder folder = new Folder { Name = string.Empty, ServerRelativeUrl = string.Empty };
            for (int i = 0; i < parts.Length; i++)
                folder = new Folder { Name = parts[i], ServerRelativeUrl = "/" + string.Join("/", parts, 0, i + 1), ParentFolder = folder };
            return folder;
        }

        public IEnumerable<string> GetFileNames(Folder folder)
        {
            return Directory.GetFiles(LocalPath(folder)).Select(Path.GetFileName).OrderBy(n => n, StringComparer.OrdinalIgnoreCase).ToList();
        }

        /// <summary>Copies a local file into the folder; a file of the same name is replaced.</summary>
        public void UploadFile(string fileName, Folder folder)
        {
            System.IO.File.Copy(fileName, Path.Combine(LocalPath(folder), Path.GetFileName(fileName)), true);
        }

        private string LocalPath(Folder folder)
        {
            return LocalPath(folder.ServerRelativeUrl.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries));
        }

        private string LocalPath(string[] parts)
        {
            return Path.Combine(new[] { m_root }.Concat(parts.Select(Uri.UnescapeDataString)).ToArray());
        }
    }
}
