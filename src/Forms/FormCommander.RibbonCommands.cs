/*
 * Handles the main window's ribbon buttons, menu items, keyboard shortcuts, navigation clicks and
 * job timer. Most handlers check the runtime type of ActiveExplorer or read its selected
 * repository node, then hand the work to that control, to a dialog or to the index-server wrapper
 * in AppEngine.IXWrapperInterface. Several features work only when that wrapper also implements
 * IELOHasIxInterface; otherwise they show a message. Shared state includes m_activeFileName and
 * postboxControl1 for PDF splitting, m_layoutDone and m_layoutCode for saved panel widths, and
 * lblJobDisplay.Tag for the job caption template. Dialog handlers that change content call
 * rbtnRefresh_ItemClick afterwards so the active explorer shows the result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

using DevExpress.XtraBars;
using DevExpress.XtraLayout;
using EloixClient.IndexServer;

using ECMCommander.ComServer;
using ECMCommander.Interfaces;
using ECMCommander.UI;
using ECMCommander.UI.Preview;
using Belveza.Forms;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Scripting;

namespace ECMCommander.Forms
{
	/// <summary>
	/// Main Forms of the Commander
	/// </summary>
	public partial class FormCommander : DevExpress.XtraBars.Ribbon.RibbonForm, IActivator, IViewerSite, IExplorerSite, IMainForm, System.ComponentModel.ISynchronizeInvoke
    {

        /// <summary>
        /// Adds one control-container group to nbMain for each profile whose Type is "SharePoint",
        /// compared without regard to case. It returns at once when the profile manager or its list
        /// is null. Each group's Name is built from the profile Id, so two profiles with the same
        /// ProfileName still get distinct group names.
        /// </summary>
        private void InitializeSharePointProfiles()
        {
            if (Program.ProfileManager == null || Program.ProfileManager.Profiles == null) return;
            foreach (Configuration.ConnectionProfile profile in Program.ProfileManager.Profiles)
            {
                if (!string.Equals(profile.Type, "SharePoint", StringComparison.OrdinalIgnoreCase))
                    continue;
                DevExpress.XtraNavBar.NavBarGroupControlContainer cc = new DevExpress.XtraNavBar.NavBarGroupControlContainer();
                Panel panel = new Panel { Dock = DockStyle.Fill };
                // The view receives the folder control's type name as a string, together with the
                // profile, rather than an instance of that control.
                var view = new LazyRepositoryViewControl("ECMCommander.Controls.SharePointFolderViewControl", profile) { Dock = DockStyle.Fill };
                panel.Controls.Add(view);
                cc.Controls.Add(panel);
                var group = new DevExpress.XtraNavBar.NavBarGroup
                {
                    Caption = profile.ProfileName,
                    ControlContainer = cc,
                    GroupStyle = DevExpress.XtraNavBar.NavBarGroupStyle.ControlContainer,
                    Name = "grpSharePoint_" + profile.Id.ToString()
                };
                // The container is added to nbMain's Controls as well as being set as the group's
                // ControlContainer, so that it is hosted by the nav bar.
                nbMain.Controls.Add(cc);
                nbMain.Groups.Add(group);
            }
        }

        /// <summary>
        /// Splits a PDF that is currently on disk. When no candidate is found, only a message is
        /// shown.
        /// </summary>
        private void rbtnSplitDocument_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            string sourcePath = GetActivePdfForSplit();
            if (string.IsNullOrEmpty(sourcePath))
            {
                DevExpress.XtraEditors.XtraMessageBox.Show(this, "Es ist kein PDF-Dokument zur Anzeige ausgewählt.", "Aufteilen");
                return;
            }

            // ExplorerItemUnload is called for the source path before FormSplitDocument receives
            // it.
            ExplorerItemUnload(this, sourcePath);
            using (FormSplitDocument dlg = new FormSplitDocument(sourcePath))
            {
                // rbtnRefresh_ItemClick ignores its arguments, so passing null for the event args
                // is fine.
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    rbtnRefresh_ItemClick(this, null);
            }
        }

        /// <summary>
        /// Returns the first candidate that is non-blank, exists on disk and has a ".pdf" extension
        /// in any case. Candidates are checked in this order: active file, postbox file, focused
        /// postbox entry, first selected entry. For example, "C:\in\Scan.PDF" is accepted, while
        /// "a.pdf.txt" is skipped because its extension is ".txt". Returns null when no candidate
        /// qualifies.
        /// </summary>
        private string GetActivePdfForSplit()
        {
            // The null checks turn a missing postbox, a missing focused entry or an empty
            // selection into null entries, and the loop below skips those.
            var candidates = new[]
            {
                m_activeFileName,
                postboxControl1?.FileName,
                postboxControl1 != null && postboxControl1.FocusedEntry != null ? postboxControl1.FocusedEntry.FileName : null,
                postboxControl1 != null && postboxControl1.SelectedEntries != null && postboxControl1.SelectedEntries.Length > 0 ? postboxControl1.SelectedEntries[0].FileName : null
            };

            foreach (string c in candidates)
            {
                if (string.IsNullOrWhiteSpace(c))
                    continue;
                if (File.Exists(c) && string.Equals(Path.GetExtension(c), ".pdf", StringComparison.OrdinalIgnoreCase))
                    return c;
            }

            return null;
        }

        private void rbtnUnclip_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            postboxControl1.UnclipPages();
        }

		/// <summary>
		/// Chooses the refresh call by the runtime type of ActiveExplorer. When the explorer is
		/// null or of any other type, nothing happens.
		/// </summary>
		private void rbtnRefresh_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e) 
        {
			if (this.ActiveExplorer is ECMCommander.Controls.PostboxControl)
			{
                (ActiveExplorer as ECMCommander.Controls.PostboxControl).Refresh();
			}
			else if (this.ActiveExplorer is ECMCommander.UI.ArchiveTreeNew)
			{
                // ArchiveTreeNew's RefreshCurrentBranch is looked up by name through reflection
                // and invoked with no arguments. When no public method of that name is found, the
                // refresh is skipped.
                System.Reflection.MethodInfo mi = ActiveExplorer.GetType().GetMethod("RefreshCurrentBranch");
                if (mi != null)
                    mi.Invoke(ActiveExplorer, null);
			}
			else if (this.ActiveExplorer is ECMCommander.UI.TaskListControl)
			{
				(this.ActiveExplorer as TaskListControl).RefreshView();
			}
			else if (this.ActiveExplorer is ECMCommander.Controls.CheckoutListControl)
			{
				(this.ActiveExplorer as ECMCommander.Controls.CheckoutListControl).Refresh();
			}
		}

		/// <summary>
		/// ScreenshotHelper gets the first chance at every key. Ctrl+P opens the profile manager
		/// and consumes the key. Ctrl+R opens a script picker and then still falls through to the
		/// base handler.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if (ScreenshotHelper.HandleCmdKey(this, keyData))
				return true;

			if (keyData == (Keys.Control | Keys.P))
			{
				using(FormProfileManager frm = new FormProfileManager())
				{
					// The profiles are saved after the dialog closes, whatever its result, and
					// before the key is reported as handled.
					frm.ShowDialog();
					// Save Profiles to disk, when closing ...
					Program.ProfileManager.Save();
					return true;
				}
			}
			else if(keyData == (Keys.Control | Keys.R))
			{
                // The Ctrl+R picker shows one "Name" column, sorted ascending, over the script
                // list.
                using (Belveza.Forms.SearchListDialog frm = new Belveza.Forms.SearchListDialog())
                {
					frm.Text = "Scripts";
					frm.TextGroupControl = "Scripts";

					DevExpress.XtraGrid.Columns.GridColumn column = frm.View.Columns.Add();
					column.FieldName = "Name";
					column.Caption = "Name";
					column.VisibleIndex = 0;
					column.SortOrder = DevExpress.Data.ColumnSortOrder.Ascending;

					// The list is read from AppEngine.IXWrapperInterface.ScriptManager, while the
					// chosen script is run through Program.ELOIXWrapper.ScriptManager.
					frm.DataSource = ECMCommander.Interfaces.AppEngine.IXWrapperInterface.ScriptManager.Scripts;
                    if (frm.ShowDialog() == DialogResult.OK)
					{
						// FocusedRow is cast directly to ELOScript. A null row means nothing is
						// selected, and then no script runs.
						ELOScript elem = (ELOScript)frm.FocusedRow;
						if (elem != null )
						{
                            // The script runs against the window handle currently selected in
                            // ELOComServerStack, with a new ELOComServer instance.
                            Program.ELOIXWrapper.ScriptManager.RunScript(elem, ELOComServerStack.SelectedWindowHandle, new ELOComServer());
						}
					}
				}
			}
			// Every key not consumed above, including Ctrl+R after its dialog, reaches the base
			// handler.
			return base.ProcessCmdKey (ref msg, keyData);
		}


        /// <summary>
        /// Opens the sub-postbox dialog with the postbox control's path as the local path and a
        /// fixed central path. The active explorer is refreshed only when the dialog returns OK.
        /// </summary>
        private void rbtnShowSubPostbox_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            using (SubPostboxDialog dlg = new SubPostboxDialog())
            {
                dlg.LocalPostboxPath = this.postboxControl1.Path;
                dlg.CentralPostboxPath = @"c:\temp";
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    rbtnRefresh_ItemClick(rbtnRefresh, null);
                }
            }
        }

        /// <summary>
        /// If the clicked item's Tag holds an int, that value becomes the search mask ID and the
        /// item caption becomes the mask name. Otherwise the mask node keeps its defaults. FormMask
        /// runs in search mode, and on OK its find options are handed to the search results
        /// control.
        /// </summary>
        private void rbtnDoSearch_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            using(FormMask frmMask = new FormMask())
            {
                ELORepositoryNode repMask = new ELORepositoryNode();
                if (e.Item.Tag is int)
                {
                    repMask.MaskID = (int)e.Item.Tag;
                    repMask.MaskName = e.Item.Caption;
                }
                frmMask.SearchMode = true;
                frmMask.DataSource = repMask;

                if (frmMask.ShowDialog() == DialogResult.OK)
                {
                    ELOFindOptions opts = frmMask.GetFindOptions();
                    this.searchResultsControl1.SetFindInfo(opts);
                }
            }
        }

		/// <summary>
		/// Hidden from the designer and from serialization. Each read creates a new RibbonWrapper
		/// around the same ribbon.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public RibbonWrapper RibbonWrapper
		{
			get
			{
				return new RibbonWrapper(this.ribbon);
			}
		}

		/// <summary>
		/// Export and import are delegated unchanged to export() and import().
		/// </summary>
		private void rbtnExport_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			export();
		}

		private void rbtnImport_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			import();
		}

		/// <summary>
		/// The workflow buttons always act on taskListControl1, whichever explorer is active.
		/// </summary>
		private void rbtnTasksHandoff_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
            taskListControl1.WorkflowHandoff();
		}

		private void rbtnWorkflowDelegate_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e) 
		{
			taskListControl1.WorkflowDelegate();
		}

		private void rbtnTasksPostpone_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
            this.taskListControl1.WorkflowPostpone();
		}

		private void rbtnWorkflowShow_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e) 
		{
			this.taskListControl1.WorkflowShow();
		}

		private void rbtnWorkflowOverview_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e) 
		{
			this.taskListControl1.WorkflowOverview(false);
		}

		#region IActivator Member

		/// <summary>
		/// Returns the preview control currently stored in m_activePreviewControl.
		/// </summary>
		public ECMCommander.UI.Preview.IPreviewControl ActiveViewerControl { get { return m_activePreviewControl; } }
		public event System.EventHandler ActiveViewerControlChanged;

		#endregion

        private void rbtnDiscardChanges_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            checkoutListControl1.DiscardChanges();
        }

        /// <summary>
        /// A null Url becomes an empty string, which does not match. Only a page that finishes at
        /// "about:blank" removes the current task from the task list.
        /// </summary>
        private void webBrowser1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            string docUrl = this.webBrowser1.Url?.ToString() ?? string.Empty;
            if (docUrl.CompareTo("about:blank") == 0)
            {
                this.taskListControl1.RemoveCurrentTask();
            }
        }

        /// <summary>
        /// Saves and restores panel widths separately for each combination of visible panels.
        /// m_layoutDone is cleared while this runs, so the LayoutUpdate events raised by setting
        /// widths here are ignored until it is set again at the end.
        /// </summary>
        private void layoutControl1_LayoutUpdate(object sender, EventArgs e)
        {
            if (m_layoutDone)
            {
                m_layoutDone = false;
                // The layout code holds one character per item, in this array order: "0" when the
                // item's visibility is Never, and "1" otherwise. For example, a hidden nav bar
                // with the other four panels shown gives "01111" and the file
                // %TEMP%\layout.01111.txt.
                LayoutControlItem[] items = { this.itemNavBar, this.itemList, this.itemBrowser, this.itemViewer, this.itemRightNavBar };
                string layoutCode = String.Empty;
                for (int i = 0; i < items.Length; i++)
                {
                    layoutCode += (items[i].Visibility == DevExpress.XtraLayout.Utils.LayoutVisibility.Never)?"0":"1";
                }

                string tempPath = Path.GetTempPath();
                string layoutFile = Path.Combine(tempPath , String.Format("layout.{0}.txt" , layoutCode));

                string file = String.Format(layoutFile, layoutCode);
                // A changed code (or the first call) means the set of visible panels changed, so
                // stored widths are loaded. The same code as last time means a resize within the
                // same arrangement, so the current widths are written instead.
                if (m_layoutCode == null || m_layoutCode.CompareTo(layoutCode) != 0)
                {
                    m_layoutCode = layoutCode;
                    if (File.Exists(file))
                    {
                        // The file holds widths separated by '|' in item order, for example
                        // "200|400|300|500|150". Only items whose visibility is Always receive a
                        // width, and values that fail to convert are skipped by the empty catch.
                        string[] valuestrings = File.ReadAllText(file).Split('|');
                        for (int i = 0; i < valuestrings.Length; i++)
                        {
                            if (items[i].Visibility == DevExpress.XtraLayout.Utils.LayoutVisibility.Always)
                            {
                                try
                                {
                                    items[i].Width = Convert.ToInt32(valuestrings[i]);
                                }
                                catch (Exception){}
                            }
                        }
                    }
                }
                else
                {
                    // All five widths are written, including those of hidden items, so positions
                    // in the file always line up with the items array.
                    List<string> values = new List<string>();
                    for (int i = 0; i < items.Length; i++)
                    {
                        values.Add(items[i].Width.ToString());
                    }
                    File.WriteAllText(file, String.Join("|", values.ToArray()));
                }
                m_layoutDone = true;
            }
        }

        /// <summary>
        /// Copies the check state into the wrapper's global IncludeDeleted setting.
        /// </summary>
        private void rbtnShowDeletedEntries_CheckedChanged(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            ECMCommander.Interfaces.AppEngine.IXWrapperInterface.IncludeDeleted = rbtnShowDeletedEntries.Checked;
        }

        /// <summary>
        /// Acts only on a repository explorer with a selected node whose Type is at least 0xfe.
        /// Other node types get the "not a document" message. Fulltext that is empty or null gets
        /// an info warning instead of a file.
        /// </summary>
        private void rbtnShowFulltext_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (this.ActiveExplorer is ECMCommander.Interfaces.IRepositoryExplorer)
            {
                ECMCommander.Interfaces.IRepositoryExplorer repExp = (ECMCommander.Interfaces.IRepositoryExplorer)this.ActiveExplorer;
                if (repExp.SelectedNode != null && repExp.SelectedNode.Type >= 0xfe)
                {
                    string resString = ECMCommander.Interfaces.AppEngine.IXWrapperInterface.GetFulltextContent(repExp.SelectedNode.GUID, null);
					if (!String.IsNullOrEmpty(resString))
					{
						// GetTempFileName creates an empty .tmp file. That file is deleted, and
						// its base name with a ".txt" extension is used instead, so that
						// Process.Start opens the text through the shell association for .txt
						// files.
						string temp = Path.GetTempFileName();
						if (File.Exists(temp)) File.Delete(temp);
						temp = Path.Combine(Path.GetDirectoryName(temp), Path.GetFileNameWithoutExtension(temp) + ".txt");
						File.WriteAllText(temp, resString);
						Process.Start(temp);
					}
					else
					{
						DevExpress.XtraEditors.XtraMessageBox.Show("Kein Volltext hinterlegt","INFO",MessageBoxButtons.OK,MessageBoxIcon.Warning);
					}
				}
				else
				{
					DevExpress.XtraEditors.XtraMessageBox.Show("Gewähltes Objekt ist kein Dokument!","PROBLEM",MessageBoxButtons.OK,MessageBoxIcon.Warning);
				}
			}
		}

		/// <summary>
		/// Adding and removing the fulltext flag both go through setFulltextFlag, with true or
		/// false.
		/// </summary>
		private void rbtnAddFulltext_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			this.setFulltextFlag(true);
		}

        private void rbtnRemoveFulltext_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
			this.setFulltextFlag(false);
        }

        /// <summary>
        /// Polls the states of running jobs, and only when the wrapper exposes the index server
        /// through IELOHasIxInterface. The label's first caption is kept in its Tag and serves as
        /// the format template for later captions. For example, if the template contains {0}, three
        /// running jobs put 3 in its place.
        /// </summary>
        private void tmrJobRefresh_Tick(object sender, EventArgs e)
        {
            if (ECMCommander.Interfaces.AppEngine.IXWrapperInterface is IELOHasIxInterface)
            {
                EloixClient.IndexServer.IXConnIXServicePortIF_2 ci = (ECMCommander.Interfaces.AppEngine.IXWrapperInterface as IELOHasIxInterface).IndexServer;
                if (lblJobDisplay.Tag == null)
                {
                    lblJobDisplay.Tag = lblJobDisplay.Caption;
                }
                int realCount = 0;
                foreach (ELOJobStateHolder s in ELOJobManager.JobList)
                {
                    // Only jobs still marked as running are queried again. Cleanup jobs read
                    // cleanupState, and other jobs are queried by their jobGuid. A job is counted
                    // only if it is still running after this update.
                    if (s.State.jobRunning)
                    {
                        if (s.IsCleanup)
                        {
                            s.State = ci.cleanupState();
                        }
                        else
                        {
                            s.State = ci.queryJobState(s.State.jobGuid, true, true, true);
                        }
                    }
                    if (s.State.jobRunning)
                    {
                        realCount++;
                    }
                }
                // When the count is zero, including when JobList is empty, the timer stops, the
                // label is hidden and a completion alert is shown.
                if (realCount == 0)
                {
                    this.tmrJobRefresh.Enabled = false;
                    lblJobDisplay.Visibility = BarItemVisibility.Never;
                    DevExpress.XtraBars.Alerter.AlertInfo ai = new DevExpress.XtraBars.Alerter.AlertInfo("Jobs erfolgreich beendet", "Alle gestarteten Jobs wurden beendet");
                    alertControl1.Show(this, ai);
                }
                else
                {
                    lblJobDisplay.Visibility = BarItemVisibility.Always;
                    lblJobDisplay.Caption = String.Format(lblJobDisplay.Tag as string, realCount);
                }
            }
        }

        /// <summary>
        /// Opens FormCountEntries, without blocking, for the selected node's ID and short name.
        /// Nothing happens without a repository explorer or a selection. A wrapper without
        /// IELOHasIxInterface gets an "unsupported" message.
        /// </summary>
        private void rbtnCountEntries_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (this.ActiveExplorer is ECMCommander.Interfaces.IRepositoryExplorer)
            {
                ECMCommander.Interfaces.IRepositoryExplorer repExp = (ECMCommander.Interfaces.IRepositoryExplorer)this.ActiveExplorer;
                if (repExp.SelectedNode != null)
                {
                    IELOHasIxInterface ixObj = ECMCommander.Interfaces.AppEngine.IXWrapperInterface as IELOHasIxInterface;
                    if (ixObj != null)
                    {
                        FormCountEntries frmCount = new FormCountEntries(ixObj, repExp.SelectedNode.ID, repExp.SelectedNode.ShortName);
                        frmCount.Show();
                    }
                    else
                    {
                        DevExpress.XtraEditors.XtraMessageBox.Show("Einträge zählen wird von diesem ELO-Client nicht unterstützt");
                    }
                }
            }
        }

        private void rbtnMoveDocuments_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (this.ActiveExplorer is ECMCommander.Interfaces.IRepositoryExplorer)
            {
                ECMCommander.Interfaces.IRepositoryExplorer repExp = (ECMCommander.Interfaces.IRepositoryExplorer)this.ActiveExplorer;
                if (repExp.SelectedNode != null)
                {
                    IELOHasIxInterface ixObj = ECMCommander.Interfaces.AppEngine.IXWrapperInterface as IELOHasIxInterface;
                    if (ixObj != null)
                    {
                        // Uses the same form as entry counting, through the constructor overload
                        // that takes the extra argument 2.
                        FormCountEntries frmCount = new FormCountEntries(ixObj, repExp.SelectedNode.ID, repExp.SelectedNode.ShortName, 2);
                        frmCount.Show();
                    }
                    else
                    {
                        DevExpress.XtraEditors.XtraMessageBox.Show("Dokumente verschieben wird von diesem ELO-Client nicht unterstützt");
                    }
                }
            }
        }

        private void rbtnCheckPermissions_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (this.ActiveExplorer is ECMCommander.Interfaces.IRepositoryExplorer)
            {
                ECMCommander.Interfaces.IRepositoryExplorer repExp = (ECMCommander.Interfaces.IRepositoryExplorer)this.ActiveExplorer;
                if (repExp.SelectedNode != null)
                {
                    IELOHasIxInterface ixObj = ECMCommander.Interfaces.AppEngine.IXWrapperInterface as IELOHasIxInterface;
                    if (ixObj != null)
                    {
                        // Opens the permission check the same way, without blocking, for the
                        // selected node's ID and short name.
                        FormCheckPermissions frmCheck = new FormCheckPermissions(ixObj, repExp.SelectedNode.ID, repExp.SelectedNode.ShortName);
                        frmCheck.Show();
                    }
                    else
                    {
                        DevExpress.XtraEditors.XtraMessageBox.Show("Berechtigungen prüfen wird von diesem ELO-Client nicht unterstützt");
                    }
                }
            }
        }

        /// <summary>
        /// Opens the flows report without blocking and keeps no reference to the form.
        /// </summary>
        private void rbtnFlowsReport_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            FormFlowsReport frm = new FormFlowsReport();
            frm.Show();
        }

        private void rbtnShowExternalLinks_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            this.showExternalLinksOverview();
        }

        /// <summary>
        /// Shows a top-most dialog, without blocking, that hosts a LinkControl bound to the
        /// selected node's GUID. This form is set as the control's explorer site.
        /// </summary>
        private void rbtnLinks_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (this.ActiveExplorer is ECMCommander.Interfaces.IRepositoryExplorer)
            {
                ECMCommander.Interfaces.IRepositoryExplorer repExp = (ECMCommander.Interfaces.IRepositoryExplorer)this.ActiveExplorer;
                if (repExp.SelectedNode != null)
                {
                    ModalDialog dlg = new ModalDialog();
                    dlg.Text = "Links";
                    dlg.TextGroupControl = "Links";
                    ECMCommander.UI.LinkControl control = new ECMCommander.UI.LinkControl();
                    control.ObjectID = repExp.SelectedNode.GUID;
                    control.ExplorerSite = this;
                    dlg.MainControl = control;
                    dlg.TopMost = true;
                    dlg.Show();
                }
            }
        }

        private void rbtnCreateExternalLinks_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (this.ActiveExplorer is ECMCommander.Interfaces.IRepositoryExplorer)
            {
                ECMCommander.Interfaces.IRepositoryExplorer repExp = (ECMCommander.Interfaces.IRepositoryExplorer)this.ActiveExplorer;
                if (repExp.SelectedNode != null)
                {
                    // Opens the public-download dialog for the selected node's GUID with default
                    // options. The dialog is disposed whatever its result, and no further action
                    // follows.
                    using (ModalDialog dlg = PublicDownloadControl.CreateModalDialog(repExp.SelectedNode.GUID, new Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects.ELOPublicDownloadOptions()))
                    {
                        if (dlg.ShowDialog() == DialogResult.OK)
                        {
                            // Erfolgreich, keine Meldung mehr nötig
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Permanent deletion is offered only when the wrapper implements IELOHasIxInterface.
        /// </summary>
        private void rbtnDeletePermanently_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (ECMCommander.Interfaces.AppEngine.IXWrapperInterface is IELOHasIxInterface)
            {
                using(Belveza.Forms.ModalDialog dlg = DeletePermanentlyControl.CreateModalDialog())
                {
                    dlg.ShowDialog();
                }
            }
            else
            {
                DevExpress.XtraEditors.XtraMessageBox.Show("Permanentes Löschen mit diesem Client nicht möglich");
            }
        }

		/// <summary>
		/// Tries doNgxPostboxAutoStorage first. Only when it returns false does doAutoStorage(null)
		/// run.
		/// </summary>
		private async void rbtnFilingAuto_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			if (await doNgxPostboxAutoStorage())
				return;
			doAutoStorage(null);
		}

        /// <summary>
        /// Works through the COM server. It stops if SelectView(0) returns -1 or the entry id read
        /// with GetEntryId(-1) is not positive. Otherwise it calls GotoId with that id and then
        /// SelectView(1).
        /// </summary>
        private void rbtnGotoItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            ELOComServer c = new ELOComServer();
            int wnd = c.SelectView(0);
			if (wnd == -1)
				return;
            // Jetzt muss ich in das aktive Objekt selektieren
            int selId = c.GetEntryId(-1);
			if (selId <= 0)
				return;
			c.GotoId(selId);
			c.SelectView(1);
        }

		private void miAttachmentSave_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			attachmentAction(e.Item);
		}

		/// <summary>
		/// Shared by the open and save menu items. It does nothing unless a repository explorer has
		/// a selected node, and any other BarItem also does nothing.
		/// </summary>
		private void attachmentAction(BarItem bi)
		{
			ELORepositoryNode node = ((this.ActiveExplorer is IRepositoryExplorer) && ((this.ActiveExplorer as IRepositoryExplorer).SelectedNode != null)) ? (this.ActiveExplorer as IRepositoryExplorer).SelectedNode : null;
			if (node == null) return;
			Sord s = node;
			if (bi.Equals(miAttachmentOpen) || bi.Equals(miAttachmentSave))
			{
				// When the node was loaded without attachment version data, it is read again with
				// ReadAttVersion before the extension and URL are used.
				if (s.attVersion == null)
				{
					node = ECMCommander.Interfaces.AppEngine.IXWrapperInterface.ReadNode(s.guid, ReadNodeFlags.ReadAttVersion);
					s = node;
				}
				bool ownTemp = false;
				string ext = s.attVersion.ext;
				// Makes sure the extension has a leading dot: "pdf" becomes ".pdf", ".pdf" stays
				// as it is, and a null or empty extension becomes "".
				if (!String.IsNullOrEmpty(ext) && !ext.StartsWith(".")) ext = "." + ext; else if (String.IsNullOrEmpty(ext)) ext = "";
				// The default file name is the attachment version id as eight uppercase hex
				// digits. For example, id 255 with extension "pdf" gives "000000FF.pdf".
				string localFile = s.attVersion.id.ToString("X8") + ext;
				// Save asks for a target path and returns before downloading if the dialog is
				// cancelled. Open downloads into the temp folder and marks the file to be
				// launched.
				if (bi.Equals(miAttachmentSave))
				{
					// Dialog
					using (SaveFileDialog dlgSave = new SaveFileDialog())
					{
						dlgSave.FileName = localFile;
						if (dlgSave.ShowDialog() == DialogResult.OK)
						{
							localFile = dlgSave.FileName;
						}
						else 
						{
							return;
						}
					}
				}
				else
				{
					localFile = Path.Combine(Path.GetTempPath(), localFile);
					ownTemp = true;
				}

				// Download
				using (FileStream fs = File.Create(localFile))
				{
					// File.Create replaces any existing file. The using block closes the stream
					// before Process.Start, so the launched program sees the complete file.
					ECMCommander.Interfaces.AppEngine.IXWrapperInterface.DownloadFile(s.attVersion.url, fs, new ELOTransferStatus());
				}
				if (ownTemp)
				{
					Process.Start(localFile);
				}
			}
		}

		private void miAttachmentOpen_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			attachmentAction(e.Item);
		}


		/// <summary>
		/// Uploads a chosen file as a new version of the selected node's GUID. Nothing is stored if
		/// there is no selection or the dialog is cancelled.
		/// </summary>
		private void rbtnLoadNewVersion_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			ELORepositoryNode node = ((this.ActiveExplorer is IRepositoryExplorer) && ((this.ActiveExplorer as IRepositoryExplorer).SelectedNode != null)) ? (this.ActiveExplorer as IRepositoryExplorer).SelectedNode : null;
			if (node == null) return;

			using(OpenFileDialog dlgOpen = new OpenFileDialog())
			{
				if (dlgOpen.ShowDialog() == DialogResult.OK)
				{
					ECMCommander.Interfaces.AppEngine.IXWrapperInterface.StoreDocumentVersion(node.GUID, dlgOpen.FileName, null);
				}
			}
		}

		/// <summary>
		/// The node stays null unless a repository explorer is active. showDocumentVersionsDialog
		/// handles that case.
		/// </summary>
		private void miAttachmentVersionHistory_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			ELORepositoryNode node = null;
			if (this.ActiveExplorer is IRepositoryExplorer)
			{
				node = ((IRepositoryExplorer)this.ActiveExplorer).SelectedNode;
			}

			showDocumentVersionsDialog(node);
		}

		private void showDocumentVersionsDialog(ELORepositoryNode repNode)
		{
			// Null nodes and nodes with Type below 0xfe are rejected with an information message,
			// using the same threshold as the fulltext view.
			if (repNode == null || repNode.Type < 0xfe)
			{
				DevExpress.XtraEditors.XtraMessageBox.Show("Kein Dokument ausgewählt.", "INFO", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			using (DocumentVersionsDialog frm = new DocumentVersionsDialog(repNode))
			{
				frm.ShowDialog(this);
			}
		}
		 

		/// <summary>
		/// Maps each office navigation item to its nav bar group. An unmatched item leaves the
		/// active group unchanged.
		/// </summary>
		private void officeNavigationBar1_ItemClick(object sender, DevExpress.XtraBars.Navigation.NavigationBarItemEventArgs e)
		{
			if (e.Item.Equals(this.nbiArchive))
				this.nbMain.ActiveGroup = this.grpArchive;
			else if (e.Item.Equals(this.nbiCheckout))
				this.nbMain.ActiveGroup = this.grpCheckout;
			else if (e.Item.Equals(this.nbiTasks))
				this.nbMain.ActiveGroup = this.grpTasks;
			else if (e.Item.Equals(this.nbiSearch))
				this.nbMain.ActiveGroup = this.grpSearch;
			else if (e.Item.Equals(this.nbiClipboard))
				this.nbMain.ActiveGroup = this.grpClipboard;
			else if (e.Item.Equals(this.nbiPostbox))
				this.nbMain.ActiveGroup = this.grpPostbox;
			else if (e.Item.Equals(this.nbiTiles))
				this.nbMain.ActiveGroup = this.grpTiles;
		}

		/// <summary>
		/// The Excel and HTML exports are delegated to searchResultsControl1.
		/// </summary>
		private void rbtnExportSearchExcel_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
            searchResultsControl1.ExportToExcel();
		}

		private void rbtnExportSearchHtml_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			searchResultsControl1.ExportToHtml();
		}

		private void rbtnFeed_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			// Passes the toggle button's pressed state to adjustNavBarRight.
			adjustNavBarRight(rbtnFeed.Down);
		}

        private void miNILogFile_Click(object sender, EventArgs e)
        {
			// Collects the appenders of log4net's default repository. If there are several
			// RollingFileAppenders, the last one in the list sets fileName.
			List<log4net.Appender.IAppender> appenders = new List<log4net.Appender.IAppender>();
			string fileName = string.Empty;
			appenders.AddRange(log4net.LogManager.GetRepository().GetAppenders());
			foreach (log4net.Appender.IAppender appender in appenders)
			{
				if (appender is log4net.Appender.RollingFileAppender)
				{
					log4net.Appender.RollingFileAppender fap = (log4net.Appender.RollingFileAppender)appender;
					fileName = fap.File;
				}
			}

			if (!String.IsNullOrEmpty(fileName))
			{
				try
				{
					using (Process process = new Process())
					{
						process.StartInfo.FileName = fileName;
						process.StartInfo.UseShellExecute = true;
						// A false result from Start is turned into an exception, so it reaches the
						// same error message as a failed shell launch.
						if (!process.Start()) throw new Exception("Fehler beim ShellExecute-Befehl");
					}
				}
				catch (Exception ex)
				{
					DevExpress.XtraEditors.XtraMessageBox.Show(String.Format("Fehler beim Öffnen der Logg-Datei '{0}':\r\n\r\n{1}", fileName, ex.Message), "FEHLER", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
			else
			{
				// With no rolling file appender configured, fileName stays empty and this message
				// is shown instead of a launch.
				DevExpress.XtraEditors.XtraMessageBox.Show("Kein Logging aktiviert. Kontaktieren Sie den Administrator", "PROBLEM", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
        }

        private void miNIExit_Click(object sender, EventArgs e)
        {
			// Closes the main form through Close, so the normal form-closing events run.
			this.Close();
        }

        private void miMenuAbout_Click(object sender, EventArgs e)
        {
			this.About();
        }
    }
}
