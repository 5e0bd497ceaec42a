// Stand-in for the data types of the Index Server client API (EloixClient.IndexServer):
// repository objects (Sord), versions, masks, aspects, keywords, users, search, jobs, workflow,
// sessions and notes, as the program and the repository wrapper use them.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace EloixClient.IndexServer
{
    /// <summary>A repository object: folder (type below 254) or document.</summary>
    public class Sord
    {
        public int id;
        public string guid;
        public int parentId;
        public string name;
        public int type;
        public int mask;
        public string maskName;
        public string desc;
        public string IDateIso;
        public string XDateIso;
        public string TStamp;
        public int ownerId;
        public string ownerName;
        public int lockId = -1;
        public string lockName;
        public bool deleted;
        public int kind;
        public int status;
        public int path = 1;
        public bool fulltext;
        public ObjKey[] objKeys = new ObjKey[0];
        public AclItem[] aclItems = new AclItem[0];
        [JsonIgnore] public int childCount;
        [JsonIgnore] public ArcPath[] refPaths;
        [JsonIgnore] public DocVersion docVersion;
        [JsonIgnore] public DocVersion attVersion;
    }

    /// <summary>An index line value of an object.</summary>
    public class ObjKey
    {
        public int id;
        public string name;
        public string[] data = new string[0];
    }

    /// <summary>One entry of an access control list: rights (AccessC bits) of a user or group.</summary>
    public class AclItem
    {
        public int id;
        public string name;
        public int access;
        public int type;
        public IdName[] andGroups;
    }

    public class IdName
    {
        public int id;
        public string name;
    }

    /// <summary>A path from the root to an object.</summary>
    public class ArcPath
    {
        public string pathAsString;
        public IdName[] path;
    }

    /// <summary>A version of a document or of its attachment.</summary>
    public class DocVersion
    {
        public int id;
        public int objId;
        public string guid;
        public string version;
        public string comment;
        public string ext;
        public string createDateIso;
        public string updateDateIso;
        public int ownerId;
        public string ownerName;
        public string md5;
        public long size;
        public bool workVersion;
        public bool deleted;
        public string fileName;
        public int pathId = 1;
        [JsonIgnore] public string url;
    }

    /// <summary>The versions of one document and of its attachment.</summary>
    public class Document
    {
        public int objId;
        public List<DocVersion> docs = new List<DocVersion>();
        public List<DocVersion> atts = new List<DocVersion>();
    }

    public class EditInfo
    {
        public Sord sord;
        public DocMask mask;
        public Document document;
    }

    public class SordPath
    {
        public List<Sord> sords = new List<Sord>();
    }

    public class SordPaths
    {
        public List<SordPath> sordPaths = new List<SordPath>();
    }

    public class CheckoutSordPathInfo
    {
        public bool inclRefPaths;
    }

    // ---- masks, aspects, packages, keywords ----

    public class DocMask
    {
        public int id;
        public string guid;
        public string name;
        public string text;
        public bool folderMask;
        public bool documentMask = true;
        public bool searchMask = true;
        public bool systemMask;
        public DocMaskLine[] lines = new DocMaskLine[0];
    }

    public class DocMaskLine
    {
        public int id;
        public string key;
        public string name;
        public int min;
        public int max = 255;
        public int type;
        public bool hidden;
        public bool readOnly;
        public bool important;
        public bool onlyBuzzwords;
        public bool prefixAsterix;
        public bool postfixAsterix;
        public bool nextTab;
        public string defaultValue;
        public string comment;
    }

    /// <summary>The kinds of an index line.</summary>
    public enum LineType
    {
        TEXT = 0,
        DATE = 1,
        NUMBER = 2,
        ISO_DATE = 3,
        LIST = 4,
        USER = 5,
        THESAURUS = 6,
        RELATION = 7,
        BLOB = 8,
        TEMPLATE = 9
    }

    public class Aspect
    {
        public string id;
        public string guid;
        public string name;
        public string displayName;
        public string packageName;
        public Dictionary<string, AspectLine> lines = new Dictionary<string, AspectLine>();
    }

    public class AspectLine
    {
        public string key;
        public string displayName;
        public int type;
        public string subType;
        public string keywordListId;
        public string comment;
    }

    /// <summary>A package of aspects with its levels.</summary>
    public class Package
    {
        public string guid;
        public string name;
        public List<PackageLevelData> levels = new List<PackageLevelData>();
    }

    public class PackageLevelData
    {
        public string guid;
        public string name;
        public int level;
    }

    /// <summary>An entry of a keyword list; a keyword list is a root entry with children.</summary>
    public class Keyword
    {
        public string id;
        public string text;
        public bool enabled = true;
        public Keyword[] children = new Keyword[0];
    }

    // ---- users, sessions, storage, server ----

    public class UserInfo
    {
        public int id;
        public string name;
        public int type;
        public int flags;
        public int flags2;
        public int parent;
        public int[] groupList = new int[0];
        public string[] userProps = new string[0];
        public string desc;
    }

    public class SessionInfo
    {
        public string ticket;
        public int userId;
        public string userName;
        public string clientComputer;
        public string appName;
        public string startDateIso;
        public string lastAccessIso;
        public int validSeconds;
    }

    public class SessionInfoParams
    {
    }

    public class StoreInfo
    {
        public int id;
        public string name;
        public string pathName;
    }

    public class License
    {
        public string serno;
        public int nbOfServerLicenses;
        public int nbOfIgLicenses;
        public bool demoVersion;
        public bool limitedVersion;
        public bool fultext;
        public bool replication;
        public bool backup;
        public bool limitedIg;
        public bool dispatchFolder;
        public bool emailOnly;
        public bool tobid;
        public bool cold;
        public bool xmlImport;
        public bool sapALink;
        public bool httpServer;
        public bool signature;
        public bool stack;
    }

    public class ServerInfo
    {
        public string version;
        public string instanceName;
        public License license;
    }

    // ---- notes, reminders, colours, downloads ----

    public class Note
    {
        public int id;
        public string guid;
        public int objId;
        public int type;
        public string desc;
        public int ownerId;
        public string ownerName;
        public int color;
        public int pageNo;
        public int xPos;
        public int yPos;
        public int width;
        public int height;
        public string createDateIso;
    }

    public class Reminder
    {
        public int id;
        public int objId;
        public int objType;
        public string name;
        public string desc;
        public int prio;
        public int senderId;
        public int receiverId;
        public bool notifyOnView;
        public bool notifyOnDelete;
        public string createDateIso;
        public string promptDateIso;
        public string dueDateIso;
    }

    public class ColorData
    {
        public int id;
        public string name;
        public int RGB;
    }

    public class PublicDownload
    {
        public string id;
        public string guid;
        public int objId;
        public int docId;
        public int userId;
        public string fileName;
        public string url;
        public string expirationIso;
    }
}
