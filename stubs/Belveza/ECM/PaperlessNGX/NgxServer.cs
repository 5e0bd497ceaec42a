// Stand-in for the NGX document server, in process: one store per server URL in the folder
// ngx/<url made safe> under the stand-in data folder (store.json with the document types, tags,
// custom fields and documents; files/<id><ext> with each document's original file). Unknown type,
// tag and field names given when storing a document are created, as the keywording forms send
// names as well as ids. Only an http or https address is served: at any other address the
// server can't be reached, and each request fails as a client's would.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;

namespace Belveza.ECM.PaperlessNGX
{
    internal class NgxServer
    {
        private class Store
        {
            /// <summary>
            /// One counter numbers the document types, tags, custom fields and documents alike, so
            /// in this stub an id is unique across all four kinds and a new tag can take a number
            /// that lies between two document ids; the real server numbers each kind on its own.
            /// </summary>
            [JsonProperty("next_id")] public int NextId = 1;
            [JsonProperty("document_types")] public List<PaperlessDocumentType> DocumentTypes = new List<PaperlessDocumentType>();
            [JsonProperty("tags")] public List<PaperlessTagDefinition> Tags = new List<PaperlessTagDefinition>();
            [JsonProperty("custom_fields")] public List<PaperlessCustomFieldDefinition> CustomFields = new List<PaperlessCustomFieldDefinition>();
            [JsonProperty("documents")] public List<PaperlessDocument> Documents = new List<PaperlessDocument>();
        }

        private readonly string m_url;
        private string m_folder;

        public NgxServer(string url)
        {
            m_url = url;
        }

        private string StoreFile { get { return Path.Combine(m_folder, "store.json"); } }

        /// <summary>The store folder of the server; throws when the address can't be reached.</summary>
        private string Connect()
        {
            Uri uri;
            if (!Uri.TryCreate(m_url, UriKind.Absolute, out uri) || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
                throw new HttpRequestException("Der NGX-Server unter " + m_url + " ist nicht erreichbar.");
            return m_folder ?? (m_folder = StubData.GetServerFolder("ngx", m_url));
        }

        private T Read<T>(Func<Store, T> read)
        {
            lock (string.Intern(Connect()))
                return read(Load());
        }

        private T Change<T>(Func<Store, T> change)
        {
            lock (string.Intern(Connect()))
            {
                Store store = Load();
                T result = change(store);
                File.WriteAllText(StoreFile, JsonConvert.SerializeObject(store, Formatting.Indented));
                return result;
            }
        }

        private Store Load()
        {
            return File.Exists(StoreFile) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(StoreFile)) : new Store();
        }

        public PaperlessDocumentTypes GetDocumentTypes()
        {
            return Read(s => new PaperlessDocumentTypes { Results = s.DocumentTypes, Count = s.DocumentTypes.Count });
        }

        public PaperlessTags GetTags()
        {
            return Read(s => new PaperlessTags { Results = s.Tags, Count = s.Tags.Count });
        }

        public PaperlessCustomFields GetCustomFields()
        {
            return Read(s => new PaperlessCustomFields { Results = s.CustomFields, Count = s.CustomFields.Count });
        }

        /// <summary>One page (from 1) of the matching documents, newest first.</summary>
        public PaperlessDocumentResults Query(PaperlessQuery query, int page)
        {
            return Read(s =>
            {
                IEnumerable<PaperlessDocument> docs = s.Documents;
                if (!string.IsNullOrWhiteSpace(query.Fulltext))
                {
                    string[] words = query.Fulltext.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    // Full text here is a case-insensitive substring test: each word must occur
                    // somewhere in the title, original file name or content joined together, with
                    // no word stemming or ranking, unlike the real server's search index.
                    docs = docs.Where(d => words.All(w => (d.Title + "\n" + d.OriginalFileName + "\n" + d.Content).IndexOf(w, StringComparison.OrdinalIgnoreCase) >= 0));
                }
                if (query.DocumentType.Count > 0)
                    docs = docs.Where(d => d.DocumentType.HasValue && query.DocumentType.Contains(d.DocumentType.Value.ToString(CultureInfo.InvariantCulture)));
                foreach (string tagName in query.Tags)
                {
                    var tag = s.Tags.FirstOrDefault(t => string.Equals(t.Name, tagName, StringComparison.OrdinalIgnoreCase));
                    docs = docs.Where(d => tag != null && d.Tags.Contains(tag.Id.Value));
                }
                if (query.CreateDateStart.HasValue)
                    docs = docs.Where(d => ParseDate(d.Created) >= query.CreateDateStart.Value);
                if (query.CreateDateEnd.HasValue)
                    docs = docs.Where(d => ParseDate(d.Created) < query.CreateDateEnd.Value);

                var all = docs.OrderByDescending(d => ParseDate(d.Created)).ThenByDescending(d => d.Id).ToList();
                int size = query.PageSize > 0 ? query.PageSize : all.Count;
                return new PaperlessDocumentResults
                {
                    Query = query,
                    Count = all.Count,
                    Page = page,
                    PageSize = size,
                    Results = all.Skip((page - 1) * size).Take(size).ToList()
                };
            });
        }

