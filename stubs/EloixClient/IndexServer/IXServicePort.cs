// Stand-in for the Index Server service port of the client API (IXServicePortIFAuth and the
// connection class IXConnIXServicePortIF_2): the operations run in process on the repository
// store of the connection's URL (see Server/IXStore.cs) and save it after each change.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using EloixClient.Server;
using Newtonsoft.Json;

namespace EloixClient.IndexServer
{
    /// <summary>The Index Server operations of one signed-in session.</summary>
    public class IXServicePortIFAuth
    {
        public const string GLOBAL_SETTINGS_FUNCTION = "RF_SYLERIXTools_OSGI_getGlobalSettings";
        public const int SESSION_SECONDS = 1800;

        protected IXRepository m_repo;
        protected UserInfo m_user;
        protected SessionInfo m_session;
        private readonly Dictionary<string, List<int>> m_searches = new Dictionary<string, List<int>>();
        private static readonly Dictionary<string, JobState> s_jobs = new Dictionary<string, JobState>();

        /// <summary>The repository this session works on.</summary>
        public IXRepository Repository => m_repo;

        /// <summary>The user the session acts for.</summary>
        public UserInfo User => m_user;

        public SessionInfo Session => m_session;

        public bool IsAdmin => (m_user.flags & UserInfoC.FLAG_ADMIN) != 0;

        internal static T Clone<T>(T o) => o == null ? default(T) : JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(o));

        private Sord Need(string objId)
        {
            Sord s = m_repo.Resolve(objId);
            if (s == null)
                throw new IXException("Eintrag nicht gefunden: " + objId);
            return s;
        }

        // ---------------------------------------------------------------- objects

        /// <summary>Gives a copy of the object with its paths, child count, work version and attachment.</summary>
        public Sord Out(Sord s)
        {
            Sord c = Clone(s);
            c.childCount = m_repo.Children(s.id, false).Count();
            var anc = m_repo.Ancestors(s);
            c.refPaths = new[] { new ArcPath {
                pathAsString = string.Concat(anc.Select(a => "¶" + a.name)),
                path = anc.Select(a => new IdName { id = a.id, name = a.name }).ToArray() } };
            Document d = m_repo.FindDocument(s.id);
            if (d != null)
            {
                c.docVersion = OutVersion(d.docs.FirstOrDefault(v => v.workVersion && !v.deleted));
                c.attVersion = OutVersion(d.atts.FirstOrDefault(v => v.workVersion && !v.deleted));
            }
            return c;
        }

        public DocVersion OutVersion(DocVersion v)
        {
            if (v == null) return null;
            DocVersion c = Clone(v);
            c.url = m_repo.Data.Url + "/files/" + v.id;
            return c;
        }

        /// <summary>
        /// The whole object comes back whatever editInfoZ selects beyond mbSord, and no access
        /// rights are checked. The real server returns only the selected members and refuses
        /// objects the user may not read.
        /// </summary>
        public EditInfo checkoutSord(string objId, EditInfoZ editInfoZ, LockZ lockZ)
        {
            lock (m_repo.Lock)
            {
                Sord s = Need(objId);
                if (lockZ != null && lockZ.IsLock)
                {
                    if (s.lockId >= 0 && s.lockId != m_user.id)
                        throw new IXException("Eintrag ist gesperrt von " + s.lockName + ": " + s.name);
                    s.lockId = m_user.id;
                    s.lockName = m_user.name;
                    m_repo.Save();
                }
                var ei = new EditInfo { sord = Out(s) };
                if (editInfoZ != null && editInfoZ.bset != EditInfoC.mbSord.bset)
                {
                    ei.mask = Clone(m_repo.Data.Masks.FirstOrDefault(m => m.id == s.mask));
                    ei.document = checkoutDocument(s);
                }
                return ei;
            }
        }

        private Document checkoutDocument(Sord s)
        {
            Document d = m_repo.FindDocument(s.id);
            if (d == null) return null;
            return new Document { objId = d.objId, docs = d.docs.Select(OutVersion).ToList(), atts = d.atts.Select(OutVersion).ToList() };
        }

        /// <summary>A new object below a parent, prefilled from the mask; it is stored by checkinSord.</summary>
        public EditInfo createSord(string parentId, string maskId, EditInfoZ editInfoZ)
        {
            return create(parentId, maskId, SordC.LBT_FOLDER);
        }

        /// <summary>A new document below a parent; it is stored by checkinSord.</summary>
        public EditInfo createDoc(string parentId, string maskId)
        {
            return create(parentId, maskId, SordC.LBT_DOCUMENT);
        }

        private EditInfo create(string parentId, string maskId, int type)
        {
            lock (m_repo.Lock)
            {
                Sord parent = string.IsNullOrEmpty(parentId) ? null : Need(parentId);
                DocMask mask = findMask(string.IsNullOrEmpty(maskId) ? "0" : maskId) ?? m_repo.Data.Masks.First();
                var s = new Sord
                {
                    id = -1,
                    parentId = parent?.id ?? 0,
                    type = type,
                    mask = mask.id,
                    maskName = mask.name,
                    ownerId = m_user.id,
                    ownerName = m_user.name,
                    IDateIso = IsoDate.Now(),
                    aclItems = parent != null ? Clone(parent.aclItems) : new AclItem[0],
                    objKeys = (mask.lines ?? new DocMaskLine[0]).Select(l => new ObjKey { id = l.id, name = l.key }).ToArray()
                };
                return new EditInfo { sord = s, mask = Clone(mask) };
            }
        }

        /// <summary>Stores an object: a new one (id below 1) gets id and GUID. With LockC.YES a lock of this user is released.</summary>
        public int checkinSord(Sord sord, SordZ sordZ, LockZ unlockZ)
        {
            // sordZ is ignored here and the fixed set of members below is always written. The real
            // server writes only the members that sordZ selects.
            lock (m_repo.Lock)
            {
                Sord s;
                string now = IsoDate.Now();
                if (sord.id <= 0)
                {
                    Sord parent = m_repo.FindSord(sord.parentId);
                    if (parent == null)
                        throw new IXException("Übergeordneter Eintrag nicht gefunden: " + sord.parentId);
                    s = Clone(sord);
                    s.id = m_repo.Next("sord");
                    if (string.IsNullOrEmpty(s.guid)) s.guid = IXRepository.NewGuid();
                    if (string.IsNullOrEmpty(s.IDateIso)) s.IDateIso = now;
                    if (s.ownerId <= 0) { s.ownerId = m_user.id; s.ownerName = m_user.name; }
                    if (s.aclItems == null || s.aclItems.Length == 0) s.aclItems = Clone(parent.aclItems);
                    s.lockId = -1;
                    s.lockName = null;
                    s.deleted = false;
                    m_repo.Data.Sords.Add(s);
                }
                else
                {
                    s = m_repo.FindSord(sord.id);
                    if (s == null)
                        throw new IXException("Eintrag nicht gefunden: " + sord.id);
                    if (s.lockId >= 0 && s.lockId != m_user.id)
                        throw new IXException("Eintrag ist gesperrt von " + s.lockName + ": " + s.name);
                    if (sord.parentId > 0 && sord.parentId != s.parentId && m_repo.FindSord(sord.parentId) != null)
                        s.parentId = sord.parentId;
                    s.name = sord.name;
                    s.desc = sord.desc;
                    s.type = sord.type;
                    s.mask = sord.mask;
                    s.maskName = sord.maskName;
                    s.IDateIso = sord.IDateIso;
                    s.XDateIso = sord.XDateIso;
                    s.kind = sord.kind;
                    s.status = sord.status;
                    s.fulltext = sord.fulltext;
                    s.objKeys = Clone(sord.objKeys) ?? new ObjKey[0];
                    s.aclItems = Clone(sord.aclItems) ?? new AclItem[0];
                    if (unlockZ != null && unlockZ.IsLock && s.lockId == m_user.id)
                    {
                        s.lockId = -1;
                        s.lockName = null;
                    }
                }
                s.TStamp = now;
                m_repo.Save();
                return s.id;
            }
        }

