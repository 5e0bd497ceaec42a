// Stand-in for the Index Server itself: the repository store behind the EloixClient stand-in.
// One repository per Index Server URL, kept as repository.json plus a files folder under
// <ECMCOMMANDER_STUB_DATA or ApplicationData\ECMCommanderStub>\ix\<url made safe as a folder name>.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using EloixClient.IndexServer;
using Newtonsoft.Json;

namespace EloixClient.Server
{
    /// <summary>Everything one repository holds; saved as one JSON file.</summary>
    public class RepositoryData
    {
        public string Url;
        public string Name;
        public Dictionary<string, int> Sequences = new Dictionary<string, int>();
        public List<Sord> Sords = new List<Sord>();
        public List<Document> Documents = new List<Document>();
        public List<UserInfo> Users = new List<UserInfo>();
        public Dictionary<int, string> PasswordHashes = new Dictionary<int, string>();
        public Dictionary<int, Dictionary<string, string>> UserProfiles = new Dictionary<int, Dictionary<string, string>>();
        public List<DocMask> Masks = new List<DocMask>();
        public List<Aspect> Aspects = new List<Aspect>();
        public List<Package> Packages = new List<Package>();
        public List<Keyword> Keywords = new List<Keyword>();
        public List<SessionInfo> Sessions = new List<SessionInfo>();
        public List<StoreInfo> StoreInfos = new List<StoreInfo>();
        public List<Note> Notes = new List<Note>();
        public List<Reminder> Reminders = new List<Reminder>();
        public List<ColorData> Colors = new List<ColorData>();
        public Dictionary<string, int> Counters = new Dictionary<string, int>();
        public List<WFDiagram> Workflows = new List<WFDiagram>();
        public List<PublicDownload> PublicDownloads = new List<PublicDownload>();
        public Dictionary<string, string> GlobalSettings = new Dictionary<string, string>();
        public List<ReferenceRec> References = new List<ReferenceRec>();
        public List<LinkRec> Links = new List<LinkRec>();
    }

    /// <summary>An additional parent of an object (a reference).</summary>
    public class ReferenceRec { public int ObjId; public int ParentId; }

    /// <summary>A link between two objects.</summary>
    public class LinkRec { public int ObjId; public int LinkedId; }

    /// <summary>One repository: data, folder and lock. All access goes through Lock.</summary>
    public class IXRepository
    {
        public const string AdministrationGuid = "(E10E1000-E100-E100-E100-E10E10E10E00)";
        public const int ROOT_ID = 1;
        public const string Version = "12.00.000.000";

        private static readonly Dictionary<string, IXRepository> s_open = new Dictionary<string, IXRepository>(StringComparer.OrdinalIgnoreCase);

        public readonly object Lock = new object();
        public RepositoryData Data;
        public string Folder;
        public string FilesFolder => Path.Combine(Folder, "files");
        private string DataFile => Path.Combine(Folder, "repository.json");

        /// <summary>The base folder of all stand-in stores.</summary>
        public static string BaseFolder
        {
            get
            {
                string b = Environment.GetEnvironmentVariable("ECMCOMMANDER_STUB_DATA");
                if (string.IsNullOrEmpty(b))
                    b = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ECMCommanderStub");
                return b;
            }
        }

        public static string SafeName(string url)
        {
            var sb = new StringBuilder();
            foreach (char c in url.Trim().TrimEnd('/'))
                sb.Append(char.IsLetterOrDigit(c) || c == '-' || c == '.' ? c : '_');
            return sb.ToString();
        }

        public static string FolderOf(string url) => Path.Combine(BaseFolder, "ix", SafeName(url));

        /// <summary>True when a repository for this URL has been created.</summary>
        public static bool Exists(string url) => File.Exists(Path.Combine(FolderOf(url), "repository.json"));

        /// <summary>The URLs of all repositories in the store.</summary>
        public static List<string> KnownUrls()
        {
            var ret = new List<string>();
            string ixFolder = Path.Combine(BaseFolder, "ix");
            if (!Directory.Exists(ixFolder)) return ret;
            foreach (string dir in Directory.GetDirectories(ixFolder))
            {
                string f = Path.Combine(dir, "repository.json");
                if (!File.Exists(f)) continue;
                var d = JsonConvert.DeserializeObject<RepositoryData>(File.ReadAllText(f));
                if (d?.Url != null) ret.Add(d.Url);
            }
            return ret;
        }

