/*
 * Shows the versions of one repository node in a read-only grid and lets the user open, inspect or
 * delete the focused version. The constructor builds all controls in code and leaves the first
 * load to the Load event. loadVersions fetches versions from Program.ELOIXWrapper, turns each one
 * into a DocumentVersionRow with a user name taken from AppEngine.UserTable, and rebinds the grid;
 * updateButtonState then enables the buttons for the focused row. Deletion has no fixed API:
 * findDeleteVersionMethod uses reflection to find a wrapper method under several candidate names
 * whose parameters buildDeleteArguments can fill, and deleteVersion invokes that method with
 * values from the row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using ECMCommander.Interfaces;
using ECMCommander.UI;
using Belveza.Forms;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;

namespace ECMCommander.Forms
{
    internal sealed class DocumentVersionsDialog : XtraForm
    {
        /// <summary>
        /// Flattened, bindable copy of one version. The grid columns bind to Version, Comment,
        /// Date, User and PhysicalPath by name, so renaming those properties silently breaks the
        /// columns; the other properties feed the info box and the delete arguments.
        /// </summary>
        private sealed class DocumentVersionRow
        {
            public ELORepositoryNode RepositoryNode { get; set; }
            /// <summary>
            /// Passed unchanged when the delete method takes an ELODocVersion parameter.
            /// </summary>
            public ELODocVersion InnerVersion { get; set; }
            public string Version { get; set; }
            public string Comment { get; set; }
            /// <summary>
            /// The update date, or the creation date when the update date is DateTime.MinValue.
            /// </summary>
            public DateTime Date { get; set; }
            public string User { get; set; }
            public string PhysicalPath { get; set; }
            public int DocumentID { get; set; }
            public string GUID { get; set; }
            /// <summary>
            /// Rows with this flag are never deletable, see canDeleteVersion.
            /// </summary>
            public bool IsWorkVersion { get; set; }
        }

        private readonly ELORepositoryNode m_repNode;
        private readonly DevExpress.XtraGrid.GridControl m_grid;
        private readonly DevExpress.XtraGrid.Views.Grid.GridView m_view;
        private readonly DevExpress.XtraEditors.LabelControl m_infoLabel;
        private readonly DevExpress.XtraEditors.SimpleButton m_openButton;
        private readonly DevExpress.XtraEditors.SimpleButton m_deleteButton;
        private readonly DevExpress.XtraEditors.SimpleButton m_infoButton;
        private readonly DevExpress.XtraEditors.SimpleButton m_refreshButton;
        private readonly DevExpress.XtraEditors.SimpleButton m_closeButton;
        private readonly ToolTip m_toolTip;

        public DocumentVersionsDialog(ELORepositoryNode repNode)
        {
            // Null is rejected up front because loading, the info label and argument building all
            // read this node.
            m_repNode = repNode ?? throw new ArgumentNullException(nameof(repNode));

            Text = "Dokumentversionen";
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(980, 560);
            MinimizeBox = false;
            MaximizeBox = false;

            m_toolTip = new ToolTip();

            m_infoLabel = new LabelControl
            {
                Dock = DockStyle.Top,
                Padding = new Padding(12, 12, 12, 8),
                AutoSizeMode = LabelAutoSizeMode.None
            };
            this.Controls.Add(m_infoLabel);

            m_grid = new DevExpress.XtraGrid.GridControl
            {
                Dock = DockStyle.Fill
            };

            m_view = new DevExpress.XtraGrid.Views.Grid.GridView();
            m_view.OptionsBehavior.Editable = false;
            m_view.OptionsCustomization.AllowFilter = false;
            m_view.OptionsSelection.EnableAppearanceFocusedCell = false;
            m_view.OptionsView.ShowGroupPanel = false;
            // Each focus change recomputes the button states, and a double-click opens the row
            // like the Open button.
            m_view.FocusedRowChanged += (sender, e) => updateButtonState();
            m_view.DoubleClick += (sender, e) => openSelectedVersion();

            addColumn("Version", "Version", 120);
            addColumn("Kommentar", "Comment", 260);
            addColumn("Datum", "Date", 150, DevExpress.Utils.FormatType.DateTime, "dd.MM.yyyy HH:mm:ss");
            addColumn("Benutzer", "User", 140);
            addColumn("Pfad", "PhysicalPath", 260);

            m_grid.MainView = m_view;
            m_grid.ViewCollection.Add(m_view);
            this.Controls.Add(m_grid);
            // Docking runs in reverse z-order, so bringing the Fill grid to the front makes it
            // dock last and take only the space left between the top label and the bottom panel.
            m_grid.BringToFront();

            var buttonPanel = new Panel
            {
                Dock = DockStyle.Bottom,
                Height = 52,
                Padding = new Padding(12, 8, 12, 8)
            };
            this.Controls.Add(buttonPanel);

            // The number is stored in Tag and fixes the left-to-right order used by layoutButtons,
            // whatever order the buttons are added to the panel in.
            m_openButton = createButton("Öffnen", 0, openSelectedVersion);
            m_deleteButton = createButton("Löschen", 1, deleteSelectedVersion);
            m_infoButton = createButton("Erweiterte Info", 2, showExtendedInfo);
            m_refreshButton = createButton("Aktualisieren", 3, loadVersions);
            m_closeButton = createButton("Schließen", 4, (sender, e) => this.Close());
            // With DialogResult OK, a modal caller gets OK when the dialog is closed this way.
            m_closeButton.DialogResult = DialogResult.OK;

            buttonPanel.Controls.Add(m_openButton);
            buttonPanel.Controls.Add(m_deleteButton);
            buttonPanel.Controls.Add(m_infoButton);
            buttonPanel.Controls.Add(m_refreshButton);
            buttonPanel.Controls.Add(m_closeButton);

            layoutButtons(buttonPanel);

            // The server is queried when the form loads, not at construction, and the buttons are
            // placed again on every resize.
            Load += (sender, e) => loadVersions();
            Resize += (sender, e) => layoutButtons(buttonPanel);
        }

        private void addColumn(string caption, string fieldName, int width, DevExpress.Utils.FormatType formatType = DevExpress.Utils.FormatType.None, string formatString = null)
        {
            GridColumn column = new GridColumn();
            column.Caption = caption;
            column.FieldName = fieldName;
            column.Visible = true;
            // Using the current column count as VisibleIndex keeps the columns in call order.
            column.VisibleIndex = m_view.Columns.Count;
            column.Width = width;
            // The display format is set only when a type is given; only the Datum column uses it.
            if (formatType != DevExpress.Utils.FormatType.None)
            {
                column.DisplayFormat.FormatType = formatType;
                column.DisplayFormat.FormatString = formatString;
            }
            m_view.Columns.Add(column);
        }

        private SimpleButton createButton(string text, int order, EventHandler clickHandler)
        {
            SimpleButton button = new SimpleButton();
            button.Text = text;
            // Tag holds the order as a boxed int, which layoutButtons reads back with
            // Convert.ToInt32.
            button.Tag = order;
            button.Size = new Size(120, 28);
            button.Click += clickHandler;
            return button;
        }

        private void layoutButtons(Control parent)
        {
            int left = 12;
            // Places controls by Tag, starting at x=12 with 8 pixels between them; five 120-pixel
            // buttons land at 12, 140, 268, 396 and 524. A null Tag converts to 0 and sorts first.
            foreach (Control control in parent.Controls.Cast<Control>().OrderBy(i => Convert.ToInt32(i.Tag)))
            {
                control.Left = left;
                control.Top = 10;
                left += control.Width + 8;
            }
        }

        /// <summary>
        /// EventHandler overload so that the refresh button can share the loader.
        /// </summary>
        private void loadVersions(object sender, EventArgs e)
        {
            loadVersions();
        }

        /// <summary>
        /// Rebuilds every row on each call, so the same method serves the first load, the refresh
        /// button and the reload after a delete.
        /// </summary>
        private void loadVersions()
        {
            List<DocumentVersionRow> rows = new List<DocumentVersionRow>();
            Dictionary<int, string> userLookup = buildUserLookup();

            // A null result becomes an empty array, which gives an empty grid and a count of 0.
            // Rows are ordered newest update first.
            ELODocVersion[] versions = Program.ELOIXWrapper.GetDocumentVersions(m_repNode.ID.ToString()) ?? new ELODocVersion[0];
            foreach (ELODocVersion version in versions.OrderByDescending(i => i.UpdateDate))
            {
                DateTime date = version.UpdateDate != DateTime.MinValue ? version.UpdateDate : version.CreateDate;
                // The name comes from the lookup; otherwise a positive ID shows as "User <id>" and
                // any other ID as empty. For example, a missing UserID 17 gives "User 17" and
                // UserID 0 gives "".
                string userName = userLookup.ContainsKey(version.UserID)
                    ? userLookup[version.UserID]
                    : version.UserID > 0 ? "User " + version.UserID.ToString() : string.Empty;

                rows.Add(new DocumentVersionRow
                {
                    RepositoryNode = m_repNode,
                    InnerVersion = version,
                    Version = version.Version,
                    Comment = version.Comment,
                    Date = date,
                    User = userName,
                    PhysicalPath = version.PhysicalPath,
                    DocumentID = version.DocumentID,
                    GUID = version.GUID,
                    IsWorkVersion = version.IsWorkVersion
                });
            }

            // Each load binds a fresh BindingList, and the button state is recomputed afterwards
            // for whichever row is focused after the rebind.
            m_grid.DataSource = new BindingList<DocumentVersionRow>(rows);
            m_view.BestFitColumns();
            m_infoLabel.Text = string.Format("Dokument: {0} ({1} Versionen)", m_repNode.ShortName, rows.Count);
            updateButtonState();
        }

        /// <summary>
        /// Maps user IDs to names; null entries are skipped and the first name wins for a duplicate
        /// ID. Any exception while reading the table is swallowed and whatever was collected so far
        /// is returned, so unresolved users fall back to "User &lt;id&gt;".
        /// </summary>
        private static Dictionary<int, string> buildUserLookup()
        {
            Dictionary<int, string> lookup = new Dictionary<int, string>();
            try
            {
                foreach (ELOUserInfo user in AppEngine.UserTable)
                {
                    if (user == null) continue;
                    if (!lookup.ContainsKey(user.ID))
                    {
                        lookup[user.ID] = user.UserName;
                    }
                }
            }
            catch (Exception)
            {
            }
            return lookup;
        }

        private DocumentVersionRow getSelectedRow()
        {
            // Null when no row is focused or the focused object is not a DocumentVersionRow.
            return m_view.GetFocusedRow() as DocumentVersionRow;
        }

        private void updateButtonState()
        {
            DocumentVersionRow row = getSelectedRow();
            bool hasSelection = row != null;
            m_openButton.Enabled = hasSelection;
            m_infoButton.Enabled = hasSelection;

            string reason = null;
            // Delete needs a focused row and a passing canDeleteVersion. Its reason becomes the
            // tooltip, with a generic text when it gives none; this runs the reflection lookup on
            // every focus change.
            bool canDelete = hasSelection && canDeleteVersion(row, out reason);
            m_deleteButton.Enabled = canDelete;
            m_toolTip.SetToolTip(m_deleteButton, canDelete ? "Ausgewählte Version löschen" : (reason ?? "Version kann nicht gelöscht werden"));
        }

        private void openSelectedVersion(object sender, EventArgs e)
        {
            openSelectedVersion();
        }

        private void openSelectedVersion()
        {
            DocumentVersionRow row = getSelectedRow();
            if (row == null)
            {
                return;
            }

            // targetFile is passed by ref, so the download may replace the generated cache path,
            // and the existence check uses the value after the call.
            string targetFile = Program.GenerateCacheFileName();
            try
            {
                using (DownloadProgressControl progressControl = new DownloadProgressControl())
                {
                    // The version is fetched by its own DocumentID, not by the node ID.
                    progressControl.VisualizedDownloadDocument("!" + row.DocumentID.ToString(), ref targetFile);
                }

                // If no file exists after the download, nothing opens and no message is shown;
                // otherwise the shell opens the file with its associated application.
                if (File.Exists(targetFile))
                {
                    Process.Start(new ProcessStartInfo
                    {
                        FileName = targetFile,
                        UseShellExecute = true,
                        Verb = "open"
                    });
                }
            }
            catch (Exception ex)
            {
                // Download or shell errors show a warning and leave the dialog open.
                XtraMessageBox.Show("Fehler beim Öffnen der Version: " + ex.Message, "FEHLER", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void deleteSelectedVersion(object sender, EventArgs e)
        {
            DocumentVersionRow row = getSelectedRow();
            if (row == null)
            {
                return;
            }

            if (!DialogTools.ShowQuestionBox("Soll die ausgewählte Dokumentversion wirklich gelöscht werden?", null, false))
            {
                return;
            }

            try
            {
                // The grid reloads only after a successful delete; on failure the old rows stay
                // and the error appears as a warning.
                deleteVersion(row);
                loadVersions();
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show("Fehler beim Löschen der Version: " + ex.Message, "FEHLER", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void showExtendedInfo(object sender, EventArgs e)
        {
            DocumentVersionRow row = getSelectedRow();
            if (row == null)
            {
                return;
            }

            // Adds DocumentID and GUID, which the grid does not show, to the visible fields.
            string message = string.Format("Version: {0}\r\nKommentar: {1}\r\nDatum: {2:dd.MM.yyyy HH:mm:ss}\r\nBenutzer: {3}\r\nPfad: {4}\r\n\r\nDocument ID: {5}\r\nGUID: {6}",
                row.Version,
                row.Comment,
                row.Date,
                row.User,
                row.PhysicalPath,
                row.DocumentID,
                row.GUID);

            XtraMessageBox.Show(message, "Dokumentversion", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Checks run in order (selection, work version, then whether a delete method exists), and
        /// the first one that fails sets errorMessage for the delete button tooltip.
        /// </summary>
        private static bool canDeleteVersion(DocumentVersionRow row, out string errorMessage)
        {
            errorMessage = null;

            if (row == null)
            {
                errorMessage = "Keine Version ausgewählt.";
                return false;
            }

            if (row.IsWorkVersion)
            {
                errorMessage = "Die Arbeitsversion kann nicht gelöscht werden.";
                return false;
            }

            MethodInfo method = findDeleteVersionMethod();
            if (method == null)
            {
                errorMessage = "DeleteVersion ist auf diesem Wrapper nicht verfügbar.";
                return false;
            }

            return true;
        }

        private static void deleteVersion(DocumentVersionRow row)
        {
            // The method is looked up again at call time rather than cached; its return value is
            // ignored.
            MethodInfo method = findDeleteVersionMethod();
            if (method == null)
            {
                throw new NotSupportedException("DeleteVersion ist auf diesem Wrapper nicht verfügbar.");
            }

            object target = Program.ELOIXWrapper;
            ParameterInfo[] parameters = method.GetParameters();
            object[] arguments = buildDeleteArguments(parameters, row);
            method.Invoke(target, arguments);
        }

        /// <summary>
        /// Tries each candidate name in order against the wrapper's public instance methods,
        /// ignoring case, and returns the first overload whose parameters buildDeleteArguments
        /// accepts. Returns null when the wrapper is null or nothing fits.
        /// </summary>
        private static MethodInfo findDeleteVersionMethod()
        {
            object instance = Program.ELOIXWrapper;
            if (instance == null) return null;
            string[] candidateNames = new[]
            {
                "DeleteVersion",
                "DeleteDocumentVersion",
                "DeleteDocVersion",
                "RemoveDocumentVersion",
                "RemoveDocVersion"
            };

            foreach (var methodName in candidateNames)
            {
                var matches = instance.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                    .Where(i => string.Equals(i.Name, methodName, StringComparison.OrdinalIgnoreCase))
                    .ToArray();

                foreach (var match in matches)
                {
                    try
                    {
                        // Dry run with a dummy row: only the parameter types decide the outcome,
                        // because an unsupported type throws NotSupportedException. Any other
                        // exception is not caught here.
                        buildDeleteArguments(match.GetParameters(), new DocumentVersionRow
                        {
                            RepositoryNode = new ELORepositoryNode { ID = 1, GUID = "x" },
                            InnerVersion = new ELODocVersion(),
                            DocumentID = 1,
                            GUID = "x"
                        });
                        return match;
                    }
                    catch (NotSupportedException)
                    {
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Fills each parameter by type and by its lower-cased name. An ELODocVersion gets the
        /// inner version, a bool gets false, int and string parameters get IDs or GUIDs chosen by
        /// name substrings, and any other type aborts with NotSupportedException.
        /// </summary>
        private static object[] buildDeleteArguments(ParameterInfo[] parameters, DocumentVersionRow row)
        {
            object[] arguments = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                var parameter = parameters[i];
                Type type = parameter.ParameterType;
                string name = parameter.Name != null ? parameter.Name.ToLowerInvariant() : string.Empty;

                if (type == typeof(ELODocVersion))
                {
                    arguments[i] = row.InnerVersion;
                    continue;
                }

                // The substrings are tested in the order doc, obj, version, so a parameter named
                // objDocId gets DocumentID; every branch except obj yields DocumentID.
                if (type == typeof(int) || type == typeof(Int32))
                {
                    if (name.Contains("doc"))
                    {
                        arguments[i] = row.DocumentID;
                    }
                    else if (name.Contains("obj"))
                    {
                        // The node ID, or 0 when the row has no node.
                        arguments[i] = row.RepositoryNode != null ? row.RepositoryNode.ID : 0;
                    }
                    else if (name.Contains("version"))
                    {
                        arguments[i] = row.DocumentID;
                    }
                    else
                    {
                        arguments[i] = row.DocumentID;
                    }
                    continue;
                }

                if (type == typeof(string))
                {
                    if (name.Contains("guid"))
                    {
                        // The row GUID if it is not empty, otherwise the node GUID, otherwise an
                        // empty string.
                        arguments[i] = !string.IsNullOrEmpty(row.GUID) ? row.GUID : (row.RepositoryNode != null ? row.RepositoryNode.GUID : string.Empty);
                    }
                    else if (name.Contains("obj"))
                    {
                        // The node GUID if it is not empty, otherwise the node ID as text; for
                        // example, node 42 without a GUID gives "42".
                        arguments[i] = row.RepositoryNode != null && !string.IsNullOrEmpty(row.RepositoryNode.GUID)
                            ? row.RepositoryNode.GUID
                            : (row.RepositoryNode != null ? row.RepositoryNode.ID.ToString() : string.Empty);
                    }
                    else if (name.Contains("doc"))
                    {
                        arguments[i] = row.DocumentID.ToString();
                    }
                    else
                    {
                        arguments[i] = row.DocumentID.ToString();
                    }
                    continue;
                }

                if (type == typeof(bool))
                {
                    arguments[i] = false;
                    continue;
                }

                throw new NotSupportedException("Nicht unterstützte DeleteVersion-Signatur");
            }

            return arguments;
        }
    }
}
