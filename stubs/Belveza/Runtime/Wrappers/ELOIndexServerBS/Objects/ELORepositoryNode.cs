// Stand-in for the repository object types of the wrapper
// (Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects): a repository node over an Index Server
// Sord, its index lines (object keys), its access list and the node collection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using EloixClient.IndexServer;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    /// <summary>A folder or document of the repository; it holds the object (Sord) it was read as.</summary>
    public class ELORepositoryNode
    {
        internal Sord m_sord;
        internal ELOIXWrapper m_wrapper;
        private ELOObjectKeyCollection m_keys;
        private ELOACLItemCollection m_aclItems;

        public ELORepositoryNode()
        {
            m_sord = new Sord { id = -1, type = SordC.LBT_FOLDER, IDateIso = EloixClient.Server.IsoDate.Now() };
        }

        internal ELORepositoryNode(Sord sord, ELOIXWrapper wrapper)
        {
            m_sord = sord;
            m_wrapper = wrapper;
        }

        public static implicit operator Sord(ELORepositoryNode node) => node?.m_sord;

        public int ID { get => m_sord.id; set => m_sord.id = value; }
        public string GUID { get => m_sord.guid; set => m_sord.guid = value; }
        public int ParentID { get => m_sord.parentId; set => m_sord.parentId = value; }
        public string ShortName { get => m_sord.name; set => m_sord.name = value; }
        public string Memo { get => m_sord.desc; set => m_sord.desc = value; }
        public int Type { get => m_sord.type; set => m_sord.type = value; }
        public int MaskID { get => m_sord.mask; set => m_sord.mask = value; }
        public string MaskName { get => m_sord.maskName; set => m_sord.maskName = value; }
        public int Status { get => m_sord.status; set => m_sord.status = value; }
        public bool FullText { get => m_sord.fulltext; set => m_sord.fulltext = value; }
        public int LockID { get => m_sord.lockId; set => m_sord.lockId = value; }
        public string LockName { get => m_sord.lockName; set => m_sord.lockName = value; }
        public bool IsLocked => m_sord.lockId >= 0;
        public bool IsDocument => m_sord.type >= SordC.LBT_DOCUMENT;
        public bool IsFolder => m_sord.type < SordC.LBT_DOCUMENT;
        public int ChildCount => m_sord.childCount;
        public bool IsDeleted => m_sord.deleted;

        /// <summary>The GUID of the node's mask.</summary>
        public string MaskGUID => m_wrapper?.MaskCache[m_sord.mask.ToString()]?.GUID;

        public DateTime InsertDate
        {
            get => EloixClient.Server.IsoDate.Parse(m_sord.IDateIso);
            set => m_sord.IDateIso = EloixClient.Server.IsoDate.From(value);
        }

        public DateTime ExternalDate
        {
            get => EloixClient.Server.IsoDate.Parse(m_sord.XDateIso);
            set => m_sord.XDateIso = EloixClient.Server.IsoDate.From(value);
        }

        /// <summary>The colour of the node; a stored node is saved at once when it changes.</summary>
        public int ColorID
        {
            get => m_sord.kind;
            set
            {
                if (m_sord.kind == value) return;
                m_sord.kind = value;
                if (m_wrapper != null && m_sord.id > 0)
                    m_wrapper.WriteColor(this);
            }
        }

        /// <summary>The id of the work version, 0 for a folder or a document without file.</summary>
        public int DocumentID => m_sord.docVersion?.id ?? 0;

        public ELODocVersion DocVersion => m_sord.docVersion == null ? null : new ELODocVersion(m_sord.docVersion, m_wrapper);

        public bool HasAttachment => m_sord.attVersion != null;

        /// <summary>The extension of the work version (with dot), empty without one.</summary>
        public string GetExtension() => m_sord.docVersion?.ext ?? string.Empty;

        public ELOObjectKeyCollection Keys
        {
            get
            {
                if (m_keys == null)
                {
                    m_keys = new ELOObjectKeyCollection();
                    ELODocMask mask = m_wrapper?.MaskCache[m_sord.mask.ToString()];
                    foreach (ObjKey k in m_sord.objKeys ?? new ObjKey[0])
                    {
                        ELODocMaskLine line = mask?.Lines.Cast<ELODocMaskLine>().FirstOrDefault(l => string.Equals(l.Name, k.name, StringComparison.OrdinalIgnoreCase));
                        m_keys.Add(new ELOObjectKey { Index = k.id, Name = k.name, Caption = line?.Caption ?? k.name, Values = k.data ?? new string[0] });
                    }
                }
                return m_keys;
            }
        }

        /// <summary>The index line values by line name.</summary>
        public Dictionary<string, object> GetMetaData(IndexValueType valueType)
        {
            var ret = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (ELOObjectKey k in Keys)
            {
                if (string.IsNullOrEmpty(k.Name)) continue;
                ret[k.Name] = valueType == IndexValueType.Caption ? (object)k.Caption : k.Value;
            }
            return ret;
        }

        public ELOACLItemCollection ACLItems
        {
            get
            {
                if (m_aclItems == null)
                {
                    m_aclItems = new ELOACLItemCollection();
                    foreach (AclItem a in m_sord.aclItems ?? new AclItem[0])
                        m_aclItems.Add(ELOACLItem.FromAccess(a));
                }
                return m_aclItems;
            }
        }

        /// <summary>Takes the ACLItems into the object.</summary>
        public void SetAclItems()
        {
            m_sord.aclItems = ACLItems.Cast<ELOACLItem>().Select(i => i.ToAclItem()).ToArray();
        }

        /// <summary>The access list as text: right letters R, W, D, E, L, P followed by the user id, comma separated.</summary>
        public string ACL
        {
            get => string.Join(",", ACLItems.Cast<ELOACLItem>().Select(i => i.ToString()));
            set
            {
                ACLItems.Clear();
                foreach (string part in (value ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    ACLItems.Add(ELOACLItem.Parse(part.Trim()));
                SetAclItems();
            }
        }

        /// <summary>Writes keys and ACL back into the object before it is stored.</summary>
        internal Sord Collect()
        {
            if (m_keys != null)
                m_sord.objKeys = m_keys.Cast<ELOObjectKey>().Select(k => new ObjKey { id = k.Index, name = k.Name, data = k.Values ?? new string[0] }).ToArray();
            if (m_aclItems != null)
                SetAclItems();
            return m_sord;
        }

        public override string ToString() => ShortName;
    }

    /// <summary>The kind of value GetMetaData returns per index line.</summary>
    public enum IndexValueType
    {
        Data,
        Caption
    }

    public class ELORepositoryNodeCollection : List<ELORepositoryNode>
    {
    }

    /// <summary>An index line value of a node.</summary>
    public class ELOObjectKey
    {
        public int Index { get; set; }
        public string Name { get; set; }
        public string Caption { get; set; }
        public string[] Values { get; set; } = new string[0];

        /// <summary>The first value; setting it replaces all values.</summary>
        public string Value
        {
            get => Values != null && Values.Length > 0 ? Values[0] : null;
            set => Values = value == null ? new string[0] : new[] { value };
        }
    }

    public class ELOObjectKeyCollection : List<ELOObjectKey>
    {
        /// <summary>The key of a line number, null when the node has none.</summary>
        public ELOObjectKey GetByIndex(int index) => this.FirstOrDefault(k => k.Index == index);

        public ELOObjectKey GetByName(string name) => this.FirstOrDefault(k => string.Equals(k.Name, name, StringComparison.OrdinalIgnoreCase));

        /// <summary>The first value of a line, null when the node has no such line.</summary>
        public string GetValue(string name) => GetByName(name)?.Value;

        public void SetValue(string name, string value) => SetValue(name, value == null ? new string[0] : new[] { value });

        public void SetValue(string name, string[] values)
        {
            ELOObjectKey k = GetByName(name);
            if (k == null)
            {
                k = new ELOObjectKey { Index = Count == 0 ? 0 : this.Max(x => x.Index) + 1, Name = name, Caption = name };
                Add(k);
            }
            k.Values = values;
        }

        public void SetValue(int index, string name, string value)
        {
            ELOObjectKey k = GetByName(name) ?? GetByIndex(index);
            if (k == null)
            {
                k = new ELOObjectKey { Index = index, Name = name, Caption = name };
                Add(k);
            }
            k.Value = value;
        }
    }

    public enum AclItemType
    {
        User,
        Keyword
    }

    /// <summary>An access list entry: the rights of a user or group, or a keyword entry.</summary>
    public class ELOACLItem
    {
        public AclItemType Type { get; set; }
        public int UserID { get; set; }
        public bool AllowRead { get; set; }
        public bool AllowWrite { get; set; }
        public bool AllowDelete { get; set; }
        public bool AllowEdit { get; set; }
        public bool AllowList { get; set; }
        public bool AllowPermission { get; set; }

        internal static ELOACLItem FromAccess(AclItem a)
        {
            return new ELOACLItem
            {
                Type = a.type == 1 ? AclItemType.Keyword : AclItemType.User,
                UserID = a.id,
                AllowRead = (a.access & AccessC.LUR_READ) != 0,
                AllowWrite = (a.access & AccessC.LUR_WRITE) != 0,
                AllowDelete = (a.access & AccessC.LUR_DELETE) != 0,
                AllowEdit = (a.access & AccessC.LUR_EDIT) != 0,
                AllowList = (a.access & AccessC.LUR_LIST) != 0,
                AllowPermission = (a.access & AccessC.LUR_PERMISSION) != 0
            };
        }

        internal AclItem ToAclItem()
        {
            int access = (AllowRead ? AccessC.LUR_READ : 0) | (AllowWrite ? AccessC.LUR_WRITE : 0) | (AllowDelete ? AccessC.LUR_DELETE : 0)
                | (AllowEdit ? AccessC.LUR_EDIT : 0) | (AllowList ? AccessC.LUR_LIST : 0) | (AllowPermission ? AccessC.LUR_PERMISSION : 0);
            return new AclItem { id = UserID, type = Type == AclItemType.Keyword ? 1 : 0, access = access };
        }

        internal static ELOACLItem Parse(string text)
        {
            var item = new ELOACLItem();
            if (text.StartsWith("K", StringComparison.OrdinalIgnoreCase) && text.Length > 1 && char.IsDigit(text[1]))
            {
                item.Type = AclItemType.Keyword;
                item.UserID = int.Parse(text.Substring(1));
                return item;
            }
            int i = 0;
            for (; i < text.Length && !char.IsDigit(text[i]); i++)
            {
                switch (char.ToUpperInvariant(text[i]))
                {
                    case 'R': item.AllowRead = true; break;
                    case 'W': item.AllowWrite = true; break;
                    case 'D': item.AllowDelete = true; break;
                    case 'E': item.AllowEdit = true; break;
                    case 'L': item.AllowList = true; break;
                    case 'P': item.AllowPermission = true; break;
                }
            }
            item.UserID = int.Parse(text.Substring(i));
            return item;
        }

        public override string ToString()
        {
            if (Type == AclItemType.Keyword) return "K" + UserID;
            var sb = new StringBuilder();
            if (AllowRead) sb.Append('R');
            if (AllowWrite) sb.Append('W');
            if (AllowDelete) sb.Append('D');
            if (AllowEdit) sb.Append('E');
            if (AllowList) sb.Append('L');
            if (AllowPermission) sb.Append('P');
            return sb.ToString() + UserID;
        }
    }

    public class ELOACLItemCollection : List<ELOACLItem>
    {
    }
}