        /// <summary>Opens the repository of a URL; with create it makes a new one when none exists.</summary>
        public static IXRepository Open(string url, bool create)
        {
            string key = url.Trim().TrimEnd('/');
            lock (s_open)
            {
                IXRepository r;
                string folder = FolderOf(key);
                if (s_open.TryGetValue(key, out r) && r.Folder == folder)
                    return r;
                r = new IXRepository { Folder = folder };
                if (File.Exists(r.DataFile))
                    r.Data = JsonConvert.DeserializeObject<RepositoryData>(File.ReadAllText(r.DataFile));
                else if (create)
                    r.Data = NewRepository(key);
                else
                    return null;
                s_open[key] = r;
                return r;
            }
        }

        private static RepositoryData NewRepository(string url)
        {
            var d = new RepositoryData { Url = url };
            Uri u;
            string name = null;
            if (Uri.TryCreate(url, UriKind.Absolute, out u))
                name = u.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)
                    .FirstOrDefault(s => s.StartsWith("ix-", StringComparison.OrdinalIgnoreCase))?.Substring(3) ?? u.Host;
            d.Name = string.IsNullOrEmpty(name) ? "Archiv" : name;
            string now = IsoDate.Now();
            var everyone = new AclItem { id = UserInfoC.ID_EVERYONE_GROUP, name = "Everyone", access = AccessC.LUR_ALL & ~AccessC.LUR_PERMISSION };
            d.Sords.Add(new Sord { id = ROOT_ID, guid = NewGuid(), parentId = 0, name = d.Name, type = SordC.LBT_ARCHIVE, mask = 0, maskName = "Freie Eingabe", IDateIso = now, TStamp = now, aclItems = new[] { everyone } });
            d.Sords.Add(new Sord { id = 2, guid = AdministrationGuid, parentId = ROOT_ID, name = "Administration", type = SordC.LBT_FOLDER, mask = 0, maskName = "Freie Eingabe", IDateIso = now, TStamp = now, aclItems = new[] { everyone } });
            d.Sequences["sord"] = 3;
            d.Masks.Add(new DocMask { id = 0, name = "Freie Eingabe", guid = NewGuid(), folderMask = true, documentMask = true });
            d.Sequences["mask"] = 1;
            d.StoreInfos.Add(new StoreInfo { id = 1, name = "Basis", pathName = "Basis" });
            d.Sequences["store"] = 2;
            d.Users.Add(new UserInfo { id = UserInfoC.ID_EVERYONE_GROUP, name = "Everyone", type = UserInfoC.TYPE_GROUP });
            d.Sequences["user"] = 1;
            string[] colors = { "Schwarz", "Rot", "Grün", "Blau", "Orange", "Grau" };
            uint[] rgb = { 0xFF000000, 0xFFC00000, 0xFF008000, 0xFF0000C0, 0xFFE07000, 0xFF808080 };
            for (int i = 0; i < colors.Length; i++)
                d.Colors.Add(new ColorData { id = i, name = colors[i], RGB = unchecked((int)rgb[i]) });
            d.Sequences["color"] = colors.Length;
            return d;
        }

        /// <summary>Writes the repository to its folder.</summary>
        public void Save()
        {
            Directory.CreateDirectory(Folder);
            string tmp = DataFile + ".tmp";
            File.WriteAllText(tmp, JsonConvert.SerializeObject(Data, Formatting.Indented));
            if (File.Exists(DataFile)) File.Delete(DataFile);
            File.Move(tmp, DataFile);
        }

        public int Next(string sequence)
        {
            int v;
            Data.Sequences.TryGetValue(sequence, out v);
            if (v < 1) v = 1;
            Data.Sequences[sequence] = v + 1;
            return v;
        }

        public static string NewGuid() => "(" + Guid.NewGuid().ToString().ToUpper() + ")";

