/*
 * Declares the client's automation surface as a COM-visible dispatch interface, so late-bound
 * callers resolve each member by name at run time. Ids, modes, flags and most results are plain
 * ints, while names, paths, dates and values travel as strings, which keeps every signature
 * callable from scripting clients. Members fall into groups by name prefix: Obj*, Node*, Wv*,
 * User*, Note*, Ocr*, postbox lines and ribbon items. Several operations have Ex, Ex2 or Ex3
 * variants that keep the earlier parameters in the same order and append more.
 */
using System.Runtime.InteropServices;

namespace ECMCommander.Interfaces
{
	/// <summary>
	/// The automation interface of the client (ELOComServer): for scripts in the process,
	/// the REST route and as COM server.
	/// </summary>
	[ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IELOComServer
	{
		/// <summary>
		/// These are ordinary methods named like accessors, because a C# interface cannot declare a
		/// named property with an index parameter; index picks which value is read or written.
		/// </summary>
		string get_OpenSave(int index);
		void set_OpenSave(int index, string value);
		int ActiveUserId { get; }
		int ActionKey { get; set; }
		string ActivePostFile { get; set; }
		int ActivateFlow(int flowId, int objectId, int flowUser, string flowName);
		/// <summary>
		/// The control kind arrives as a raw int rather than the ControlType enum, and the default
		/// value as a string rather than an object, so a dispatch client passes only numbers and
		/// text.
		/// </summary>
		int AddAutoDlgControl(int controlType, int rasterInc, string caption, string def);
		int AddLink(int startObjectId, int targetObjectId);
		int AddNote(int objectId, int noteType, string text);
		/// <summary>
		/// Ex adds a page and a position to AddNote, Ex2 then adds a colour, and Ex3 adds width,
		/// height and an access string.
		/// </summary>
		int AddNoteEx(int objectId, int noteType, string text, int pageNo, int x, int y);
		int AddNoteEx2(int objectId, int noteType, string text, int pageNo, int x, int y, int color);
		int AddNoteEx3(int objectId, int noteType, string text, int pageNo, int x, int y, int color, int w, int h, string acl);
		int AddPostboxFile(string fileName);
		/// <summary>
		/// Tabs, groups and buttons are addressed by tabName and groupName strings, so a button
		/// refers to its tab and group by the same names given to AddRibbonTab and AddRibbonGroup.
		/// </summary>
		int AddRibbonButton(string tabName, string groupName, string scriptName, string screenTip, int flags);
		int AddRibbonTab(string tabName, string caption, int flags);
		int AddRibbonGroup(string tabName, string groupName, string caption, int flags);
		int AddSignature(int objectId, string fileName);
		int AssignWorkflowUser(int line, int userId, int flag);
		int BringToFront();
		int CheckFile(int option, string fileName);
		int CheckUpdate(int mode);
		int ClickOn(string componentName);
		int ColorInfo { get; set; }
		string ColorName { get; set; }
		int ColorNo { get; set; }
		string CollectChildList(int parentId);
		string CollectLinks(int objectId, int mode);
		int CreateAutoDlg(string caption);
		int ConfirmWorkflow(int lineNo, string caption, string comment, int activateAll, int flags);
		/// <summary>
		/// Where ConfirmWorkflow picks its entry by lineNo, this variant names it by flow id, node
		/// id and object id, and adds a department.
		/// </summary>
		int ConfirmWorkflowEx(int flowId, int nodeId, int eloObjId, int department, string caption, string comment, int activateAll, int flags);
		int CreateCounter(string counterName, int initialValue);
		string CreateStructure(string arcPath, int offsetId);
		/// <summary>
		/// DateToInt and IntToDate convert in opposite directions between a date string and an int.
		/// </summary>
		int DateToInt(string date);
		void DebugOut(string message);
		int DeleteObj(int objectId);
		int DocKind { get; set; }
		int DoEditObject();
		int DoEditObjectEx(int mode, int handle, int minimize);
		int DoExecute(string fileName);
		int DoExecuteEx(string fileName, string param, string workingDir, string action, int mode);
		int DoInvisibleSearch();
		string ExecuteRegisteredFunction(string functionName, string paraData);
		int DoSelArcTree(int hwndParent, string dialogTitle, int controlCode, int minimize);
		int EditDlgActive { get; set; }
		int EloWindow(string windowState);
		string FilterText { get; set; }
		/// <summary>
		/// FindFirstNote and FindNextNote take no arguments, so which notes they walk can come only
		/// from state held by the implementing object between calls.
		/// </summary>
		int FindFirstNote();
		int FindFlowTemplate(string templateName);
		int FindNextNote();
		int FindUser(string userName);
		int FindUserEx(string userName, int mode);
		string FromClipboard();
		int GetArcKey();
		string GetArcName();
		string GetArcPath(int objectId);
		string GetArchiveName(int archiveIndex);
		string GetAssemblyVersion(string assName);
		string GetAutoDlgValue(int valueIndex);
		string GetBarcode(int barcodeIndex);
		string GetCookie(string cookieName);
		int GetCounter(string counterName, int increment);
		string GetCounterList();
		string GetDocExt(int objectOrDocId, int status);
		int GetDocFromObj(int objectId, int flags);
		string GetDocRefComment(int objectId, int documentId);
		string GetDocumentExt(int docId);
		int GetDocumentOrientation(string fileName, int pageNumber);
		string GetDocumentPath(int docId, int status);
		string GetDocumentPathName(int documentId);
		string GetDocumentPathVersion(int docId, int status, int version);
		int GetDocumentSize(int documentId);
		int GetEntryId(int entryIndex);
		string GetEntryName(int objectId);
		string GetGuidFromObj(int objectId);
		int GetHistDoc(int resultIndex);
		int GetHistObj(int resultIndex);
		int GetLastDocId();
		string GetMD5Hash(string fileName);
		int GetNodeList(int mode);
		int GetObjFromGuid(string objectGuid);
		int GetObjMaskNo();
		/// <summary>
		/// Each GetObjAttrib* call takes the same lineNo and returns one facet of that line: value,
		/// flags, key, max, min, name or type. SetObjAttrib writes a line's data by the same
		/// number.
		/// </summary>
		string GetObjAttrib(int lineNo);
		int GetObjAttribFlags(int lineNo);
		string GetObjAttribKey(int lineNo);
		int GetObjAttribMax(int lineNo);
		int GetObjAttribMin(int lineNo);
		string GetObjAttribName(int lineNo);
		int GetObjAttribType(int lineNo);
		string GetPostDir();
		string GetRegInfo(int regIndex);
		string GetScriptEvent(string eventName, int mode);
		string GetUILanguage();
		int GotoId(int objectId);
		int GotoPath(string arcPath);
		int InsertDocAttachment(int parentDoc, string fileName);
		int InsertDocAttachmentEx(int parentDoc, string fileName, string comment, string version);
		int InsertRef(int objId, int oldParent, int newParent, int checkTypes);
		string IntToDate(int ival);
		int IsWFLine { get; set; }
		int LookupHistMD5(string md5Hash);
		/// <summary>
		/// LookupHistMD5Ext adds a mode to LookupHistMD5. A string returned by GetMD5Hash fits the
		/// md5Hash parameter of both by type.
		/// </summary>
		int LookupHistMD5Ext(string md5Hash, int mode);
		int LookupIndex(string repPath);
		int LoadPostImg(string fileName, int iflags);
		int LookupUserName(string userName);
		string LoadUserName(int userId);
		int Login(string userName, string password, string arcName);
		string LookupDelimiter { get; set; }
		int LookupMaskName(string maskName);
		int MinDocLevel { get; set; }
		int MoveToArchive(string objIndex);
		int MoveToArchiveEx(string objIndex, string versionNo, string versionComment);
		int MovePostboxFile(string fileName, int targetUser, int mode);
		int MovePostboxFile2(string fileName, int targetUser, int mode, string reportParam);
		string NodeActivateDate { get; set; }
		string NodeActivateScript { get; set; }
		string NodeComment { get; set; }
		int NodeFlowId { get; set; }
		string NodeFlowName { get; set; }
		int NodeId { get; set; }
		string NodeName { get; set; }
		int NodeObjectId { get; set; }
		int NodePrio { get; set; }
		int NodeUser { get; set; }
		string NodeTerminateDate { get; set; }
		string NodeTerminateScript { get; set; }
		int NodeType { get; set; }
		string NodeYesNoCondition { get; set; }
		int NoteOwner { get; set; }
		string NoteText { get; set; }
		int NoteType { get; set; }
		string ObjAcl { get; set; }
		int ObjFlags { get; set; }
		/// <summary>
		/// ObjGuid is read-only, unlike the other Obj* properties, and can only be read back.
		/// </summary>
		string ObjGuid { get; }
		string ObjIDate { get; set; }
		string ObjIndex { get; set; }
		int ObjMaskNo { get; set; }
		string ObjMName { get; set; }
		string ObjMemo { get; set; }
		int ObjMainParent { get; set; }
		string ObjShort { get; set; }
		int ObjStatus { get; set; }
		int ObjType { get; set; }
		int ObjTypeEx { get; set; }
		string ObjXDate { get; set; }
		int OcrAddRect(string rect);
		int OcrAnalyze(string fileName, int pageNo);
		int OcrAnalyzeEx(string fileName, int pageNo, int mode);
		int OcrClearRect();
		string OcrGetPattern(int patternNo);
		string OcrGetText(int textNo);
		int OcrPattern(int prepareText, string muster, string text);
		int OfficeMaskNo { get; set; }
		int OfficeWnd { get; set; }
		int OkEnabled { get; set; }
		int OpenSaveDialog(int dialogType);
		int PopupObjID { get; set; }
		int PostBoxLineSelected(int lineNo);
		int PrepareObject(int objectId, int objectType, int maskNumber);
		int PrepareObjectEx(int objectId, int objectType, int maskNumber);
		int ReadBarcodes(string sourceFile, string barcodeDescriptor, int maskNo, int readMultiple);
		int ReadColorInfo(int colorNo);
		int ReadObjMask(int maskNo);
		int ReadUser(int userId);
		string ReadUserProperty(int propId);
		int ReadWFNode(int flowId, int nodeId, int objectId, int flags);
		string ReadSwl(string groupName, string parentId, string delimiter);
		int ReadWv(int wvId);
		int RunEloScript(string scriptName);
		int SaveObject(int action);
		int ScriptActionKey { get; set; }
		int SelectAllPostBoxLines();
		int SelectLine(int lineNo);
		int SelectNode(int nodeNumber);
		int SelectPostBoxLine(int lineNo);
		/// <summary>
		/// SelectPostBoxLineEx adds a mode to SelectPostBoxLine. These calls and their Unselect and
		/// SelectAll counterparts address postbox entries by line number, not by file name.
		/// </summary>
		int SelectPostBoxLineEx(int lineNo, int mode);
		int SelectUser(int suppressOwnName);
		string SelectUserEx(int flags);
		int SelectView(int view);
		int SetObjAttrib(int lineNo, string data);
		int SetCookie(string cookieName, string cookieValue);
		int SetScriptButton(int viewId, int buttonIdx, string scriptName, int visible);
		int SetScriptEvent(string eventName, string scriptName, int mode);
		int SetScriptLock(int val);
		int ShowAutoDlg();
		int Sleep(int flags, int delay);
		string SplitFileName(string fileName, int mode);
		int StartFlow(int mode, int objectId);
		int StartFlowEx(int mode, int objectId, string flowName, string wfInfo);
		int Status(string message);
		string TextParam { get; set; }
		int ToClipboard(string text);
		int UnselectAllPostBoxLines();
		int UnselectPostBoxLine(int lineNo);
		int UpdateDocument(int objectId, int status, string docFilePath);
		int UpdateDocumentEx(int objectId, int status, string docFilePath, string version, string comment);
		/// <summary>
		/// UpdateObject, WriteUser, DoEditObject and DoInvisibleSearch take no id, so the object
		/// they act on can come only from state held by the implementing object, such as the
		/// property groups declared here.
		/// </summary>
		int UpdateObject();
		int UpdatePostBox();
		int UpdatePostBoxEx(int mode, int line);
		int UserFlags { get; set; }
		int UserFlags2 { get; set; }
		int UserGroup { get; set; }
		string UserGroups { get; set; }
		int UserId { get; set; }
		string UserName { get; set; }
		int UserParent { get; set; }
		string ViewFileName { get; set; }
		string Version { get; }
		int WindowState { get; }
		int WriteUserProperty(int propId, string propValue);
		int WriteUser();
		/// <summary>
		/// WriteKey addresses a key by number and name, while GetKey and SetKey below use the name
		/// alone.
		/// </summary>
		int WriteKey(int keyNo, string keyName);
		int WriteWv(int wvId);
		string GetSetting(string chapter, string settingName);
		string GetSettingOriginal(string chapter, string settingName);
		int WvActionCode { get; set; }
		string WvCreateDate { get; set; }
		string WvDate { get; set; }
		string WvDesc { get; set; }
		string WvDueDate { get; set; }
		int WvIdent { get; set; }
		int WvNew { get; }
		int WvParent { get; set; }
		int WvParentType { get; set; }
		int WvParentTypeEx { get; set; }
		int WvPrio { get; set; }
		string WvShort { get; set; }
		int WvUserFrom { get; set; }
		int WvUserOwner { get; set; }
		string GetServerProgId();
		string GetKey(string keyName);
		void SetKey(string keyName, string keyValue);
		object CreateAppNETObject(string appName, string fullTypeName);
		bool DownloadConfigFile(string configFileName, string localFile);
		bool LoadAppPackage(string packageName);
		int InstallAppPackages(string autoUpdaterUrl, string appNamesString);
		string GetIndexServerURL();
		string GetIndexServerHost();
		/// <summary>
		/// The window handle comes back as a string, while DoSelArcTree takes its parent handle as
		/// an int.
		/// </summary>
		string GetWindowHandle();
	}
}