        /// <summary>Sets or releases the lock of this user on an object.</summary>
        public void lockSord(string objId, bool lockIt)
        {
            lock (m_repo.Lock)
            {
                Sord s = Need(objId);
                if (lockIt)
                {
                    if (s.lockId >= 0 && s.lockId != m_user.id)
                        throw new IXException("Eintrag ist gesperrt von " + s.lockName + ": " + s.name);
                    s.lockId = m_user.id;
                    s.lockName = m_user.name;
                }
                else if (s.lockId >= 0)
                {
                    if (s.lockId != m_user.id && !IsAdmin)
                        throw new IXException("Eintrag ist gesperrt von " + s.lockName + ": " + s.name);
                    s.lockId = -1;
                    s.lockName = null;
                }
                m_repo.Save();
            }
        }

        /// <summary>
        /// Deletes an object: into the recycle bin (marked deleted) or, with deleteFinally, for good
        /// together with everything below it. When parentId names a parent the object is only
        /// referenced in, only that reference goes.
        /// </summary>
        public bool deleteSord(string parentId, string objId, LockZ unlockZ, bool deleteFinally)
        {
            lock (m_repo.Lock)
            {
                Sord s = Need(objId);
                Sord parent = string.IsNullOrEmpty(parentId) ? null : m_repo.Resolve(parentId);
                if (parent != null && parent.id != s.parentId)
                {
                    m_repo.Data.References.RemoveAll(r => r.ObjId == s.id && r.ParentId == parent.id);
                }
                else if (deleteFinally)
                {
                    foreach (Sord x in m_repo.Subtree(s, true))
                    {
                        Document d = m_repo.FindDocument(x.id);
                        if (d != null)
                        {
                            foreach (DocVersion v in d.docs.Concat(d.atts))
                                if (File.Exists(m_repo.FilePath(v))) File.Delete(m_repo.FilePath(v));
                            m_repo.Data.Documents.Remove(d);
                        }
                        m_repo.Data.Sords.Remove(x);
                        m_repo.Data.References.RemoveAll(r => r.ObjId == x.id || r.ParentId == x.id);
                        m_repo.Data.Links.RemoveAll(r => r.ObjId == x.id || r.LinkedId == x.id);
                        m_repo.Data.Notes.RemoveAll(n => n.objId == x.id);
                    }
                }
                else
                {
                    s.deleted = true;
                    s.TStamp = IsoDate.Now();
                }
                m_repo.Save();
                return true;
            }
        }

        /// <summary>
        /// Places an object under another parent: without an old parent as a reference, from its
        /// main parent as a move, otherwise moves the reference.
        /// </summary>
        public void refSord(string oldParentId, string newParentId, string objId)
        {
            lock (m_repo.Lock)
            {
                Sord s = Need(objId);
                Sord np = Need(newParentId);
                Sord op = string.IsNullOrEmpty(oldParentId) ? null : Need(oldParentId);
                if (op == null)
                {
                    if (np.id != s.parentId && !m_repo.Data.References.Any(r => r.ObjId == s.id && r.ParentId == np.id))
                        m_repo.Data.References.Add(new ReferenceRec { ObjId = s.id, ParentId = np.id });
                }
                else if (op.id == s.parentId)
                {
                    s.parentId = np.id;
                    m_repo.Data.References.RemoveAll(r => r.ObjId == s.id && r.ParentId == np.id);
                }
                else
                {
                    m_repo.Data.References.RemoveAll(r => r.ObjId == s.id && r.ParentId == op.id);
                    if (np.id != s.parentId)
                        m_repo.Data.References.Add(new ReferenceRec { ObjId = s.id, ParentId = np.id });
                }
                m_repo.Save();
            }
        }

        public void linkSords(string fromId, string[] toIds)
        {
            lock (m_repo.Lock)
            {
                Sord from = Need(fromId);
                foreach (string t in toIds)
                {
                    Sord to = Need(t);
                    if (!m_repo.Data.Links.Any(l => (l.ObjId == from.id && l.LinkedId == to.id) || (l.ObjId == to.id && l.LinkedId == from.id)))
                        m_repo.Data.Links.Add(new LinkRec { ObjId = from.id, LinkedId = to.id });
                }
                m_repo.Save();
            }
        }

        /// <summary>The objects linked with an object (in either direction).</summary>
        public Sord[] checkoutLinks(string objId)
        {
            lock (m_repo.Lock)
            {
                Sord s = Need(objId);
                return m_repo.Data.Links.Where(l => l.ObjId == s.id || l.LinkedId == s.id)
                    .Select(l => m_repo.FindSord(l.ObjId == s.id ? l.LinkedId : l.ObjId))
                    .Where(x => x != null).Select(Out).ToArray();
            }
        }

        /// <summary>The children of an object, references included.</summary>
        public Sord[] checkoutChildren(string objId, bool inclDeleted)
        {
            lock (m_repo.Lock)
            {
                Sord s = Need(objId);
                return m_repo.Children(s.id, inclDeleted).OrderBy(x => x.type >= SordC.LBT_DOCUMENT).ThenBy(x => x.name, StringComparer.OrdinalIgnoreCase).Select(Out).ToArray();
            }
        }

        /// <summary>The objects along the path from below the root to the object itself.</summary>
        public SordPaths checkoutSordPath(string objId, SordZ sordZ, CheckoutSordPathInfo info)
        {
            lock (m_repo.Lock)
            {
                Sord s = Need(objId);
                var sp = new SordPath();
                foreach (Sord a in m_repo.Ancestors(s)) sp.sords.Add(Out(a));
                if (s.id != IXRepository.ROOT_ID) sp.sords.Add(Out(s));
                var ret = new SordPaths();
                ret.sordPaths.Add(sp);
                if (info != null && info.inclRefPaths)
                {
                    foreach (ReferenceRec r in m_repo.Data.References.Where(x => x.ObjId == s.id))
                    {
                        Sord rp = m_repo.FindSord(r.ParentId);
                        if (rp == null) continue;
                        var p2 = new SordPath();
                        foreach (Sord a in m_repo.Ancestors(rp)) p2.sords.Add(Out(a));
                        if (rp.id != IXRepository.ROOT_ID) p2.sords.Add(Out(rp));
                        p2.sords.Add(Out(s));
                        ret.sordPaths.Add(p2);
                    }
                }
                return ret;
            }
        }

