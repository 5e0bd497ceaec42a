// Stand-in for the maker's Belveza.ECM.PaperlessNGX.PaperlessClient: the client of an NGX
// document server as the NGX folder view, keywording form, object editor, split dialog and the
// postbox filing of src use it. It talks to the in-process server stand-in (NgxServer) of its URL;
// each call completes before it returns.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Belveza.ECM.PaperlessNGX
{
    public class PaperlessClient
    {
        private readonly NgxServer m_server;

        public PaperlessClient(string url, string token)
        {
            if (string.IsNullOrEmpty(url))
                throw new ArgumentException("Keine NGX-URL angegeben.", nameof(url));
            Url = url;
            m_server = new NgxServer(url);
        }

        public PaperlessClient(string url, string userName, string password)
            : this(url, (string)null)
        {
        }

        public string Url { get; private set; }

        /// <summary>Null until EnsureLoadedAsync.</summary>
        public PaperlessDocumentTypes DocumentTypes { get; private set; }

        public PaperlessTags Tags { get; private set; }

        public PaperlessCustomFields CustomFields { get; private set; }

        /// <summary>Loads the document types, tags and custom fields once.</summary>
        public Task EnsureLoadedAsync()
        {
            if (DocumentTypes == null)
                Reload();
            return Task.FromResult(0);
        }

        private void Reload()
        {
            DocumentTypes = m_server.GetDocumentTypes();
            Tags = m_server.GetTags();
            CustomFields = m_server.GetCustomFields();
        }

        /// <summary>The first page of the matching documents.</summary>
        public Task<PaperlessDocumentResults> Query(PaperlessQuery query)
        {
            return Task.FromResult(m_server.Query(query ?? new PaperlessQuery(), 1));
        }

        public Task<T> NextResults<T>(T current) where T : PaperlessDocumentResults
        {
            return Task.FromResult((T)m_server.Query(current.Query, current.Page + 1));
        }

        public Task<T> PreviousResults<T>(T current) where T : PaperlessDocumentResults
        {
            return Task.FromResult((T)m_server.Query(current.Query, Math.Max(1, current.Page - 1)));
        }

        public Task<PaperlessDocument> GetDocument(int id)
        {
            return Task.FromResult(m_server.GetDocument(id));
        }

        /// <summary>
        /// Saves the document's original file as targetFolder/fileName. The server keeps no
        /// separate archive version, so original or not, it is the stored file.
        /// </summary>
        public Task Download(string id, string targetFolder, string fileName, bool original)
        {
            m_server.Download(int.Parse(id), Path.Combine(targetFolder, fileName));
            return Task.FromResult(0);
        }

        /// <summary>
        /// Uploads a file as a new document. documentType and tags are ids or names; customFields
        /// are values by field name. created null means now. Gives the new document's id.
        /// </summary>
        public Task<int> StoreDocument(string fileName, DateTime? created, string title, string documentType, string[] tags, Dictionary<string, object> customFields)
        {
            string content = Belveza.Imaging.DX.DevExpressTools.ExtractText(fileName, false, false);
            int id = m_server.StoreDocument(fileName, created, title, documentType, tags, customFields, content);
            // Storing may have created types, tags or fields, so the lists are read again.
            Reload();
            return Task.FromResult(id);
        }

        public PaperlessPatchDocument NewPatchDocument()
        {
            return new PaperlessPatchDocument(CustomFields);
        }

        public Task PatchDocument(int id, PaperlessPatchDocument patch)
        {
            m_server.PatchDocument(id, patch);
            return Task.FromResult(0);
        }
    }
}
