/*
 * Routes user interaction in the main commander window's navigation area to the repository,
 * viewers, ribbon and scripting layers. The ActiveExplorer property finds the explorer control
 * shown in the active nbMain group, and most handlers here act on it: refreshButtons enables
 * ribbon items from its supported actions and selected node, ExplorerItemChanged reacts only to
 * its events, and the font-colour and save-as handlers read from it. The adjust methods set tab,
 * nav-bar group and right-panel visibility from the store's capability flags and from
 * HasEloProfileConfigured. The field m_activeFileName is shared state: the node double-click
 * handler sets it to the downloaded cache file, and the viewer toolbar's save-as and
 * preview-toggle actions read it back. Drag and drop across nbMain groups records the start group
 * on enter and only accepts a drop on a different group.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraLayout.Utils;
using DevExpress.XtraNavBar;

using ECMCommander.UI;
using ECMCommander.Configuration;
using ECMCommander.Interfaces;
using ECMCommander.UI.Preview;
using ECMCommander.ComServer;
using Belveza.Forms;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;

using DynRibbon = ECMCommander.Interfaces.Ribbon;

namespace ECMCommander.Forms
{
    public partial class FormCommander : DevExpress.XtraBars.Ribbon.RibbonForm, IActivator, IViewerSite, IExplorerSite, IMainForm, ISynchronizeInvoke
    {
        #region eigene Ereignisbehandlungen
        #region Viewer

        /// <summary>
        /// Dispatches viewer toolbar clicks by the item name's lower-cased suffix, so an item named
        /// "btnPrint" or "PRINT" both reach the print branch; names matching no suffix are ignored.
        /// </summary>
        private void M_viewerToolbarHandler_ButtonClicked(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (e.Item.Name.ToLower().EndsWith("print"))
            {
                rbtnPrint_ItemClick(sender, e);
            }

            else if (e.Item.Name.ToLower().EndsWith("email"))
            {
                // The email handler gets fresh event args that name rbtnEmail as the clicked item
                // instead of the viewer toolbar item.
                rbtnEmail_ItemClick(sender, new DevExpress.XtraBars.ItemClickEventArgs(rbtnEmail, null, MouseButtons.None));
            }
            else if (e.Item.Name.ToLower().EndsWith("togglepreview"))
            {
                BarButtonItem btn = (BarButtonItem)e.Item;
                // The button's pressed state becomes the preview mode, and the current file is
                // reloaded so the viewer switches at once.
                m_useAcrobatPreview = btn.Down;
                refreshViewerFile(m_activeFileName);
            }
            else if (e.Item.Name.ToLower().EndsWith("saveas"))
            {
                if (!string.IsNullOrEmpty(m_activeFileName))
                {
                    // Default name is the cached file's own name, used when the explorer can't
                    // supply one.
                    string fName = Path.GetFileName(m_activeFileName);

                    try
                    {
                        // Prefers the explorer's file name plus the cached file's extension, e.g.
                        // explorer name "Invoice" and cache file "123.pdf" give "Invoice.pdf"; any
                        // exception keeps the default.
                        fName = ActiveExplorer.FileName + Path.GetExtension(m_activeFileName);
                    }
                    catch (Exception) { }

                    using (SaveFileDialog dlg = new SaveFileDialog())
                    {
                        dlg.FileName = fName;

                        if (dlg.ShowDialog() == DialogResult.OK)
                        {
                            try
                            {
                                // Overwrite is true, so an existing file the user picked in the
                                // dialog is replaced.
                                System.IO.File.Copy(m_activeFileName, dlg.FileName, true);
                                XtraMessageBox.Show("Datei wurde gespeichert.", "INFO", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }
                            catch (Exception ex)
                            {
                                XtraMessageBox.Show("Fehler beim Speichern der Datei: " + ex.Message, "PROBLEM", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            }
                        }
                    }
                }
                else XtraMessageBox.Show("Keine Datei ausgewählt!", "PROBLEM", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
        #endregion

        #region nbMain ComboBox

        private void JobList_ListChanged(object sender, ListChangedEventArgs e)
        {
            //Job manager event handler
            ThreadSafePropertySetter invoker = new ThreadSafePropertySetter(this);
            // Only turns the refresh timer on when jobs exist; this handler never turns it off.
            // The property is set through ThreadSafePropertySetter instead of assigning
            // tmrJobRefresh.Enabled directly.
            if (ELOJobManager.JobList.Count > 0)
                invoker.SetCtrlProperty(tmrJobRefresh, "Enabled", true);
        }
        #endregion

        #region nbMain

        private void nbMain_GroupCollapsed(object sender, DevExpress.XtraNavBar.NavBarGroupEventArgs e)
        {
            // fire collapsed event for the view of the collapsed group:
            if (e.Group.Tag is ClientView)
            {
                // Groups whose Tag is not a ClientView are collapsed without notifying anything.
                ClientView view = (ClientView)e.Group.Tag;
                view.RaiseViewCollapsed();
            }
        }

        #endregion

        #region Ribbon

        #region Ribbon Layout

        private bool HasEloProfileConfigured()
        {
            // With no registry or an empty profile list this returns true, so profile-dependent
            // tabs and groups stay shown and are hidden only when profiles exist and none passes
            // IsEloProfile.
            if (Program.ConnectionRegistry == null || !Program.ConnectionRegistry.Profiles.Any())
                return true;

            return Program.ConnectionRegistry.Profiles.Any(OpenConnectionRegistry.IsEloProfile);
        }

        private void adjustRibbon()
        {
            StoreCapabilities s = AppEngine.IXWrapperInterface.StoreCapabilities;
            bool hasEloProfile = HasEloProfileConfigured();

            // Each tab is shown only if the store reports the matching capability flag; the tasks
            // tab also needs a configured profile.
            tabArchive.Visible = s.HasFlag(StoreCapabilities.SCRepositoryModule);
            tabSearch.Visible = s.HasFlag(StoreCapabilities.SCSearch);
            tabTasks.Visible = hasEloProfile && s.HasFlag(StoreCapabilities.SCWorkFlowModule);
            tabAdministration.Visible = s.HasFlag(StoreCapabilities.SCAdministration);
            tabPostbox.Visible = s.HasFlag(StoreCapabilities.SCMailModule);
        }

        private void adjustNavBarControl()
        {
            StoreCapabilities s = AppEngine.IXWrapperInterface.StoreCapabilities;
            bool hasEloProfile = HasEloProfileConfigured();
            int visCnt = 0;

            // array representation of the several navigation bar groups, their required capabilities and their exception
            // which hides the group unless an ELO profile is configured:
            NavBarGroup[] groups = new NavBarGroup[] { grpArchive, grpClipboard, grpCheckout, grpPostbox, grpSearch, grpTasks };
            // The three arrays are parallel by index: groups[i] needs caps[i], and exceptions[i]
            // true means it also needs a configured profile (clipboard and tasks here). The arrays
            // must keep the same length and order.
            StoreCapabilities[] caps = new StoreCapabilities[] { StoreCapabilities.SCRepositoryModule, StoreCapabilities.SCClipboard, StoreCapabilities.SCCheckout, StoreCapabilities.SCMailModule, StoreCapabilities.SCSearch, StoreCapabilities.SCWorkFlowModule };
            bool[] exceptions = new bool[] { false, true, false, false, false, true };

            for (int i = 0; i < caps.Length; i++)
            {
                // E.g. for grpClipboard at index 1: shown only if SCClipboard is set and
                // hasEloProfile is true; for grpArchive, SCRepositoryModule alone decides.
                bool visible = s.HasFlag(caps[i]) && (!exceptions[i] || hasEloProfile);

                groups[i].Visible = visible;
                if (visible)
                    visCnt++;
            }

            // at least one item is visible -> make the control visible:
            nbMain.Visible = visCnt > 0;
        }

        private void adjustNavBarRight(bool? enableFeed)
        {
            // vis counts the right-hand groups still showing; it starts at the group count and is
            // decremented for each group hidden or removed below.
            int vis = nbRight.Groups.Count;

            // the feeds group has not been removed by user configuration:
            if (nbRight.Groups.IndexOf(grpFeeds) >= 0)
            {
                // feeds available for current ELO version?
                string ixVersion = AppEngine.IXWrapperInterface.GetIXVersion();
                // Feeds are offered only when the index server version string starts with one of
                // these prefixes; any other version removes the feed group.
                bool feedAvail = ixVersion.StartsWith("9.") ||
                                 ixVersion.StartsWith("10.") ||
                                 ixVersion.StartsWith("11.") ||
                                 ixVersion.StartsWith("12.") ||
                                 ixVersion.StartsWith("20.") ||
                                 ixVersion.StartsWith("21.") ||
                                 ixVersion.StartsWith("23.") ||
                                 ixVersion.StartsWith("25.");

                if (!feedAvail)
                {
                    // remove from UI entirely:
                    nbRight.Groups.Remove(grpFeeds);
                    // Removal is permanent for this form instance, so later calls find grpFeeds
                    // missing and skip this whole block.
                    vis--;

                    // also remove keyword preview group (because of its dependency on feeds)
                    if (m_keywordingSummaryGroup != null && nbRight.Groups.IndexOf(m_keywordingSummaryGroup) >= 0)
                    {
                        nbRight.Groups.Remove(m_keywordingSummaryGroup);
                        vis--;
                    }
                }
                else
                {
                    // null means first-time setup from the stored user profile; true or false is
                    // an explicit user choice that is also saved.
                    if (enableFeed == null)
                    {
                        // default behaviour:
                        // activate by default
                        rbtnFeed.Enabled = true;

                        // let button (and explorer) initialize:
                        if (AppEngine.IXWrapperInterface.UserProfile.IsFeedEnabled())
                            rbtnFeed.Toggle();
                        else
                        {
                            // Hidden here rather than removed, so a later call with enableFeed
                            // true can show the group again. When the profile has feeds on, the
                            // Toggle above runs instead and this method itself leaves grpFeeds and
                            // vis as they are.
                            grpFeeds.Visible = false;
                            if (m_keywordingSummaryGroup != null)
                            {
                                m_keywordingSummaryGroup.Visible = false;
                                vis--;
                            }
                            vis--;
                        }
                    }
                    else
                    {
                        if (enableFeed.Value == false)
                        {
                            // E.g. three groups including feeds and keyword summary: turning feeds
                            // off drops vis from 3 to 1, so the right nav bar stays visible.
                            vis--;
                            grpFeeds.Visible = false;
                            if (m_keywordingSummaryGroup != null)
                            {
                                m_keywordingSummaryGroup.Visible = false;
                                vis--;
                            }
                        }
                        else
                        {
                            grpFeeds.Visible = true;
                            if (m_keywordingSummaryGroup != null)
                                m_keywordingSummaryGroup.Visible = true;
                        }
                        // Stores the explicit choice, on or off, in the user profile, which the
                        // null branch reads on the next start.
                        AppEngine.IXWrapperInterface.UserProfile.SetFeedEnabled(enableFeed.Value);
                    }
                }
            }

            // The right panel and its splitter are shown only when at least one group remains and
            // scan-client mode is off.
            splitter4.Visibility = vis > 0 && !Program.ScanClientMode ? LayoutVisibility.Always : LayoutVisibility.Never;
            itemRightNavBar.Visibility = vis > 0 && !Program.ScanClientMode ? LayoutVisibility.Always : LayoutVisibility.Never;
        }
        #endregion

        #region Ribbon Ereignisbehandlung

        #region events

        private void FormCommander_ScriptErrorOccured(object sender, Belveza.Runtime.Scripting.ScriptError scriptError)
        {
            // Nothing happens unless script errors are configured to be shown.
            if (ELOComServerStack.ShowScriptErrors)
            {
                string errormessage = "{0}\r\n\r\n" +
                                      "-------------------------------------\r\n" +
                                      "Zeile: {1}\r\n" +
                                      "Spalte: {2}";
                // Fills the template with the message, then the line and column on their own lines
                // below a separator.
                errormessage = string.Format(errormessage, scriptError.Message, scriptError.LineIndex, scriptError.ColumnIndex);


                // The failing script's source is written to a fixed file in the temp folder,
                // overwriting the one from the previous error.
                string tempfile = Path.Combine(Path.GetTempPath(), "lastErrorScript.txt");
                File.WriteAllText(tempfile, scriptError.SourceScript.SourceText);

                XtraMessageBox.Show(errormessage, "SKRIPT-FEHLER", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
        #endregion


        /// <summary>
        /// Runs the script attached to a dynamically created ribbon button.
        /// </summary>
        private void bbi_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            BarButtonItem bbi = (BarButtonItem)e.Item;

            string script = null;
            // Tag is either the script text itself or a DynRibbon.Button whose OnAction holds it;
            // a Tag of any other type fails the cast.
            if (bbi.Tag is string)
                script = (string)bbi.Tag;
            else
            {
                DynRibbon.Button b = (DynRibbon.Button)bbi.Tag;
                script = b.OnAction;
            }
            // The script runs against the currently selected window handle with a new ELOComServer
            // instance.
            Program.ELOIXWrapper.ScriptManager.RunScript(script, ELOComServerStack.SelectedWindowHandle, new ELOComServer());
        }

        private void miFontColors_EditValueChanged(object sender, EventArgs e)
        {
            // Only repository explorers with a selected node take a colour; other explorers ignore
            // the change.
            if (ActiveExplorer is IRepositoryExplorer)
            {
                IRepositoryExplorer repExp = (IRepositoryExplorer)ActiveExplorer;
                if (repExp.SelectedNode != null)
                    repExp.SelectedNode.ColorID = miFontColors == null ? 0 : ((ELOColor)miFontColors.EditValue).ID;
            }
        }

        private void cmbFontColors_DrawItem(object sender, DevExpress.XtraEditors.ListBoxDrawItemEventArgs e)
        {
            ELOColor color = (ELOColor)e.Item;
            // The stored RGB integer is passed as a packed ARGB value, so its top byte becomes the
            // alpha channel of the drawn text.
            e.Appearance.ForeColor = Color.FromArgb(color.RGB);
        }

        void Default_StyleChanged(object sender, EventArgs e)
        {
            // Any change of the default style is saved right away as the current appearance.
            SaveCurrentAppearance();
        }
        #endregion

        /// <summary>
        /// Translate the names of the colors.
        /// </summary>
        private void translateColorList(ELOColorList colorList)
        {
            // Names are replaced in place on the list's own ELOColor objects; the untranslated
            // name is passed both as the key and as the fallback text.
            if (colorList == null)
                return;
            foreach (ELOColor color in colorList)
            {
                if (color == null)
                    continue;

                if (!string.IsNullOrWhiteSpace(color.Name))
                    color.Name = AppEngine.TranslateText(color.Name, color.Name);
            }
        }
        #endregion

        #region Ereignisbehandlung
        protected override void SetVisibleCore(bool value)
        {
            // In hidden mode the form is never made visible, whatever value is requested.
            if (Program.HiddenMode)
                base.SetVisibleCore(false);
            else
                base.SetVisibleCore(value);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Hides the form again after base loading in hidden mode, in addition to the
            // SetVisibleCore guard.
            if (Program.HiddenMode)
                this.Visible = false;
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // ELO_START is fired twice, with ActionKey set before each call to 1 and then 3;
            // ActionKey is left at 3 afterwards.
            ELOComServerStack.ActionKey = 1;
            ELOComServerStack.FireScript("ELO_START");
            ELOComServerStack.ActionKey = 3;
            ELOComServerStack.FireScript("ELO_START");
        }

        #region Ereignisse von Scripting Komponente

        private void arcTree_NodeDoubleClick(object sender, ELORepositoryNode repNode)
        {
            // Double-clicks on nodes that are not documents are ignored.
            if (repNode.IsDocument)
            {
                try
                {
                    int documentID = repNode.DocumentID;

                    // A node may arrive without a document ID; re-reading it with OnlyFirstDoc can
                    // supply one. A failed re-read is swallowed, so the check below shows the
                    // alert.
                    if (!(documentID > 0)) // refresh node to get document ID
                    {
                        try
                        {
                            ELORepositoryNode refreshedNode = Program.ELOIXWrapper.ReadNode(((ELORepositoryNode)repNode).ID.ToString(), ReadNodeFlags.OnlyFirstDoc);
                            if (refreshedNode != null)
                                documentID = refreshedNode.DocumentID;
                        }
                        catch { }
                    }

                    if (!(documentID > 0))
                    {
                        Belveza.Forms.DialogTools.ShowAlertBox("Zum gewählten Eintrag ist kein Dokument vorhanden");
                    }
                    else
                    {
                        // The document is downloaded into a fresh cache file; filename is passed
                        // by ref so the download call can change the path, and that final path
                        // becomes m_activeFileName for the viewer's save-as.
                        string filename = Program.GenerateCacheFileName();
                        Program.ELOIXWrapper.DownloadDocument(((ELORepositoryNode)repNode).ID.ToString(), ref filename);
                        m_activeFileName = filename;
                        int returnCode = ELOComServer.ShellExecute(System.IntPtr.Zero, "edit", filename, string.Empty, string.Empty, 1);

                        // ShellExecute returns a value above 32 on success, so a failed "edit"
                        // verb falls back to "open".
                        if (!(returnCode > 32)) // try open action
                            returnCode = ELOComServer.ShellExecute(System.IntPtr.Zero, "open", filename, string.Empty, string.Empty, 1);
                    }
                }
                catch (Exception ex)
                {
                    Belveza.Forms.DialogTools.ShowAlertBox("Fehler beim Aktivieren/Öffnen der Datei: " + ex.Message);
                }

            }
        }
        #region Event Dispatcher

        private void ExplorerItemUnload(object sender, object selectedItem)
        {
            // Only non-empty file paths are unloaded from the viewers; node objects and null are
            // ignored.
            if (selectedItem is string)
            {
                if (!string.IsNullOrEmpty((string)selectedItem))
                    unloadFilesFromViewers((string)selectedItem, true);
            }
        }

        private void ExplorerItemChanged(object sender, object selectedItem)
        {
            IExplorer ex = ActiveExplorer;
            if (ex != null)
            {
                // Selection events from explorers other than the active one are ignored, so hidden
                // groups don't change the viewer.
                if (sender.Equals(ex))
                {
                    try
                    {
                        if (selectedItem == null)
                        {
                        }
                        else
                            if (selectedItem is string)
                                refreshViewerFile((string)selectedItem);
                            else if (selectedItem is ELORepositoryNode)
                                refreshViewObject((ELORepositoryNode)selectedItem);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
        #endregion
        #endregion

        #region Properties

        /// <summary>
        /// Returns null when no group is active or it has no control container. Otherwise uses the
        /// container's first control, searching inside it when it is a Panel. An empty container
        /// falls back to the fixed task, search or clipboard control for those three groups, and
        /// null for any other group.
        /// </summary>
        public IExplorer ActiveExplorer
        {
            get
            {
                IExplorer ex = null;
                // supposing tags are always explorer, search results or tasks
                NavBarGroup group = nbMain.ActiveGroup;
                if (group == null || group.ControlContainer == null)
                    return null;
                else
                {
                    if (group.ControlContainer.Controls.Count > 0)
                    {
                        Control ctrl = group.ControlContainer.Controls[0];
                        if (ctrl is Panel)
                        {
                            ctrl = findExplorerControl(ctrl);
                        }
                        if (ctrl is IExplorer)
                        {
                            ex = (IExplorer)ctrl;
                        }
                    }
                    else
                        if (group.Equals(grpTasks))
                        {
                            ex = taskListControl1;
                        }
                        else if (group.Equals(grpSearch))
                        {
                            ex = searchResultsControl1;
                        }
                        else if (group.Equals(grpClipboard))
                        {
                            ex = clipboard;
                        }
                    return ex;
                }
            }
        }

        /// <summary>
        /// Depth-first search that returns the first IExplorer found, checking the parent itself
        /// before its children in Controls order, or null if none exists in the subtree.
        /// </summary>
        private Control findExplorerControl(Control parent)
        {
            if (parent == null)
                return null;
            else if (parent is IExplorer)
                return parent;
            else
            {
                foreach (Control child in parent.Controls)
                {
                    Control ret = findExplorerControl(child);
                    if (ret != null)
                        return ret;
                }
                return null;
            }
        }

        #endregion

        #region Clipboard
        private void clipboard_NodeSelected(object sender, ELORepositoryNode repNode)
        {
            refreshViewObject(repNode);
        }
        #endregion

        #region Drag & Drop
        private void nbMain_DragEnter(object sender, DragEventArgs e)
        {
            // Remembers where the drag began so a drop back onto the same group can be rejected.
            m_dragStartGroup = nbMain.ActiveGroup;
        }

        private void nbMain_DragDrop(object sender, DragEventArgs e)
        {
            NavBarGroup group = Utils.GetDragGroup(nbMain, e);

            // A drop is handled only over a group other than the start group; each target group
            // expects a TreeNode whose Tag is an ELORepositoryNode.
            if (group != null && !group.Equals(m_dragStartGroup))
            {
                e.Effect = DragDropEffects.Copy;

                if (group.Equals(grpClipboard))
                {
                    // Check for the NodeData format.
                    if (e.Data.GetDataPresent(typeof(TreeNode)))
                    {
                        // Get the node that the node data represents.
                        TreeNode node = (TreeNode)e.Data.GetData(typeof(TreeNode));
                        ELORepositoryNode repNode = (ELORepositoryNode)node.Tag;
                        // The entry is added by GUID only if the clipboard doesn't already hold
                        // it, so repeated drops don't duplicate it.
                        if (!ELOClipboardManager.GetCurrent().ContainsObjectID(repNode.GUID))
                        {
                            ELOClipboardManager.GetCurrent().Add(new ELOClipboardEntry(repNode.GUID));
                        }
                    }
                }
                else if (group.Equals(grpTasks))
                {
                    // Check for the NodeData format.
                    if (e.Data.GetDataPresent(typeof(TreeNode)))
                    {
                        // Get the node that the node data represents.
                        TreeNode node = (TreeNode)e.Data.GetData(typeof(TreeNode));
                        ELORepositoryNode repNode = (ELORepositoryNode)node.Tag;
                        StartWorkflow(repNode);
                    }
                }
                else if (group.Equals(grpPostbox))
                {
                    if (e.Data.GetDataPresent(typeof(TreeNode)))
                    {
                        // Get the node that the node data represents.
                        TreeNode node = (TreeNode)e.Data.GetData(typeof(TreeNode));
                        ELORepositoryNode repNode = (ELORepositoryNode)node.Tag;
                        // Only node types at or above LBT_DOCUMENT are inserted into the postbox;
                        // folder types below that are dropped silently.
                        if (!(repNode.Type < EloixClient.IndexServer.SordC.LBT_DOCUMENT))
                        {
                            postboxControl1.InsertRepNode1(repNode);
                            postboxControl1.Refresh();
                        }
                    }
                }
                else if (group.Equals(grpCheckout))
                {
                    if (e.Data.GetDataPresent(typeof(TreeNode)))
                    {
                        // Get the node that the node data represents.
                        TreeNode node = (TreeNode)e.Data.GetData(typeof(TreeNode));
                        ELORepositoryNode repNode = (ELORepositoryNode)node.Tag;
                        if (!(repNode.Type < EloixClient.IndexServer.SordC.LBT_DOCUMENT))
                        {
                            try
                            {
                                // Checkout uses the node's GUID; on failure the message is shown
                                // and the checkout list is not refreshed.
                                AppEngine.Environment.CheckoutDocument(repNode.GUID);
                                checkoutListControl1.Refresh();
                            }
                            catch (Exception ex)
                            {
                                XtraMessageBox.Show("Fehler beim Checkout: " + ex.Message);
                            }
                        }
                    }
                }
                else if (group.Equals(grpArchive))
                {
                    if (e.Data.GetDataPresent(typeof(IPostboxEntry[])))
                    {
                        IPostboxEntry[] entries = (IPostboxEntry[])e.Data.GetData(typeof(IPostboxEntry[]));
                        foreach (IPostboxEntry entry in entries)
                        {

                        }
                    }
                }
            }
        }

        private void nbMain_DragOver(object sender, DragEventArgs e)
        {

            NavBarGroup group = Utils.GetDragGroup(nbMain, e);

            // Mirrors the drop check so the copy cursor only appears over a group other than the
            // start group.
            if (group != null && !group.Equals(m_dragStartGroup))
            {
                e.Effect = DragDropEffects.Copy;
            }
        }
        #endregion

        #region Buttons
        /// <summary>
        /// isDocument may be passed in by the caller; null means it is derived from the selected
        /// node's type, where a type at or above LBT_DOCUMENT counts as a document.
        /// </summary>
        private void refreshButtons(bool? isDocument)
        {

            IExplorer ex = ActiveExplorer;
            bool hasRepNode = (ex is IRepositoryExplorer) && ((IRepositoryExplorer)ex).SelectedNode != null;
            ELORepositoryNode repNode = hasRepNode ? ((IRepositoryExplorer)ex).SelectedNode : null;

            int currentUserId = 0;
            bool isCheckedOut = false;
            bool isCheckedOutBySelf = false;
            bool isCheckedOutBySomebodyelse = false;

            if (AppEngine.IXWrapper != null)
            {
                currentUserId = AppEngine.IXWrapper.ActiveUserId;
                // A LockID of 0 or more is read as checked out. Comparing it with the active
                // user's ID splits that into locked by self or by someone else.
                isCheckedOut = hasRepNode && repNode.LockID >= 0;
                isCheckedOutBySomebodyelse = hasRepNode && isCheckedOut && repNode.LockID != currentUserId;
                isCheckedOutBySelf = hasRepNode && isCheckedOut && repNode.LockID == currentUserId;

                if (isDocument == null)
                {
                    isDocument = false;

                    if (hasRepNode && !(((IRepositoryExplorer)ex).SelectedNode.Type < EloixClient.IndexServer.SordC.LBT_DOCUMENT))
                    {
                        isDocument = true;
                    }
                }
            }

            // Most items follow the active explorer's SupportsAction answers; with no active
            // explorer they are all disabled.
            rbtnAddFolder.Enabled = ex != null && ex.SupportsAction(ExplorerActions.AddFolderAction);
            rbtnAddDocument.Enabled = ex != null && ex.SupportsAction(ExplorerActions.AddDocumentAction);
            rbtnDelete.Enabled = ex != null && ex.SupportsAction(ExplorerActions.DeleteAction);
            miFontColors.Enabled = ex != null && ex.SupportsAction(ExplorerActions.ColorSelectorAction);
            miSortMode.Enabled = ex != null && ex.SupportsAction(ExplorerActions.SortModeAction);
            rbtnEmail.Enabled = (bool)isDocument;
            if (m_externalOpenButton != null)
                m_externalOpenButton.Enabled = (bool)isDocument;
            rbtnEmailLink.Enabled = ex != null && ex.SupportsAction(ExplorerActions.CreateLinkAction);
            rbtnEmailPDF.Enabled = ex != null && ex.SupportsAction(ExplorerActions.CreatePDFAction);
            mnuPostboxTransfer.Enabled = ex != null && ex.SupportsAction(ExplorerActions.SendToMarkedInPostbox);
            rbtnTasksForward.Enabled = ex != null && ex.SupportsAction(ExplorerActions.ResubmitAction);
            rbtnTasksTakeover.Enabled = ex != null && ex.SupportsAction(ExplorerActions.TakeoverResponsibleUserAction);
            rbtnPrint.Enabled = ex != null && ex.SupportsAction(ExplorerActions.PrintAction);
            rbtnWorkflowDelegate.Enabled = ex != null && ex.SupportsAction(ExplorerActions.WorkflowDelegateAction);
            rbtnTasksHandoff.Enabled = ex != null && ex.SupportsAction(ExplorerActions.FinishAction);
            rbtnTasksPostpone.Enabled = ex != null && ex.SupportsAction(ExplorerActions.PostponeAction);
            rbtnWorkflowShow.Enabled = ex != null && ex.SupportsAction(ExplorerActions.WorkflowShowLog);
            rbtnDiscardChanges.Enabled = ex != null && ex.SupportsAction(ExplorerActions.DiscardUndoCheckoutAction);
            if (m_removeLockButton != null)
                m_removeLockButton.Enabled = hasRepNode && repNode != null && repNode.LockID >= 0;
            rbtnAddFulltext.Enabled = hasRepNode;
            rbtnRemoveFulltext.Enabled = hasRepNode;
            rbtnLinks.Enabled = hasRepNode;
            rbtnShowFulltext.Enabled = isDocument.Value;
            rbtnLoadNewVersion.Enabled = hasRepNode && isDocument.Value;
            miAttachments.Enabled = hasRepNode && isDocument.Value;
            // hasRepNode is tested first, so repNode is never read when nothing is selected.
            miAttachmentOpen.Enabled = hasRepNode && repNode.HasAttachment;
            miAttachmentSave.Enabled = hasRepNode && repNode.HasAttachment;
            miAttachmentVersionHistory.Enabled = hasRepNode && repNode.HasAttachment;
            miAttachmentDelete.Enabled = hasRepNode && repNode.HasAttachment;


            // Check-in and discard need the user's own lock, and check-out needs no lock at all;
            // the discard value here replaces the capability-based one set above.
            rbtnCheckin.Enabled = hasRepNode && isDocument.Value && isCheckedOutBySelf;
            rbtnCheckout.Enabled = hasRepNode && isDocument.Value && !isCheckedOut;
            rbtnDiscardChanges.Enabled = hasRepNode && isDocument.Value && isCheckedOutBySelf;

            if (ActiveExplorer != null && ActiveExplorer.SupportsAction(ExplorerActions.TaskDisplayForm))
            {
                TaskListControl tlC = (TaskListControl)ActiveExplorer;
                string wfFormServerUrl = AppEngine.IXWrapperInterface.GetWorkflowFormServerURL();
                if (!wfFormServerUrl.EndsWith("/")) wfFormServerUrl += "/";
                // Normalises the form server base to end in "wf/", e.g. "base" becomes "base/" and
                // then "base/wf/"; a base already ending in "wf/" is left as is.
                if (!wfFormServerUrl.EndsWith("wf/")) wfFormServerUrl += "wf/";

                // Captures the text after the first '[' up to the next '(', e.g. formSpec
                // "[abc(x)]" yields "abc", giving the page "abc.jsp" under the wf/ base.
                Regex r = new Regex("\\[([^(]+)");
                string formSpec = tlC.SelectedTask.WFNode.formSpec;
                Match m = r.Match(formSpec);
                if (m.Success)
                {
                    // The URL carries the workflow and node IDs, the session ticket, a fixed "de"
                    // language and a tick-count value that differs between calls; if formSpec has
                    // no match, the browser is left as it was.
                    string url = string.Format("{0}{1}.jsp?wfid={2}&nodeid={3}&ticket={4}&lang={5}&random={6}", wfFormServerUrl, m.Groups[1].Value, tlC.SelectedTask.WFNode.flowId, tlC.SelectedTask.WFNode.nodeId, AppEngine.IXWrapperInterface.GetTicketNumber(), "de", Math.Abs(Environment.TickCount));
                    m_hasForm = true;

                    ShowBrowser(url);
                }
            }
            else
            {
                // Explorers without task forms always hide the browser panel.
                HideBrowser();
            }

            if (ActiveExplorer is IRepositoryExplorer)
            {
                IRepositoryExplorer repExp = (IRepositoryExplorer)ActiveExplorer;
                if (miFontColors.Enabled && repExp.SelectedNode != null)
                {
                    // Selects the colour item whose ID matches the node's ColorID; with no match,
                    // the previous EditValue stays.
                    foreach (ELOColor c in cmbFontColors.Items)
                        if (c.ID == repExp.SelectedNode.ColorID)
                            miFontColors.EditValue = c;
                }
            }
        }

        private void miHelpAbout_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            About();
        }

        private void miFileExit_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            Logout();
        }

        private void OnSkinClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // The skin name is the item caption with every occurrence of SKIN_MASK removed.
            string skinName = e.Item.Caption.Replace(SKIN_MASK, "");
            SetSkin(skinName);
        }
        #endregion
        #endregion
        #endregion
    }
}
