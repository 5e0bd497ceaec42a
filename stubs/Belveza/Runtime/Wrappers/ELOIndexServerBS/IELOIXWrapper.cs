// Stand-in for the repository wrapper interface and its small companion types
// (Belveza.Runtime.Wrappers.ELOIndexServerBS): what the program calls on a signed-in repository,
// the read flags, capabilities, store options, the job list and the access to the raw Index
// Server connection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Configuration;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Scripting;
using EloixClient.IndexServer;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    /// <summary>A signed-in repository.</summary>
    public interface IELOIXWrapper
    {
        IELOIXConfig Config { get; }
        int ActiveUserId { get; }
        string ActiveUserName { get; }
        bool IncludeDeleted { get; set; }
        EditInfoZ EditInfoZ { get; set; }
        ELOUserProfile UserProfile { get; }
        ScriptManager ScriptManager { get; }
        ELOServerInfo ServerInfo { get; }
        StoreCapabilities StoreCapabilities { get; }
        ELOMaskCache MaskCache { get; }

        /// <summary>The local folder for copies of this repository's files.</summary>
        string CachePath { get; }

        void Login();
        void Logout();
        string GetArcName();
        string[] GetArchiveNames();
        string GetIXVersion();
        string GetTicketNumber();
        string GetWorkflowFormServerURL();

        ELORepositoryNode ReadNode(string objId);
        ELORepositoryNode ReadNode(string objId, ReadNodeFlags flags);
        ELORepositoryNodeCollection CollectChildList(string parentId, string nameFilter, bool includeFolders, bool includeDocuments);
        ELORepositoryNode CreateNode(string parentId);
        void WriteNode(ELORepositoryNode node);
        void DeleteObject(string objId, bool deleteFinally);
        string CreateRepositoryPath(string path, string delimiter);
        string CreateRepositoryPath(string path, string delimiter, string folderMaskName, string documentMaskName, string startId);
        string LookupRepositoryPath(string path, string delimiter);
        string GetParentID(string objId, bool asGuid);
        string GetSordGuid(int objId);
        int GetSordID(string objIdOrGuid);
        string GetShortDescription(string objId, bool nameOnly, bool withPath);
        void LockSord(string objId, bool throwIfLocked);
        void UnlockSord(string objId, bool force);
        void AddLink(string fromId, string toId);
        string[] CollectLinks(string objId, bool asIds);
        void CreateReference(string objId, string newParentId);
        void MoveReference(string objId, string oldParentId, string newParentId);

        void DownloadDocument(string objId, ref string fileName);
        void DownloadDocument(string objId, Stream stream, ref string version, ELOTransferStatus status);
        void DownloadFile(string url, Stream stream, ELOTransferStatus status);
        string StoreDocument(string fileName, string version, string shortName, string memo, DateTime insertDate, DateTime externalDate,
            string maskName, string[] keyNames, string[] keyValues, string parentId, string acl);
        string StoreDocumentVersion(string objId, string fileName, string comment);
        string StoreDocumentVersion(ELOStoreDocumentOptions options, ELOTransferStatus status);
        void AddAttachment(string objId, string fileName, string comment, string version);
        void AddSignature(string objId, string fileName);
        ELODocVersion[] GetDocumentVersions(string objId);
        ELODocVersion[] GetDocumentVersions(string objId, string docId);
        ELODocVersion GetDocumentWorkVersion(string objId);
        ELODocVersion GetDocumentWorkVersion(string objId, ref bool isFolder);
        int GetLastDocId();
        string GetFulltextContent(string objId, string encoding);
        void ExportToZip(ELOFileSystemExportOptions options);
        ELOFindMD5Entry[] FindMD5Entries(string md5);
        string FindFirstSord(string keyName, string keyValue, string maskName);
        void DownloadConfigFile(ConfigFileType type, string configFileName, string localFile);

        ELOColorList GetColorList();
        int GetCounter(string counterName, bool increment);
        string[] GetCounterNames();
        ELONote CreateNote(string objId);
        void WriteNote(ELONote note);
        ELONote[] ReadNotes(string objId);
        ELOReminder CreateReminder(string objId);
        ELOReminder ReadReminder(int reminderId, bool lockIt);
        void WriteReminder(ELOReminder reminder);

        ELOUserInfo GetUserInfo(string userNameOrId);
        ELOUserInfoList GetUserInfoList();
        string LookupUserID(int userId);
        int LookupUserName(string userName);
        void SetUserPassword(string userName, string password);
        void WriteUserProfile();

        Hashtable GetKeywordingFormNames();
        Hashtable GetKeywordingFormNames(bool documentMasks, bool folderMasks, bool searchMasks);
        ELODocMaskName[] GetKeywordingFormNames2();
        string LookupMaskNumber(int maskId);
        int LookupMaskName(string maskName);
        void WriteMask(ELODocMask mask);

        ELOWorkflowNode GetWorkflowNode(int flowId, int nodeId);
        ELOWorkflowTable GetWorkflowTemplates();
        ELOWorkflowTable GetWorkflowTemplates(string templateName);
        int StartWorkflow(string objId, string template, string flowName);

        List<ELOPublicDownload> GetPublicDownloads();
        ELOPublicDownload CreatePublicDownload(string objId, ELOPublicDownloadOptions options);
    }

    /// <summary>A wrapper that hands out its raw Index Server connection.</summary>
    public interface IELOHasIxInterface
    {
        IXConnIXServicePortIF_2 IndexServer { get; }
    }

    /// <summary>What ReadNode is asked to read; the stand-in always reads the whole object.</summary>
    [Flags]
    public enum ReadNodeFlags
    {
        None = 0,
        Node = 1,
        Refpath = 2,
        KeyValues = 4,
        OnlyFirstDoc = 8,
        RepositoryNode = 16,
        ReadAttVersion = 32,
        IncludeObjKeys = 64,
        IncludePath = 128
    }

    /// <summary>What a repository offers; an Index Server repository offers all of it.</summary>
    [Flags]
    public enum StoreCapabilities
    {
        SCRepositoryModule = 1,
        SCSearch = 2,
        SCWorkFlowModule = 4,
        SCClipboard = 8,
        SCCheckout = 16,
        SCMailModule = 32,
        SCAdministration = 64
    }

    public enum NoteType
    {
        NoteType = 1,
        PopupNote = 2,
        OCRNote = 3
    }

    /// <summary>The configuration file kinds, each a folder below Administration¶Config.</summary>
    public enum ConfigFileType
    {
        CONFIG_USER_APPLICATION,
        CONFIG_GLOBAL_APPLICATION
    }

    /// <summary>A file to store as new version: from FileStream or FileName (which also gives the extension).</summary>
    public class ELOStoreDocumentOptions
    {
        public string ObjectID { get; set; }
        public string FileName { get; set; }
        public Stream FileStream { get; set; }
        public string Comment { get; set; }
        public string Version { get; set; }
    }

    /// <summary>Progress of a transfer: bytes moved so far.</summary>
    public class ELOTransferStatus
    {
        public long BytesTransferred { get; internal set; }
    }
}