        public PaperlessDocument GetDocument(int id)
        {
            return Read(s => FindDocument(s, id));
        }

        /// <summary>Stores a copy of the file as a new document; gives the new document's id.</summary>
        public int StoreDocument(string fileName, DateTime? created, string title, string documentType, string[] tags, Dictionary<string, object> customFields, string content)
        {
            return Change(s =>
            {
                string now = DateTime.Now.ToString("s", CultureInfo.InvariantCulture);
                var doc = new PaperlessDocument
                {
                    Id = s.NextId++,
                    Title = string.IsNullOrEmpty(title) ? Path.GetFileNameWithoutExtension(fileName) : title,
                    Content = content,
                    Created = created.HasValue ? created.Value.ToString("s", CultureInfo.InvariantCulture) : now,
                    Modified = now,
                    OriginalFileName = Path.GetFileName(fileName)
                };
                // The stub makes no archived version of a file: the archived name is the original
                // name, and the copy kept under files/ is the uploaded file unchanged, whereas the
                // real server can produce a separate archive file.
                doc.ArchivedFileName = doc.OriginalFileName;
                if (!string.IsNullOrEmpty(documentType))
                    doc.DocumentType = ResolveDocumentType(s, documentType).Id;
                foreach (string tag in tags ?? new string[0])
                    doc.Tags.Add(ResolveTag(s, tag).Id.Value);
                foreach (var field in customFields ?? new Dictionary<string, object>())
                    doc.CustomFields.Add(new PaperlessCustomFieldValue { Field = ResolveField(s, field.Key).Id, NativeValue = field.Value });

                Directory.CreateDirectory(Path.Combine(m_folder, "files"));
                File.Copy(fileName, DocumentFile(doc), true);
                s.Documents.Add(doc);
                return doc.Id.Value;
            });
        }

        public void PatchDocument(int id, PaperlessPatchDocument patch)
        {
            Change(s =>
            {
                PaperlessDocument doc = FindDocument(s, id);
                if (patch.Title != null) doc.Title = patch.Title;
                if (patch.DocumentType.HasValue) doc.DocumentType = patch.DocumentType;
                if (patch.Tags != null) doc.Tags = new List<int>(patch.Tags);
                if (patch.CustomFields != null) doc.CustomFields = new List<PaperlessCustomFieldValue>(patch.CustomFields);
                doc.Modified = DateTime.Now.ToString("s", CultureInfo.InvariantCulture);
                return doc;
            });
        }

        /// <summary>Copies the document's original file to targetFile.</summary>
        public void Download(int id, string targetFile)
        {
            PaperlessDocument doc = GetDocument(id);
            File.Copy(DocumentFile(doc), targetFile, true);
        }

        private string DocumentFile(PaperlessDocument doc)
        {
            return Path.Combine(m_folder, "files", doc.Id.Value.ToString(CultureInfo.InvariantCulture) + doc.GetExtension());
        }

        private static PaperlessDocument FindDocument(Store s, int id)
        {
            PaperlessDocument doc = s.Documents.FirstOrDefault(d => d.Id == id);
            if (doc == null)
                throw new InvalidOperationException("Dokument " + id + " nicht gefunden.");
            return doc;
        }

        private static DateTime ParseDate(string value)
        {
            DateTime date;
            return DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out date) ? date : DateTime.MinValue;
        }

        private static PaperlessDocumentType ResolveDocumentType(Store s, string idOrName)
        {
            var types = new PaperlessDocumentTypes { Results = s.DocumentTypes };
            PaperlessDocumentType type = types.LookupDocType(idOrName, true);
            if (type == null)
                s.DocumentTypes.Add(type = new PaperlessDocumentType { Id = s.NextId++, Name = idOrName });
            return type;
        }

        private static PaperlessTagDefinition ResolveTag(Store s, string idOrName)
        {
            var tags = new PaperlessTags { Results = s.Tags };
            PaperlessTagDefinition tag = tags.LookupDefinition(idOrName, true);
            if (tag == null)
                s.Tags.Add(tag = new PaperlessTagDefinition { Id = s.NextId++, Name = idOrName });
            return tag;
        }

        private static PaperlessCustomFieldDefinition ResolveField(Store s, string name)
        {
            PaperlessCustomFieldDefinition field = s.CustomFields.FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
            if (field == null)
                s.CustomFields.Add(field = new PaperlessCustomFieldDefinition { Id = s.NextId++, Name = name });
            return field;
        }
    }
}
