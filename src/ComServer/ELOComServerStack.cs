using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Collections;
using System.Globalization;
using System.IO;
using ECMCommander.Interfaces;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Scripting;

namespace ECMCommander.ComServer
{
    /// <summary>
    /// Provides an API for legacy ELOAPI calls.
    /// </summary>
    /// <remarks>
    /// All paramaters are handled via global fields/properties.<br />
    /// Usage:<br />
    /// 1.) Set the neccessary params, 2.) call the action / function
    /// </remarks>
    public static class ELOComServerStack
    {
        private static int m_actionKey = 0;
        private static IActivator m_activator = null;

        private static string m_activePostFile = string.Empty;
        private static string m_activeViewerFile = string.Empty;
        private static EloixClient.IndexServer.Note[] m_activeNotes = null;
        private static int m_activeNoteIndex = 0;

        /// <summary>
        /// When this is set, GetMulti calls can be answered from AutoDialogValues instead of
        /// showing a dialog.
        /// </summary>
        private static IAutoDialog m_autoDialog = null; // Allows to intercept ELOCompServer.GetMulti call to allow pre-setting ClientResult.
        private static Object[] m_autoDialogValues = null;

        private static object m_backupObject = null;
        private static string[] m_barcodeList = null;
        private static int? m_callbackPort = null;

        private static NameValueCollection m_cookies = new NameValueCollection();


        private static ELOColor m_colorInfo = null;
        private static ELOColorList m_colorList = null;

        private static string m_delimiter = ELOIXWrapper.ELODelimiter;
        private static string m_dateFormat = "dd.MM.yyyy";
        private static string m_dateFormatLong = "dd.MM.yyyy HH:mm:ss";
        private static ELODocMask m_docMask = null;
        private static int m_editDlgActive = 0;

        private static string m_filterText = string.Empty;
        private static ELOWorkflowDiagram m_flowTemplate = null;
        private static bool m_isReminderNew = false;

        private static Hashtable m_keywordingFormNames = null;

        private static IMainForm m_mainForm = null;
        private static int m_minDocLevel = 0;

        private static List<int[]> m_md5LookupList = null;
        private static string m_moveIndex = string.Empty;

        /// <summary>
        /// The position in this array is the script id used by ResolveScriptOptionName. Reordering
        /// or inserting entries shifts the profile option keys of every later event.
        /// </summary>
        private static string[] m_namedScriptEvents = new string[] { "sEonTimer", "sEbeforeCollectPBox", "sEafterCollectPBox", "sEbeforeCollectWv", "sEafterCollectWv", "sEafterScan", "sEafterBarcode", "sEafterOCR", "sEafterSearch", "sEafterChangeArcDepth", "sEonReworkBarcode", "sEafterMovePBox", "sEonClickEntry", "sEonWorkWv", "sEbeforeMovePBox", "sEonEnterArc", "sEonLeaveArc", "sEonLoadSaveUser", "sEafterInsertNewDoc", "sEafterSaveWv", "sEbeforeDeleteWv", "sEbeforeExImportEntry", "sEbeforeShowDoc", "sEonCheckInOutDoc", "sEeditNote", "sEinsertRef", "sEcollectList", "sEreadwriteActivity", "sEviewerExport", "sEbeforeSearch", "sEbatchStore", "sEhtmlView" };
        private static ELONote m_note = null;
        private static int m_officeMaskNo = 0;
        private static int m_officeWnd = 0;
        private static int m_okEnabled = 0;

        private static ELOComOpenSaveDialog m_openSaveDialog = new ELOComOpenSaveDialog();
        private static ELOObjectStackType m_objectStackType = ELOObjectStackType.None;
        
        private static ELOObjectStackTrace m_objectStackTrace = ELOObjectStackTrace.None;
        private static int m_popupObjId = 0;
        private static ELORepositoryNode m_repNode = null;
        private static ELOReminder m_reminder = null;
        private static int m_scriptActionKey = 0;

        private static bool m_scriptLock = false;
        private static string m_textParam = string.Empty;
        private static string m_viewFileName = string.Empty;
        private static ELOWorkflowNode m_workflowNode = null;
        private static ELOUserInfo m_userInfo = null;
        private static int? m_selectedObjectId = null;

        private static int? m_selectedFlowId = null;
        private static int? m_selectedNodeId = null;
        private static int? m_selectedViewIndex = null;
        private static IntPtr m_selectedWindowHandle = IntPtr.Zero;
        private static bool m_isReady = false;
        private static string m_lastClickOnAction = null;

        /// <summary>
        /// Set by the GUI instance only.
        /// </summary>
        private static DateTime? m_lastClickOnTime = null; //the last moment a user pressed the left mouse button over an inbox entry using the GUI instance of ELOIX
        private static VirtualPostboxEntryCollection m_virtualPostboxEntries = new VirtualPostboxEntryCollection();
        private static List<GlobalSettings> m_globalSettings = new List<GlobalSettings>();
        private static ELOFindResult m_findResult = null;

        private static string m_idateString = null;
        private static string m_xdateString = null;
        private static int m_maxResults = 0;

        /// <summary>
        /// Converts a string into a DateTime record.
        /// </summary>
        /// <param name="strin">The date string given by various functions.</param>
        /// <param name="def">The default date if string is not convertible.</param>
        /// <returns>The converted DateTime object, if conversion was possible.</returns>
        /// <remarks>ELO provides dates in different format depending on their origin. This function checks both formats.</remarks>
        public static DateTime ParseDate(string strin, DateTime def)
        {
            // The default is returned unchanged when neither format matches, so the setters below
            // keep the old date on bad input. For example, "31.12.2020" matches the short format
            // and "31.12.2020 10:00:00" matches the long one.
            DateTime ret = def;
            DateTime dtest = DateTime.Now;

            // The short format is tried first. A string with a time part fails that exact match
            // and falls through to the long format. A null culture means the current culture is
            // used.
            if (DateTime.TryParseExact(strin, m_dateFormat, null, System.Globalization.DateTimeStyles.None, out dtest))
            {
                ret = dtest;
            }
            else if (DateTime.TryParseExact(strin, m_dateFormatLong, null, System.Globalization.DateTimeStyles.None, out dtest))
            {
                ret = dtest;
            }
            return ret;
        }
        /// <summary>
        /// Converts and encodes an ELOACLItemCollection into an acl string.
        /// </summary>
        /// <param name="aclItems">The COllection of ACL Items.</param>
        /// <returns>The encoded acl string.</returns>
        public static string EncodeAcl(ELOACLItemCollection aclItems)
        {
            // This is the inverse of SetObjAcl: each item becomes its right letters followed by
            // the user id, and the items are joined with commas. For example, a read and write
            // user 5 plus a keyword 9 gives "RW5,K9". An empty collection gives an empty string.
            string[] aclParts = new string[aclItems.Count];

            for (int i = 0; i < aclItems.Count; i++)
            {
                string rightChars = string.Empty;
                ELOACLItem itm = (ELOACLItem)aclItems[i];

                // Keyword items write only K; their Allow flags are not encoded. The letter order
                // R, W, D, E, L matches the letters SetObjAcl accepts, so a round trip keeps the
                // rights.
                if (itm.Type == AclItemType.Keyword)
                    rightChars = "K";
                else
                {
                    if (itm.AllowRead) rightChars += "R";
                    if (itm.AllowWrite) rightChars += "W";
                    if (itm.AllowDelete) rightChars += "D";
                    if (itm.AllowEdit) rightChars += "E";
                    if (itm.AllowList) rightChars += "L";
                }

                rightChars += itm.UserID.ToString();
                aclParts[i] = rightChars;
            }

            return string.Join(",", aclParts);
        }

        /// <summary>
        /// Gets or sets the action key.
        /// </summary>
        /// <remarks>
        /// Internal use only!
        /// </remarks>
        public static int ActionKey
        {
            get { return m_actionKey; }
            set { m_actionKey = value; }
        }

