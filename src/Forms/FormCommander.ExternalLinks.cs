/*
 * Shows a dialog, built entirely in code, that lists the public download links returned by the
 * owning FormCommander, and lets the user refresh the list, jump to a link's archive object or
 * delete the selected links. Each link is wrapped in an ExternalLinkRow and bound to a grid
 * through a BindingList. Every action goes back to the owner: getPublicDownloads to fill the list,
 * deletePublicDownloads to remove links and GotoId to navigate. The rest of the file forwards the
 * COM-facing IMainForm members to the form's own members and defines a flags enum of form
 * features.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Printing;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Xsl;

using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraNavBar;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.Skins;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.LookAndFeel;
using DevExpress.Data;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraGrid;
using System.Security.Cryptography;

using log4net;

using ECMCommander.UI.Preview;
using ECMCommander.UI;
using ECMCommander.Configuration;
using Belveza.Runtime.Scripting;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;

using Belveza.Sharepoint;
using Belveza.Security;

using Newtonsoft.Json;
using ECMCommander.Interfaces;
using static ECMCommander.Interfaces.AppEngine;
using Grapevine;
using System.Security.Principal;
using Belveza.ECM.PaperlessNGX;

namespace ECMCommander.Forms
{
    /// <summary>
    /// Main Form for Commander
    /// </summary>
    public partial class FormCommander : DevExpress.XtraBars.Ribbon.RibbonForm, IActivator, IViewerSite, IExplorerSite, ECMCommander.ComServer.IMainForm
    {

        /// <summary>
        /// One shared logger for the whole class, named after the declaring type found through
        /// reflection.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Read-only grid row over one download. Each property returns an empty string or 0 when
        /// Download is null, so binding a row with no download does not throw.
        /// </summary>
        private sealed class ExternalLinkRow
        {
            public ExternalLinkRow(ELOPublicDownload download, string shortName)
            {
                Download = download;
                ShortName = shortName;
            }

            public ELOPublicDownload Download { get; private set; }

            /// <summary>
            /// Prefers GUID and falls back to Id when GUID is empty. This value is the key used to
            /// restore the selection after a reload.
            /// </summary>
            public string DownloadId { get { return Download != null ? (!string.IsNullOrEmpty(Download.GUID) ? Download.GUID : Download.Id) : string.Empty; } }

            public string FileName { get { return Download != null ? Download.FileName : string.Empty; } }

            public string Url { get { return Download != null ? Download.Url : string.Empty; } }

            public string Expiration { get { return Download != null ? Download.Expiration : string.Empty; } }

            /// <summary>
            /// Only positive ids are shown, so an ObjId of 0 appears as an empty cell rather than
            /// "0"; DocId below follows the same rule.
            /// </summary>
            public string ObjId { get { return Download != null && Download.ObjId > 0 ? Download.ObjId.ToString() : string.Empty; } }

            public string DocId { get { return Download != null && Download.DocId > 0 ? Download.DocId.ToString() : string.Empty; } }

            public int UserId { get { return Download != null ? Download.UserId : 0; } }

            public string ShortName { get; private set; }
        }

        private sealed class ExternalLinksOverviewForm : DevExpress.XtraEditors.XtraForm
        {
            private readonly FormCommander m_owner;
            private readonly DevExpress.XtraGrid.GridControl m_grid;
            private readonly DevExpress.XtraGrid.Views.Grid.GridView m_view;
            private readonly DevExpress.XtraEditors.SimpleButton m_btnGoto;
            private readonly DevExpress.XtraEditors.SimpleButton m_btnDelete;
            private readonly DevExpress.XtraEditors.SimpleButton m_btnRefresh;
            /// <summary>
            /// The grid's data source. LoadDownloads refills this same list in place, so the
            /// binding set in the constructor stays valid.
            /// </summary>
            private readonly BindingList<ExternalLinkRow> m_rows = new BindingList<ExternalLinkRow>();

            public ExternalLinksOverviewForm(FormCommander owner)
            {
                m_owner = owner;

                Text = "Externe Links";
                StartPosition = FormStartPosition.CenterParent;
                Width = 1100;
                Height = 520;

                var root = new DevExpress.XtraEditors.PanelControl { Dock = DockStyle.Fill, BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder };
                Controls.Add(root);

                var buttonPanel = new DevExpress.XtraEditors.PanelControl { Dock = DockStyle.Bottom, Height = 46, BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder };
                root.Controls.Add(buttonPanel);

                m_btnRefresh = new DevExpress.XtraEditors.SimpleButton();
                m_btnRefresh.Text = "Aktualisieren";
                m_btnRefresh.Width = 110;
                // Buttons are 110 wide and spaced 120 apart (lefts 12, 132, 252), which leaves a
                // 10-pixel gap between them.
                m_btnRefresh.Left = 12;
                m_btnRefresh.Top = 10;
                m_btnRefresh.Click += (sender, e) => LoadDownloads();
                buttonPanel.Controls.Add(m_btnRefresh);

                m_btnGoto = new DevExpress.XtraEditors.SimpleButton();
                m_btnGoto.Text = "Gehe zu";
                m_btnGoto.Width = 110;
                m_btnGoto.Left = 132;
                m_btnGoto.Top = 10;
                m_btnGoto.Click += (sender, e) => gotoSelectedDownload();
                buttonPanel.Controls.Add(m_btnGoto);

                m_btnDelete = new DevExpress.XtraEditors.SimpleButton();
                m_btnDelete.Text = "Löschen";
                m_btnDelete.Width = 110;
                m_btnDelete.Left = 252;
                m_btnDelete.Top = 10;
                m_btnDelete.Click += (sender, e) => deleteSelectedDownloads();
                buttonPanel.Controls.Add(m_btnDelete);

                m_grid = new DevExpress.XtraGrid.GridControl { Dock = DockStyle.Fill };
                m_grid.DataSource = m_rows;
                root.Controls.Add(m_grid);

                m_view = new DevExpress.XtraGrid.Views.Grid.GridView();
                m_view.GridControl = m_grid;
                // The grid is read-only with multi-select on. Focus and selection changes both
                // call updateButtonState, so the button states follow every change.
                m_view.OptionsBehavior.Editable = false;
                m_view.OptionsSelection.MultiSelect = true;
                m_view.OptionsView.ShowAutoFilterRow = true;
                m_view.OptionsView.ShowGroupPanel = false;
                m_view.DoubleClick += (sender, e) => gotoSelectedDownload();
                m_view.FocusedRowChanged += (sender, e) => updateButtonState();
                m_view.SelectionChanged += (sender, e) => updateButtonState();
                m_grid.MainView = m_view;
                m_grid.ViewCollection.Add(m_view);

                // The field names must match the ExternalLinkRow property names exactly, because
                // the columns bind to the rows by name.
                m_view.Columns.AddVisible("FileName", "Datei");
                m_view.Columns.AddVisible("Url", "URL");
                m_view.Columns.AddVisible("ShortName", "Objekt");
                m_view.Columns.AddVisible("Expiration", "Ablauf");
                m_view.Columns.AddVisible("ObjId", "Objekt-ID");
                m_view.Columns.AddVisible("DocId", "Dok-ID");
                m_view.Columns.AddVisible("UserId", "Benutzer");
                m_view.Columns.AddVisible("DownloadId", "Link-ID");

                var colUrl = m_view.Columns["Url"];
                if (colUrl != null) colUrl.Width = 360;

                // The list is still empty here, so both Goto and Delete start disabled.
                updateButtonState();
            }

            public void LoadDownloads()
            {
                // The selected keys are read before the list is cleared, because the row objects
                // are rebuilt and only the DownloadId strings survive the reload.
                var selectedKeys = getSelectedKeys();
                var downloads = m_owner.getPublicDownloads();
                // List-change events are off while the list is filled, and ResetBindings then
                // sends one refresh instead of one per added row.
                m_rows.RaiseListChangedEvents = false;
                m_rows.Clear();
                // Rows are sorted by file name and then by URL, so links to the same file stay
                // together.
                foreach (var download in downloads.OrderBy(i => i.FileName).ThenBy(i => i.Url))
                {
                    // Each row triggers one short-description lookup through resolveShortName.
                    m_rows.Add(new ExternalLinkRow(download, resolveShortName(download)));
                }
                m_rows.RaiseListChangedEvents = true;
                m_rows.ResetBindings();
                restoreSelection(selectedKeys);
                updateButtonState();
                m_view.BestFitColumns();
            }

            /// <summary>
            /// Returns an empty name when the download has no positive ObjId or DocId, or when the
            /// lookup throws. A single failed lookup therefore leaves a blank cell and does not
            /// stop the list from loading.
            /// </summary>
            private string resolveShortName(ELOPublicDownload download)
            {
                string objId = getObjectId(download);
                if (string.IsNullOrEmpty(objId)) return string.Empty;
                try
                {
                    return IXWrapperInterface.GetShortDescription(objId, true, false);
                }
                catch (Exception)
                {
                    return string.Empty;
                }
            }

            /// <summary>
            /// Acts only on the focused row, even when several rows are selected. A warning is
            /// shown when neither id is positive; otherwise the owner navigates to the id and is
            /// brought to the front.
            /// </summary>
            private void gotoSelectedDownload()
            {
                var row = getFocusedRow();
                if (row == null) return;
                string objId = getObjectId(row.Download);
                if (string.IsNullOrEmpty(objId))
                {
                    XtraMessageBox.Show("Zum ausgewählten Link konnte kein Archivobjekt ermittelt werden.", "PROBLEM", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                m_owner.GotoId(objId);
                m_owner.Show();
                m_owner.BringToFront();
            }

            private void deleteSelectedDownloads()
            {
                // The rows are copied into an array before the confirmation, so the later deletion
                // uses exactly the rows the user confirmed.
                var rows = getSelectedRows().ToArray();
                if (rows.Length == 0) return;
                if (XtraMessageBox.Show("Ausgewählte externe Links wirklich löschen?", "FRAGE", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return;

                try
                {
                    // All confirmed downloads are passed in one call. If that call throws, the
                    // reload is skipped and the grid keeps its old rows; only the error message is
                    // shown.
                    m_owner.deletePublicDownloads(rows.Select(i => i.Download));
                    LoadDownloads();
                }
                catch (Exception ex)
                {
                    XtraMessageBox.Show("Fehler beim Löschen der externen Links: " + ex.Message, "PROBLEM", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }

            /// <summary>
            /// Yields rows lazily from the selected row handles and skips handles that do not map
            /// to an ExternalLinkRow. The focused row is used as a fallback only when no handle is
            /// selected at all.
            /// </summary>
            private IEnumerable<ExternalLinkRow> getSelectedRows()
            {
                var rowHandles = m_view.GetSelectedRows();
                foreach (var rowHandle in rowHandles)
                {
                    var row = m_view.GetRow(rowHandle) as ExternalLinkRow;
                    if (row != null) yield return row;
                }

                if (rowHandles.Length == 0)
                {
                    var focused = getFocusedRow();
                    if (focused != null) yield return focused;
                }
            }

            private ExternalLinkRow getFocusedRow()
            {
                return m_view.GetFocusedRow() as ExternalLinkRow;
            }

            /// <summary>
            /// Goto needs a focused row. Delete needs at least one row from getSelectedRows, which
            /// means the focused-row fallback can enable it when nothing is selected.
            /// </summary>
            private void updateButtonState()
            {
                bool hasFocusedRow = getFocusedRow() != null;
                bool hasSelection = getSelectedRows().Any();
                m_btnGoto.Enabled = hasFocusedRow;
                m_btnDelete.Enabled = hasSelection;
            }

            private string[] getSelectedKeys()
            {
                // Rows with neither a GUID nor an Id give empty keys. These are dropped, so such
                // rows cannot be reselected after a reload.
                return getSelectedRows().Select(i => i.DownloadId).Where(i => !string.IsNullOrEmpty(i)).ToArray();
            }

            private void restoreSelection(IEnumerable<string> selectedKeys)
            {
                // A null input is treated as empty, and keys are compared case-insensitively. With
                // no keys, the method returns without touching the selection.
                var wanted = new HashSet<string>(selectedKeys ?? Enumerable.Empty<string>(), StringComparer.OrdinalIgnoreCase);
                if (wanted.Count == 0) return;
                // Walks the row handles from 0 to RowCount-1 and selects every row whose
                // DownloadId is among the saved keys.
                for (int i = 0; i < m_view.RowCount; i++)
                {
                    var row = m_view.GetRow(i) as ExternalLinkRow;
                    if (row != null && wanted.Contains(row.DownloadId))
                    {
                        m_view.SelectRow(i);
                        // Focus is set only when no row is focused yet, so it lands on the first
                        // matching row and is not moved by later matches.
                        if (m_view.FocusedRowHandle < 0) m_view.FocusedRowHandle = i;
                    }
                }
            }

            /// <summary>
            /// ObjId takes priority over DocId. For example, ObjId 0 with DocId 42 gives "42", and
            /// both 0 gives null. Both navigation and the short-name lookup use this rule.
            /// </summary>
            private static string getObjectId(ELOPublicDownload download)
            {
                if (download == null) return null;
                if (download.ObjId > 0) return download.ObjId.ToString();
                if (download.DocId > 0) return download.DocId.ToString();
                return null;
            }
        }

        /// <summary>
        /// Pairs a caption with a command string.
        /// </summary>
        private class ShellApplicationInfo
        {
            public string Caption { get; set; }

            public string Command { get; set; }
        }

        /// <summary>
        ///  Close the main form
        /// </summary>
        void ECMCommander.ComServer.IMainForm.Close()
        {
            // The explicit interface member forwards to the form's own Close, so a COM caller
            // closes the window in the same way the UI does.
            this.Close();
        }
        /// <summary>
        ///  Window State
        /// </summary>
        FormWindowState ECMCommander.ComServer.IMainForm.WindowState
        {
            // Both accessors pass straight through to the form's WindowState, so the interface
            // holds no state of its own.
            get { return this.WindowState; }
            set { this.WindowState = value; }
        }
        /// <summary>
        ///  Ribbon Visibility
        /// </summary>
        DevExpress.XtraBars.Ribbon.RibbonVisibility ECMCommander.ComServer.IMainForm.RibbonVisibility
        {
            // Forwards to the ribbon form's RibbonVisibility in both directions.
            get { return this.RibbonVisibility; }
            set { this.RibbonVisibility = value; }
        }


        /// <summary>
        ///  Features of CommanderForm
        /// </summary>
        [Flags]
        public enum CommanderFeatures
        {
            /// <summary>
            /// The values are bit flags and can be combined; for example, NavBar | Viewer gives 3.
            /// Default (0) means no feature is set.
            /// </summary>
            Default = 0,
            NavBar = 1,
            Viewer = 2,
        }
    }
}