        // ---------------------------------------------------------------- documents

        /// <summary>
        /// Stores a new version (or attachment version) of a document from a stream; it becomes the
        /// work version.
        /// </summary>
        public DocVersion checkinDocVersion(string objId, Stream content, string ext, string version, string comment, bool attachment)
        {
            lock (m_repo.Lock)
            {
                Sord s = Need(objId);
                Document d = m_repo.FindDocument(s.id);
                if (d == null)
                {
                    d = new Document { objId = s.id };
                    m_repo.Data.Documents.Add(d);
                }
                List<DocVersion> list = attachment ? d.atts : d.docs;
                if (!string.IsNullOrEmpty(ext) && !ext.StartsWith(".")) ext = "." + ext;
                var v = new DocVersion
                {
                    id = m_repo.Next("doc"),
                    objId = s.id,
                    guid = IXRepository.NewGuid(),
                    version = string.IsNullOrEmpty(version) ? (list.Count + 1).ToString() : version,
                    comment = comment,
                    ext = ext ?? string.Empty,
                    createDateIso = IsoDate.Now(),
                    updateDateIso = IsoDate.Now(),
                    ownerId = m_user.id,
                    ownerName = m_user.name,
                    workVersion = true,
                    pathId = s.path > 0 ? s.path : 1
                };
                v.fileName = v.id + v.ext;
                string file = m_repo.FilePath(v);
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                using (var fs = File.Create(file))
                    content.CopyTo(fs);
                v.size = new FileInfo(file).Length;
                using (var md5 = MD5.Create())
                using (var fs = File.OpenRead(file))
                    v.md5 = BitConverter.ToString(md5.ComputeHash(fs)).Replace("-", "");
                foreach (DocVersion o in list) o.workVersion = false;
                list.Add(v);
                s.TStamp = IsoDate.Now();
                m_repo.Save();
                return OutVersion(v);
            }
        }

        /// <summary>The versions and attachment versions of a document.</summary>
        public Document checkoutDoc(string objId)
        {
            lock (m_repo.Lock)
                return checkoutDocument(Need(objId)) ?? new Document { objId = Need(objId).id };
        }

        /// <summary>Finds a version by its id: the object it belongs to and the version.</summary>
        public DocVersion checkoutDocVersion(int versionId, out Sord sord)
        {
            lock (m_repo.Lock)
            {
                Document d;
                DocVersion v = m_repo.FindVersion(versionId, out d);
                sord = v == null ? null : Out(m_repo.FindSord(d.objId));
                return OutVersion(v);
            }
        }

        /// <summary>Opens the stored file of a version (by id or by its url).</summary>
        public Stream openVersion(string versionIdOrUrl)
        {
            string idPart = versionIdOrUrl.Substring(versionIdOrUrl.LastIndexOf('/') + 1).TrimStart('!');
            Document d;
            DocVersion v;
            lock (m_repo.Lock)
                v = m_repo.FindVersion(int.Parse(idPart), out d);
            if (v == null)
                throw new IXException("Dokumentversion nicht gefunden: " + versionIdOrUrl);
            return File.OpenRead(m_repo.FilePath(v));
        }

        /// <summary>Removes an older version and its file; the work version stays.</summary>
        public void deleteDocVersion(int versionId)
        {
            lock (m_repo.Lock)
            {
                Document d;
                DocVersion v = m_repo.FindVersion(versionId, out d);
                if (v == null) throw new IXException("Dokumentversion nicht gefunden: " + versionId);
                if (v.workVersion) throw new IXException("Die Arbeitsversion kann nicht gelöscht werden.");
                d.docs.Remove(v);
                d.atts.Remove(v);
                if (File.Exists(m_repo.FilePath(v))) File.Delete(m_repo.FilePath(v));
                m_repo.Save();
            }
        }

        /// <summary>The id of the newest document version in the repository, 0 when there is none.</summary>
        public int getLastDocId()
        {
            lock (m_repo.Lock)
                return m_repo.Data.Documents.SelectMany(d => d.docs).Select(v => v.id).DefaultIfEmpty(0).Max();
        }

        // ---------------------------------------------------------------- search

        public FindResult findFirstSords(FindInfo findInfo, int max, SordZ sordZ)
        {
            List<int> hits;
            lock (m_repo.Lock)
                hits = find(findInfo).Select(s => s.id).ToList();
            string searchId = Guid.NewGuid().ToString();
            lock (m_searches) m_searches[searchId] = hits;
            return findNextSords(searchId, 0, max, sordZ);
        }

        public FindResult findNextSords(string searchId, int idx, int max, SordZ sordZ)
        {
            List<int> hits;
            lock (m_searches)
                if (!m_searches.TryGetValue(searchId, out hits))
                    throw new IXException("Suche nicht gefunden: " + searchId);
            lock (m_repo.Lock)
            {
                var page = hits.Skip(idx).Take(max).Select(id => m_repo.FindSord(id)).Where(s => s != null).Select(Out).ToArray();
                return new FindResult { searchId = searchId, sords = page, moreResults = idx + max < hits.Count };
            }
        }

        public void findClose(string searchId)
        {
            lock (m_searches) m_searches.Remove(searchId);
        }