        /// <summary>
        /// Gets or sets the service stack activator instance.
        /// </summary>
        /// <remarks>
        /// Set this to the FormStack instance to use a commuinication channel with the COM instance of ELOix.
        /// </remarks>
        public static IActivator Activator
        {
            get
            {
                IActivator ret = m_activator;

                // Without an explicit activator, the main form is used. This means HasActivator is
                // true in the GUI instance whenever MainForm is set.
                if (ret == null && m_mainForm != null)
                {
                    ret = m_mainForm;
                }
                return ret;
            }
            set { m_activator = value; }
        }

        /// <summary>
        /// Gets or sets the drag'n'drop file for postbox scripts (also EosPBox).
        /// </summary>
        /// <remarks>
        /// Internal use only - this property will be set during script runtime.
        /// </remarks>
        public static string ActivePostFile
        {
            get { return m_activePostFile; }
            set { m_activePostFile = value; }
        }

        /// <summary>
        /// Gets or sets the current note record active in EosViewWindow.
        /// </summary>
        public static int ActiveNoteIndex
        {
            get { return m_activeNoteIndex; }
            set { m_activeNoteIndex = value; }
        }

        /// <summary>
        /// Gets or sets the list of ELO notes for the current ELO document in EosViewWindow.
        /// </summary>
        public static EloixClient.IndexServer.Note[] ActiveNotes
        {
            get { return m_activeNotes; }
            set { m_activeNotes = value; }
        }

        /// <summary>
        /// Gets or sets the current file name shown in EosViewWindow.
        /// </summary>
        /// <remarks>
        /// Internal use only - this property will be set by script runtime.
        /// </remarks>
        public static string ActiveViewerFile
        {
            get { return m_activeViewerFile; }
            set { m_activeViewerFile = value; }
        }

        /// <summary>
        /// Gets or sets the AutoDialog instance for intercepting invisible form elements.
        /// </summary>
        /// <remarks>
        /// Internal use only.
        /// </remarks>
        public static IAutoDialog AutoDialog
        {
            get { return m_autoDialog; }
            set { m_autoDialog = value; }
        }

        /// <summary>
        /// Gets or sets intercepted coloum id values from invisible Iview from.
        /// </summary>
        /// <remarks>
        /// Internal use only.
        /// </remarks>
        public static object[] AutoDialogValues
        {
            get { return m_autoDialogValues; }
            set { m_autoDialogValues = value; }
        }

        /// <summary>
        /// Gets the currently active (new or edit mode) barcode list.
        /// </summary>
        public static string[] BarcodeList
        {
            get { return m_barcodeList; }
            set { m_barcodeList = value; }
        }

        /// <summary>
        /// Gets or sets the port number for TCP commmunication channel with ELOix COM server.
        /// </summary>
        public static int? CallbackPort
        {
            get { return m_callbackPort; }
            set { m_callbackPort = value; }
        }

        /// <summary>
        /// Gets or sets a color to be returned by stub function
        /// </summary>
        public static ELOColor ColorInfo
        {
            get { return m_colorInfo; }
            set { m_colorInfo = value; }
        }
        /// <summary>
        /// Gets the available ELO color list.
        /// </summary>
        public static ELOColorList ColorList
        {
            get
            {
                ELOColorList ret = m_colorList;

                // The color list is fetched once and cached. Later changes on the server are not
                // seen until m_colorList is reset.
                if (ret == null)
                {
                    ret = Program.ELOIXWrapper.GetColorList();
                    m_colorList = ret;
                }
                return ret;
            }
        }

        /// <summary>
        /// Gets or sets a collection of cookie values for a scripting task.
        /// </summary>
        public static NameValueCollection Cookies
        {
            get { return m_cookies; }
            set { m_cookies = value; }
        }

        /// <summary>
        /// Gets or sets the global delimiter string. (Normally ELO - use DNET for C#)
        /// </summary>
        public static string Delimiter
        {
            get { return m_delimiter; }
            set { m_delimiter = value; }
        }
        /// <summary>
        /// Gets or sets the current .NET date format.
        /// </summary>
        public static string DateFormat
        {
            get { return m_dateFormat; }
            set { m_dateFormat = value; }
        }
        /// <summary>
        /// Gets the associated ELODocMask instance.
        /// </summary>
        public static ELODocMask DocMask
        {
            get { return m_docMask; }
            // Assigning a non-null mask switches the stack type used by GetObjLineDetail and
            // PushNode. Assigning null leaves the previous type in place.
            set { m_docMask = value; if (m_docMask != null) m_objectStackType = ELOObjectStackType.DocMask; }
        }

        /// <summary>
        /// Returns 1 if some EditDlg is active.
        /// </summary>
        public static int EditDlgActive
        {
            get { return m_editDlgActive; }
            set { m_editDlgActive = value; }
        }

        /// <summary>
        /// Gets or sets the filter text for the currently shown postbox.
        /// </summary>
        public static string FilterText
        {
            get { return m_filterText; }
            set { m_filterText = value; }
        }

        /// <summary>
        /// Gets or sets the active ELO seach request result instance.
        /// </summary>
        public static ELOFindResult FindResult
        {
            get { return m_findResult; }
            set { m_findResult = value; }
        }

        /// <summary>
        /// Gets or sets a workflow diagram for a pending save operation.
        /// </summary>
        public static ELOWorkflowDiagram FlowTemplate
        {
            get { return m_flowTemplate; }
            set { m_flowTemplate = value; }
        }
        /// <summary>
        /// Global settings for presentations / handlers /... to be stored during the run of a script.
        /// </summary>
        public static List<GlobalSettings> GlobalSettings
        {
            get { return m_globalSettings; }
            set { m_globalSettings = value; }
        }
        /// <summary>
        /// Gets / Sets a list of keywording form ELOIDs which have been alerady loaded.
        /// </summary>
        public static Hashtable KeywordingFormNames
        {
            get { return m_keywordingFormNames; }
            set { m_keywordingFormNames = value; }
        }

        /// <summary>
        /// Gets / Sets the last request IDATE as string
        /// </summary>
        public static string IDateString
        {
            get { return m_idateString; }
            set { m_idateString = value; }
        }
        /// <summary>
        /// Gets / Sets the last request XDATE as string
        /// </summary>
        public static string XDateString
        {
            get { return m_xdateString; }
            set { m_xdateString = value; }
        }
        /// <summary>
        /// Gets or sets the maximal number of results to be returned by search request.
        /// </summary>
        public static int MaxResults
        {
            get { return m_maxResults; }
            set { m_maxResults = value; }
        }
        /// <summary>
        /// Gets / Sets the name of the last CONMM action fired.
        /// </summary>
        public static string LastClickOnAction
        {
            get { return m_lastClickOnAction; }
            set { m_lastClickOnAction = value; }
        }

        /// <summary>
        /// Set when a User has clicked over an Inbox entry just before an click event was resolved.
        /// </summary>
        public static DateTime? LastClickOnTime
        {
            get { return m_lastClickOnTime; }
            set { m_lastClickOnTime = value; }
        }
        /// <summary>
        /// Gets / sets a flag showing a new reminder should be added instead of an existing one changed.
        /// </summary>
        /// <remarks>
        /// Internal use only.
        /// </remarks>
        public static bool IsReminderNew
        {
            get { return m_isReminderNew; }
            set { m_isReminderNew = value; }
        }
        /// <summary>
        /// Gets / Sets a flag indicating that the command line scripting engine finished loading phase and waits for the first post file to be processed.
        /// </summary>
        public static bool IsReady
        {
            get { return m_isReady; }
            set { m_isReady = value; }
        }
        /// <summary>
        /// Gets / Sets the ELOComServer instance attached to the main form.
        /// </summary>
        /// <remarks>
        /// Only set for GUI instance of ELOix.
        /// </remarks>
        public static IMainForm MainForm
        {
            get { return m_mainForm; }
            set { m_mainForm = value; }
        }
        /// <summary>
        /// Gets / Sets a list of document info objects intended to be used as language independent template mask definitions for conversion functions (optical detection only).
        /// </summary>
        /// <remarks>
        /// Internal use only.
        /// </remarks>
        public static List<int[]> MD5LookupList
        {
            get { return m_md5LookupList; }
            set { m_md5LookupList = value; }
        }
        /// <summary>
        ///  Gets / Sets the minimal document type level for which the UI is still displayed.
        /// </summary>
        public static int MinDocLevel
        {
            get { return m_minDocLevel; }
            set { m_minDocLevel = value; }
        }
        /// <summary>
        /// Gets / Sets the a path for the ELOArchiveEngine-Server COM to temporarily store post files on a network share.
        /// </summary>
        public static string MoveIndex
        {
            get { return m_moveIndex; }
            set { m_moveIndex = value; }
        }

