/*
 * Serves as the main window's interface for scripts and extensions, and displays whichever
 * repository entry is selected. Public methods such as GotoId, SelectView, StartFlow, Status and
 * the ribbon builders can be called from a script; the ones that touch controls marshal onto the
 * UI thread through Invoke first. Selections from the archive tree, the folder view and the
 * navigation bar all lead to refreshViewObject. It records the entry in m_currentObject and then
 * shows one of three things: the form view, the folder view, or the document file downloaded into
 * the cache. The version and archive-path menus are rebuilt from that displayed entry each time
 * they open. Status messages stay for ten seconds, and then timer1 restores the connection state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using DevExpress.XtraLayout.Utils;
using DevExpress.XtraNavBar;
using ECMCommander.ComServer;
using ECMCommander.Configuration;
using ECMCommander.Controls;
using ECMCommander.Interfaces;
using ECMCommander.UI;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;

namespace ECMCommander.Forms
{
    /// <summary>
    /// Main window: interface for scripts and extensions (IMainForm, IActivator), display
    /// of the selected entry and the events of the archive tree and navigation bar.
    /// </summary>
    public partial class FormCommander
    {
        #region IActivator / IMainForm

        /// <summary>Creates the object on the UI thread (dialogs of the script interface).</summary>
        public object CreateInstance(Type type)
        {
            // Activator.CreateInstance(Type) needs a public parameterless constructor; without one
            // it throws and nothing is created.
            return Activator.CreateInstance(type);
        }

        public void About()
        {
            using (FormAbout frm = new FormAbout())
            {
                frm.ShowDialog(this);
            }
        }

        public ELORepositoryNode GetCurrentObject()
        {
            return m_currentObject;
        }

        /// <summary>Shows the entry (ID or GUID) in the archive tree and selects it.</summary>
        public void GotoId(string folderId)
        {
            // The archive group is activated first so that the tree is the visible view when the
            // entry gets selected.
            nbMain.ActiveGroup = grpArchive;
            // An empty tree is expanded before the search so that SelectObject has nodes to look
            // through.
            if (arcTree.RowCount == 0)
                arcTree.Expand();
            // A failed lookup only writes a status message. GotoPath, in contrast, throws when the
            // path is not found.
            if (!arcTree.SelectObject(folderId))
                Status = "Eintrag " + folderId + " wurde im Archiv nicht gefunden.";
        }

        /// <summary>Shows the entry of an archive path; the first character of the path is its separator (e.g. "¶Akten¶2024").</summary>
        public void GotoPath(string arcPath)
        {
            // The separator is the path's first character, so "¶Akten¶2024" is resolved with "¶".
            // The path must not be empty, or Substring fails before the lookup.
            string objId = AppEngine.IXWrapperInterface.LookupRepositoryPath(arcPath, arcPath.Substring(0, 1));
            // A null or empty ID means the path does not exist, and the caller gets an
            // ArgumentException instead of a silent no-op.
            if (string.IsNullOrEmpty(objId))
                throw new ArgumentException("Archivpfad nicht gefunden: " + arcPath);
            GotoId(objId);
        }

        /// <summary>
        /// Script interface (SelectView): 0 only returns the active view, 1 archive, 2 clipboard,
        /// 3 search, 4 postbox, 5 tasks activate that view. Returns the previously active view,
        /// -1 for any other.
        /// </summary>
        public int SelectView(int view)
        {
            // Slot 0 is null so that array indexes match the script's view numbers 1 to 5.
            NavBarGroup[] views = { null, grpArchive, grpClipboard, grpSearch, grpPostbox, grpTasks };
            // IndexOf gives -1 when an extension's group is active. It gives 0 when no group is
            // active, because it then matches the null slot.
            int current = Array.IndexOf(views, nbMain.ActiveGroup);
            // A view of 0, a negative number or anything above 5 leaves the active group
            // unchanged.
            if (view > 0 && view < views.Length)
                nbMain.ActiveGroup = views[view];
            // For example, with the archive active, SelectView(3) switches to search and returns
            // 1. With an extension group active it returns -1.
            return current > 0 ? current : -1;
        }

        /// <summary>Script interface (LoadPostImg): shows a file in the display area.</summary>
        public void RefreshViewFile(string fileName)
        {
            refreshViewerFile(fileName);
        }

        /// <summary>
        /// Script interface (StartFlow): 0 and 1 start a workflow at the entry objectId, 2 and 3 show
        /// the entry's workflow, 4 only goes to the entry, 5 shows the started workflows.
        /// </summary>
        public void StartFlow(int mode, int objectId)
        {
            // Modes 0 and 1, and any number not listed below, fall through to default and start a
            // workflow.
            switch (mode)
            {
                case 2:
                case 3:
                    // Among the workflows returned by checkoutWorkFlows(false), the last one whose
                    // objId matches is shown.
                    EloixClient.IndexServer.WFDiagram flow = ((IELOHasIxInterface)AppEngine.IXWrapperInterface).IndexServer.checkoutWorkFlows(false).LastOrDefault(f => f.objId == objectId);
                    if (flow == null)
                    {
                        Status = "Am Eintrag " + objectId + " läuft kein Workflow.";
                        // The break leaves the switch without opening a dialog.
                        break;
                    }
                    using (WorkflowOverviewDialog dlg = new WorkflowOverviewDialog(flow))
                        dlg.ShowDialog(this);
                    break;
                case 4:
                    GotoId(objectId.ToString());
                    break;
                case 5:
                    taskListControl1.WorkflowOverview(false);
                    break;
                default:
                    // The entry is read by its numeric ID as a string, and StartWorkflow receives
                    // the resulting node.
                    StartWorkflow(AppEngine.IXWrapperInterface.ReadNode(objectId.ToString()));
                    break;
            }
        }

        public TaskListControl TaskListControl
        {
            get { return taskListControl1; }
        }

        public NavBarControl NavBar
        {
            get { return nbMain; }
        }

        public Control WebBrowser
        {
            get { return webBrowser1; }
        }

        /// <summary>Message in the status bar; after ten seconds it shows the connection state again.</summary>
        public string Status
        {
            get { return lblStatus.Caption; }
            set
            {
                // Scripts of the REST interface report from their own thread.
                if (InvokeRequired)
                {
                    // Invoke blocks the script's thread until the UI thread has run the setter
                    // again; that nested call then takes the direct path below.
                    Invoke(new Action(() => Status = value));
                    return;
                }
                // A null message is shown as an empty caption.
                lblStatus.Caption = value ?? string.Empty;
                // Restarting the timer gives every new message the full ten seconds (10000 ms),
                // even when an earlier message was still showing.
                timer1.Stop();
                timer1.Interval = 10000;
                timer1.Start();
            }
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            // Stopping makes the timer one-shot, so the connection state is written only once per
            // message.
            timer1.Stop();
            // A non-null index server wrapper counts as a live connection.
            lblStatus.Caption = m_ixWrapper != null ? "Online" : "Offline";
        }

        public void RefreshViewerObject(object obj)
        {
            if (InvokeRequired)
            {
                // Only the UI thread may change the viewer, so calls from other threads are
                // forwarded and wait for completion.
                Invoke(new Action(() => refreshViewerObject(obj)));
                return;
            }
            refreshViewerObject(obj);
        }

        /// <summary>An extension's view becomes its own group of the navigation bar.</summary>
        public void RegisterView(ClientView view)
        {
            if (InvokeRequired)
            {
                Invoke(new Action(() => RegisterView(view)));
                return;
            }
            // The view's control fills a container of its own, and the group hosts that container.
            NavBarGroupControlContainer cc = new NavBarGroupControlContainer();
            view.ViewControl.Dock = DockStyle.Fill;
            cc.Controls.Add(view.ViewControl);
            // The Tag keeps the ClientView, so the group can later be traced back to the extension
            // that registered it.
            NavBarGroup group = new NavBarGroup { Caption = view.Caption, ControlContainer = cc, GroupStyle = NavBarGroupStyle.ControlContainer, Tag = view };
            // The container goes into the navigation bar's controls before the group that refers
            // to it is added.
            nbMain.Controls.Add(cc);
            nbMain.Groups.Add(group);
        }

        /// <summary>
        /// The ribbon page with this name (or this caption); with add it is created
        /// if it does not exist. Like the other ribbon methods, also callable from a script's thread.
        /// </summary>
        public RibbonPage GetRibbonTab(string tabId, string tabLabel, bool add)
        {
            if (InvokeRequired)
                return (RibbonPage)Invoke(new Func<RibbonPage>(() => GetRibbonTab(tabId, tabLabel, add)));
            // tabId is compared case-insensitively against both the page's Name and its caption;
            // tabLabel plays no part in the lookup.
            RibbonPage page = ribbon.Pages.FirstOrDefault(p => string.Equals(p.Name, tabId, StringComparison.OrdinalIgnoreCase) || string.Equals(p.Text, tabId, StringComparison.OrdinalIgnoreCase));
            if (page == null && add)
            {
                // An empty label falls back to tabId, and Name is set to tabId so that the next
                // lookup finds this page. Without add, the result can be null.
                page = new RibbonPage(string.IsNullOrEmpty(tabLabel) ? tabId : tabLabel) { Name = tabId };
                ribbon.Pages.Add(page);
            }
            return page;
        }

        public RibbonPageGroup GetRibbonGroup(RibbonPage page, string groupId, string groupLabel, bool add)
        {
            if (InvokeRequired)
                return (RibbonPageGroup)Invoke(new Func<RibbonPageGroup>(() => GetRibbonGroup(page, groupId, groupLabel, add)));
            // page must not be null. Groups are matched the same way as pages, by Name or caption
            // against groupId.
            RibbonPageGroup group = page.Groups.FirstOrDefault(g => string.Equals(g.Name, groupId, StringComparison.OrdinalIgnoreCase) || string.Equals(g.Text, groupId, StringComparison.OrdinalIgnoreCase));
            if (group == null && add)
            {
                // As with pages, Name is set to groupId so that repeated calls reuse the group
                // rather than adding a second one.
                group = new RibbonPageGroup(string.IsNullOrEmpty(groupLabel) ? groupId : groupLabel) { Name = groupId };
                page.Groups.Add(group);
            }
            return group;
        }

        /// <summary>A button that starts the script scriptName (bbi_ItemClick); one with the same caption is reused.</summary>
        public void GetRibbonButton(RibbonPageGroup pageGroup, string btnLabel, string scriptName, string toolTip)
        {
            if (InvokeRequired)
            {
                Invoke(new Action(() => GetRibbonButton(pageGroup, btnLabel, scriptName, toolTip)));
                return;
            }
            // Only buttons whose Tag is a string, such as the ones this method creates, are
            // reused; other items with the same caption are ignored.
            BarItemLink link = pageGroup.ItemLinks.FirstOrDefault(l => l.Item.Caption == btnLabel && l.Item.Tag is string);
            BarItem button = link != null ? link.Item : null;
            if (button == null)
            {
                button = new BarButtonItem { Caption = btnLabel };
                // The click handler is attached only when the button is new, so reusing a button
                // never attaches bbi_ItemClick twice.
                button.ItemClick += bbi_ItemClick;
                // The item is registered with the ribbon's item collection before it is linked
                // into the group.
                ribbon.Items.Add(button);
                pageGroup.ItemLinks.Add(button);
            }
            // Tag and Hint are also overwritten on reuse, so a second call with the same caption
            // points the button at the new script.
            button.Tag = scriptName;
            button.Hint = toolTip;
        }

        #endregion

        #region Window, skin, logout

        /// <summary>The program icon (SVG from the resources) as window and tray icon.</summary>
        private void ApplyApplicationSvgIcon()
        {
            DevExpress.Utils.Svg.SvgImage svg = ECMCommander.Properties.Resources.app_apps_applications_tiles_svgrepo_com;
            // The SVG is rendered at 32×32 pixels. If the result is not a Bitmap, the method
            // returns and the current icons stay.
            Bitmap image = svg != null ? svg.Render(new Size(32, 32)) as Bitmap : null;
            if (image == null)
                return;
            Icon = Icon.FromHandle(image.GetHicon());
            // The tray icon is given the same Icon instance as the window.
            notifyIcon1.Icon = Icon;
        }

        public void SetSkin(string skinName)
        {
            UserLookAndFeel.Default.SetSkinStyle(skinName);
        }

        /// <summary>Stores the selected skin in the settings (next start).</summary>
        private void SaveCurrentAppearance()
        {
            // The flag stops a nested call made during a save from saving again. The finally block
            // clears the flag even if Save throws.
            if (m_savingAppearance)
                return;
            m_savingAppearance = true;
            try
            {
                Program.Config.SkinName = UserLookAndFeel.Default.SkinName;
                Program.Config.Save();
            }
            finally
            {
                m_savingAppearance = false;
            }
        }

        /// <summary>Logs off from the repository and closes the main window.</summary>
        public void Logout()
        {
            // The COM server stack is marked not ready before logging off.
            ELOComServerStack.IsReady = false;
            // Without a wrapper there is nothing to log off from, but the window is closed anyway.
            if (m_ixWrapper != null)
                m_ixWrapper.Logout();
            Close();
        }

        private void miAboutApp_ItemClick(object sender, ItemClickEventArgs e)
        {
            About();
        }

        private void miExitApp_ItemClick(object sender, ItemClickEventArgs e)
        {
            Close();
        }

        #endregion

        #region Repository scripts

        private void StartRepositoryScriptsFor(ConnectionProfile profile, IELOIXWrapper wrapper)
        {
            m_scriptRuntimeManager.Start(profile, wrapper);
        }

        private void updateScriptStatusItem()
        {
            ECMCommander.Scripting.RepositoryScriptStatus status = m_scriptRuntimeManager.Status;
            // The caption shows the overall state, and the tooltip lists every message on its own
            // line.
            m_scriptStatusItem.Caption = status.Caption;
            m_scriptStatusItem.Hint = string.Join("\r\n", status.Messages);
        }

        private void showRepositoryScriptStatus()
        {
            ECMCommander.Scripting.RepositoryScriptStatus status = m_scriptRuntimeManager.Status;
            // The message box lists the caption first, then one line per script, then the
            // messages.
            StringBuilder text = new StringBuilder(status.Caption + "\r\n");
            foreach (ECMCommander.Scripting.RepositoryScriptInfo script in status.Scripts)
                text.AppendLine(script.ToString());
            foreach (string message in status.Messages)
                text.AppendLine(message);
            XtraMessageBox.Show(text.ToString(), "Repository-Skripte", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        #endregion

        #region Display of the selected entry

        /// <summary>
        /// Shows a repository entry: notes and keywording, for folders the
        /// folder view, for documents the file (downloaded to the cache) with its version.
        /// </summary>
        private void refreshViewObject(ELORepositoryNode repNode)
        {
            // The node is stored even when it is null, so a null selection clears the notes and
            // both keywording summaries before the method returns.
            m_currentObject = repNode;
            noteControl1.ObjectGUID = repNode != null ? repNode.GUID : null;
            kwSummary.RepNode = repNode;
            ((KeywordingSummaryControl)m_keywordingSummaryContainer.Controls[0]).RepNode = repNode;
            if (repNode == null)
                return;
            rmiArcPaths.Caption = repNode.ShortName;

            if (repNode.IsFolder)
            {
                // A folder is remembered as the last ELO folder. The form view takes precedence
                // over the folder view, and with neither active the viewer is left as it was.
                m_lastSelectedEloFolderNode = repNode;
                DisableVersionStatusForFolder();
                if (m_formViewActive)
                    showFormView();
                else if (m_folderViewEnabled)
                    activateFolderView(repNode);
                // Folders pass false to refreshButtons; documents without a version below pass
                // true.
                refreshButtons(false);
                return;
            }

            ELODocVersion version = repNode.DocVersion;
            // An entry with no document version shows "Kein Dokument" and no file.
            if (version == null)
            {
                DisableVersionStatusForFolder();
                lblVersionInfo.Caption = "Kein Dokument";
                refreshButtons(true);
                return;
            }
            showVersionStatus(repNode, version);
            // Form view also takes precedence for documents, so no download happens while it is
            // active.
            if (m_formViewActive)
            {
                showFormView();
                return;
            }
            // The cache file name is passed by ref. An empty name after the download skips the
            // viewer, which keeps showing the previous file.
            string fileName = Program.GenerateCacheFileName();
            downloadProgressControl1.VisualizedDownloadDocument(repNode.GUID, ref fileName);
            if (!string.IsNullOrEmpty(fileName))
                refreshViewerFile(fileName);
        }

        private void showVersionStatus(ELORepositoryNode repNode, ELODocVersion version)
        {
            miVersions.Visibility = BarItemVisibility.Always;
            // The Tag holds the node so that the version menu can list its versions when opened.
            miVersions.Caption = "Version " + version.Version;
            miVersions.Tag = repNode;
            lblVersionInfo.Caption = version.CreateDate.ToString("dd.MM.yyyy HH:mm") + (version.IsWorkVersion ? " (Arbeitsversion)" : string.Empty);
            // With an integer Size this is the whole kilobytes plus one: 1500 bytes give 2 KB, 0
            // bytes give 1 KB, and 2048 bytes give 3 KB.
            lblSize.Caption = (version.Size / 1024 + 1) + " KB";
            lblVersionComment.Caption = version.Comment ?? string.Empty;
        }

        /// <summary>The versions of the displayed document; a click shows that version.</summary>
        private void miVersions_Popup(object sender, EventArgs e)
        {
            // The items of the previous opening are disposed first. A copy of the links is
            // iterated so that the loop does not walk the live collection while items are
            // disposed.
            foreach (BarItemLink link in miVersions.ItemLinks.ToArray())
                link.Item.Dispose();
            // The Tag was set by showVersionStatus. Without a displayed document the menu stays
            // empty.
            ELORepositoryNode node = miVersions.Tag as ELORepositoryNode;
            if (node == null)
                return;
            // Sorting by DocumentID in descending order lists the newest version first.
            foreach (ELODocVersion version in AppEngine.IXWrapperInterface.GetDocumentVersions(node.GUID).OrderByDescending(v => v.DocumentID))
            {
                string caption = version.Version + "  " + version.CreateDate.ToString("dd.MM.yyyy HH:mm") + (string.IsNullOrEmpty(version.Comment) ? string.Empty : "  " + version.Comment);
                BarButtonItem item = new BarButtonItem(barManager1, caption) { Tag = version };
                item.ItemClick += (s, args) =>
                {
                    ELODocVersion v = (ELODocVersion)args.Item.Tag;
                    string fileName = Program.GenerateCacheFileName();
                    // A single version is requested by its document ID with a "!" prefix, not by
                    // the entry's GUID.
                    downloadProgressControl1.VisualizedDownloadDocument("!" + v.DocumentID, ref fileName);
                    if (string.IsNullOrEmpty(fileName))
                        return;
                    // The status bar switches to the clicked version only once its file has
                    // actually been downloaded.
                    showVersionStatus(node, v);
                    refreshViewerFile(fileName);
                };
                miVersions.AddItem(item);
            }
        }

        /// <summary>The archive paths of the displayed entry; a click shows it under that path in the archive.</summary>
        private void rmiArcPaths_Popup(object sender, EventArgs e)
        {
            foreach (BarItemLink link in rmiArcPaths.ItemLinks.ToArray())
                link.Item.Dispose();
            // The displayed node is used as a Sord, whose refPaths lists every archive path that
            // references it.
            EloixClient.IndexServer.Sord sord = m_currentObject;
            if (sord == null || sord.refPaths == null)
                return;
            foreach (EloixClient.IndexServer.ArcPath path in sord.refPaths)
            {
                // Each menu entry is the reference path with the delimiter and the entry's short
                // name appended. A click passes that string to GotoPath.
                string fullPath = path.pathAsString + ELOIXWrapper.ELODelimiter + m_currentObject.ShortName;
                BarButtonItem item = new BarButtonItem(barManager1, fullPath) { Tag = fullPath };
                item.ItemClick += (s, args) => GotoPath((string)args.Item.Tag);
                rmiArcPaths.AddItem(item);
            }
        }

        /// <summary>The download progress display stays centered below the viewer bar.</summary>
        private void viewerBarDockCtl_Resize(object sender, EventArgs e)
        {
            // The control sits 8 pixels below the viewer bar, or 8 pixels from the top when the
            // bar is hidden.
            int top = viewerBarDockCtl.Visible ? viewerBarDockCtl.Bottom : 0;
            // Horizontally it is centred and clamped at 0. For example, a 800-pixel panel and a
            // 300-pixel control put it at x 250.
            downloadProgressControl1.Location = new Point(Math.Max(0, (panelMain.ClientSize.Width - downloadProgressControl1.Width) / 2), top + 8);
        }

        /// <summary>Form view: mask, short name and index values of the entry as a page in the display area.</summary>
        private void showFormView()
        {
            ELORepositoryNode node = m_currentObject;
            if (node == null)
                return;
            // Every value is HTML-encoded before it goes into the page, so names and index values
            // cannot break the markup.
            StringBuilder html = new StringBuilder("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><style>body{font-family:sans-serif}td{border-bottom:1px solid #ccc;padding:3px 8px}</style></head><body>");
            html.Append("<h3>" + WebUtility.HtmlEncode(node.ShortName) + "</h3><table>");
            // The helper adds one table row and shows a null value as an empty cell.
            Action<string, string> row = (name, value) => html.Append("<tr><td><b>" + WebUtility.HtmlEncode(name) + "</b></td><td>" + WebUtility.HtmlEncode(value ?? string.Empty) + "</td></tr>");
            row("Maske", node.MaskName);
            row("Ablagedatum", node.InsertDate.ToString("dd.MM.yyyy HH:mm"));
            row("Dokumentdatum", node.ExternalDate.ToString("dd.MM.yyyy"));
            if (node.Keys != null)
                foreach (ELOObjectKey key in node.Keys)
                    row(key.Name, key.Value);
            row("Zusatztext", node.Memo);
            html.Append("</table></body></html>");
            // There is one file per entry ID in the temp folder, rewritten on every display.
            string file = Path.Combine(Program.TempPath, "Formular_" + node.ID + ".html");
            // UTF-8 is written without a byte order mark, matching the page's charset declaration.
            File.WriteAllText(file, html.ToString(), new UTF8Encoding(false));
            pvcWeb.FileName = file;
            activateViewControl(pvcWeb);
            // While this flag is set, refreshViewObject keeps showing the form view for every
            // later selection, until showDocumentView clears it.
            m_formViewActive = true;
            m_viewFormButton.Down = true;
            m_viewDocButton.Down = false;
        }

        /// <summary>Back from form or folder view to the entry's file.</summary>
        private void showDocumentView()
        {
            // The flag must be cleared before refreshViewObject runs, or that call would return
            // straight to the form view.
            m_formViewActive = false;
            m_viewFormButton.Down = false;
            // A document is reloaded through the full display path. Otherwise the last viewer file
            // is shown again, if it still exists.
            if (m_currentObject != null && m_currentObject.IsDocument)
                refreshViewObject(m_currentObject);
            else if (!string.IsNullOrEmpty(m_activeFileName) && File.Exists(m_activeFileName))
                refreshViewerFile(m_activeFileName);
            m_viewDocButton.Down = true;
        }

        private void btnFolderViewToggle_ItemClick(object sender, ItemClickEventArgs e)
        {
            // The toggle state is saved in the settings at once, so it also applies to the next
            // start.
            m_folderViewEnabled = m_btnFolderViewToggle.Down;
            m_commanderSettings.FolderViewEnabled = m_folderViewEnabled;
            m_commanderSettings.Save();
            // The folder view is shown only when the current entry is a folder; switching the
            // toggle off hides it.
            if (m_folderViewEnabled && m_currentObject != null && m_currentObject.IsFolder)
                activateFolderView(m_currentObject);
            else if (!m_folderViewEnabled && m_folderView != null)
                m_folderView.Visible = false;
        }

        /// <summary>Folder view and form view; their events display entries.</summary>
        private void initializeCommanderUiExtensions()
        {
            m_folderView = new FolderViewControl { Settings = m_commanderSettings, Visible = false };
            // A single click in the folder view updates the current object, keywording and notes,
            // but not the viewer or the version status.
            m_folderView.NodeActivated += (s, node) =>
            {
                m_currentObject = node;
                kwSummary.RepNode = node;
                noteControl1.ObjectGUID = node.GUID;
            };
            m_folderView.NodeDoubleClick += (s, node) =>
            {
                // A subfolder is opened through GotoId with its GUID, which selects it in the
                // archive tree.
                if (node.IsFolder)
                    GotoId(node.GUID);
                else
                    ShowDocumentFromFolderView(node);
            };
        }

        #endregion

        #region Browser (workflow forms)

        private void ShowBrowser(string url)
        {
            itemBrowser.Visibility = LayoutVisibility.Always;
            splitter3.Visibility = LayoutVisibility.Always;
            webBrowser1.Navigate(url);
        }

        private void HideBrowser()
        {
            // Hiding the browser also clears m_hasForm, and the splitter is hidden along with the
            // browser item.
            m_hasForm = false;
            itemBrowser.Visibility = LayoutVisibility.Never;
            splitter3.Visibility = LayoutVisibility.Never;
        }

        #endregion

        #region Archive tree and navigation bar

        private void arcTree_NodeSelected(object sender, ELORepositoryNode repNode)
        {
            // With a connection profile, the entry's path is stored as the last archive path
            // before the entry is displayed.
            if (Program.ConnectionProfile != null)
                Program.ConnectionProfile.Settings.LastArcPath = AppEngine.IXWrapperInterface.GetShortDescription(repNode.GUID, true, true);
            refreshViewObject(repNode);
        }

        /// <summary>A profile node of the archive tree: its repository becomes the active one, and its root, its NGX documents or its SharePoint group are shown.</summary>
        private void ArcTree_RepositoryActivationRequested(object sender, ArchiveTreeNew.RepositoryActivationEventArgs e)
        {
            // ReferenceEquals compares instances, so a new connection is made only when a
            // different profile object is active.
            if (Program.ConnectionRegistry != null && !ReferenceEquals(Program.ConnectionRegistry.ActiveProfile, e.Profile))
                Program.ConnectionRegistry.Connect(e.Profile, false, this);
            // With a wrapper, the tree's root entry is displayed.
            if (e.Wrapper != null)
                refreshViewObject(e.Wrapper.ReadNode(arcTree.RootObjectID));
            else if (string.Equals(e.Profile.Type, "SharePoint", StringComparison.OrdinalIgnoreCase))
                // the profile's SharePoint view is a group of the navigation bar
                nbMain.ActiveGroup = nbMain.Groups.FirstOrDefault(g => g.Name == "grpSharePoint_" + e.Profile.Id.ToString()) ?? nbMain.ActiveGroup;
            else if (!OpenConnectionRegistry.IsEloProfile(e.Profile))
                ShowNgxFolderView(new ArchiveTreeNew.NgxGroupSelectedEventArgs { Profile = e.Profile, Caption = OpenConnectionRegistry.GetDisplayName(e.Profile) });
        }

        /// <summary>An NGX document: the original file is loaded into the cache and shown.</summary>
        private async void ArcTree_NgxDocumentPreviewRequested(object sender, ArchiveTreeNew.NgxDocumentEventArgs e)
        {
            // The document's extension is appended to the cache name so that the viewer can
            // recognise the file type.
            string cacheFile = Program.GenerateCacheFileName() + e.Document.GetExtension();
            // After the await, the code continues on the UI thread, which the controls below
            // require.
            await e.Client.Download(e.Document.Id.Value.ToString(), Path.GetDirectoryName(cacheFile), Path.GetFileName(cacheFile), true);
            // The ELO entry and its keywording are cleared, because an NGX document is not a
            // repository node.
            m_currentObject = null;
            kwSummary.RepNode = null;
            DisableVersionStatusForFolder();
            // The version label shows the title, or the original file name when there is no title.
            lblVersionInfo.Caption = e.Document.Title ?? e.Document.OriginalFileName;
            refreshViewerFile(cacheFile);
        }

        private void ArcTree_NgxGroupSelected(object sender, ArchiveTreeNew.NgxGroupSelectedEventArgs e)
        {
            ShowNgxFolderView(e);
        }

        /// <summary>The document list of an NGX profile (filtered by document type or tag) in the display area.</summary>
        private void ShowNgxFolderView(ArchiveTreeNew.NgxGroupSelectedEventArgs args)
        {
            // The current and the last NGX folder arguments are both set, and the last ELO folder
            // node is cleared.
            m_currentNgxFolderArgs = args;
            m_lastNgxFolderArgs = args;
            m_lastEloFolderNode = null;
            // The previous NGX list is removed from the panel and disposed before a new one is
            // created.
            if (m_ngxFolderView != null)
            {
                panelMain.Controls.Remove(m_ngxFolderView);
                m_ngxFolderView.Dispose();
            }
            NGXFolderViewControl view = new NGXFolderViewControl(args.Profile, args.Client)
            {
                InitialDocumentTypeId = args.DocumentTypeId,
                InitialTagName = args.TagName,
                Settings = m_commanderSettings,
                Dock = DockStyle.Fill
            };
            // Opening a document in the list goes through the same preview path as the archive
            // tree, using the list's own client.
            view.DocumentOpenRequested += (s, doc) => ArcTree_NgxDocumentPreviewRequested(s, new ArchiveTreeNew.NgxDocumentEventArgs { Profile = args.Profile, Client = view.Client, Document = doc });
            m_ngxFolderView = view;

            // Every other view is hidden and the new list is brought to the front, so it alone
            // covers the display area.
            if (m_formView != null) m_formView.Visible = false;
            if (m_folderView != null) m_folderView.Visible = false;
            foreach (Control control in getPreviewControls())
                control.Visible = false;
            panelMain.Controls.Add(view);
            view.BringToFront();
            viewerBarDockCtl.Visible = false;
            // With no active preview control, the viewer bar stays hidden until another view takes
            // over.
            m_activePreviewControl = null;
            SetFolderToggle(true);
            RefreshListViewCombo();
            if (ActiveViewerControlChanged != null)
                ActiveViewerControlChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// For search and tasks, shows their list next to the navigation bar (with the saved
        /// searches) and points the ribbon buttons at the group's explorer.
        /// </summary>
        private void nbMain_ActiveGroupChanged(object sender, NavBarGroupEventArgs e)
        {
            // Only search and tasks have a list. Every other group gets null and hides the list
            // area.
            Control list = e.Group == grpSearch ? searchResultsControl1 : e.Group == grpTasks ? (Control)taskListControl1 : null;
            if (list != null)
            {
                // Each list is moved into panelList the first time it is needed and stays there.
                if (list.Parent != panelList)
                {
                    list.Dock = DockStyle.Fill;
                    panelList.Controls.Add(list);
                }
                searchResultsControl1.Visible = list == searchResultsControl1;
                taskListControl1.Visible = list == taskListControl1;
                // The saved-search panel is added once and is visible only next to the search
                // results.
                if (m_savedSearchPanel.Parent != panelList)
                    panelList.Controls.Add(m_savedSearchPanel);
                m_savedSearchPanel.Visible = list == searchResultsControl1;
                list.BringToFront();
            }
            // The splitter follows the list area's visibility.
            itemList.Visibility = list != null ? LayoutVisibility.Always : LayoutVisibility.Never;
            splitter2.Visibility = itemList.Visibility;
            // The buttons are refreshed only after initialisation is complete, and are enabled for
            // documents only.
            if (m_isInitialized)
                refreshButtons(selectedRepositoryNode != null && selectedRepositoryNode.IsDocument);
        }

        #endregion
    }
}