        /// <summary>Case-insensitive match with * as wildcard; a pattern without * matches as prefix.</summary>
        public static bool Like(string value, string pattern)
        {
            if (string.IsNullOrEmpty(pattern)) return true;
            if (!pattern.Contains("*")) pattern += "*";
            string rx = "^" + string.Join(".*", pattern.Split('*').Select(Regex.Escape)) + "$";
            return Regex.IsMatch(value ?? string.Empty, rx, RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }

        private IEnumerable<Sord> find(FindInfo fi)
        {
            bool inclDeleted = fi.findOptions != null && fi.findOptions.inclDeleted;
            IEnumerable<Sord> cand;
            if (fi.findChildren != null && !string.IsNullOrEmpty(fi.findChildren.parentId))
            {
                Sord parent = Need(fi.findChildren.parentId);
                var list = new List<Sord>();
                var level = new List<Sord> { parent };
                int endLevel = fi.findChildren.endLevel <= 0 ? int.MaxValue : fi.findChildren.endLevel;
                for (int depth = 1; depth <= endLevel && level.Count > 0; depth++)
                {
                    var next = new List<Sord>();
                    foreach (Sord p in level)
                    {
                        var kids = fi.findChildren.mainParent
                            ? m_repo.Data.Sords.Where(s => s.parentId == p.id && (inclDeleted || !s.deleted))
                            : m_repo.Children(p.id, inclDeleted);
                        next.AddRange(kids);
                    }
                    list.AddRange(next);
                    level = next;
                }
                cand = list.Distinct();
            }
            else
                cand = m_repo.Data.Sords.Where(s => s.id != IXRepository.ROOT_ID && (inclDeleted || !s.deleted));

            FindByIndex bi = fi.findByIndex;
            if (bi != null)
            {
                if (!string.IsNullOrEmpty(bi.name)) cand = cand.Where(s => Like(s.name, bi.name));
                if (!string.IsNullOrEmpty(bi.desc)) cand = cand.Where(s => Like(s.desc, "*" + bi.desc));
                if (!string.IsNullOrEmpty(bi.maskId))
                {
                    DocMask m = findMask(bi.maskId);
                    int mid = m == null ? int.MinValue : m.id;
                    cand = cand.Where(s => s.mask == mid);
                }
                if (!string.IsNullOrEmpty(bi.pathId))
                {
                    int pid = int.Parse(bi.pathId);
                    cand = cand.Where(s => s.type >= SordC.LBT_DOCUMENT && (s.path > 0 ? s.path : 1) == pid);
                }
                if (bi.objKeys != null)
                    foreach (ObjKey k in bi.objKeys.Where(k => k != null && k.data != null && k.data.Length > 0 && !string.IsNullOrEmpty(k.data[0])))
                        cand = cand.Where(s => (s.objKeys ?? new ObjKey[0]).Any(ok => string.Equals(ok.name, k.name, StringComparison.OrdinalIgnoreCase)
                            && (ok.data ?? new string[0]).Any(v => Like(v, k.data[0]))));
            }
            if (fi.findByVersion != null && !string.IsNullOrEmpty(fi.findByVersion.versionMD5))
            {
                var ids = new HashSet<int>(m_repo.Data.Documents.Where(d => d.docs.Concat(d.atts).Any(v => string.Equals(v.md5, fi.findByVersion.versionMD5, StringComparison.OrdinalIgnoreCase))).Select(d => d.objId));
                cand = cand.Where(s => ids.Contains(s.id));
            }
            if (fi.findByType != null && (fi.findByType.typeDocuments || fi.findByType.typeStructures))
                cand = cand.Where(s => s.type >= SordC.LBT_DOCUMENT ? fi.findByType.typeDocuments : fi.findByType.typeStructures);
            return cand.ToList();
        }

        // ---------------------------------------------------------------- jobs

        /// <summary>Runs a job over the trees below the start objects; the state tells the result.</summary>
        public JobState processTrees(NavigationInfo navInfo, ProcessInfo procInfo)
        {
            // The job runs to its end within this call, so the returned state already shows it
            // finished. On the real server the job runs in the background and its progress is
            // followed with queryJobState.
            lock (m_repo.Lock)
            {
                var items = new List<Sord>();
                foreach (string start in navInfo.startIDs ?? new string[0])
                    items.AddRange(m_repo.Subtree(Need(start), false));
                if (navInfo.ignoreDocuments)
                    items.RemoveAll(s => s.type >= SordC.LBT_DOCUMENT);
                return runJob(items.Distinct().ToList(), procInfo);
            }
        }

        /// <summary>Runs a job over the objects of a search.</summary>
        public JobState processFindResult(string searchId, ProcessInfo procInfo)
        {
            List<int> hits;
            lock (m_searches)
                if (!m_searches.TryGetValue(searchId, out hits))
                    throw new IXException("Suche nicht gefunden: " + searchId);
            lock (m_repo.Lock)
                return runJob(hits.Select(id => m_repo.FindSord(id)).Where(s => s != null).ToList(), procInfo);
        }

        private JobState runJob(List<Sord> items, ProcessInfo pi)
        {
            var js = new JobState { jobGuid = Guid.NewGuid().ToString(), jobName = pi.desc, jobRunning = true, startDateIso = IsoDate.Now(), procInfo = pi };
            CountResult cr = pi.procCountElem != null ? (pi.procCountElem.countResult = pi.procCountElem.countResult ?? new CountResult()) : null;
            foreach (Sord s in items)
            {
                bool isDoc = s.type >= SordC.LBT_DOCUMENT;
                Document d = m_repo.FindDocument(s.id);
                if (cr != null)
                {
                    if (!isDoc) cr.structCount++;
                    else
                    {
                        cr.docCount++;
                        if (d != null)
                        {
                            foreach (DocVersion v in d.docs.Where(v => !v.deleted))
                                if (v.workVersion) cr.docBytesCount += v.size; else { cr.docVersionsCount++; cr.otherDocVersBytesCount += v.size; }
                            foreach (DocVersion v in d.atts.Where(v => !v.deleted))
                                if (v.workVersion) { cr.docAttachCount++; cr.attBytesCount += v.size; } else { cr.otherAttachVersionsCount++; cr.otherAttVersBytesCount += v.size; }
                        }
                    }
                }
                if (pi.procFulltext != null && isDoc)
                    s.fulltext = pi.procFulltext.addToFulltext;
                if (pi.procMoveDocumentsToStoragePath != null && isDoc)
                {
                    int target = int.Parse(pi.procMoveDocumentsToStoragePath.pathId);
                    if (!m_repo.Data.StoreInfos.Any(x => x.id == target))
                        throw new IXException("Ablagepfad nicht gefunden: " + target);
                    s.path = target;
                    if (d != null)
                        foreach (DocVersion v in d.docs.Concat(d.atts).Where(v => v.pathId != target))
                        {
                            string from = m_repo.FilePath(v);
                            v.pathId = target;
                            string to = m_repo.FilePath(v);
                            Directory.CreateDirectory(Path.GetDirectoryName(to));
                            if (File.Exists(from)) File.Move(from, to);
                        }
                }
                js.countProcessed++;
            }
            if (pi.procFulltext != null || pi.procMoveDocumentsToStoragePath != null)
                m_repo.Save();
            js.jobRunning = false;
            js.endDateIso = IsoDate.Now();
            lock (s_jobs) s_jobs[js.jobGuid] = js;
            return Clone(js);
        }

        public JobState queryJobState(string jobGuid, bool full, bool details, bool results)
        {
            lock (s_jobs)
            {
                JobState js;
                if (!s_jobs.TryGetValue(jobGuid ?? string.Empty, out js))
                    throw new IXException("Job nicht gefunden: " + jobGuid);
                return Clone(js);
            }
        }

        /// <summary>
        /// Removes the objects of the recycle bin for good, as the server's cleanup job does.
        /// </summary>
        public JobState cleanupStart()
        {
            // Like processTrees, this cleanup finishes before returning instead of running as a
            // background job on the server.
            lock (m_repo.Lock)
            {
                var js = new JobState { jobGuid = Guid.NewGuid().ToString(), jobName = "cleanup", jobRunning = true, startDateIso = IsoDate.Now() };
                foreach (Sord s in m_repo.Data.Sords.Where(x => x.deleted).ToList())
                {
                    if (!m_repo.Data.Sords.Contains(s)) continue;
                    deleteSord(null, s.id.ToString(), null, true);
                    js.countProcessed++;
                }
                js.jobRunning = false;
                js.endDateIso = IsoDate.Now();
                lock (s_jobs) s_jobs["cleanup"] = js;
                return Clone(js);
            }
        }

        /// <summary>The state of the last cleanup job; a not running state when none ran.</summary>
        public JobState cleanupState()
        {
            lock (s_jobs)
            {
                JobState js;
                return s_jobs.TryGetValue("cleanup", out js) ? Clone(js) : new JobState { jobName = "cleanup", jobRunning = false };
            }
        }

        // ---------------------------------------------------------------- masks, aspects, keywords

        private DocMask findMask(string maskId)
        {
            int id;
            if (int.TryParse(maskId, out id)) return m_repo.Data.Masks.FirstOrDefault(m => m.id == id);
            return m_repo.Data.Masks.FirstOrDefault(m => string.Equals(m.name, maskId, StringComparison.OrdinalIgnoreCase) || string.Equals(m.guid, maskId, StringComparison.OrdinalIgnoreCase));
        }

        public DocMask checkoutDocMask(string maskId, DocMaskZ docMaskZ, LockZ lockZ)
        {
            lock (m_repo.Lock)
            {
                DocMask m = findMask(maskId);
                if (m == null) throw new IXException("Maske nicht gefunden: " + maskId);
                return Clone(m);
            }
        }

        /// <summary>All masks.</summary>
        public DocMask[] checkoutDocMasks()
        {
            lock (m_repo.Lock)
                return m_repo.Data.Masks.Select(Clone).ToArray();
        }

        /// <summary>Stores a mask; a new one (no such id or name) gets the next id.</summary>
        public int checkinDocMask(DocMask docMask, DocMaskZ docMaskZ, LockZ unlockZ)
        {
            lock (m_repo.Lock)
            {
                DocMask old = docMask.id > 0 || docMask.id == 0 && !string.IsNullOrEmpty(docMask.guid)
                    ? m_repo.Data.Masks.FirstOrDefault(m => m.id == docMask.id)
                    : m_repo.Data.Masks.FirstOrDefault(m => string.Equals(m.name, docMask.name, StringComparison.OrdinalIgnoreCase));
                DocMask m2 = Clone(docMask);
                if (old == null)
                {
                    m2.id = m_repo.Next("mask");
                    if (string.IsNullOrEmpty(m2.guid)) m2.guid = IXRepository.NewGuid();
                }
                else
                {
                    m2.id = old.id;
                    m2.guid = old.guid;
                    m_repo.Data.Masks.Remove(old);
                }
                int lineId = 0;
                foreach (DocMaskLine l in m2.lines ?? new DocMaskLine[0])
                {
                    l.id = lineId++;
                    if (string.IsNullOrEmpty(l.key)) l.key = l.name;
                }
                m_repo.Data.Masks.Add(m2);
                m_repo.Save();
                return m2.id;
            }
        }

        public Aspect checkoutAspect(string aspectId, AspectZ aspectZ, LockZ lockZ)
        {
            lock (m_repo.Lock)
            {
                Aspect a = m_repo.Data.Aspects.FirstOrDefault(x => string.Equals(x.guid, aspectId, StringComparison.OrdinalIgnoreCase) || x.id == aspectId || string.Equals(x.name, aspectId, StringComparison.OrdinalIgnoreCase));
                if (a == null) throw new IXException("Aspekt nicht gefunden: " + aspectId);
                return Clone(a);
            }
        }

        public Aspect[] checkoutAspects()
        {
            lock (m_repo.Lock)
                return m_repo.Data.Aspects.Select(Clone).ToArray();
        }

        public string checkinAspect(Aspect aspect, AspectZ aspectZ, LockZ unlockZ)
        {
            lock (m_repo.Lock)
            {
                Aspect a = Clone(aspect);
                if (string.IsNullOrEmpty(a.guid)) a.guid = IXRepository.NewGuid();
                if (string.IsNullOrEmpty(a.id)) a.id = a.guid;
                m_repo.Data.Aspects.RemoveAll(x => string.Equals(x.guid, a.guid, StringComparison.OrdinalIgnoreCase));
                m_repo.Data.Aspects.Add(a);
                m_repo.Save();
                return a.guid;
            }
        }

        public Package[] checkoutPackages()
        {
            lock (m_repo.Lock)
                return m_repo.Data.Packages.Select(Clone).ToArray();
        }

        /// <summary>Keyword lists by id; all lists when ids is null.</summary>
        public Keyword[] checkoutKeywords(string[] ids, KeywordZ keywordZ, int max, LockZ lockZ)
        {
            lock (m_repo.Lock)
            {
                IEnumerable<Keyword> k = m_repo.Data.Keywords;
                if (ids != null)
                    k = k.Where(x => ids.Contains(x.id, StringComparer.OrdinalIgnoreCase));
                return k.Select(Clone).ToArray();
            }
        }

        public void checkinKeywords(Keyword[] keywords)
        {
            lock (m_repo.Lock)
            {
                foreach (Keyword k in keywords)
                {
                    m_repo.Data.Keywords.RemoveAll(x => string.Equals(x.id, k.id, StringComparison.OrdinalIgnoreCase));
                    m_repo.Data.Keywords.Add(Clone(k));
                }
                m_repo.Save();
            }
        }

        // ---------------------------------------------------------------- users and groups

        /// <summary>Users and groups by id or name; all when ids is null.</summary>
        public UserInfo[] checkoutUsers(string[] ids)
        {
            lock (m_repo.Lock)
            {
                if (ids == null) return m_repo.Data.Users.Select(Clone).ToArray();
                return ids.Select(i => m_repo.FindUser(i) ?? throw new IXException("Benutzer nicht gefunden: " + i)).Select(Clone).ToArray();
            }
        }

        /// <summary>Stores users and groups; new ones (id below 0 or unknown name) get an id. Returns the ids.</summary>
        public int[] checkinUsers(UserInfo[] users)
        {
            lock (m_repo.Lock)
            {
                var ids = new List<int>();
                foreach (UserInfo u in users)
                {
                    UserInfo old = u.id >= 0 ? m_repo.Data.Users.FirstOrDefault(x => x.id == u.id) : m_repo.FindUser(u.name);
                    UserInfo c = Clone(u);
                    if (old == null)
                    {
                        if (m_repo.FindUser(u.name) != null)
                            throw new IXException("Name bereits vergeben: " + u.name);
                        c.id = m_repo.Next("user");
                    }
                    else
                    {
                        c.id = old.id;
                        m_repo.Data.Users.Remove(old);
                    }
                    m_repo.Data.Users.Add(c);
                    ids.Add(c.id);
                }
                m_repo.Save();
                return ids.ToArray();
            }
        }

        public void setPassword(string user, string password)
        {
            lock (m_repo.Lock)
            {
                UserInfo u = m_repo.FindUser(user) ?? throw new IXException("Benutzer nicht gefunden: " + user);
                if (u.id != m_user.id && !IsAdmin)
                    throw new IXException("Nur ein Administrator darf das Kennwort anderer Benutzer setzen.");
                m_repo.Data.PasswordHashes[u.id] = IXRepository.Hash(password);
                m_repo.Save();
            }
        }

        /// <summary>The groups a user belongs to, with the groups of those groups when recursive.</summary>
        public UserInfo[] checkoutMemberGroups(string user, bool recursive)
        {
            lock (m_repo.Lock)
            {
                UserInfo u = m_repo.FindUser(user) ?? throw new IXException("Benutzer nicht gefunden: " + user);
                var result = new List<UserInfo>();
                var todo = new Queue<int>((u.groupList ?? new int[0]).Concat(new[] { UserInfoC.ID_EVERYONE_GROUP }));
                while (todo.Count > 0)
                {
                    int g = todo.Dequeue();
                    if (result.Any(x => x.id == g)) continue;
                    UserInfo gi = m_repo.Data.Users.FirstOrDefault(x => x.id == g);
                    if (gi == null) continue;
                    result.Add(Clone(gi));
                    if (recursive)
                        foreach (int gg in gi.groupList ?? new int[0]) todo.Enqueue(gg);
                }
                return result.ToArray();
            }
        }

        public Dictionary<string, string> checkoutUserProfile(int userId)
        {
            lock (m_repo.Lock)
            {
                Dictionary<string, string> p;
                return m_repo.Data.UserProfiles.TryGetValue(userId, out p) ? new Dictionary<string, string>(p) : new Dictionary<string, string>();
            }
        }

        public void checkinUserProfile(int userId, Dictionary<string, string> values)
        {
            lock (m_repo.Lock)
            {
                m_repo.Data.UserProfiles[userId] = new Dictionary<string, string>(values);
                m_repo.Save();
            }
        }

        // ---------------------------------------------------------------- sessions, server

        public SessionInfo[] getSessionInfos(SessionInfoParams sessionInfoParams)
        {
            lock (m_repo.Lock)
            {
                DateTime now = DateTime.Now;
                return m_repo.Data.Sessions.Select(s =>
                {
                    SessionInfo c = Clone(s);
                    c.validSeconds = Math.Max(0, SESSION_SECONDS - (int)(now - IsoDate.Parse(s.lastAccessIso)).TotalSeconds);
                    return c;
                }).Where(s => s.validSeconds > 0).ToArray();
            }
        }

        public StoreInfo[] checkoutStorage(string[] ids, LockZ lockZ)
        {
            lock (m_repo.Lock)
                return m_repo.Data.StoreInfos.Where(s => ids == null || ids.Contains(s.id.ToString()) || ids.Contains(s.name)).Select(Clone).ToArray();
        }

        /// <summary>Stores a storage path (administrators only); a new one gets the next id.</summary>
        public int checkinStorage(StoreInfo storeInfo)
        {
            lock (m_repo.Lock)
            {
                if (!IsAdmin) throw new IXException("Nur ein Administrator darf Ablagepfade anlegen.");
                StoreInfo c = Clone(storeInfo);
                if (c.id <= 0) c.id = m_repo.Next("store");
                if (string.IsNullOrEmpty(c.pathName)) c.pathName = c.name;
                m_repo.Data.StoreInfos.RemoveAll(x => x.id == c.id);
                m_repo.Data.StoreInfos.Add(c);
                m_repo.Save();
                return c.id;
            }
        }

        public ServerInfo getServerInfo()
        {
            // The license values are fixed and built from the repository name, not taken from an
            // installed license as the real server reports them.
            lock (m_repo.Lock)
                return new ServerInfo
                {
                    version = IXRepository.Version,
                    instanceName = m_repo.Data.Name,
                    license = new License { serno = "Stand-in " + m_repo.Data.Name, nbOfServerLicenses = 1, fultext = true, backup = true, httpServer = true }
                };
        }

        /// <summary>
        /// Answers a registered function from the store. The global settings function gives the text
        /// of the document named after the chapter in Administration¶GlobalSettings.
        /// </summary>
        public string executeRegisteredFunctionString(string functionName, string param)
        {
            if (string.Equals(functionName, GLOBAL_SETTINGS_FUNCTION, StringComparison.OrdinalIgnoreCase))
            {
                Sord s;
                lock (m_repo.Lock)
                    s = m_repo.FindByPath("Administration¶GlobalSettings¶" + param, "¶");
                if (s == null) throw new IXException("Globale Einstellungen nicht gefunden: " + param);
                Sord o = checkoutSord(s.id.ToString(), EditInfoC.mbSord, LockC.NO).sord;
                if (o.docVersion == null) return string.Empty;
                using (var r = new StreamReader(openVersion(o.docVersion.id.ToString()), Encoding.UTF8))
                    return r.ReadToEnd();
            }
            throw new IXException("Registrierte Funktion nicht gefunden: " + functionName);
        }

        // ---------------------------------------------------------------- workflow

        private WFDiagram needFlow(int flowId)
        {
            WFDiagram d = m_repo.Data.Workflows.FirstOrDefault(w => w.id == flowId);
            if (d == null) throw new IXException("Workflow nicht gefunden: " + flowId);
            return d;
        }

        /// <summary>Workflow templates (template == true) or running flows.</summary>
        public WFDiagram[] checkoutWorkFlows(bool templates)
        {
            lock (m_repo.Lock)
                return m_repo.Data.Workflows.Where(w => w.template == templates).Select(Clone).ToArray();
        }

        public WFDiagram checkoutWorkFlow(int flowId)
        {
            lock (m_repo.Lock)
                return Clone(needFlow(flowId));
        }

        /// <summary>Stores a workflow template; a new one gets an id.</summary>
        public int checkinWorkFlow(WFDiagram diagram)
        {
            lock (m_repo.Lock)
            {
                WFDiagram d = Clone(diagram);
                if (d.id <= 0) d.id = m_repo.Next("flow");
                if (string.IsNullOrEmpty(d.guid)) d.guid = IXRepository.NewGuid();
                foreach (WFNode n in d.nodes) n.flowId = d.id;
                m_repo.Data.Workflows.RemoveAll(w => w.id == d.id);
                m_repo.Data.Workflows.Add(d);
                m_repo.Save();
                return d.id;
            }
        }

        /// <summary>Starts a copy of a template on an object; the nodes after the start node become active.</summary>
        public int startWorkFlow(string templateId, string flowName, string objId)
        {
            lock (m_repo.Lock)
            {
                int tid;
                WFDiagram t = m_repo.Data.Workflows.FirstOrDefault(w => w.template && (int.TryParse(templateId, out tid) ? w.id == tid : string.Equals(w.name, templateId, StringComparison.OrdinalIgnoreCase)));
                if (t == null) throw new IXException("Workflow-Vorlage nicht gefunden: " + templateId);
                Sord s = Need(objId);
                WFDiagram f = Clone(t);
                f.id = m_repo.Next("flow");
                f.guid = IXRepository.NewGuid();
                f.template = false;
                f.name = string.IsNullOrEmpty(flowName) ? t.name : flowName;
                f.objId = s.id;
                f.ownerId = m_user.id;
                f.ownerName = m_user.name;
                f.startDateIso = IsoDate.Now();
                foreach (WFNode n in f.nodes) { n.flowId = f.id; n.active = false; n.done = false; }
                WFNode start = f.nodes.FirstOrDefault(n => n.type == WFNodeC.TYPE_BEGINNODE) ?? f.nodes.OrderBy(n => n.id).FirstOrDefault();
                if (start != null)
                {
                    start.done = true;
                    start.userId = m_user.id;
                    start.userName = m_user.name;
                    start.enterDateIso = start.exitDateIso = f.startDateIso;
                    foreach (WFNode n in successors(f, start)) activate(f, n);
                }
                m_repo.Data.Workflows.Add(f);
                m_repo.Save();
                return f.id;
            }
        }

        private static IEnumerable<WFNode> successors(WFDiagram f, WFNode n)
        {
            return f.matrix.Where(a => a.nodeFrom == n.id).Select(a => f.nodes.FirstOrDefault(x => x.id == a.nodeTo)).Where(x => x != null);
        }

        private void activate(WFDiagram f, WFNode n)
        {
            n.active = true;
            n.enterDateIso = IsoDate.Now();
            if (n.userId < 0 && !string.IsNullOrEmpty(n.userName))
                n.userId = m_repo.FindUser(n.userName)?.id ?? -1;
            if (n.type == WFNodeC.TYPE_ENDNODE)
            {
                n.active = false;
                n.done = true;
                n.exitDateIso = n.enterDateIso;
                f.done = true;
                f.completionDateIso = n.enterDateIso;
            }
        }

        public WFEditNode beginEditWorkFlowNode(int flowId, int nodeId, LockZ lockZ)
        {
            lock (m_repo.Lock)
            {
                WFDiagram f = needFlow(flowId);
                WFNode n = f.nodes.FirstOrDefault(x => x.id == nodeId) ?? throw new IXException("Workflow-Knoten nicht gefunden: " + nodeId);
                return new WFEditNode { node = Clone(n), succNodes = successors(f, n).Select(Clone).ToArray() };
            }
        }

        /// <summary>Finishes a node (forwarding): the given successors become active; terminate ends the flow.</summary>
        public void endEditWorkFlowNode(int flowId, int nodeId, bool terminate, bool cancel, string name, string comment, int[] succNodesToActivate)
        {
            if (cancel) return;
            lock (m_repo.Lock)
            {
                WFDiagram f = needFlow(flowId);
                WFNode n = f.nodes.FirstOrDefault(x => x.id == nodeId) ?? throw new IXException("Workflow-Knoten nicht gefunden: " + nodeId);
                if (!string.IsNullOrEmpty(name)) n.name = name;
                n.comment = comment;
                n.active = false;
                n.done = true;
                n.exitDateIso = IsoDate.Now();
                foreach (int id in succNodesToActivate ?? new int[0])
                {
                    WFNode s = f.nodes.FirstOrDefault(x => x.id == id);
                    if (s != null) activate(f, s);
                }
                if (terminate || !f.nodes.Any(x => x.active))
                {
                    foreach (WFNode x in f.nodes) x.active = false;
                    f.done = true;
                    f.completionDateIso = IsoDate.Now();
                }
                m_repo.Save();
            }
        }

        /// <summary>
        /// The active nodes of this user; with groups also those of the user's groups, with
        /// delegated those delegated to the user (as substitute), with overTime also the nodes past
        /// their time limit in the flows the user started (escalations).
        /// </summary>
        public WFCollectNode[] findTasks(bool inclGroups, bool inclDelegated = true, bool inclOverTime = false)
        {
            lock (m_repo.Lock)
            {
                var groups = new HashSet<int>();
                if (inclGroups)
                    foreach (UserInfo g in checkoutMemberGroups(m_user.id.ToString(), true)) groups.Add(g.id);
                var ret = new List<WFCollectNode>();
                foreach (WFDiagram f in m_repo.Data.Workflows.Where(w => !w.template && !w.done))
                    foreach (WFNode n in f.nodes.Where(x => x.active))
                    {
                        bool overTime = n.timeLimitDays > 0 && IsoDate.Parse(n.enterDateIso).AddDays(n.timeLimitDays) < DateTime.Now;
                        if (!(n.userId == m_user.id || groups.Contains(n.userId) || (inclDelegated && n.delegateUserId == m_user.id)
                            || (inclOverTime && overTime && f.ownerId == m_user.id)))
                            continue;
                        Sord s = m_repo.FindSord(f.objId);
                        int userId = n.delegateUserId >= 0 ? n.delegateUserId : n.userId;
                        ret.Add(new WFCollectNode
                        {
                            flowId = f.id, nodeId = n.id, flowName = f.name, nodeName = n.name,
                            objId = f.objId, objGuid = s?.guid, objName = s?.name,
                            userId = userId, userName = m_repo.Data.Users.FirstOrDefault(u => u.id == userId)?.name,
                            prio = f.prio, comment = n.comment, activateDateIso = n.enterDateIso, postponeDateIso = n.postponeDateIso,
                            formSpec = n.formSpec, overTime = overTime
                        });
                    }
                return ret.ToArray();
            }
        }

        /// <summary>
        /// Gives an active node to another user: take over (to this user), hand off (back to a
        /// group or user) or delegate (keeps the owner, the delegate works on it).
        /// </summary>
        public void assignWorkFlowNode(int flowId, int nodeId, string user, bool delegateOnly)
        {
            lock (m_repo.Lock)
            {
                WFNode n = needFlow(flowId).nodes.FirstOrDefault(x => x.id == nodeId) ?? throw new IXException("Workflow-Knoten nicht gefunden: " + nodeId);
                UserInfo u = m_repo.FindUser(user) ?? throw new IXException("Benutzer nicht gefunden: " + user);
                if (delegateOnly) n.delegateUserId = u.id;
                else { n.userId = u.id; n.userName = u.name; n.delegateUserId = -1; }
                m_repo.Save();
            }
        }

        /// <summary>Puts a task back until a date.</summary>
        public void postponeWorkFlowNode(int flowId, int nodeId, DateTime until)
        {
            lock (m_repo.Lock)
            {
                WFNode n = needFlow(flowId).nodes.FirstOrDefault(x => x.id == nodeId) ?? throw new IXException("Workflow-Knoten nicht gefunden: " + nodeId);
                n.postponeDateIso = IsoDate.From(until);
                m_repo.Save();
            }
        }

        // ---------------------------------------------------------------- notes, reminders, colours, counters, downloads

        public Note[] checkoutNotes(string objId)
        {
            lock (m_repo.Lock)
            {
                Sord s = Need(objId);
                return m_repo.Data.Notes.Where(n => n.objId == s.id).Select(Clone).ToArray();
            }
        }

        public int checkinNote(Note note)
        {
            lock (m_repo.Lock)
            {
                Note c = Clone(note);
                if (c.id <= 0)
                {
                    c.id = m_repo.Next("note");
                    c.guid = IXRepository.NewGuid();
                    c.createDateIso = IsoDate.Now();
                    if (c.ownerId <= 0) { c.ownerId = m_user.id; c.ownerName = m_user.name; }
                }
                m_repo.Data.Notes.RemoveAll(n => n.id == c.id);
                m_repo.Data.Notes.Add(c);
                m_repo.Save();
                return c.id;
            }
        }

        public Reminder[] checkoutReminders(int objId)
        {
            lock (m_repo.Lock)
                return m_repo.Data.Reminders.Where(r => objId <= 0 || r.objId == objId).Select(Clone).ToArray();
        }

        public int checkinReminder(Reminder reminder)
        {
            lock (m_repo.Lock)
            {
                Reminder c = Clone(reminder);
                if (c.id <= 0)
                {
                    c.id = m_repo.Next("reminder");
                    if (string.IsNullOrEmpty(c.createDateIso)) c.createDateIso = IsoDate.Now();
                }
                m_repo.Data.Reminders.RemoveAll(r => r.id == c.id);
                m_repo.Data.Reminders.Add(c);
                m_repo.Save();
                return c.id;
            }
        }

        public ColorData[] checkoutColors()
        {
            lock (m_repo.Lock)
                return m_repo.Data.Colors.Select(Clone).ToArray();
        }

        public string[] checkoutCounterNames()
        {
            lock (m_repo.Lock)
                return m_repo.Data.Counters.Keys.ToArray();
        }

        /// <summary>The value of a counter; with increment it is counted up first. An unknown counter starts at 0.</summary>
        public int getCounter(string name, bool increment)
        {
            lock (m_repo.Lock)
            {
                int v;
                m_repo.Data.Counters.TryGetValue(name, out v);
                if (increment)
                {
                    m_repo.Data.Counters[name] = ++v;
                    m_repo.Save();
                }
                return v;
            }
        }

        public PublicDownload createPublicDownload(string objId, DateTime expiration)
        {
            lock (m_repo.Lock)
            {
                Sord s = Need(objId);
                DocVersion v = m_repo.FindDocument(s.id)?.docs.FirstOrDefault(x => x.workVersion);
                if (v == null) throw new IXException("Eintrag hat keine Dokumentdatei: " + s.name);
                string guid = IXRepository.NewGuid();
                var pd = new PublicDownload
                {
                    id = m_repo.Next("download").ToString(), guid = guid, objId = s.id, docId = v.id, userId = m_user.id,
                    fileName = s.name + v.ext, url = m_repo.Data.Url + "/download/" + guid.Trim('(', ')'),
                    expirationIso = IsoDate.From(expiration)
                };
                m_repo.Data.PublicDownloads.Add(pd);
                m_repo.Save();
                return Clone(pd);
            }
        }

        public PublicDownload[] getPublicDownloads()
        {
            lock (m_repo.Lock)
                return m_repo.Data.PublicDownloads.Select(Clone).ToArray();
        }

        public void deletePublicDownloads(string[] ids)
        {
            lock (m_repo.Lock)
            {
                m_repo.Data.PublicDownloads.RemoveAll(d => ids.Contains(d.id) || ids.Contains(d.guid, StringComparer.OrdinalIgnoreCase));
                m_repo.Save();
            }
        }
    }