        /// <summary>
        /// Gets / Sets the current ELO note.
        /// </summary>
        public static ELONote Note
        {
            get { return m_note; }
            set { m_note = value; }
        }
        /// <summary>
        /// Gets the open/save dialog wrapper instance for this application.
        /// </summary>
        public static ELOComOpenSaveDialog OpenSaveDialog
        {
            get { return m_openSaveDialog; }
            set { m_openSaveDialog = value; }
        }
        /// <summary>
        /// Gets / Sets the ELODoc mask for ELO-Word version.
        /// </summary>
        public static int OfficeMaskNo
        {
            get { return m_officeMaskNo; }
            set { m_officeMaskNo = value; }
        }
        /// <summary>
        /// Gets / Sets a handle to the Ms-Office Application.
        /// </summary>
        public static int OfficeWnd
        {
            get { return m_officeWnd; }
            set { m_officeWnd = value; }
        }
        /// <summary>
        /// Gets / Sets a flag indicating that a script dialog is is currently displayed in interactive mode.
        /// </summary>
        public static int OkEnabled
        {
            get { return m_okEnabled; }
            set { m_okEnabled = value; }
        }
        /// <summary>
        /// Gets the list of ELO registered script handlers.
        /// </summary>
        /// <remarks>
        /// Internal use only.
        /// </remarks>
        public static string[] NamedScriptEvents
        {
            get { return m_namedScriptEvents; }
        }

        /// <summary>
        /// Gets / Sets the object id of the currently displayed popup pixture.
        /// </summary>
        public static int PopupObjID
        {
            get { return m_popupObjId; }
            set { m_popupObjId = value; }
        }

        /// <summary>
        /// Gets / Sets the current ELOReminder instance.
        /// </summary>
        public static ELOReminder Reminder
        {
            get { return m_reminder; }
            set { m_reminder = value; }
        }

        /// <summary>
        /// Gets / Sets the current ELORepositiryNode instance.
        /// </summary>
        public static ELORepositoryNode RepNode
        {
            get { return m_repNode; }
            // As with DocMask, only a non-null value switches the stack type, so a later null
            // leaves it at RepNode.
            set { m_repNode = value; if (m_repNode != null) m_objectStackType = ELOObjectStackType.RepNode; }
        }
        /// <summary>
        /// Gets / Sets the script action key about to be executed.
        /// </summary>
        public static int ScriptActionKey
        {
            get { return m_scriptActionKey; }
            set { m_scriptActionKey = value; }
        }
        /// <summary>
        /// Gets / Sets a flag indicating that the event script trigger mechanism is locked.
        /// </summary>
        public static bool ScriptLock
        {
            get { return m_scriptLock; }
            set { m_scriptLock = value; }
        }
        /// <summary>
        /// Gets or sets a flag to suppress script debugger dialog.
        /// </summary>
        public static bool ShowScriptErrors
        {
            get { return ECMCommander.Interfaces.AppEngine.ShowScriptErrors; }
            set { ECMCommander.Interfaces.AppEngine.ShowScriptErrors = value; }
        }
        /// <summary>
        /// Gets / SEtes the currently selected object id.
        /// </summary>
        public static int? SelectedObjectId
        {
            get { return m_selectedObjectId; }
            set { m_selectedObjectId = value; }
        }

        public static int? SelectedNodeId
        {
            get { return m_selectedNodeId; }
            set { m_selectedNodeId = value; }
        }

        public static int? SelectedFlowId
        {
            get { return m_selectedFlowId; }
            set { m_selectedFlowId = value; }
        }

        public static int? SelectedViewIndex
        {
            get { return m_selectedViewIndex; }
            set { m_selectedViewIndex = value; }
        }

        public static IntPtr SelectedWindowHandle
        {
            get { return m_selectedWindowHandle; }
            set { m_selectedWindowHandle = value; }
        }
        /// <summary>
        /// Gets or sets a block of test copied from a script with the intention to paste it into a edit control of the GUI.
        /// </summary>
        public static string TextParam
        {
            get { return m_textParam; }
            set { m_textParam = value; }
        }
        /// <summary>
        /// Gets or sets the current user object.
        /// </summary>
        public static ELOUserInfo UserInfo
        {
            get { return m_userInfo; }
            set { m_userInfo = value; }
        }
        /// <summary>
        /// Gets / Sets the view file name of an imported item.
        /// </summary>
        public static string ViewFileName
        {
            get { return m_viewFileName; }
            set { m_viewFileName = value; }
        }
        /// <summary>
        /// Gets / Sets the entry collection of the postbox virtualization mechanism.
        /// </summary>
        public static VirtualPostboxEntryCollection VirtualPostboxEntries
        {
            get { return m_virtualPostboxEntries; }
            set { m_virtualPostboxEntries = value; }
        }
        /// <summary>
        /// Gets or sets the current ELOWorkflowNode object instance.
        /// </summary>
        public static ELOWorkflowNode WorkflowNode
        {
            get { return m_workflowNode; }
            set { m_workflowNode = value; }
        }
        /// <summary>
        /// Attempts to fire a named (or numbered) event to trigger a script.
        /// </summary>
        /// <param name="scriptEvent">The event or script id as number (#123).</param>
        public static void FireScriptEvent(ELOScriptEvents scriptEvent)
        {
            // While the lock is set, no event script starts. This keeps scripts from being
            // triggered again while a script is already running.
            if (m_scriptLock)
                return;
            int scriptId = 0;
            // The enum value is passed as "#n", so its number is used directly as the script id
            // instead of being looked up by name.
            string eventOption = ResolveScriptOptionName("#" + ((int)scriptEvent).ToString(), ref scriptId);

            // An empty or missing profile entry means no script is bound to this event, and
            // nothing is run.
            string scriptFilePath = Program.ELOIXWrapper.UserProfile[eventOption];
            if (!string.IsNullOrEmpty(scriptFilePath))
            {
                FireScript(scriptFilePath);
            }
        }

        /// <summary>
        /// Attempts to fire a named event to trigger a script.
        /// </summary>
        /// <param name="scriptName">The relative script path.</param>
        public static void FireScript(string scriptName)
        {
            if (Program.ELOIXWrapper != null)
            {
                // A name that is not registered in the script manager gives null, and nothing
                // runs.
                ELOScript se = Program.ELOIXWrapper.ScriptManager.Scripts[scriptName];
                if (se != null)
                {
                    try
                    {
                        // In indirect mode the script is run by path through the external runner,
                        // so SelectedWindowHandle and the ELOComServer instance are not passed to
                        // it.
                        if (Program.ScriptIndirectMode)
                        {
                            Belveza.Runtime.Scripting.WindowsScriptHost.IndirectScriptRunner.Run(se.Path);
                        }
                        else
                            Program.ELOIXWrapper.ScriptManager.RunScript(se, SelectedWindowHandle, new ELOComServer());
                    }
                    catch (Exception ex)
                    {

                    }
                }
            }
        }

        /// <summary>
        /// Gets the kind property of the current ELORepositoryNode.
        /// </summary>
        /// <returns>The objecr kind.</returns>
        public static int GetDocKind()
        {
            return (HasNode() ? m_repNode.ColorID : 0);
        }

        /// <summary>
        /// Gets the activate date of the workflow node.
        /// </summary>
        /// <returns>The activate time as string.</returns>
        public static string GetNodeActivateDate()
        {
            return (HasWFNode() ? m_workflowNode.EnterDate.ToString(DateFormat) : string.Empty);
        }

