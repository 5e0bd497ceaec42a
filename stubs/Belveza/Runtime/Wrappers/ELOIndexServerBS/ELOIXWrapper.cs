// Stand-in for the repository wrapper (Belveza.Runtime.Wrappers.ELOIndexServerBS.ELOIXWrapper):
// a signed-in Index Server repository. Each call is a thin step over the Index Server stand-in
// (EloixClient.IndexServer.IXConnIXServicePortIF_2), which keeps the repository.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Configuration;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Scripting;
using EloixClient.IndexServer;
using EloixClient.Server;
using Newtonsoft.Json;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    public class ELOIXWrapper : IELOIXWrapper, IELOHasIxInterface
    {
        /// <summary>The delimiter of repository paths.</summary>
        public const string ELODelimiter = "¶";

        private const string ExportIndexFile = "ECMExport.json";
        private static readonly string[] TextExtensions = { ".txt", ".csv", ".xml", ".json", ".htm", ".html", ".js", ".vbs", ".md", ".log", ".ini", ".cfg", ".properties" };

        private readonly IELOIXConfig m_config;
        private IXConnIXServicePortIF_2 m_ix;
        private ELOMaskCache m_maskCache;
        private ELOUserProfile m_userProfile;
        private ScriptManager m_scriptManager;

        public ELOIXWrapper(ELOIXConfig config)
        {
            m_config = config;
        }

        protected ELOIXWrapper(IELOIXConfig config)
        {
            m_config = config;
        }

        /// <summary>The version the Index Server of a URL reports.</summary>
        public static string GetIXVersion(string url) => IXConnIXServicePortIF_2.GetServerVersion(url);

        public IXConnIXServicePortIF_2 IndexServer => m_ix;
        public IELOIXConfig Config => m_config;
        public int ActiveUserId => m_ix == null ? -1 : m_ix.User.id;
        public string ActiveUserName => m_ix?.User.name;
        public bool IncludeDeleted { get; set; }

        /// <summary>The members read with an object; the stand-in always reads all of them.</summary>
        public EditInfoZ EditInfoZ { get; set; }

        public ELOMaskCache MaskCache => m_maskCache ?? (m_maskCache = new ELOMaskCache(this));
        public ELOServerInfo ServerInfo => new ELOServerInfo(m_ix.getServerInfo());
        public StoreCapabilities StoreCapabilities => StoreCapabilities.SCRepositoryModule | StoreCapabilities.SCSearch | StoreCapabilities.SCWorkFlowModule
            | StoreCapabilities.SCClipboard | StoreCapabilities.SCCheckout | StoreCapabilities.SCMailModule | StoreCapabilities.SCAdministration;

        public ELOUserProfile UserProfile => m_userProfile ?? (m_userProfile = new ELOUserProfile(this, m_ix.checkoutUserProfile(m_ix.User.id)));

        public string CachePath
        {
            get
            {
                string dir = Path.Combine(Path.GetTempPath(), "ECMCommanderCache", IXRepository.SafeName(m_config.IndexServerURL));
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public ScriptManager ScriptManager => m_scriptManager ?? (m_scriptManager = new ScriptManager(this));

        // ---------------------------------------------------------------- session

        public void Login()
        {
            string ticket = (m_config as ELOIXConfig)?.TicketNumber;
            m_ix = IXConnIXServicePortIF_2.Login(m_config.IndexServerURL, m_config.UserName, m_config.Password, m_config.RunAs, ticket, m_config.UseSSO, m_config.ApplicationID);
            m_maskCache = null;
            m_userProfile = null;
            m_scriptManager = null;
        }

        public void Logout()
        {
            m_ix?.logout();
            m_ix = null;
        }

        public string GetArcName() => m_ix.getServerInfo().instanceName;

        /// <summary>The names of all repositories of the stand-in store.</summary>
        public string[] GetArchiveNames() => IXRepository.KnownUrls().Select(u => IXRepository.Open(u, false)?.Data.Name).Where(n => n != null).ToArray();

        public string GetIXVersion() => m_ix.getServerInfo().version;

        public string GetTicketNumber() => m_ix.Ticket;

        /// <summary>The form server beside the Index Server: same host, path /wf/.</summary>
        public string GetWorkflowFormServerURL()
        {
            var u = new Uri(m_config.IndexServerURL);
            return u.GetLeftPart(UriPartial.Authority) + "/wf/";
        }

        // ---------------------------------------------------------------- objects

        private ELORepositoryNode Node(Sord s) => new ELORepositoryNode(s, this);

        public ELORepositoryNode ReadNode(string objId) => ReadNode(objId, ReadNodeFlags.Node);

        public ELORepositoryNode ReadNode(string objId, ReadNodeFlags flags) => Node(m_ix.checkoutSord(objId, EditInfoC.mbSord, LockC.NO).sord);

        /// <summary>The children of a folder (references included), optionally only those whose name matches the filter.</summary>
        public ELORepositoryNodeCollection CollectChildList(string parentId, string nameFilter, bool includeFolders, bool includeDocuments)
        {
            var ret = new ELORepositoryNodeCollection();
            foreach (Sord s in m_ix.checkoutChildren(parentId, IncludeDeleted))
            {
                bool doc = s.type >= SordC.LBT_DOCUMENT;
                if ((doc && !includeDocuments) || (!doc && !includeFolders)) continue;
                if (!string.IsNullOrEmpty(nameFilter) && !IXServicePortIFAuth.Like(s.name, nameFilter)) continue;
                ret.Add(Node(s));
            }
            return ret;
        }

        /// <summary>A new folder below the parent; it is stored by WriteNode.</summary>
        public ELORepositoryNode CreateNode(string parentId) => Node(m_ix.createSord(parentId, null, null).sord);

        /// <summary>A new document below the parent; it is stored by WriteNode.</summary>
        public ELORepositoryNode CreateDocument(string parentId) => Node(m_ix.createDoc(parentId, null).sord);

        /// <summary>Creates a folder and returns its id.</summary>
        public string CreateFolder(string parentId, string name, string maskName)
        {
            Sord s = m_ix.createSord(parentId, string.IsNullOrEmpty(maskName) ? null : maskName, null).sord;
            s.name = name;
            return m_ix.checkinSord(s, SordC.mbAll, LockC.NO).ToString();
        }

        /// <summary>Stores a node: a new one (ID below 1) is created below ParentID (the root when none).</summary>
        public void WriteNode(ELORepositoryNode node)
        {
            Sord s = node.Collect();
            if (!string.IsNullOrEmpty(s.maskName))
            {
                ELODocMask byName = MaskCache[s.maskName];
                if (byName != null) s.mask = byName.ID;
            }
            ELODocMask mask = MaskCache[s.mask.ToString()];
            if (mask == null)
                throw new IXException("Maske nicht gefunden: " + s.mask);
            s.maskName = mask.Name;
            foreach (ObjKey k in s.objKeys)
            {
                ELODocMaskLine line = mask.Lines.FirstOrDefault(l => string.Equals(l.Name, k.name, StringComparison.OrdinalIgnoreCase));
                if (line != null) k.id = line.Index;
            }
            if (s.id <= 0 && s.parentId <= 0)
                s.parentId = IXRepository.ROOT_ID;
            int id = m_ix.checkinSord(s, SordC.mbAll, LockC.NO);
            node.m_sord = m_ix.checkoutSord(id.ToString(), EditInfoC.mbSord, LockC.NO).sord;
            node.m_wrapper = this;
        }

        internal void WriteColor(ELORepositoryNode node)
        {
            Sord s = m_ix.checkoutSord(node.ID.ToString(), EditInfoC.mbSord, LockC.NO).sord;
            s.kind = node.ColorID;
            m_ix.checkinSord(s, SordC.mbAll, LockC.NO);
        }

        public void DeleteObject(string objId, bool deleteFinally) => m_ix.deleteSord(null, objId, LockC.NO, deleteFinally);

        public string CreateRepositoryPath(string path, string delimiter) => CreateRepositoryPath(path, delimiter, null, null, null);

        /// <summary>Creates the missing folders of a path (from startId, else the root) and returns the id of the last one.</summary>
        public string CreateRepositoryPath(string path, string delimiter, string folderMaskName, string documentMaskName, string startId)
        {
            Sord cur = m_ix.checkoutSord(string.IsNullOrEmpty(startId) ? IXRepository.ROOT_ID.ToString() : startId, EditInfoC.mbSord, LockC.NO).sord;
            foreach (string part in path.Split(new[] { delimiter }, StringSplitOptions.RemoveEmptyEntries))
            {
                Sord next = m_ix.checkoutChildren(cur.id.ToString(), false).FirstOrDefault(c => c.type < SordC.LBT_DOCUMENT && string.Equals(c.name, part, StringComparison.OrdinalIgnoreCase));
                if (next == null)
                {
                    string id = CreateFolder(cur.id.ToString(), part, folderMaskName);
                    next = m_ix.checkoutSord(id, EditInfoC.mbSord, LockC.NO).sord;
                }
                cur = next;
            }
            return cur.id.ToString();
        }

        /// <summary>The GUID of the object at a path, empty when there is none.</summary>
        public string LookupRepositoryPath(string path, string delimiter)
        {
            try
            {
                return m_ix.checkoutSord("ARCPATH:" + delimiter + path.TrimStart(delimiter.ToCharArray()), EditInfoC.mbSord, LockC.NO).sord.guid;
            }
            catch (IXException)
            {
                return string.Empty;
            }
        }

        public string GetParentID(string objId, bool asGuid)
        {
            Sord s = m_ix.checkoutSord(objId, EditInfoC.mbSord, LockC.NO).sord;
            return asGuid ? m_ix.checkoutSord(s.parentId.ToString(), EditInfoC.mbSord, LockC.NO).sord.guid : s.parentId.ToString();
        }

        public string GetSordGuid(int objId) => m_ix.checkoutSord(objId.ToString(), EditInfoC.mbSord, LockC.NO).sord.guid;

        /// <summary>The id of an object given by id, GUID or path; -1 when there is none.</summary>
        public int GetSordID(string objIdOrGuid)
        {
            if (string.IsNullOrEmpty(objIdOrGuid)) return -1;
            try
            {
                return m_ix.checkoutSord(objIdOrGuid, EditInfoC.mbSord, LockC.NO).sord.id;
            }
            catch (IXException)
            {
                return -1;
            }
        }

        /// <summary>The short name; without nameOnly followed by the memo, with withPath preceded by the path.</summary>
        public string GetShortDescription(string objId, bool nameOnly, bool withPath)
        {
            Sord s = m_ix.checkoutSord(objId, EditInfoC.mbSord, LockC.NO).sord;
            string ret = s.name;
            if (!nameOnly && !string.IsNullOrEmpty(s.desc)) ret += " - " + s.desc;
            if (withPath && s.refPaths != null && s.refPaths.Length > 0) ret = s.refPaths[0].pathAsString + ELODelimiter + ret;
            return ret;
        }

        public void LockSord(string objId, bool throwIfLocked) => m_ix.lockSord(objId, true);

        public void UnlockSord(string objId, bool force) => m_ix.lockSord(objId, false);

        public void AddLink(string fromId, string toId) => m_ix.linkSords(fromId, new[] { toId });

        public string[] CollectLinks(string objId, bool asIds) => m_ix.checkoutLinks(objId).Select(s => asIds ? s.id.ToString() : s.guid).ToArray();

        public void CreateReference(string objId, string newParentId) => m_ix.refSord(null, newParentId, objId);

        public void MoveReference(string objId, string oldParentId, string newParentId) => m_ix.refSord(oldParentId, newParentId, objId);

        // ---------------------------------------------------------------- documents

        /// <summary>The version an id names: "!id" a version, otherwise the work version of the object.</summary>
        private DocVersion versionOf(string objId)
        {
            if (objId.StartsWith("!"))
            {
                Sord owner;
                DocVersion v = m_ix.checkoutDocVersion(int.Parse(objId.Substring(1)), out owner);
                if (v == null) throw new IXException("Dokumentversion nicht gefunden: " + objId);
                return v;
            }
            Sord s = m_ix.checkoutSord(objId, EditInfoC.mbSord, LockC.NO).sord;
            if (s.docVersion == null) throw new IXException("Eintrag hat keine Dokumentdatei: " + s.name);
            return s.docVersion;
        }

        /// <summary>Writes a version to a file; the file name gets the document's extension when it has another one.</summary>
        public void DownloadDocument(string objId, ref string fileName)
        {
            DocVersion v = versionOf(objId);
            if (!string.IsNullOrEmpty(v.ext) && !string.Equals(Path.GetExtension(fileName), v.ext, StringComparison.OrdinalIgnoreCase))
                fileName += v.ext;
            string dir = Path.GetDirectoryName(Path.GetFullPath(fileName));
            Directory.CreateDirectory(dir);
            using (Stream src = m_ix.openVersion(v.id.ToString()))
            using (FileStream dst = File.Create(fileName))
                src.CopyTo(dst);
        }

        public void DownloadDocument(string objId, Stream stream, ref string version, ELOTransferStatus status)
        {
            DocVersion v = versionOf(objId);
            version = v.version;
            copy(m_ix.openVersion(v.id.ToString()), stream, status);
        }

        public void DownloadFile(string url, Stream stream, ELOTransferStatus status) => copy(m_ix.openVersion(url), stream, status);

        private static void copy(Stream src, Stream dst, ELOTransferStatus status)
        {
            using (src)
            {
                var buf = new byte[81920];
                int n;
                while ((n = src.Read(buf, 0, buf.Length)) > 0)
                {
                    dst.Write(buf, 0, n);
                    if (status != null) status.BytesTransferred += n;
                }
            }
        }

        /// <summary>Stores a new document from a file below parentId and returns its id.</summary>
        public string StoreDocument(string fileName, string version, string shortName, string memo, DateTime insertDate, DateTime externalDate,
            string maskName, string[] keyNames, string[] keyValues, string parentId, string acl)
        {
            ELORepositoryNode node = Node(m_ix.createDoc(parentId, string.IsNullOrEmpty(maskName) ? null : maskName).sord);
            node.ShortName = string.IsNullOrEmpty(shortName) ? Path.GetFileNameWithoutExtension(fileName) : shortName;
            node.Memo = memo;
            node.InsertDate = insertDate;
            node.ExternalDate = externalDate;
            for (int i = 0; keyNames != null && i < keyNames.Length; i++)
                node.Keys.SetValue(keyNames[i], keyValues != null && i < keyValues.Length ? keyValues[i] : null);
            if (!string.IsNullOrEmpty(acl))
                node.ACL = string.Join(",", acl.Split(';').Select(e => e.Split(',')).Select(p => p.Length > 1 ? p[1].Trim() + p[0].Trim() : p[0].Trim()));
            WriteNode(node);
            using (FileStream fs = File.OpenRead(fileName))
                m_ix.checkinDocVersion(node.ID.ToString(), fs, Path.GetExtension(fileName), version, null, false);
            return node.ID.ToString();
        }

        /// <summary>Stores a file as new work version of a document and returns the object id.</summary>
        public string StoreDocumentVersion(string objId, string fileName, string comment)
        {
            return StoreDocumentVersion(new ELOStoreDocumentOptions { ObjectID = objId, FileName = fileName, Comment = comment }, null);
        }

        public string StoreDocumentVersion(ELOStoreDocumentOptions options, ELOTransferStatus status)
        {
            Stream content = options.FileStream ?? File.OpenRead(options.FileName);
            try
            {
                DocVersion v = m_ix.checkinDocVersion(options.ObjectID, content, Path.GetExtension(options.FileName ?? string.Empty), options.Version, options.Comment, false);
                // the checked-in version ends the user's own checkout (its lock), as the server's checkin does
                if (m_ix.checkoutSord(v.objId.ToString(), EditInfoC.mbSord, LockC.NO).sord.lockId == ActiveUserId) m_ix.lockSord(v.objId.ToString(), false);
                if (status != null) status.BytesTransferred = v.size;
                return v.objId.ToString();
            }
            finally
            {
                if (options.FileStream == null) content.Dispose();
            }
        }

        public void AddAttachment(string objId, string fileName, string comment, string version)
        {
            using (FileStream fs = File.OpenRead(fileName))
                m_ix.checkinDocVersion(objId, fs, Path.GetExtension(fileName), version, comment, true);
        }

        /// <summary>Stores a signature file as attachment version of the document.</summary>
        public void AddSignature(string objId, string fileName) => AddAttachment(objId, fileName, "Signatur", null);

        public ELODocVersion[] GetDocumentVersions(string objId) => GetDocumentVersions(objId, "-1");

        /// <summary>
        /// Versions of a document: docId names one version, "-1" asks for all (oldest first), an
        /// empty docId for the work version.
        /// </summary>
        public ELODocVersion[] GetDocumentVersions(string objId, string docId)
        {
            int vid;
            if (int.TryParse(docId, out vid) && vid > 0)
            {
                Sord owner;
                DocVersion v = m_ix.checkoutDocVersion(vid, out owner);
                return v == null ? new ELODocVersion[0] : new[] { new ELODocVersion(v, this) };
            }
            Document d = m_ix.checkoutDoc(objId);
            var list = d.docs.Where(v => !v.deleted);
            if (string.IsNullOrEmpty(docId)) list = list.Where(v => v.workVersion);
            return list.OrderBy(v => v.id).Select(v => new ELODocVersion(v, this)).ToArray();
        }

        public ELODocVersion GetDocumentWorkVersion(string objId)
        {
            bool isFolder = false;
            return GetDocumentWorkVersion(objId, ref isFolder);
        }

        public ELODocVersion GetDocumentWorkVersion(string objId, ref bool isFolder)
        {
            Sord s = m_ix.checkoutSord(objId, EditInfoC.mbSord, LockC.NO).sord;
            isFolder = s.type < SordC.LBT_DOCUMENT;
            return s.docVersion == null ? null : new ELODocVersion(s.docVersion, this);
        }

        /// <summary>Removes an older version of a document.</summary>
        public void DeleteVersion(ELODocVersion version) => m_ix.deleteDocVersion(version.DocumentID);

        public int GetLastDocId() => m_ix.getLastDocId();

        /// <summary>The full text of a document taken into the full text: the text of its work version.</summary>
        public string GetFulltextContent(string objId, string encoding)
        {
            Sord s = m_ix.checkoutSord(objId, EditInfoC.mbSord, LockC.NO).sord;
            if (!s.fulltext || s.docVersion == null || !TextExtensions.Contains(s.docVersion.ext, StringComparer.OrdinalIgnoreCase))
                return string.Empty;
            using (var r = new StreamReader(m_ix.openVersion(s.docVersion.id.ToString()), string.IsNullOrEmpty(encoding) ? Encoding.UTF8 : Encoding.GetEncoding(encoding), true))
                return r.ReadToEnd();
        }

        public ELOFindMD5Entry[] FindMD5Entries(string md5)
        {
            var ret = new List<ELOFindMD5Entry>();
            FindResult fr = m_ix.findFirstSords(new FindInfo { findByVersion = new FindByVersion { versionMD5 = md5 } }, int.MaxValue, SordC.mbAll);
            m_ix.findClose(fr.searchId);
            foreach (Sord s in fr.sords)
                foreach (DocVersion v in m_ix.checkoutDoc(s.id.ToString()).docs.Where(v => string.Equals(v.md5, md5, StringComparison.OrdinalIgnoreCase)))
                    ret.Add(new ELOFindMD5Entry { ObjectID = s.id, DocumentID = v.id });
            return ret.ToArray();
        }

        /// <summary>The id of the first object of a mask whose index line has the value; empty when none.</summary>
        public string FindFirstSord(string keyName, string keyValue, string maskName)
        {
            var fi = new FindInfo { findByIndex = new FindByIndex { maskId = maskName, objKeys = new[] { new ObjKey { name = keyName, data = new[] { keyValue } } } } };
            FindResult fr = m_ix.findFirstSords(fi, 1, SordC.mbAll);
            m_ix.findClose(fr.searchId);
            return fr.sords.Length > 0 ? fr.sords[0].id.ToString() : string.Empty;
        }

        public ELOFindResult FindFirstSords(ELOFindOptions options)
        {
            var fi = new FindInfo
            {
                findOptions = new FindOptions { inclDeleted = IncludeDeleted },
                findByIndex = new FindByIndex
                {
                    name = options.ShortName,
                    maskId = options.MaskID,
                    objKeys = options.m_keys.Select(k => new ObjKey { name = k.Key, data = new[] { k.Value } }).ToArray()
                },
                findByType = new FindByType { typeDocuments = options.IncludeDocuments, typeStructures = options.IncludeFolders }
            };
            if (!string.IsNullOrEmpty(options.ParentID))
                fi.findChildren = new FindChildren { parentId = options.ParentID, endLevel = options.EndLevel };
            FindResult fr = m_ix.findFirstSords(fi, options.MaxResults, SordC.mbAll);
            m_ix.findClose(fr.searchId);
            var ret = new ELOFindResult { MoreResults = fr.moreResults };
            ret.Nodes.AddRange(fr.sords.Select(Node));
            return ret;
        }

        /// <summary>Writes a configuration file (a document in Administration¶Config¶&lt;type&gt;) to a local file.</summary>
        public void DownloadConfigFile(ConfigFileType type, string configFileName, string localFile)
        {
            Sord s = m_ix.checkoutSord("ARCPATH:¶Administration¶Config¶" + type + "¶" + configFileName, EditInfoC.mbSord, LockC.NO).sord;
            if (s.docVersion == null) throw new IXException("Konfigurationsdatei hat keine Datei: " + configFileName);
            using (Stream src = m_ix.openVersion(s.docVersion.id.ToString()))
            using (FileStream dst = File.Create(localFile))
                src.CopyTo(dst);
        }

        /// <summary>Hands a file to the postbox of another user: a document in Administration¶Postbox¶&lt;user&gt;.</summary>
        public void SendToPostbox(int targetUser, string fileName, string shortName, bool move)
        {
            string user = LookupUserID(targetUser);
            string folder = CreateRepositoryPath("¶Administration¶Postbox¶" + user, ELODelimiter);
            StoreDocument(fileName, null, Path.GetFileNameWithoutExtension(shortName), null, DateTime.Now, DateTime.Now, null, null, null, folder, null);
            if (move) File.Delete(fileName);
        }

        // ---------------------------------------------------------------- export and import

        private class ExportEntry
        {
            public string Path;
            public string Guid;
            public string Name;
            public int Type;
            public string MaskName;
            public string Memo;
            public string InsertDate;
            public string ExternalDate;
            public Dictionary<string, string[]> Keys;
            public string File;
        }

        /// <summary>Writes the tree below RootObjectID into a zip: folders as folders, documents as files, with ECMExport.json holding the index data.</summary>
        public void ExportToZip(ELOFileSystemExportOptions options)
        {
            ELORepositoryNode root = ReadNode(options.RootObjectID);
            var entries = new List<ExportEntry>();
            if (File.Exists(options.ExportFileName)) File.Delete(options.ExportFileName);
            using (ZipArchive zip = ZipFile.Open(options.ExportFileName, ZipArchiveMode.Create))
            {
                exportNode(zip, root, string.Empty, entries, new HashSet<string>(StringComparer.OrdinalIgnoreCase));
                if (options.IncludeMetadata)
                    using (var w = new StreamWriter(zip.CreateEntry(ExportIndexFile).Open(), Encoding.UTF8))
                        w.Write(JsonConvert.SerializeObject(entries, Formatting.Indented));
            }
        }

        private static string safe(string name)
        {
            foreach (char c in Path.GetInvalidFileNameChars()) name = name.Replace(c, '_');
            return string.IsNullOrEmpty(name) ? "_" : name;
        }

        /// <summary>A path not used yet in the export: equal names get " (2)", " (3)", ...</summary>
        private static string unique(HashSet<string> used, string parentPath, string name, string suffix)
        {
            string path = parentPath + name + suffix;
            for (int i = 2; !used.Add(path); i++)
                path = parentPath + name + " (" + i + ")" + suffix;
            return path;
        }

        private void exportNode(ZipArchive zip, ELORepositoryNode node, string parentPath, List<ExportEntry> entries, HashSet<string> used)
        {
            var e = new ExportEntry
            {
                Guid = node.GUID, Name = node.ShortName, Type = node.Type, MaskName = node.MaskName, Memo = node.Memo,
                InsertDate = ((Sord)node).IDateIso, ExternalDate = ((Sord)node).XDateIso,
                Keys = node.Keys.Where(k => !string.IsNullOrEmpty(k.Name)).GroupBy(k => k.Name).ToDictionary(g => g.Key, g => g.First().Values)
            };
            if (node.IsFolder)
            {
                e.Path = unique(used, parentPath, safe(node.ShortName), "/");
                zip.CreateEntry(e.Path);
                entries.Add(e);
                foreach (ELORepositoryNode child in CollectChildList(node.ID.ToString(), null, true, true))
                    exportNode(zip, child, e.Path, entries, used);
            }
            else
            {
                e.Path = unique(used, parentPath, safe(node.ShortName), node.GetExtension());
                if (node.DocVersion != null)
                {
                    using (Stream dst = zip.CreateEntry(e.Path).Open())
                    using (Stream src = m_ix.openVersion(node.DocumentID.ToString()))
                        src.CopyTo(dst);
                    e.File = e.Path;
                }
                entries.Add(e);
            }
        }

        /// <summary>
        /// Imports an export (zip file or the folder it was unpacked to) below a target folder. With
        /// ECMExport.json the index data is restored; without it folders and files are taken as they are.
        /// </summary>
        public void ImportFromZip(string targetId, string sourcePath, bool zipData)
        {
            string dir = sourcePath;
            string temp = null;
            if (zipData)
            {
                temp = Path.Combine(Path.GetTempPath(), "ecmimport_" + Guid.NewGuid().ToString("N"));
                ZipFile.ExtractToDirectory(sourcePath, temp);
                dir = temp;
            }
            try
            {
                string index = Path.Combine(dir, ExportIndexFile);
                if (File.Exists(index))
                    importEntries(targetId, dir, JsonConvert.DeserializeObject<List<ExportEntry>>(File.ReadAllText(index, Encoding.UTF8)));
                else
                    importDirectory(targetId, dir);
            }
            finally
            {
                if (temp != null) Directory.Delete(temp, true);
            }
        }

        private void importEntries(string targetId, string dir, List<ExportEntry> entries)
        {
            var folders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) { { string.Empty, targetId } };
            foreach (ExportEntry e in entries)
            {
                string trimmed = e.Path.TrimEnd('/');
                int cut = trimmed.LastIndexOf('/');
                string parentPath = cut < 0 ? string.Empty : trimmed.Substring(0, cut + 1);
                string parentId = folders[parentPath];
                ELORepositoryNode node = e.Type < SordC.LBT_DOCUMENT ? CreateNode(parentId) : CreateDocument(parentId);
                node.ShortName = e.Name;
                node.Type = e.Type;
                node.MaskName = MaskCache[e.MaskName ?? string.Empty] != null ? e.MaskName : null;
                node.Memo = e.Memo;
                ((Sord)node).IDateIso = e.InsertDate;
                ((Sord)node).XDateIso = e.ExternalDate;
                if (e.Keys != null)
                    foreach (var k in e.Keys) node.Keys.SetValue(k.Key, k.Value);
                WriteNode(node);
                if (e.Type < SordC.LBT_DOCUMENT)
                    folders[e.Path] = node.ID.ToString();
                else if (e.File != null)
                    StoreDocumentVersion(node.ID.ToString(), Path.Combine(dir, e.File.Replace('/', Path.DirectorySeparatorChar)), null);
            }
        }

        private void importDirectory(string parentId, string dir)
        {
            foreach (string sub in Directory.GetDirectories(dir).OrderBy(d => d))
                importDirectory(CreateFolder(parentId, Path.GetFileName(sub), null), sub);
            foreach (string file in Directory.GetFiles(dir).OrderBy(f => f))
                StoreDocument(file, null, Path.GetFileNameWithoutExtension(file), null, DateTime.Now, DateTime.Now, null, null, null, parentId, null);
        }

        // ---------------------------------------------------------------- colours, counters, notes, reminders

        public ELOColorList GetColorList()
        {
            var ret = new ELOColorList();
            ret.AddRange(m_ix.checkoutColors().Select(c => new ELOColor { ID = c.id, Name = c.name, RGB = c.RGB }));
            return ret;
        }

        public int GetCounter(string counterName, bool increment) => m_ix.getCounter(counterName, increment);

        public string[] GetCounterNames() => m_ix.checkoutCounterNames();

        /// <summary>A new note on an object; it is stored by WriteNote.</summary>
        public ELONote CreateNote(string objId)
        {
            Sord s = m_ix.checkoutSord(objId, EditInfoC.mbSord, LockC.NO).sord;
            return new ELONote(new Note { objId = s.id, type = (int)NoteType.NoteType, ownerId = m_ix.User.id, ownerName = m_ix.User.name }, this);
        }

        public void WriteNote(ELONote note)
        {
            Note n = note;
            n.id = m_ix.checkinNote(n);
        }

        public ELONote[] ReadNotes(string objId) => m_ix.checkoutNotes(objId).Select(n => new ELONote(n, this)).ToArray();

        /// <summary>A new reminder from and for the signed-in user, on an object when one is given; stored by WriteReminder.</summary>
        public ELOReminder CreateReminder(string objId)
        {
            var r = new ELOReminder { SenderId = ActiveUserId, ReceiverId = ActiveUserId, Priority = 1 };
            if (!string.IsNullOrEmpty(objId))
                r.ObjectId = m_ix.checkoutSord(objId, EditInfoC.mbSord, LockC.NO).sord.id;
            return r;
        }

        public ELOReminder ReadReminder(int reminderId, bool lockIt)
        {
            Reminder r = m_ix.checkoutReminders(0).FirstOrDefault(x => x.id == reminderId);
            if (r == null) throw new IXException("Wiedervorlage nicht gefunden: " + reminderId);
            return ELOReminder.From(r);
        }

        public void WriteReminder(ELOReminder reminder) => reminder.ID = m_ix.checkinReminder(reminder.ToReminder());

        // ---------------------------------------------------------------- users

        public ELOUserInfo GetUserInfo(string userNameOrId) => ELOUserInfo.From(m_ix.checkoutUsers(new[] { userNameOrId })[0]);

        /// <summary>All users and groups of the repository.</summary>
        public ELOUserInfoList GetUserInfoList()
        {
            var ret = new ELOUserInfoList();
            ret.AddRange(m_ix.checkoutUsers(null).Select(ELOUserInfo.From));
            return ret;
        }

        public string LookupUserID(int userId) => m_ix.checkoutUsers(new[] { userId.ToString() })[0].name;

        public int LookupUserName(string userName) => m_ix.checkoutUsers(null).FirstOrDefault(u => string.Equals(u.name, userName, StringComparison.OrdinalIgnoreCase))?.id ?? -1;

        public void SetUserPassword(string userName, string password) => m_ix.setPassword(userName, password);

        /// <summary>The groups of a user (with their own groups when recursive).</summary>
        public ELOUserInfo[] GetUserMemberGroups(string userName, bool recursive) => m_ix.checkoutMemberGroups(userName, recursive).Select(ELOUserInfo.From).ToArray();

        /// <summary>Stores a user or group; a new one gets its id.</summary>
        public void WriteUser(ELOUserInfo userInfo) => userInfo.ID = m_ix.checkinUsers(new[] { userInfo.ToUserInfo() })[0];

        public void WriteUserProfile() => m_ix.checkinUserProfile(m_ix.User.id, UserProfile.m_values);

        // ---------------------------------------------------------------- masks, keywords, aspects

        public Hashtable GetKeywordingFormNames() => GetKeywordingFormNames(true, true, true);

        /// <summary>Mask ids (as text) and names of the masks of the given kinds.</summary>
        public Hashtable GetKeywordingFormNames(bool documentMasks, bool folderMasks, bool searchMasks)
        {
            var ret = new Hashtable();
            foreach (ELODocMask m in MaskCache.Masks.Where(m => (documentMasks && m.DocumentMask) || (folderMasks && m.FolderMask) || (searchMasks && m.SearchMask)))
                ret[m.ID.ToString()] = m.Name;
            return ret;
        }

        public ELODocMaskName[] GetKeywordingFormNames2() => m_ix.checkoutDocMasks().Select(m => new ELODocMaskName
        {
            ID = m.id, Name = m.name, DocumentMask = m.documentMask, FolderMask = m.folderMask, SearchMask = m.searchMask, IsSystemMask = m.systemMask
        }).ToArray();

        public string LookupMaskNumber(int maskId) => MaskCache[maskId.ToString()]?.Name;

        public int LookupMaskName(string maskName) => MaskCache[maskName]?.ID ?? -1;

        /// <summary>Stores a mask (a mask of the same name is replaced).</summary>
        public void WriteMask(ELODocMask mask)
        {
            mask.ID = m_ix.checkinDocMask(mask.ToDocMask(), DocMaskC.mbAll, LockC.NO);
            MaskCache.Reset();
        }

        /// <summary>The entries of a keyword list.</summary>
        public ELOKeywordCollection GetKeywords(string groupName)
        {
            var ret = new ELOKeywordCollection();
            Keyword k = m_ix.checkoutKeywords(new[] { groupName }, KeywordC.mbView, -1, LockC.NO).FirstOrDefault();
            if (k != null) ret.AddRange(ELOKeyword.From(k).Children);
            return ret;
        }

        /// <summary>Aspects by GUID or name; all when ids is null.</summary>
        public List<ELOAspect> GetAspects(string[] ids)
        {
            return m_ix.checkoutAspects()
                .Where(a => ids == null || ids.Contains(a.guid, StringComparer.OrdinalIgnoreCase) || ids.Contains(a.name, StringComparer.OrdinalIgnoreCase))
                .Select(a => new ELOAspect { Guid = a.guid, Name = a.name, DisplayName = a.displayName, PackageName = a.packageName }).ToList();
        }

        public List<string> GetPackageNames() => m_ix.checkoutPackages().Select(p => p.name).ToList();

        public ELOPackage ReadPackage(string packageName, bool lockIt)
        {
            Package p = m_ix.checkoutPackages().FirstOrDefault(x => string.Equals(x.name, packageName, StringComparison.OrdinalIgnoreCase) || string.Equals(x.guid, packageName, StringComparison.OrdinalIgnoreCase));
            return p == null ? null : new ELOPackage(p);
        }

        // ---------------------------------------------------------------- workflow

        public ELOWorkflowNode GetWorkflowNode(int flowId, int nodeId)
        {
            var diagram = new ELOWorkflowDiagram(m_ix.checkoutWorkFlow(flowId));
            return diagram.Nodes.FirstOrDefault(n => n.Id == nodeId);
        }

        public ELOWorkflowTable GetWorkflowTemplates() => GetWorkflowTemplates(null);

        /// <summary>The workflow templates, only those of a name when one is given.</summary>
        public ELOWorkflowTable GetWorkflowTemplates(string templateName)
        {
            var table = new ELOWorkflowTable();
            foreach (WFDiagram d in m_ix.checkoutWorkFlows(true).OrderBy(d => d.name))
                if (string.IsNullOrEmpty(templateName) || string.Equals(d.name, templateName, StringComparison.OrdinalIgnoreCase))
                    table.AddDiagram(new ELOWorkflowDiagram(d));
            return table;
        }

        /// <summary>Starts a template (by id or name) on an object and returns the id of the new flow.</summary>
        public int StartWorkflow(string objId, string template, string flowName) => m_ix.startWorkFlow(template, flowName, objId);

        // ---------------------------------------------------------------- public downloads

        public List<ELOPublicDownload> GetPublicDownloads() => m_ix.getPublicDownloads().Select(d => new ELOPublicDownload(d)).ToList();

        public ELOPublicDownload CreatePublicDownload(string objId, ELOPublicDownloadOptions options)
            => new ELOPublicDownload(m_ix.createPublicDownload(objId, (options ?? new ELOPublicDownloadOptions()).Expiration));

        public void DeletePublicDownloads(ELOPublicDownload[] downloads) => m_ix.deletePublicDownloads(downloads.Select(d => d.GUID ?? d.Id).ToArray());
    }
}