    /// <summary>A signed-in connection to the Index Server of one URL.</summary>
    public class IXConnIXServicePortIF_2 : IXServicePortIFAuth
    {
        private IXConnIXServicePortIF_2()
        {
        }

        /// <summary>The version the stand-in server reports.</summary>
        public static string GetServerVersion(string url)
        {
            // No request is sent: only the URL scheme is checked and a fixed version is returned,
            // whereas the real call asks the server at that URL.
            if (!(url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)))
                throw new IXException("Keine Indexserver-URL: " + url);
            return IXRepository.Version;
        }

        /// <summary>
        /// Signs in. The first sign-in to a URL creates its repository with this user as
        /// administrator and this password; later sign-ins check the password (or the ticket of a
        /// running session). With runAs an administrator acts as another user.
        /// </summary>
        public static IXConnIXServicePortIF_2 Login(string url, string userName, string password, string runAs, string ticket, bool sso, string appName)
        {
            if (string.IsNullOrEmpty(url))
                throw new IXException("Keine Indexserver-URL angegeben.");
            IXRepository repo = IXRepository.Open(url, true);
            lock (repo.Lock)
            {
                RepositoryData d = repo.Data;
                var con = new IXConnIXServicePortIF_2 { m_repo = repo };
                DateTime now = DateTime.Now;
                d.Sessions.RemoveAll(s => (now - IsoDate.Parse(s.lastAccessIso)).TotalSeconds > SESSION_SECONDS);
                if (!string.IsNullOrEmpty(ticket) && string.IsNullOrEmpty(password))
                {
                    SessionInfo s = d.Sessions.FirstOrDefault(x => x.ticket == ticket);
                    if (s == null) throw new IXException("Anmeldung fehlgeschlagen: das Ticket ist ungültig oder abgelaufen.");
                    userName = s.userName;
                }
                else
                {
                    if (sso && string.IsNullOrEmpty(userName)) userName = Environment.UserName;
                    if (string.IsNullOrEmpty(userName))
                        throw new IXException("Anmeldung fehlgeschlagen: kein Benutzername angegeben.");
                    if (!d.Users.Any(u => u.type == UserInfoC.TYPE_USER))
                    {
                        var admin = new UserInfo { id = 0, name = userName, type = UserInfoC.TYPE_USER, flags = UserInfoC.FLAG_ADMIN, groupList = new int[0] };
                        d.Users.Add(admin);
                        d.PasswordHashes[admin.id] = IXRepository.Hash(password);
                        foreach (Sord s in d.Sords.Where(x => x.id <= 2))
                            s.aclItems = s.aclItems.Concat(new[] { new AclItem { id = admin.id, name = admin.name, access = AccessC.LUR_ALL } }).ToArray();
                    }
                    UserInfo user = repo.FindUser(userName);
                    if (user == null || user.type != UserInfoC.TYPE_USER)
                        throw new IXException("Anmeldung fehlgeschlagen: Benutzer '" + userName + "' ist im Repository '" + d.Name + "' nicht bekannt.");
                    string hash;
                    if (!sso && (!d.PasswordHashes.TryGetValue(user.id, out hash) || hash != IXRepository.Hash(password)))
                        throw new IXException("Anmeldung fehlgeschlagen: falsches Kennwort für Benutzer '" + userName + "'.");
                }
                con.m_user = repo.FindUser(userName);
                if (!string.IsNullOrEmpty(runAs) && !string.Equals(runAs, userName, StringComparison.OrdinalIgnoreCase))
                {
                    if (!con.IsAdmin)
                        throw new IXException("Anmeldung fehlgeschlagen: nur ein Administrator darf als anderer Benutzer arbeiten.");
                    UserInfo other = repo.FindUser(runAs);
                    if (other == null || other.type != UserInfoC.TYPE_USER)
                        throw new IXException("Anmeldung fehlgeschlagen: Benutzer '" + runAs + "' ist nicht bekannt.");
                    con.m_user = other;
                }
                con.m_session = new SessionInfo
                {
                    ticket = Guid.NewGuid().ToString("N"),
                    userId = con.m_user.id,
                    userName = con.m_user.name,
                    clientComputer = Environment.MachineName,
                    appName = appName,
                    startDateIso = IsoDate.Now(),
                    lastAccessIso = IsoDate.Now(),
                    validSeconds = SESSION_SECONDS
                };
                d.Sessions.Add(con.m_session);
                repo.Save();
                return con;
            }
        }

        /// <summary>Ends the session.</summary>
        public void logout()
        {
            lock (m_repo.Lock)
            {
                m_repo.Data.Sessions.RemoveAll(s => s.ticket == m_session.ticket);
                m_repo.Save();
            }
        }

        public string Ticket => m_session.ticket;
    }

    /// <summary>An error the Index Server reports.</summary>
    public class IXException : Exception
    {
        public IXException(string message) : base(message)
        {
        }
    }
}