        /// <summary>
        /// Gets the activate script (user and task node) of the current workflow node.
        /// </summary>
        /// <returns>The script name.</returns>
        public static string GetNodeActivateScript()
        {
            return (HasWFNode() ? m_workflowNode.OnEnter : string.Empty);
        }

        /// <summary>
        /// Gets the comment of the current workflow node.
        /// </summary>
        /// <returns>The comment.</returns>
        public static string GetNodeComment()
        {
            return (HasWFNode() ? m_workflowNode.Comment : string.Empty);
        }

        /// <summary>
        /// Gets the current workflow node id.
        /// </summary>
        /// <returns>The node id.</returns>
        public static int GetNodeId()
        {
            return (HasWFNode() ? m_workflowNode.Id : 0);
        }

        /// <summary>
        /// Gets the flow id of the current workflow node.
        /// </summary>
        /// <returns>The flow id.</returns>
        public static int GetNodeFlowId()
        {
            return (HasWFNode() ? m_workflowNode.FlowId : 0);
        }

        /// <summary>
        /// Gets the current flow name.
        /// </summary>
        /// <returns>The flow name.</returns>
        public static string GetNodeFlowName()
        {
            return (HasWFNode() ? m_workflowNode.Parent.Name : string.Empty);
        }

        /// <summary>
        /// Gets the current node name.
        /// </summary>
        /// <returns>The node name.</returns>
        public static string GetNodeName()
        {
            return (HasWFNode() ? m_workflowNode.Name : string.Empty);
        }

        /// <summary>
        /// Gets the object id of the current flow.
        /// </summary>
        /// <returns>The object id.</returns>
        public static int GetNodeObjectId()
        {
            // The parent's object id is stored as a string, and SetNodeObjectId writes it back in
            // that form. It is mapped to a numeric id here.
            return (HasWFNode() ? Program.ELOIXWrapper.GetSordID(m_workflowNode.Parent.ObjID) : 0);
        }

        public static int GetNodePrio()
        {
            return (HasWFNode() ? m_workflowNode.Parent.Priority : 0);
        }

        /// <summary>
        /// Gets the assigned user of the current workflow node.
        /// </summary>
        /// <returns>The user id.</returns>
        public static int GetNodeUser()
        {
            // When there is no workflow node, -1 is returned rather than 0, which marks "no user".
            return (HasWFNode() ? m_workflowNode.UserId : -1);
        }

        /// <summary>
        /// Gets the type of the current workflow node.
        /// </summary>
        /// <returns>The node type.</returns>
        public static int GetNodeType()
        {
            return (HasWFNode() ? m_workflowNode.Type : 0);
        }

        /// <summary>
        /// Gets the deactivate script of the current workflow node.
        /// </summary>
        /// <returns>The script name.</returns>
        public static string GetNodeTerminateScript()
        {
            return (HasWFNode() ? m_workflowNode.OnExit : string.Empty);
        }

        /// <summary>
        /// Gets the deactivate date of the current workflow node.
        /// </summary>
        /// <returns>The deactivate date.</returns>
        public static string GetNodeTerminateDate()
        {
            return (HasWFNode() ? m_workflowNode.ExitDate.ToString(DateFormat) : string.Empty);
        }
        /// <summary>
        /// Gets the yes/no condition of the current workflow node.
        /// </summary>
        /// <returns>The condition expression.</returns>
        public static string GetNodeYesNoCondition()
        {
            return (HasWFNode() ? m_workflowNode.YesNoCondition : string.Empty);
        }

        /// <summary>
        /// Gets the owner id of the current ELO note.
        /// </summary>
        /// <returns>The user id of the note creator.</returns>
        public static int GetNoteOwner()
        {
            return (HasNote() ? m_note.UserID : 0);
        }

        /// <summary>
        /// Gets the textual contents of the current ELO note.
        /// </summary>
        /// <returns>The note contents.</returns>
        public static string GetNoteText()
        {
            return (HasNote() ? m_note.Text : string.Empty);
        }

        /// <summary>
        /// Gets the type of the current ELO note.
        /// </summary>
        /// <returns>The note type.</returns>
        public static int GetNoteType()
        {
            return (HasNote() ? (int)m_note.Type : 0);
        }

        /// <summary>
        /// Gets a certain property of the keyindexes of the current ELO index object.
        /// </summary>
        /// <param name="lineNo">The key number.</param>
        /// <param name="detailType">The property type code.</param>
        /// <returns>The resolved object stored in the passed instance property.</returns>
        public static object GetObjLineDetail(int lineNo, ELOObjectLineDetail detailType)
        {
            object ret = null;