        public static string Hash(string password)
        {
            using (var sha = SHA256.Create())
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(password ?? string.Empty)));
        }

        // ---- look-ups ----

        public Sord FindSord(int id) => Data.Sords.FirstOrDefault(s => s.id == id);

        public Sord FindSordByGuid(string guid) => Data.Sords.FirstOrDefault(s => string.Equals(s.guid, guid, StringComparison.OrdinalIgnoreCase));

        /// <summary>Finds an object by id, GUID or "ARCPATH:" path (the character after the colon is the delimiter).</summary>
        public Sord Resolve(string objId)
        {
            if (string.IsNullOrEmpty(objId)) return null;
            objId = objId.Trim();
            int id;
            if (objId.StartsWith("ARCPATH", StringComparison.OrdinalIgnoreCase))
            {
                string path = objId.Substring(objId.IndexOf(':') + 1);
                if (path.Length == 0) return FindSord(ROOT_ID);
                return FindByPath(path.Substring(1), path[0].ToString());
            }
            if (int.TryParse(objId, out id)) return FindSord(id);
            if (!objId.StartsWith("(")) objId = "(" + objId + ")";
            return FindSordByGuid(objId);
        }

        /// <summary>Follows a path of names from the root; null when a part is missing.</summary>
        public Sord FindByPath(string path, string delimiter)
        {
            Sord cur = FindSord(ROOT_ID);
            foreach (string part in path.Split(new[] { delimiter }, StringSplitOptions.RemoveEmptyEntries))
            {
                cur = Children(cur.id, false).FirstOrDefault(s => string.Equals(s.name, part, StringComparison.OrdinalIgnoreCase));
                if (cur == null) return null;
            }
            return cur;
        }

        public UserInfo FindUser(string nameOrId)
        {
            int id;
            if (int.TryParse(nameOrId, out id))
                return Data.Users.FirstOrDefault(u => u.id == id);
            return Data.Users.FirstOrDefault(u => string.Equals(u.name, nameOrId, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Objects below a parent: those with it as main parent and those referenced into it.</summary>
        public IEnumerable<Sord> Children(int parentId, bool inclDeleted)
        {
            var refs = new HashSet<int>(Data.References.Where(r => r.ParentId == parentId).Select(r => r.ObjId));
            return Data.Sords.Where(s => (s.parentId == parentId || refs.Contains(s.id)) && (inclDeleted || !s.deleted));
        }

        /// <summary>The object and everything below it (main parents only).</summary>
        public List<Sord> Subtree(Sord start, bool inclDeleted)
        {
            var ret = new List<Sord>();
            var todo = new Queue<Sord>();
            todo.Enqueue(start);
            while (todo.Count > 0)
            {
                Sord s = todo.Dequeue();
                ret.Add(s);
                foreach (Sord c in Data.Sords.Where(x => x.parentId == s.id && (inclDeleted || !x.deleted)))
                    todo.Enqueue(c);
            }
            return ret;
        }

        /// <summary>The ancestors of an object from below the root down to its parent.</summary>
        public List<Sord> Ancestors(Sord s)
        {
            var ret = new List<Sord>();
            Sord p = FindSord(s.parentId);
            while (p != null && p.id != ROOT_ID)
            {
                ret.Insert(0, p);
                p = FindSord(p.parentId);
            }
            return ret;
        }

        public Document FindDocument(int objId) => Data.Documents.FirstOrDefault(d => d.objId == objId);

        /// <summary>Finds a document or attachment version by its id.</summary>
        public DocVersion FindVersion(int versionId, out Document doc)
        {
            foreach (Document d in Data.Documents)
            {
                DocVersion v = d.docs.FirstOrDefault(x => x.id == versionId) ?? d.atts.FirstOrDefault(x => x.id == versionId);
                if (v != null) { doc = d; return v; }
            }
            doc = null;
            return null;
        }

        /// <summary>The file of a version: files/&lt;storage path id&gt;/&lt;version id&gt;&lt;ext&gt;.</summary>
        public string FilePath(DocVersion v) => Path.Combine(FilesFolder, (v.pathId > 0 ? v.pathId : 1).ToString(), v.fileName);
    }

    public static class IsoDate
    {
        public static string Now() => From(DateTime.Now);
        public static string From(DateTime d) => d == DateTime.MinValue ? string.Empty : d.ToString("yyyyMMddHHmmss");
        public static DateTime Parse(string iso)
        {
            DateTime d;
            if (!string.IsNullOrEmpty(iso) && DateTime.TryParseExact(iso.PadRight(14, '0').Substring(0, 14), "yyyyMMddHHmmss", null, System.Globalization.DateTimeStyles.None, out d))
                return d;
            return DateTime.MinValue;
        }
    }
}
