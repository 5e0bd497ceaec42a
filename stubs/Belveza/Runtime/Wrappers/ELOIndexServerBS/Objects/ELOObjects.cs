// Stand-in for the further object types of the repository wrapper
// (Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects): masks and their lines, document versions,
// notes, reminders, colours, users, search options and results, keywords, aspects and packages,
// public downloads, the server info, the user profile and the export options.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EloixClient.IndexServer;
using EloixClient.Server;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    // ---------------------------------------------------------------- masks

    /// <summary>A mask (document type) with its index lines.</summary>
    public class ELODocMask
    {
        public int ID { get; set; } = -1;
        public string GUID { get; set; }
        public string Name { get; set; }
        public bool FolderMask { get; set; }
        public bool DocumentMask { get; set; } = true;
        public bool SearchMask { get; set; } = true;
        public ELODocMaskLineCollection Lines { get; } = new ELODocMaskLineCollection();

        internal static ELODocMask From(DocMask m)
        {
            var ret = new ELODocMask { ID = m.id, GUID = m.guid, Name = m.name, FolderMask = m.folderMask, DocumentMask = m.documentMask, SearchMask = m.searchMask };
            foreach (DocMaskLine l in m.lines ?? new DocMaskLine[0])
                ret.Lines.Add(new ELODocMaskLine(l.key, l.name)
                {
                    Index = l.id, Min = l.min, Max = l.max, Type = l.type, Visible = !l.hidden, ReadOnly = l.readOnly, Important = l.important,
                    OnlyBuzzwords = l.onlyBuzzwords, PrefixAsterix = l.prefixAsterix, PostfixAsterix = l.postfixAsterix, NextTab = l.nextTab,
                    DefaultValue = l.defaultValue
                });
            return ret;
        }

        internal DocMask ToDocMask()
        {
            return new DocMask
            {
                id = ID, guid = GUID, name = Name, folderMask = FolderMask, documentMask = DocumentMask, searchMask = SearchMask,
                lines = Lines.Select((l, i) => new DocMaskLine
                {
                    id = i, key = l.Name, name = l.Caption, min = l.Min, max = l.Max, type = l.Type, hidden = !l.Visible, readOnly = l.ReadOnly,
                    important = l.Important, onlyBuzzwords = l.OnlyBuzzwords, prefixAsterix = l.PrefixAsterix, postfixAsterix = l.PostfixAsterix, nextTab = l.NextTab,
                    defaultValue = l.DefaultValue
                }).ToArray()
            };
        }
    }

    /// <summary>An index line of a mask: Name is the key of the line, Caption its label.</summary>
    public class ELODocMaskLine
    {
        public ELODocMaskLine()
        {
        }

        public ELODocMaskLine(string name, string caption)
        {
            Name = name;
            Caption = caption;
        }

        public int Index { get; set; }
        public string Name { get; set; }
        public string Caption { get; set; }
        public int Min { get; set; }
        public int Max { get; set; } = 255;
        public int Type { get; set; }
        public bool Visible { get; set; } = true;
        public bool ReadOnly { get; set; }
        public bool Important { get; set; }
        public bool OnlyBuzzwords { get; set; }
        public bool PrefixAsterix { get; set; }
        public bool PostfixAsterix { get; set; }
        public bool NextTab { get; set; }

        /// <summary>The value a new entry starts with.</summary>
        public string DefaultValue { get; set; }

        /// <summary>Lines kept by the system (key starting with "ELO_") are not offered for input.</summary>
        public bool SystemLine => Name != null && Name.StartsWith("ELO_", StringComparison.OrdinalIgnoreCase);
    }

    public class ELODocMaskLineCollection : List<ELODocMaskLine>
    {
        public ELODocMaskLine GetByIndex(int index) => index >= 0 && index < Count ? this[index] : null;
    }

    /// <summary>Name and kind of a mask.</summary>
    public class ELODocMaskName
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public bool DocumentMask { get; set; }
        public bool FolderMask { get; set; }
        public bool SearchMask { get; set; }
        public bool IsSystemMask { get; set; }

        /// <summary>True for masks that carry index lines of objects (all masks of the repository).</summary>
        public bool IsObjKeys { get; set; } = true;

        public override string ToString() => Name;
    }

    /// <summary>The masks of a repository by id, name or GUID; read once per wrapper.</summary>
    public class ELOMaskCache
    {
        private readonly ELOIXWrapper m_wrapper;
        private List<ELODocMask> m_masks;

        internal ELOMaskCache(ELOIXWrapper wrapper)
        {
            m_wrapper = wrapper;
        }

        internal List<ELODocMask> Masks => m_masks ?? (m_masks = m_wrapper.IndexServer.checkoutDocMasks().Select(ELODocMask.From).ToList());

        internal void Reset() => m_masks = null;

        public ELODocMask this[string maskId]
        {
            get
            {
                int id;
                if (int.TryParse(maskId, out id)) return Masks.FirstOrDefault(m => m.ID == id);
                return Masks.FirstOrDefault(m => string.Equals(m.Name, maskId, StringComparison.OrdinalIgnoreCase) || string.Equals(m.GUID, maskId, StringComparison.OrdinalIgnoreCase));
            }
        }
    }

    // ---------------------------------------------------------------- versions

    /// <summary>A version of a document (or of its attachment).</summary>
    public class ELODocVersion
    {
        internal DocVersion m_version;

        public ELODocVersion()
        {
            m_version = new DocVersion();
        }

        internal ELODocVersion(DocVersion v, ELOIXWrapper wrapper)
        {
            m_version = v;
            if (wrapper != null)
                PhysicalPath = wrapper.IndexServer.Repository.FilePath(v);
        }

        public int DocumentID => m_version.id;
        public int ObjectID => m_version.objId;
        public string GUID => m_version.guid;
        public string Version => m_version.version;
        public string Comment => m_version.comment;
        public string Extension => m_version.ext;
        public DateTime CreateDate => IsoDate.Parse(m_version.createDateIso);
        public DateTime UpdateDate => IsoDate.Parse(m_version.updateDateIso);
        public int UserID => m_version.ownerId;
        public long Size => m_version.size;
        public string MD5 => m_version.md5;
        public bool IsWorkVersion => m_version.workVersion;

        /// <summary>Where the stand-in store keeps the file of this version.</summary>
        public string PhysicalPath { get; }
    }

    /// <summary>A document found by the MD5 of one of its versions.</summary>
    public class ELOFindMD5Entry
    {
        public int ObjectID { get; set; }
        public int DocumentID { get; set; }

        /// <summary>Object id and document id (GetHistObj reads index 0, GetHistDoc index 1).</summary>
        public int[] ToIntArray() => new[] { ObjectID, DocumentID };
    }

    // ---------------------------------------------------------------- notes, reminders, colours

    public class ELONote
    {
        internal Note m_note;

        public ELONote(Note note, IELOIXWrapper wrapper)
        {
            m_note = note;
        }

        public static implicit operator Note(ELONote n) => n?.m_note;

        public int ID => m_note.id;
        public int ObjectID => m_note.objId;
        public string Text { get => m_note.desc; set => m_note.desc = value; }
        public NoteType Type { get => (NoteType)m_note.type; set => m_note.type = (int)value; }
        public int UserID { get => m_note.ownerId; set => m_note.ownerId = value; }
        public int Color { get => m_note.color; set => m_note.color = value; }
        public int PageIndex { get => m_note.pageNo; set => m_note.pageNo = value; }
        public int XPos { get => m_note.xPos; set => m_note.xPos = value; }
        public int YPos { get => m_note.yPos; set => m_note.yPos = value; }
        public int Width { get => m_note.width; set => m_note.width = value; }
        public int Height { get => m_note.height; set => m_note.height = value; }
    }

    public class ELONoteCollection : List<ELONote>
    {
    }

    /// <summary>A reminder (resubmission) on an object.</summary>
    public class ELOReminder
    {
        public int ID { get; set; }
        public int ObjectId { get; set; }
        public int ObjectType { get; set; }
        public string ShortName { get; set; }
        public string Description { get; set; }
        public int Priority { get; set; }
        public int SenderId { get; set; }
        public int ReceiverId { get; set; }
        public bool NotifyOnView { get; set; }
        public bool NotifyOnDelete { get; set; }
        public DateTime CreateDate { get; set; } = DateTime.Now;
        public DateTime PromptDate { get; set; } = DateTime.Now;
        public DateTime DueDate { get; set; } = DateTime.Now;

        internal static ELOReminder From(Reminder r) => new ELOReminder
        {
            ID = r.id, ObjectId = r.objId, ObjectType = r.objType, ShortName = r.name, Description = r.desc, Priority = r.prio,
            SenderId = r.senderId, ReceiverId = r.receiverId, NotifyOnView = r.notifyOnView, NotifyOnDelete = r.notifyOnDelete,
            CreateDate = IsoDate.Parse(r.createDateIso), PromptDate = IsoDate.Parse(r.promptDateIso), DueDate = IsoDate.Parse(r.dueDateIso)
        };

        internal Reminder ToReminder() => new Reminder
        {
            id = ID, objId = ObjectId, objType = ObjectType, name = ShortName, desc = Description, prio = Priority, senderId = SenderId,
            receiverId = ReceiverId, notifyOnView = NotifyOnView, notifyOnDelete = NotifyOnDelete,
            createDateIso = IsoDate.From(CreateDate), promptDateIso = IsoDate.From(PromptDate), dueDateIso = IsoDate.From(DueDate)
        };
    }

    public class ELOColor
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public int RGB { get; set; }

        public override string ToString() => Name;
    }

    public class ELOColorList : List<ELOColor>
    {
        public ELOColor GetByID(int id) => this.FirstOrDefault(c => c.ID == id);
    }

    // ---------------------------------------------------------------- users

    public class ELOUserInfo
    {
        public int ID { get; set; } = -1;
        public string UserName { get; set; }
        public bool IsGroup { get; set; }
        public int Flags { get; set; }
        public int Flags2 { get; set; }
        public int Parent { get; set; }
        public int[] GroupList { get; set; } = new int[0];
        public string[] Properties { get; set; } = new string[8];
        public string Description { get; set; }

        internal static ELOUserInfo From(UserInfo u)
        {
            var props = new string[Math.Max(8, u.userProps?.Length ?? 0)];
            if (u.userProps != null) Array.Copy(u.userProps, props, u.userProps.Length);
            return new ELOUserInfo
            {
                ID = u.id, UserName = u.name, IsGroup = u.type == UserInfoC.TYPE_GROUP, Flags = u.flags, Flags2 = u.flags2,
                Parent = u.parent, GroupList = u.groupList ?? new int[0], Properties = props, Description = u.desc
            };
        }

        internal UserInfo ToUserInfo() => new UserInfo
        {
            id = ID, name = UserName, type = IsGroup ? UserInfoC.TYPE_GROUP : UserInfoC.TYPE_USER, flags = Flags, flags2 = Flags2,
            parent = Parent, groupList = GroupList ?? new int[0], userProps = Properties ?? new string[0], desc = Description
        };

        public override string ToString() => UserName;
    }

    /// <summary>A selection of users and groups.</summary>
    public class ELOUserInfoList : List<ELOUserInfo>
    {
        public int[] GetUserIDList() => this.Select(u => u.ID).ToArray();

        /// <summary>The users of the selection, without the groups.</summary>
        public ELOUserInfo[] FilterUsers() => this.Where(u => !u.IsGroup).ToArray();
    }

    /// <summary>The profile values of the signed-in user (script events, search masks, options).</summary>
    public class ELOUserProfile
    {
        private readonly ELOIXWrapper m_wrapper;
        internal Dictionary<string, string> m_values;

        internal ELOUserProfile(ELOIXWrapper wrapper, Dictionary<string, string> values)
        {
            m_wrapper = wrapper;
            m_values = values;
        }

        /// <summary>A value; empty when not set.</summary>
        public string this[string key]
        {
            get { string v; return key != null && m_values.TryGetValue(key, out v) ? v : string.Empty; }
            set => m_values[key] = value;
        }

        /// <summary>
        /// The masks offered as search buttons (value "SearchMasks", comma separated ids); without
        /// that value the document masks marked for search.
        /// </summary>
        public int[] GetSearchMasks()
        {
            if (string.IsNullOrEmpty(this["SearchMasks"]))
                return m_wrapper.GetKeywordingFormNames2().Where(m => m.DocumentMask && m.SearchMask).Select(m => m.ID).ToArray();
            var ret = new List<int>();
            foreach (string p in this["SearchMasks"].Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int id;
                if (int.TryParse(p.Trim(), out id)) ret.Add(id);
            }
            return ret.ToArray();
        }

        public bool IsFeedEnabled() => string.Equals(this["FeedEnabled"], "true", StringComparison.OrdinalIgnoreCase);

        public void SetFeedEnabled(bool enabled)
        {
            this["FeedEnabled"] = enabled ? "true" : "false";
            m_wrapper.WriteUserProfile();
        }
    }

    // ---------------------------------------------------------------- search

    public class ELOFindOptions
    {
        internal readonly List<KeyValuePair<string, string>> m_keys = new List<KeyValuePair<string, string>>();

        public string ShortName { get; set; }
        public string MaskID { get; set; }
        public string ParentID { get; set; }
        public int EndLevel { get; set; }
        public bool IncludeFolders { get; set; } = true;
        public bool IncludeDocuments { get; set; } = true;
        public int MaxResults { get; set; } = 1000;

        /// <summary>The index line conditions (name, value) set with SetKeyCriteria.</summary>
        public IEnumerable<KeyValuePair<string, string>> KeyCriteria => m_keys;

        /// <summary>Adds a condition on an index line; an empty value adds none.</summary>
        public void SetKeyCriteria(string name, string value)
        {
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(value)) return;
            m_keys.RemoveAll(k => string.Equals(k.Key, name, StringComparison.OrdinalIgnoreCase));
            m_keys.Add(new KeyValuePair<string, string>(name, value));
        }
    }

    public class ELOFindResult
    {
        public ELORepositoryNodeCollection Nodes { get; } = new ELORepositoryNodeCollection();
        public bool MoreResults { get; set; }
    }

    // ---------------------------------------------------------------- keywords, aspects, packages

    public class ELOKeyword
    {
        public string ID { get; set; }
        public string Text { get; set; }
        public bool Enabled { get; set; }
        public ELOKeywordCollection Children { get; } = new ELOKeywordCollection();

        internal static ELOKeyword From(Keyword k)
        {
            var ret = new ELOKeyword { ID = k.id, Text = k.text, Enabled = k.enabled };
            foreach (Keyword c in k.children ?? new Keyword[0]) ret.Children.Add(From(c));
            return ret;
        }
    }

    public class ELOKeywordCollection : List<ELOKeyword>
    {
    }

    public class ELOAspect
    {
        public string Guid { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }

        /// <summary>The package (GUID, name or level GUID) the aspect belongs to.</summary>
        public string PackageName { get; set; }
    }

    public class ELOPackage
    {
        public ELOPackage(Package inner)
        {
            InnerPackage = inner;
        }

        public Package InnerPackage { get; }
        public string Guid => InnerPackage.guid;
        public string Name => InnerPackage.name;

        public bool HasLevelId(string id) => InnerPackage.levels != null && InnerPackage.levels.Any(l => string.Equals(l.guid, id, StringComparison.OrdinalIgnoreCase));
    }

    // ---------------------------------------------------------------- downloads, server

    public class ELOPublicDownload
    {
        internal ELOPublicDownload(PublicDownload d)
        {
            Id = d.id;
            GUID = d.guid;
            ObjId = d.objId;
            DocId = d.docId;
            UserId = d.userId;
            FileName = d.fileName;
            Url = d.url;
            Expiration = IsoDate.Parse(d.expirationIso).ToString("dd.MM.yyyy HH:mm");
        }

        public string Id { get; }
        public string GUID { get; }
        public int ObjId { get; }
        public int DocId { get; }
        public int UserId { get; }
        public string FileName { get; }
        public string Url { get; }
        public string Expiration { get; }
    }

    /// <summary>Settings of a new public download link.</summary>
    public class ELOPublicDownloadOptions
    {
        public DateTime Expiration { get; set; } = DateTime.Now.AddDays(30);
    }

    public class ELOServerInfo
    {
        internal ELOServerInfo(ServerInfo info)
        {
            InnerInfo = info;
        }

        public ServerInfo InnerInfo { get; }

        public bool IsMajorGreaterOrEqual(int major)
        {
            int m;
            return int.TryParse((InnerInfo.version ?? "0").Split('.')[0], out m) && m >= major;
        }
    }

    // ---------------------------------------------------------------- export

    public class ELOFileSystemExportOptions
    {
        public string RootObjectID { get; set; }
        public string ExportFileName { get; set; }
        public bool IncludeMetadata { get; set; }
    }
}