            // The details read depend on which object was assigned last, through DocMask or
            // RepNode. A repository node gives only Caption and Name; Max, Min, Type and Flags
            // come only from a doc mask. With no stack type the result is null.
            switch (m_objectStackType)
            {
                case ELOObjectStackType.RepNode:
                    // If the stack type is RepNode but m_repNode was later set to null, its setter
                    // does not reset the type and this line throws. The same holds for m_docMask
                    // below.
                    ELOObjectKey ok = m_repNode.Keys.GetByIndex(lineNo);
                    if (ok != null)
                    {
                        if (detailType == ELOObjectLineDetail.Caption)
                            ret = ok.Caption;
                        else if (detailType == ELOObjectLineDetail.Name)
                            ret = ok.Name;
                    }
                    break;
                case ELOObjectStackType.DocMask:
                    ELODocMaskLine dml = m_docMask.Lines.GetByIndex(lineNo);
                    if (dml != null)
                    {
                        if (detailType == ELOObjectLineDetail.Caption)
                            ret = dml.Caption;
                        else if (detailType == ELOObjectLineDetail.Max)
                            ret = dml.Max;
                        else if (detailType == ELOObjectLineDetail.Min)
                            ret = dml.Min;
                        else if (detailType == ELOObjectLineDetail.Name)
                            ret = dml.Name;
                        else if (detailType == ELOObjectLineDetail.Type)
                            ret = dml.Type;
                        else if (detailType == ELOObjectLineDetail.Flags)
                        {
                            // Each dml property sets one bit. Invisible sets 16 because the test
                            // is on !Visible. For example, OnlyBuzzwords plus ReadOnly plus
                            // Important gives 1 + 32 + 64 = 97.
                            int mask = 0;

                            if (dml.OnlyBuzzwords) mask++;
                            if (dml.PrefixAsterix) mask += 2;
                            if (dml.PostfixAsterix) mask += 4;
                            if (dml.NextTab) mask += 8;
                            if (!dml.Visible) mask += 16;
                            if (dml.ReadOnly) mask += 32;
                            if (dml.Important) mask += 64;
                            ret = mask;

                        }
                    }
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Gets the acl string of the current node.
        /// </summary>
        /// <returns>The encoded acl string.</returns>
        public static string GetObjAcl()
        {
            string acl = string.Empty;
            if (HasNode())
                acl = EncodeAcl(m_repNode.ACLItems);

            return acl;
        }

        /// <summary>
        /// Gets the index value for a certain index line number.
        /// </summary>
        /// <param name="lineNo">The key number.</param>
        /// <returns>The index value as string.</returns>
        public static string GetObjAttrib(int lineNo)
        {
            string val = string.Empty;
            if (HasNode())
            {
                ELOObjectKey ok = m_repNode.Keys.GetByIndex(lineNo);
                if (ok != null)
                    val = ok.Value;
            }
            return val;
        }

        /// <summary>
        /// Gets the key flags for a certain index line number.
        /// </summary>
        /// <param name="lineNo">The key number.</param>
        /// <returns>The key settings mask.</returns>
        public static int GetObjAttribFlags(int lineNo)
        {
            // A null detail, such as an unknown line or a repository node asked for Flags, unboxes
            // to no value and gives 0. A boxed non-int value would throw on the cast.
            int? ret = (int?)GetObjLineDetail(lineNo, ELOObjectLineDetail.Flags);
            if (ret.HasValue) return ret.Value;
            else return 0;
        }

        /// <summary>
        /// Gets the key name for a certain index line number.
        /// </summary>
        /// <param name="lineNo">The key number.</param>
        /// <returns>The key name.</returns>
        public static string GetObjAttribKey(int lineNo)
        {
            // Null, from an unknown line or no stack type, is turned into an empty string for
            // script callers.
            string val = (string)GetObjLineDetail(lineNo, ELOObjectLineDetail.Name);
            if (val == null) val = string.Empty;
            return val;
        }

        /// <summary>
        /// Gets the caption (label) of a certain index line number.
        /// </summary>
        /// <param name="lineNo">The key number.</param>
        /// <returns>The label.</returns>
        public static string GetObjAttribName(int lineNo)
        {
            string val = (string)GetObjLineDetail(lineNo, ELOObjectLineDetail.Caption);
            if (val == null) val = string.Empty;
            return val;
        }

        /// <summary>
        /// Gets the maximum value of a certain index line number.
        /// </summary>
        /// <param name="lineNo">The key number.</param>
        /// <returns>The maximum value.</returns>
        public static int GetObjAttribMax(int lineNo)
        {
            int? ret = (int?)GetObjLineDetail(lineNo, ELOObjectLineDetail.Max);
            if (ret.HasValue) return ret.Value;
            else return 0;
        }
        /// <summary>
        /// Gets the minimum value of a certain index line number.
        /// </summary>
        /// <param name="lineNo">The key number.</param>
        /// <returns>The minimum value.</returns>
        public static int GetObjAttribMin(int lineNo)
        {
            int? ret = (int?)GetObjLineDetail(lineNo, ELOObjectLineDetail.Min);
            if (ret.HasValue) return ret.Value;
            else return 0;
        }

        /// <summary>
        /// Gets the value type of a certain index line number.
        /// </summary>
        /// <param name="lineNo">The key number.</param>
        /// <returns>The value type.</returns>
        public static int GetObjAttribType(int lineNo)
        {
            int? ret = (int?)GetObjLineDetail(lineNo, ELOObjectLineDetail.Type);
            if (ret.HasValue) return ret.Value;
            else return 0;
        }

        /// <summary>
        /// Gets the insert date of the current index object.
        /// </summary>
        /// <returns>The insert date.</returns>
        public static string GetObjIDate()
        {
            return (HasNode() ? m_repNode.InsertDate.ToString(DateFormat) : string.Empty);
        }

        /// <summary>
        /// Gets the external date of the current index object.
        /// </summary>
        /// <returns>The external date.</returns>
        public static string GetObjXDate()
        {
            return (HasNode() ? m_repNode.ExternalDate.ToString(DateFormat) : string.Empty);
        }

        /// <summary>
        /// Gets the flags of the current index object.
        /// </summary>
        /// <returns>The bitmask of flag setting.</returns>
        /// <remarks>
        /// Currently not implemented.
        /// </remarks>
        public static int GetObjFlags()
        {
            int mask = 0;
            if (HasNode())
            {
                // A type of 254 or above is treated apart from lower types, but neither branch
                // sets any bit, so the result is always 0.
                if (m_repNode.Type >= EloixClient.IndexServer.SordC.LBT_DOCUMENT)
                {
                }
                else
                {
                }
            }
            return mask;
        }

        /// <summary>
        /// Gets the GUID of the current index object.
        /// </summary>
        /// <returns>The GUID string.</returns>
        public static string GetObjGuid()
        {
            return (HasNode() ? m_repNode.GUID : string.Empty);
        }

        /// <summary>
        /// Gets the document template mask of the current index object.
        /// </summary>
        /// <returns>The mask id as integer.</returns>
        public static int GetObjMaskNo()
        {
            // -1 means there is no node, so it can be told apart from mask 0.
            return (HasNode() ? m_repNode.MaskID : -1);
        }

        /// <summary>
        /// Gets the document template mask name of the current index object.
        /// </summary>
        /// <returns>The mask name.</returns>
        public static string GetObjMName()
        {
            string res = string.Empty;
            // The mask name comes from whichever object is current: a repository node's mask id is
            // looked up by number, while a doc mask gives its own name. Otherwise the result is
            // empty.
            if (m_objectStackType == ELOObjectStackType.RepNode)
            {
                res = Program.ELOIXWrapper.LookupMaskNumber(m_repNode.MaskID);
            }
            else if (m_objectStackType == ELOObjectStackType.DocMask)
            {
                res = m_docMask.Name;
            }
            return res;
        }

        /// <summary>
        /// Gets the intranet folder memo of the current index object.
        /// </summary>
        /// <returns>The memo text.</returns>
        public static string GetObjMemo()
        {
            return (HasNode() ? m_repNode.Memo : string.Empty);
        }

        /// <summary>
        /// Gets the short name of the current index object.
        /// </summary>
        /// <returns>The short name.</returns>
        public static string GetObjShort()
        {
            return (HasNode() ? m_repNode.ShortName : string.Empty);
        }

        /// <summary>
        /// Gets the parent object id of the current index object.
        /// </summary>
        /// <returns>The ELO object id of the parent.</returns>
        public static int GetObjMainParent()
        {
            return (HasNode() ? m_repNode.ParentID : 0);
        }

        /// <summary>
        /// Gets the status property of the current index object.
        /// </summary>
        /// <returns>The status code.</returns>
        public static int GetObjStatus()
        {
            return (HasNode() ? m_repNode.Status : 0);
        }

        /// <summary>
        /// Gets the ELO document type of the current index object.
        /// </summary>
        /// <returns></returns>
        public static int GetObjTypeEx()
        {
            return (HasNode() ? m_repNode.Type : -1);
        }

        /// <summary>
        /// Gets the user flags of the current user info object.
        /// </summary>
        /// <returns>The flag setting bitmask.</returns>
        public static int GetUserFlags()
        {
            return (HasUser() ? m_userInfo.Flags : 0);
        }

        /// <summary>
        /// Gets the second user flags of the current user info object.
        /// </summary>
        /// <returns>The flag setting bitmask.</returns>
        public static int GetUserFlags2()
        {
            return (HasUser() ? m_userInfo.Flags2 : 0);
        }
        /// <summary>
        /// Gets the ELO user id of the current user info object.
        /// </summary>
        /// <returns>The user id.</returns>
        public static int GetUserId()
        {
            return (HasUser() ? m_userInfo.ID : 0);
        }
        /// <summary>
        /// Gets the group flag of the current user info object.
        /// </summary>
        /// <returns>The flag setting group flag.</returns>
        public static int GetUserGroup()
        {
            // Returns 1 or 0 in place of the boolean, for script callers.
            return (HasUser() ? (m_userInfo.IsGroup ? 1 : 0) : 0);
        }

        /// <summary>
        /// Gets the ELO user id of the group the user belongs to.
        /// </summary>
        /// <returns>The group id.</returns>
        public static int GetUserParent()
        {
            return (HasUser() ? m_userInfo.Parent : 0);
        }
        /// <summary>
        /// Gets the list of ELO parent groups of which the user is a member.
        /// </summary>
        /// <returns>The group id list (Delimiter ',' only use for this).</returns>
        public static string GetUserGroups()
        {
            string ret = string.Empty;
            if (HasUser())
            {
                // A null group list gives an empty string, the same as having no user.
                if (m_userInfo.GroupList != null)
                {
                    string[] buf = new string[m_userInfo.GroupList.Length];
                    for (int i = 0; i < buf.Length; i++)
                    {
                        buf[i] = m_userInfo.GroupList[i].ToString();
                    }
                    ret = string.Join(",",buf);
                }
            }
            return ret;
        }

        /// <summary>
        /// Gets the login name of the current user info object.
        /// </summary>
        /// <returns></returns>
        public static string GetUserName()
        {
            return (HasUser() ? m_userInfo.UserName : string.Empty);
        }

        /// <summary>
        /// Gets the Action code of the current ELO reminder object.
        /// </summary>
        /// <returns>The action code mask.</returns>
        public static int GetWvActionCode()
        {
            int ret = 0;
            if (HasReminder())
            {
                // Bit 1 is notify on view and bit 2 is notify on delete. Both set gives 3, and
                // SetWvActionCode decodes the same bits.
                if (m_reminder.NotifyOnView) ret++;
                if (m_reminder.NotifyOnDelete) ret += 2;
            }
            return ret;
        }

        /// <summary>
        /// Gets the creation date of the current ELO reminder object.
        /// </summary>
        /// <returns>The creation date time.</returns>
        public static string GetWvCreateDate()
        {
            return (HasReminder() ? m_reminder.CreateDate.ToString(DateFormat) : string.Empty);
        }

        /// <summary>
        /// Gets the due date of the current ELO reminder object.
        /// </summary>
        /// <returns>The due date time.</returns>
        public static string GetWvDueDate()
        {
            return (HasReminder() ? m_reminder.DueDate.ToString(DateFormat) : string.Empty);
        }
        /// <summary>
        /// Gets the next prompt date of the current ELO reminder object.
        /// </summary>
        /// <returns>The prompt date.</returns>
        public static string GetWvDate()
        {
            return (HasReminder() ? m_reminder.PromptDate.ToString(DateFormat) : string.Empty);
        }

        /// <summary>
        /// Gets the reminder description text of the current ELO reminder object.
        /// </summary>
        /// <returns>The description text.</returns>
        public static string GetWvDesc()
        {
            if (HasReminder()) return m_reminder.Description;
            else return string.Empty;
        }

        /// <summary>
        /// Gets the identity number of the current ELO reminder object.
        /// </summary>
        /// <returns>The ELO id.</returns>
        public static int GetWvIdent()
        {
            if (HasReminder()) return m_reminder.ID;
            else return 0;
        }

        /// <summary>
        /// Gets the parent object if of the current ELO reminder object.
        /// </summary>
        /// <returns>The ELO id of the parent.</returns>
        public static int GetWvParent()
        {
            if (HasReminder()) return m_reminder.ObjectId;
            else return 0;
        }

        /// <summary>
        /// Gets the parent type id of the current ELO reminder object.
        /// </summary>
        /// <returns>The type id.</returns>
        public static int GetWvParentType()
        {
            return (HasReminder() ? m_reminder.ObjectType : 0);
        }

        /// <summary>
        /// Gets the priority value of the current ELO reminder object.
        /// </summary>
        /// <returns>The priority.</returns>
        public static int GetWvPrio()
        {
            if (HasReminder()) return m_reminder.Priority;
            else return 0;
        }

        /// <summary>
        /// Gets the short name of the current ELO reminder object.
        /// </summary>
        /// <returns>The perma link name of the prebox to create a client link for.</returns>
        public static string GetWvShort()
        {
            if (HasReminder()) return m_reminder.ShortName;
            else return string.Empty;
        }

        /// <summary>
        /// Gets the owner source id of the current ELO reminder object.
        /// </summary>
        /// <returns>The source id.</returns>
        public static int GetWvUserFrom()
        {
            if (HasReminder()) return m_reminder.SenderId;
            else return 0;
        }

        /// <summary>
        /// Gets the current owner id of the current ELO reminder object.
        /// </summary>
        /// <returns>The current owner id.</returns>
        public static int GetWvUserOwner()
        {
            if (HasReminder()) return m_reminder.ReceiverId;
            else return 0;
        }

        /// <summary>
        /// Converts the passed ELO event name string into a event id number.
        /// </summary>
        /// <param name="eventName">The internal ELO event name (sEOn...).</param>
        /// <param name="scriptId">Out parameter with the resolved script id.</param>
        /// <returns>The profile key to look up for the script path.</returns>
        public static string ResolveScriptOptionName(string eventName, ref int scriptId)
        {
            string eventOption = string.Empty;

            // A "#" prefix means the number after it is taken as the script id directly. If the
            // text does not parse, TryParse sets scriptId to 0 rather than leaving the caller's
            // value.
            if (eventName.StartsWith("#"))
                int.TryParse(eventName.Substring(1), out scriptId);
            else
            {
                // find event by name, store index
                for (int i = 0; i < NamedScriptEvents.Length; i++)
                {
                    if (string.Compare(NamedScriptEvents[i], eventName, true) == 0)
                    {
                        scriptId = i;
                        break;
                    }

                }
            }
            // event name exists? add 1 to skip "none" entry in combox box 
            if (scriptId >= 0)
            {
                eventOption = "Client.1169.1.{0}.Options.EventScript.";
                eventOption = string.Format(eventOption, scriptId + 1);
            }
            return eventOption;
        }
        /// <summary>
        /// Sets the kind property of the current node object.
        /// </summary>
        /// <param name="kind">The document kind.</param>
        public static void SetDocKind(int kind)
        {
            if (HasNode())
                m_repNode.ColorID = kind;
        }

        /// <summary>
        /// Sets the enter (activate) time of the current workflow node.
        /// </summary>
        /// <param name="date">The activation time.</param>
        public static void SetNodeActivateDate(string date)
        {
            if (HasWFNode())
                m_workflowNode.EnterDate = ParseDate(date, m_workflowNode.EnterDate);
        }

        /// <summary>
        /// Sets the user and task node activate script of the current workflow node.
        /// </summary>
        /// <param name="scriptName">The script name.</param>
        /// <remarks>Only user and task nodes can have script events.</remarks>
        public static void SetNodeActivateScript(string scriptName)
        {
            if (HasWFNode())
                m_workflowNode.OnEnter = scriptName;
        }

        /// <summary>
        /// Sets the comment of the current node.
        /// </summary>
        /// <param name="comment">The comment text.</param>
        public static void SetNodeComment(string comment)
        {
            if (HasWFNode())
                m_workflowNode.Comment = comment;
        }
        public static void SetNodeFlowId(int flowId)
        {
            if (HasWFNode())
                m_workflowNode.FlowId = flowId;
        }
        public static void SetNodeFlowName(string flowName)
        {
            if (HasWFNode())
                m_workflowNode.Parent.Name = flowName;
        }
        public static void SetNodeId(int nodeId)
        {
            if (HasWFNode())
                m_workflowNode.Id = nodeId;
        }
        public static void SetNodeName(string name)
        {
            if (HasWFNode())
                m_workflowNode.Name = name;
        }
        public static void SetNodeObjectId(int objectId)
        {
            if (HasWFNode())
                m_workflowNode.Parent.ObjID = objectId.ToString();
        }
        public static void SetNodePrio(int prio)
        {
            if (HasWFNode())
                m_workflowNode.Parent.Priority = prio;
        }
        public static void SetNodeUser(int userId)
        {
            if (HasWFNode())
                m_workflowNode.UserId = userId;
        }
        public static void SetNodeType(int nodeType)
        {
            if (HasWFNode())
                m_workflowNode.Type = nodeType;
        }
        public static void SetNodeTerminateDate(string date)
        {
            if (HasWFNode())
                m_workflowNode.ExitDate = ParseDate(date, m_workflowNode.ExitDate);
        }
        public static void SetNodeTerminateScript(string scriptName)
        {
            if (HasWFNode())
                m_workflowNode.OnExit = scriptName;
        }
        public static void SetNodeYesNoCondition(string cond)
        {
            if (HasWFNode())
                m_workflowNode.YesNoCondition = cond;
        }
        public static void SetNoteOwner(int ownerId)
        {
            if (HasNote())
                m_note.UserID = ownerId;
        }
        public static void SetNoteText(string text)
        {
            if (HasNote())
                m_note.Text = text;
        }
        public static void SetNoteType(int type)
        {
            if (HasNote())
                m_note.Type = (NoteType)type;
        }
        /// <summary>
        /// There is no HasNode check. With no current node, m_repNode is null, and the resulting
        /// exception falls into the catch below, so the call does nothing. A null acl string throws
        /// before the try block is entered.
        /// </summary>
        public static void SetObjAcl(string acl)
        {
            // The string is split on commas with empty parts dropped, so "R5,,W7" yields two
            // entries and an empty string yields none. A part that does not start with K is read
            // as user rights: leading R, W, D, E and L letters are consumed and the rest must be
            // the numeric id.
            string[] aclParts = acl.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            try
            {
                List<ELOACLItem> itemList = new List<ELOACLItem>();

                for (int i = 0; i < aclParts.Length; i++)
                {
                    ELOACLItem itm = new ELOACLItem();
                    string idpart = string.Empty;
                    // A leading K marks a keyword entry and ignores case, so "k12" and "K12" both
                    // give a keyword item with id 12. Right letters after K are not read and would
                    // make the id parse fail.
                    if (aclParts[i].StartsWith("K", true, null))
                    {
                        itm.Type = AclItemType.Keyword;
                        idpart = aclParts[i].Substring(1);
                    }
                    else
                    {
                        itm.Type = AclItemType.User;

                        string aclBuffer = aclParts[i];
                        int lastStart = 0;
                        // The scan stops at the first character that is not an uppercase right
                        // letter, and lastStart then points at the start of the id. For "RWL42" it
                        // stops at index 3, giving rights R, W, L and id "42". Lowercase letters
                        // end the scan.
                        for (lastStart = 0; lastStart < aclBuffer.Length; lastStart++)
                        {
                            char c = aclBuffer[lastStart];
                            bool abort = false;
                            switch (c)
                            {
                                case 'R': // uppercase R - Read right
                                    itm.AllowRead = true;
                                    break;
                                case 'W':// uppercase W - Write right
                                    itm.AllowWrite = true;
                                    break;
                                case 'D':// uppercase D - Delete right
                                    itm.AllowDelete = true;
                                    break;
                                case 'E':// uppercase E - Edit index right
                                    itm.AllowEdit = true;
                                    break;
                                case 'L':// uppercase L - List right
                                    itm.AllowList = true;
                                    break;
                                default:
                                    abort = true;
                                    break;
                            }
                            if (abort) break;
                        }
                        // If the part is made only of right letters, lastStart equals its length,
                        // idpart is empty and int.Parse throws, which abandons the whole call.
                        idpart = aclBuffer.Substring(lastStart);
                    }

                    // Any part whose id is not a valid integer throws here. This happens before
                    // the node's list is touched, so one bad entry leaves the existing ACL
                    // unchanged.
                    itm.UserID = int.Parse(idpart);
                    itemList.Add(itm);

                }
                // The node's list is replaced only after every part has parsed. The list is
                // cleared and refilled in one step so that a failure earlier never leaves a
                // half-written ACL.
                m_repNode.ACLItems.Clear();
                m_repNode.ACLItems.AddRange(itemList.ToArray());
                m_repNode.SetAclItems();
                // This records that the ACL changed, so later code that reads the trace flags
                // knows to save the access items.
                m_objectStackTrace |= ELOObjectStackTrace.AclItems;
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Sets the index value for a certain index line.
        /// </summary>
        /// <param name="lineNo">The key number.</param>
        /// <param name="data">The text value.</param>
        /// <returns>Pseudo return code.</returns>
        public static int SetObjAttrib(int lineNo, string data)
        {
            int ret = -1;
            if (HasNode())
            {
                ELOObjectKey ok = m_repNode.Keys.GetByIndex(lineNo);

                // If the node has no key at this index yet, the key is created from the node's
                // mask definition, as long as the mask has that many lines. Otherwise ok stays
                // null and -1 is returned.
                if (ok == null)
                {
                    // missing key
                    ELODocMask mask = Program.ELOIXWrapper.MaskCache[m_repNode.MaskID.ToString()];
                    if (mask.Lines.Count > lineNo)
                    {
                        ok = new ELOObjectKey();
                        ok.Index = lineNo;
                        ok.Name = mask.Lines[lineNo].Name;
                        m_repNode.Keys.Add(ok);
                    }
                }
                if (ok != null)
                {
                    ok.Value = data;
                    ret = 1;
                }
            }
            // The Keys trace flag is set even when no node or key existed and nothing changed.
            m_objectStackTrace |= ELOObjectStackTrace.Keys;
            return ret;
        }

        /// <summary>
        /// Sets the flags of the current index object.
        /// </summary>
        /// <param name="flags">The bitmask of flag setting.</param>
        /// <remarks>
        /// Currently not implemented.
        /// </remarks>
        public static void SetObjFlags(int flags)
        {
            if (HasNode())
            {
                if (m_repNode.Type >= EloixClient.IndexServer.SordC.LBT_DOCUMENT)
                {
                }
                else
                {
                }
            }
        }

        /// <summary>
        /// Sets the insert date of the current index object.
        /// </summary>
        /// <param name="value">The insert date.</param>
        public static void SetObjIDate(string value)
        {
            if (HasNode())
            {
                m_repNode.InsertDate = ParseDate(value, m_repNode.InsertDate);
                m_objectStackTrace |= ELOObjectStackTrace.InsertDate;
            }
            // The raw string is kept even when there is no node or when it did not parse, so
            // IDateString always reflects the last request.
            m_idateString = value;
        }

        /// <summary>
        /// Sets the external date of the current index object.
        /// </summary>
        /// <param name="value">The external date.</param>
        public static void SetObjXDate(string value)
        {
            if (HasNode())
            {
                m_repNode.ExternalDate = ParseDate(value, m_repNode.ExternalDate);
                m_objectStackTrace |= ELOObjectStackTrace.ExternalDate;
            }
            // As with IDateString, the raw text is kept whatever the parse result or node state.
            m_xdateString = value;
        }

        /// <summary>
        /// Sets the document template mask of the current index object.
        /// </summary>
        /// <param name="maskNumber">The id of the mask to be assigned to the object.</param>
        public static void SetObjMaskNo(int maskNumber)
        {
            if (HasNode())
            {
                m_repNode.MaskID = maskNumber;
                // The mask name is refreshed along with the id so that the two stay consistent on
                // the node.
                m_repNode.MaskName = Program.ELOIXWrapper.LookupMaskNumber(m_repNode.MaskID);
                m_objectStackTrace |= ELOObjectStackTrace.DocMask;

            }
        }

        /// <summary>
        /// Sets the intranet folder memo of the current index object.
        /// </summary>
        /// <param name="memoText">The memo text.</param>
        public static void SetObjMemo(string memoText)
        {
            if (HasNode())
            {
                m_repNode.Memo = memoText;
                m_objectStackTrace |= ELOObjectStackTrace.Memo;
            }
        }

        /// <summary>
        /// Sets the status property of the current index object.
        /// </summary>
        /// <param name="status">The new status code.</param>
        public static void SetObjStatus(int status)
        {
            if (HasNode())
                m_repNode.Status = status;
        }

        /// <summary>
        /// Sets the ELO document type of the current index object.
        /// </summary>
        /// <param name="type">The new document type.</param>
        public static void SetObjTypeEx(int type)
        {
            if (HasNode())
            {
                m_repNode.Type = type;
                m_objectStackTrace |= ELOObjectStackTrace.Type;
            }
        }
        /// <summary>
        /// Sets the short name of the current index object.
        /// </summary>
        /// <param name="val">The short name.</param>
        public static void SetObjShort(string val)
        {
            if (HasNode())
            {
                m_repNode.ShortName = val;
                m_objectStackTrace |= ELOObjectStackTrace.ShortName;
            }
        }

        /// <summary>
        /// Sets the user flags of the current user info object.
        /// </summary>
        /// <param name="flags">The flag setting buitmask.</param>
        public static void SetUserFlags(int flags)
        {
            if (HasUser())
                m_userInfo.Flags = flags;
        }

        /// <summary>
        /// Sets the user flags of the current user info object.
        /// </summary>
        /// <param name="flags">The flag setting buitmask.</param>
        public static void SetUserFlags2(int flags)
        {
            if (HasUser())
                m_userInfo.Flags2 = flags;
        }

        /// <summary>
        /// Sets the group flag of the current user info object.
        /// </summary>
        /// <param name="isGroup">The flag setting group flag.</param>
        public static void SetUserGroup(int isGroup)
        {
            if (HasUser())
            {
                // Only the value 1 marks a group; any other value clears the flag.
                if (isGroup == 1)
                    m_userInfo.IsGroup = true;
                else m_userInfo.IsGroup = false;
            }
        }

        /// <summary>
        /// Sets the list of parent groups the user should belong to.
        /// </summary>
        /// <param name="groupList">Comma seperated group id list. (Only use for this).</param>
        public static void SetUserGroups(string groupList)
        {
            if (HasUser())
            {
                // Empty parts are dropped, so "3,,4" gives [3,4]. A non-numeric part throws before
                // GroupList changes, and a null string throws as well.
                string[] parts = groupList.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                int[] ids = new int[parts.Length];
                for (int i = 0; i < parts.Length; i++)
                {
                    ids[i] = int.Parse(parts[i]);
                }
                m_userInfo.GroupList = ids;
            }
        }

        /// <summary>
        /// Sets the ELO user id of the current user info object.
        /// </summary>
        /// <param name="userId">The user id.</param>
        public static void SetUserId(int userId)
        {
            if (HasUser())
                m_userInfo.ID = userId;
        }
        /// <summary>
        /// Sets the user login name of the current user info object.
        /// </summary>
        /// <param name="name">The login name.</param>
        public static void SetUserName(string name)
        {
            if (HasUser())
                m_userInfo.UserName = name;
        }
        /// <summary>
        /// Sets the ELO user id of the group the user belongs to.
        /// </summary>
        /// <param name="parentId">The group id.</param>
        public static void SetUserParent(int parentId)
        {
            if (HasUser())
                m_userInfo.Parent = parentId;
        }

        /// <summary>
        /// Sets the Action code of the current ELO reminder object.
        /// </summary>
        /// <param name="code">The action code mask.</param>
        public static void SetWvActionCode(int code)
        {
            if (HasReminder())
            {
                // Only bits 1 and 2 are read; higher bits are ignored. For example, code 6 sets
                // only NotifyOnDelete.
                m_reminder.NotifyOnView = (code & 1) == 1;
                m_reminder.NotifyOnDelete = (code & 2) == 2;
            }
        }

        /// <summary>
        /// Sets the creation date of the current ELO reminder object.
        /// </summary>
        /// <param name="value">The creation date time.</param>
        public static void SetWvCreateDate(string value)
        {
            if (HasReminder())
                m_reminder.CreateDate = ParseDate(value, m_reminder.CreateDate);
        }
        /// <summary>
        /// Sets the next prompt date of the current ELO reminder object.
        /// </summary>
        /// <param name="value">The prompt date.</param>
        public static void SetWvDate(string value)
        {
            if (HasReminder())
                m_reminder.PromptDate = ParseDate(value, m_reminder.PromptDate);
        }

        /// <summary>
        /// Sets the due date of the current ELO reminder object.
        /// </summary>
        /// <param name="value">The due date time.</param>
        public static void SetWvDueDate(string value)
        {
            if (HasReminder())
                m_reminder.DueDate = ParseDate(value, m_reminder.DueDate);
        }

        /// <summary>
        /// Sets the reminder description text of the current ELO reminder object.
        /// </summary>
        /// <param name="val">The description text.</param>
        public static void SetWvDesc(string val)
        {
            if (HasReminder())
                m_reminder.Description = val;
        }

        /// <summary>
        /// Sets the identity number of the current ELO reminder object.
        /// </summary>
        /// <param name="val">The ELO id.</param>
        public static void SetWvIdent(int val)
        {
            if (HasReminder())
                m_reminder.ID = val;
        }

        /// <summary>
        /// Sets the parent object if of the current ELO reminder object.
        /// </summary>
        /// <param name="val">The ELO id of the parent.</param>
        public static void SetWvParent(int val)
        {
            if (HasReminder())
                m_reminder.ObjectId = val;
        }

        /// <summary>
        /// Sets the parent type id of the current ELO reminder object.
        /// </summary>
        /// <param name="val">The type id.</param>
        public static void SetWvParentType(int val)
        {
            if (HasReminder())
                m_reminder.ObjectType = val;
        }

        /// <summary>
        /// Sets the priority value of the current ELO reminder object.
        /// </summary>
        /// <param name="prio">The priority.</param>
        public static void SetWvPrio(int prio)
        {
            if (HasReminder())
                m_reminder.Priority = prio;
        }

        /// <summary>
        /// Sets the short name of the current ELO reminder object.
        /// </summary>
        /// <param name="val">The perma link name of the prebox to create a client link for.</param>
        public static void SetWvShort(string val)
        {
            if (HasReminder())
                m_reminder.ShortName = val;
        }

        /// <summary>
        /// Sets the owner source id of the current ELO reminder object.
        /// </summary>
        /// <param name="val">The source id.</param>
        public static void SetWvUserFrom(int val)
        {
            if (HasReminder())
                m_reminder.SenderId = val;
        }

        /// <summary>
        /// Sets the current owner id of the current ELO reminder object.
        /// </summary>
        /// <param name="val">The current owner id.</param>
        public static void SetWvUserOwner(int val)
        {
            if (HasReminder())
                m_reminder.ReceiverId = val;
        }
        /// <summary>
        /// Queries if the activator instance is initialized.
        /// </summary>
        /// <returns>True if initialized.</returns>
        public static bool HasActivator()
        {
            bool ret = false;
            if (Activator != null)
            {
                ret = true;
            }
            return ret;
        }
        /// <summary>
        /// Queries if the color information instance is initialized.
        /// </summary>
        /// <returns>True if initialized.</returns>
        public static bool HasColorInfo()
        {
            bool ret = false;
            if (ColorInfo != null)
            {
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Queries if the current search result instance is initialized.
        /// </summary>
        /// <returns>True if initialized.</returns>
        public static bool HasFindResult()
        {
            if (m_findResult != null) return true;
            else return false;
        }
        /// <summary>
        /// Queries if the current repository node instance is initialized.
        /// </summary>
        /// <returns>True if initialized.</returns>
        public static bool HasNode()
        {
            if (m_repNode != null) return true;
            else return false;
        }

        /// <summary>
        /// Queries if the current note instance is initialized.
        /// </summary>
        /// <returns>True if initialized.</returns>
        public static bool HasNote()
        {
            if (m_note != null) return true;
            else return false;
        }
        /// <summary>
        /// Queries if the main form instance is initialized.
        /// </summary>
        /// <returns>True if initialized.</returns>
        public static bool HasMainForm()
        {
            if (m_mainForm != null) return true;
            else return false;
        }

        /// <summary>
        /// Queries if the current reminder instance is initialized.
        /// </summary>
        /// <returns>True if initialized.</returns>
        public static bool HasReminder()
        {
            if (m_reminder != null) return true;
            else return false;
        }
        /// <summary>
        /// Queries if the current user info instance is initialized.
        /// </summary>
        /// <returns>True if initialized.</returns>
        public static bool HasUser()
        {
            if (m_userInfo != null) return true;
            else return false;
        }

        /// <summary>
        /// Queries if the current workflow node instance is initialized.
        /// </summary>
        /// <returns>True if initialized.</returns>
        public static bool HasWFNode()
        {
            if (m_workflowNode != null) return true;
            else return false;
        }

        /// <summary>
        /// Moves the current node instance to a backup store.
        /// </summary>
        public static void PushNode()
        {
            // Only one backup slot exists. A second push overwrites the first, and with no stack
            // type the slot is left untouched.
            if (m_objectStackType == ELOObjectStackType.RepNode)
            {
                m_backupObject = m_repNode;
            }
            else if (m_objectStackType == ELOObjectStackType.DocMask)
            {
                m_backupObject = m_docMask;
            }
        }

        /// <summary>
        /// Moves the current node instance from the backup store back.
        /// </summary>
        public static void PopNode()
        {
            // The restored object also sets the stack type back. The slot is always emptied, so a
            // second pop without a push changes nothing.
            if (m_backupObject is ELORepositoryNode)
            {
                m_repNode = (ELORepositoryNode)m_backupObject;
                m_objectStackType = ELOObjectStackType.RepNode;
            }
            else if (m_backupObject is ELODocMask)
            {
                m_docMask = (ELODocMask)m_backupObject;
                m_objectStackType = ELOObjectStackType.DocMask;
            }
            m_backupObject = null;
        }
    }
}
