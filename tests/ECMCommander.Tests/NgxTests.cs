/*
 * Drives the application's NGX (PaperlessClient) screens end to end: the archive tree of the main
 * window, the folder view grid with its filters, paging, column lists, export, drag and drop and
 * context menu, the keywording window opened from the folder view or a postbox, AI assist,
 * connection errors and the object editor. Most tests seed a PaperlessClient at a fresh URL, build
 * a window, then act on private controls reached through Field and on protected event methods
 * through Raise. Modal dialogs are answered by AnswerDialogs while the triggering action runs.
 * Static Program state that a test sets is cleared again in its finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Belveza.ECM.PaperlessNGX;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using ECMCommander.Configuration;
using ECMCommander.Controls;
using ECMCommander.Forms;
using ECMCommander.Interfaces;
using Xunit;
using static ECMCommander.Tests.TestEnvironment;

namespace ECMCommander.Tests
{
    public class NgxTests
    {
        /// <summary>
        /// Runs action; each modal window that opens meanwhile is handed to answer (which may fill
        /// and close it), else closed. Gives the texts of the windows in order.
        /// </summary>
        internal static List<string> AnswerDialogs(Action action, Func<Form, bool> answer = null)
        {
            // Texts in the order their windows were first noticed, which the tests compare against
            // expected dialog sequences.
            var seen = new List<string>();
            // Each form is recorded and answered once: a form can still be open on the next 50 ms
            // tick, and Add returns false for it then.
            var handled = new HashSet<Form>();
            // This is the Windows Forms timer, so Tick runs on the UI thread and only while
            // messages are pumped, for example inside the modal loop of a ShowDialog that action
            // starts.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // A snapshot, because closing a form changes Application.OpenForms while it is
                // being enumerated.
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                {
                    // Non-modal or hidden forms are skipped, so the host windows the tests show
                    // are never touched.
                    if (!f.Modal || !f.Visible || !handled.Add(f)) continue;
                    // A form with a private msgbox_text field counts as a message box: that text
                    // is recorded instead of its caption, and by default it is closed with OK,
                    // while other forms are closed with Cancel.
                    FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                    seen.Add(text != null ? (string)text.GetValue(f) : f.Text);
                    // An answer returning true has dealt with the form itself; false, or no answer
                    // at all, falls back to the default result, whose assignment closes the modal
                    // form.
                    if (answer == null || !answer(f))
                        f.DialogResult = text != null ? DialogResult.OK : DialogResult.Cancel;
                }
            };
            // Started before action so that dialogs opened synchronously inside it are caught.
            timer.Start();
            // The finally stops and disposes the timer even if action throws, so it cannot answer
            // dialogs of later code.
            try { action(); }
            finally { timer.Stop(); timer.Dispose(); }
            return seen;
        }

        /// <summary>Raises a control's protected event method (OnDragDrop, OnMouseUp ...) as Windows Forms does.</summary>
        internal static void Raise(Control control, string method, EventArgs e)
        {
            // Looked up on Control with NonPublic to reach protected OnXxx methods; Invoke
            // dispatches virtually, so an override in the actual control runs. An unknown method
            // name leaves GetMethod returning null and the call throws.
            typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { e });
        }

        internal static DragEventArgs FileDrop(params string[] files)
        {
            // Drop data in the FileDrop format carrying the paths, at point 0,0 with no key state,
            // allowing and choosing Copy.
            return new DragEventArgs(new DataObject(DataFormats.FileDrop, files), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy);
        }

        /// <summary>
        /// The main window after a multiple login with an Index Server profile and the given
        /// profiles (Program as LoginMulti leaves it); the profiles are also the stored ones.
        /// </summary>
        internal static FormCommander OpenMainWindowWith(params ConnectionProfile[] profiles)
        {
            // The Index Server profile comes first, at a fresh repository URL; it is the
            // connection the main window starts on.
            var elo = new ConnectionProfile { ProfileName = "Archiv", IndexServerURL = NewRepositoryUrl(), UserName = "Administrator", PasswordDecrypted = "geheim" };
            var all = new[] { elo }.Concat(profiles).ToList();
            // The manager's file sits under the test root, so stored profiles do not reach the
            // real configuration.
            Program.ProfileManager = new ConnectionProfileManager { FileName = Path.Combine(Root, "config", "profiles.json") };
            Program.ProfileManager.Profiles.AddRange(all);
            // The registry knows every profile, so the NGX profiles appear next to the Index
            // Server one, but only elo is connected on the next line.
            Program.ConnectionRegistry = new OpenConnectionRegistry(all, false);
            Program.ELOIXWrapper = Program.ConnectionRegistry.Connect(elo, false, null);
            Program.ConnectionProfile = elo;
            FormCommander form = OpenMainWindow();
            // Switches to the archive page, where the tests then find each NGX profile as a tree
            // node named by its ProfileName.
            ClickNavigation(form, "nbiArchive");
            return form;
        }

        /// <summary>
        /// Clears the static profile state that OpenMainWindowWith and some tests set, so the next
        /// test starts without a current profile or registry.
        /// </summary>
        internal static void ResetProfiles()
        {
            Program.ConnectionRegistry = null;
            Program.ConnectionProfile = null;
            Program.ProfileManager = null;
        }

        /// <summary>The node of the archive tree with this path of texts, each level expanded.</summary>
        internal static TreeNode TreeNodeAt(FormCommander form, params string[] path)
        {
            // Single throws unless the archive tree control holds exactly one TreeView.
            TreeNodeCollection nodes = Field<UI.ArchiveTreeNew>(form, "arcTree").Controls.OfType<TreeView>().Single().Nodes;
            TreeNode node = null;
            foreach (string text in path)
            {
                // Single throws if a level has no node, or several, with the text, so a wrong path
                // fails here instead of returning another node.
                node = nodes.Cast<TreeNode>().Single(n => n.Text == text);
                node.Expand();
                nodes = node.Nodes;
            }
            return node;
        }

        /// <summary>
        /// The default URL carries 8 random hex characters, so each call addresses a different
        /// server; "Belege" is the node text and list name prefix the tests expect.
        /// </summary>
        private static ConnectionProfile NewNgxProfile(string url = null)
        {
            return new ConnectionProfile { ProfileName = "Belege", Type = "NGX", IndexServerURL = url ?? "http://ngx-" + Guid.NewGuid().ToString("N").Substring(0, 8) + ":8000", Token = "t" };
        }

        /// <summary>
        /// Creates the folder when missing; WriteAllText replaces an existing file with the same
        /// name.
        /// </summary>
        private static string NewFile(string folder, string name, string text)
        {
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, name);
            File.WriteAllText(file, text);
            return file;
        }

        /// <summary>
        /// An NGX server with 30 documents "Dok 1" ... "Dok 30" (field Betrag "i,00"), created on the
        /// 5th of month 1 + i % 12: every tenth a "Vertrag" of last year tagged "Wichtig", the others
        /// a "Rechnung" of this year. Newest first, the list starts "Dok 23", "Dok 11".
        /// </summary>
        private static ConnectionProfile NewNgxServerWithDocuments(out PaperlessClient server)
        {
            // The profile's URL and token are also used to open the client, so the tests can
            // inspect through server what the UI stored.
            ConnectionProfile profile = NewNgxProfile();
            server = new PaperlessClient(profile.IndexServerURL, profile.Token);
            // A fresh seed folder per call keeps the uploaded files of different tests apart.
            string dir = Path.Combine(Root, "seed" + Guid.NewGuid().ToString("N"));
            int year = DateTime.Now.Year;
            // Worked out: i = 10, 20, 30 are contracts dated last year in November, September and
            // July (1 + i % 12 gives 11, 9, 7); the other 27 are invoices of this year. i = 23 and
            // i = 11 both fall on 5 December, the newest dates.
            for (int i = 1; i <= 30; i++)
            {
                bool contract = i % 10 == 0;
                // Each file's text is "Dokument i", which the full-text search tests match; Wait
                // blocks until the upload is done, so the list is complete before any window reads
                // it.
                server.StoreDocument(NewFile(dir, "d" + i + ".txt", "Dokument " + i), new DateTime(contract ? year - 1 : year, 1 + i % 12, 5), "Dok " + i,
                    contract ? "Vertrag" : "Rechnung", contract ? new[] { "Wichtig" } : null, new Dictionary<string, object> { { "Betrag", i + ",00" } }).Wait();
            }
            return profile;
        }

        /// <summary>
        /// The control is added and the host shown before the grid is read; callers then assert on
        /// rows with no further wait.
        /// </summary>
        private static NGXFolderViewControl OpenFolderView(Form host, ConnectionProfile profile, out GridView view)
        {
            var folder = new NGXFolderViewControl(profile);
            host.Controls.Add(folder);
            host.Show();
            view = (GridView)Field<GridControl>(folder, "m_grid").MainView;
            return folder;
        }

        private static void Select(ComboBoxEdit combo, string text)
        {
            // IndexOf gives -1 when the text is not among the items, which leaves the combo
            // without a selection.
            combo.SelectedIndex = combo.Properties.Items.Cast<object>().Select(Convert.ToString).ToList().IndexOf(text);
        }

        private static string[] Titles(GridView view)
        {
            // Titles of the rows in display order, rows 0 to RowCount - 1.
            return Enumerable.Range(0, view.RowCount).Select(i => (string)view.GetRowCellValue(i, "Title")).ToArray();
        }

        /// <summary>Clicks the folder view's columns button, lets pick check the fields and confirms with OK.</summary>
        private static void PickColumns(NGXFolderViewControl folder, Action<CheckedListBoxControl> pick)
        {
            // PerformClick is passed as the action; the answer returns true so AnswerDialogs does
            // not also cancel the picker it has just confirmed.
            AnswerDialogs(Field<SimpleButton>(folder, "m_btnColumns").PerformClick, f =>
            {
                pick(f.Controls.OfType<CheckedListBoxControl>().Single());
                f.Controls.OfType<SimpleButton>().Single(b => b.Text == "OK").PerformClick();
                return true;
            });
        }

        /// <summary>Right-clicks the row of the folder view and clicks the context menu item held in field.</summary>
        private static void ContextMenu(NGXFolderViewControl folder, int row, string field)
        {
            GridControl grid = Field<GridControl>(folder, "m_grid");
            // The click point is 30 pixels into the row and halfway down it, so the grid's hit
            // test finds that row and selects it for the menu.
            System.Drawing.Rectangle r = grid.GetRowDisplayRectangle(row, false);
            Raise(grid, "OnMouseUp", new MouseEventArgs(MouseButtons.Right, 1, r.X + 30, r.Y + r.Height / 2, 0));
            // The item is clicked directly; its menu is then closed so no open strip is left
            // behind for the next step.
            Field<ToolStripMenuItem>(folder, field).PerformClick();
            Field<ContextMenuStrip>(folder, "m_contextMenu").Close();
        }

        /// <summary>The postbox of the folder in host, its first entry opened with "Verschlagworten (NGX)".</summary>
        private static FormNGXKeywording OpenNgxKeywording(Form host, string postbox)
        {
            // The control is shown before Path is set, and the first line is selected before the
            // context menu is used, because the menu item acts on the selected entry.
            var pb = new PostboxControl { Dock = DockStyle.Fill };
            host.Controls.Add(pb);
            host.Show();
            pb.Path = postbox;
            pb.SelectLine(0, false);
            var list = pb.Controls.OfType<ListView>().Single();
            list.ContextMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == "Verschlagworten (NGX) ...").PerformClick();
            // The keywording window is reached through GetInstance, so every test that opens it
            // closes it in a finally block.
            FormNGXKeywording form = FormNGXKeywording.GetInstance();
            Assert.True(form.Visible);
            return form;
        }

        [Fact]
        public void ArchiveTreeShowsNgxTypesAndTagsAndOpensTheirDocuments()
        {
            PaperlessClient server;
            // Seeded with 3 contracts tagged "Wichtig" and 27 invoices, which gives the counts
            // asserted below.
            ConnectionProfile profile = NewNgxServerWithDocuments(out server);
            try
            {
                using (FormCommander form = OpenMainWindowWith(profile))
                {
                    // The NGX profile node splits into document types and tags.
                    Assert.Equal(new[] { "Dokumenttypen", "Tags" }, TreeNodeAt(form, "Belege").Nodes.Cast<TreeNode>().Select(n => n.Text));
                    Assert.Equal(new[] { "Rechnung", "Vertrag" }, TreeNodeAt(form, "Belege", "Dokumenttypen").Nodes.Cast<TreeNode>().Select(n => n.Text));

                    TreeView tree = TreeNodeAt(form, "Belege").TreeView;
                    tree.SelectedNode = TreeNodeAt(form, "Belege", "Dokumenttypen", "Vertrag");
                    var view = (GridView)Field<GridControl>(Field<NGXFolderViewControl>(form, "m_ngxFolderView"), "m_grid").MainView;
                    // Selecting the "Vertrag" type lists exactly the documents with i = 10, 20,
                    // 30.
                    Assert.Equal(new[] { "Dok 10", "Dok 20", "Dok 30" }, Titles(view));
                    tree.SelectedNode = TreeNodeAt(form, "Belege", "Tags", "Wichtig");
                    view = (GridView)Field<GridControl>(Field<NGXFolderViewControl>(form, "m_ngxFolderView"), "m_grid").MainView;
                    Assert.Equal(3, view.RowCount);

                    // A document of a type is shown in the preview.
                    tree.SelectedNode = TreeNodeAt(form, "Belege", "Dokumenttypen", "Vertrag", "Dok 20");
                    // The status caption showing "Dok 20" is what proves the selected document was
                    // opened.
                    PumpUntil(() => Field<DevExpress.XtraBars.BarStaticItem>(form, "lblVersionInfo").Caption == "Dok 20");
                }
            }
            finally
            {
                ResetProfiles();
            }
        }

        [Fact]
        public void ListColumnsArePickedChosenInTheRibbonAndEdited()
        {
            PaperlessClient server;
            // The column picker's items are addressed by position: item 2 adds the Tags column and
            // item 5 the Betrag field, as the asserts below show.
            ConnectionProfile profile = NewNgxServerWithDocuments(out server);
            try
            {
                using (FormCommander form = OpenMainWindowWith(profile))
                {
                    TreeNodeAt(form, "Belege").TreeView.SelectedNode = TreeNodeAt(form, "Belege", "Dokumenttypen", "Vertrag");
                    NGXFolderViewControl folder = Field<NGXFolderViewControl>(form, "m_ngxFolderView");
                    var view = (GridView)Field<GridControl>(folder, "m_grid").MainView;
                    PickColumns(folder, list =>
                    {
                        list.SetItemChecked(2, false);
                        list.SetItemChecked(5, true);
                    });
                    // Unchecking item 2 and checking item 5 leaves the default columns without
                    // Tags and adds Betrag at the end; the first row, Dok 10, holds "10,00".
                    Assert.Equal(new[] { "Title", "DocumentType", "Created", "Betrag" }, view.Columns.Select(c => c.FieldName));
                    Assert.Equal("10,00", view.GetRowCellValue(0, "Betrag"));

                    // The saved list is offered in the ribbon; chosen there, its columns are edited.
                    var combo = Field<DevExpress.XtraBars.BarEditItem>(form, "barEditItem3");
                    // Picking columns stored a list named after profile and type, joined by an en
                    // dash, and the ribbon combo offers it.
                    Assert.Equal(new object[] { "Belege – Vertrag" }, ((DevExpress.XtraEditors.Repository.RepositoryItemComboBox)combo.Edit).Items.Cast<object>());
                    combo.EditValue = "Belege – Vertrag";
                    Assert.Equal("Belege – Vertrag", folder.ActiveListDefinition.Name);
                    // In the column editor, row 3 is Betrag: it becomes Decimal and moves one
                    // place up, ahead of Created.
                    AnswerDialogs(() => ClickItem(form, "barButtonItem3"), f =>
                    {
                        var editor = (GridView)f.Controls.OfType<GridControl>().Single().MainView;
                        editor.FocusedRowHandle = 3;
                        editor.SetRowCellValue(3, "ColumnType", "Decimal");
                        var buttons = f.Controls.OfType<PanelControl>().SelectMany(p => p.Controls.OfType<SimpleButton>()).ToList();
                        buttons.Single(b => b.Text == "▲").PerformClick();
                        buttons.Single(b => b.Text == "OK").PerformClick();
                        return true;
                    });
                    Assert.Equal(new[] { "Title", "DocumentType", "Betrag", "Created" }, view.Columns.Select(c => c.FieldName));
                    // After the type change the cell holds the decimal 10.00 instead of the text
                    // "10,00".
                    Assert.Equal(10.00m, view.GetRowCellValue(0, "Betrag"));
                    // Loading the settings anew shows the column type was written to storage, not
                    // just kept in memory.
                    NgxListDefinition saved = CommanderUiSettings.Load().NgxListDefinitions.Single(d => d.Name == "Belege – Vertrag");
                    Assert.Equal("Decimal", saved.GetColumnType("Betrag"));

                    // Columns picked while a saved list of another folder is shown go into that list.
                    TreeNodeAt(form, "Belege").TreeView.SelectedNode = TreeNodeAt(form, "Belege", "Tags", "Wichtig");
                    folder = Field<NGXFolderViewControl>(form, "m_ngxFolderView");
                    view = (GridView)Field<GridControl>(folder, "m_grid").MainView;
                    // The saved list is chosen again while the Tags folder is shown, so the next
                    // pick changes that list, not a new one.
                    combo.EditValue = "Belege – Vertrag";
                    PickColumns(folder, list => list.SetItemChecked(2, true));
                    // The first contract tagged "Wichtig" shows the tag in the newly added column.
                    Assert.Equal("Wichtig", view.GetRowCellValue(0, "Tags"));
                    Assert.Contains("Tags", CommanderUiSettings.Load().NgxListDefinitions.Single(d => d.Name == "Belege – Vertrag").ColumnFieldNames);
                }
            }
            finally
            {
                ResetProfiles();
            }
        }

        [Fact]
        public void FolderViewFiltersAndPages()
        {
            PaperlessClient server;
            ConnectionProfile profile = NewNgxServerWithDocuments(out server);
            using (Form host = new Form { Width = 1000, Height = 600 })
            {
                NGXFolderViewControl folder = OpenFolderView(host, profile, out GridView view);
                Label page = Field<Label>(folder, "m_lblPage");
                // A page holds 25 documents: of 30, the first page shows 25 and the second the
                // remaining 5.
                Assert.Equal("25 von 30 Dokumenten", page.Text);
                Field<SimpleButton>(folder, "m_btnNext").PerformClick();
                Assert.Equal("5 von 30 Dokumenten", page.Text);
                Field<SimpleButton>(folder, "m_btnPrev").PerformClick();
                Assert.Equal(25, view.RowCount);

                Select(Field<ComboBoxEdit>(folder, "m_cmbDocType"), "Vertrag");
                Assert.Equal(new[] { "Dok 10", "Dok 20", "Dok 30" }, Titles(view));
                // Three contracts fit on one page, so the pager is hidden.
                Assert.False(Field<Panel>(folder, "m_pagerPanel").Visible);
                // Index 0 drops the type filter before the tag filter is tried, so the two are not
                // combined.
                Field<ComboBoxEdit>(folder, "m_cmbDocType").SelectedIndex = 0;
                Select(Field<ComboBoxEdit>(folder, "m_cmbTag"), "Wichtig");
                Assert.Equal(3, view.RowCount);
                Field<ComboBoxEdit>(folder, "m_cmbTag").SelectedIndex = 0;

                Select(Field<ComboBoxEdit>(folder, "m_cmbYear"), DateTime.Now.Year.ToString());
                // This year's filter leaves the 27 invoices, again spread over two pages.
                Assert.Equal("25 von 27 Dokumenten", page.Text);
                Field<ComboBoxEdit>(folder, "m_cmbMonth").SelectedIndex = 2;
                // Index 2 keeps documents dated in February: i = 1, 13 and 25 all give 1 + i % 12
                // = 2.
                Assert.Equal(new[] { "Dok 25", "Dok 13", "Dok 1" }, Titles(view));

                // Searches the file text "Dokument 13" inside the year and month filters, which
                // leaves one document.
                Field<TextEdit>(folder, "m_txtSearch").Text = "Dokument 13";
                Field<SimpleButton>(folder, "m_btnSearch").PerformClick();
                Assert.Equal(new[] { "Dok 13" }, Titles(view));

                // Without settings, picked columns are still filled.
                PickColumns(folder, list => list.SetItemChecked(5, true));
                // Even with no saved list for this view, the picked Betrag field is filled from
                // the document.
                Assert.Equal("13,00", view.GetRowCellValue(0, "Betrag"));
            }
        }

        [Fact]
        public void FolderViewExportsTheSelectionAsZipAndTheViewToAFolder()
        {
            PaperlessClient server;
            ConnectionProfile profile = NewNgxServerWithDocuments(out server);
            string target = Path.Combine(Root, "export" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(target);
            // Fills the export dialog: zip true picks the selection and ZIP output, false the
            // current view and a folder; other forms are left to the default close.
            Func<bool, string, Func<Form, bool>> answer = (zip, path) => f =>
            {
                if (f.GetType().Name != "FormNgxExport") return false;
                f.Controls.OfType<RadioButton>().Single(r => r.Text.StartsWith(zip ? "Ausgewählte" : "Aktuelle")).Checked = true;
                f.Controls.OfType<GroupBox>().Single().Controls.OfType<RadioButton>().Single(r => r.Text == (zip ? "In ZIP-Datei" : "In Ordner")).Checked = true;
                f.Controls.OfType<TextEdit>().Single().Text = path;
                f.Controls.OfType<SimpleButton>().Single(b => b.Text == "OK").PerformClick();
                return true;
            };
            using (Form host = new Form { Width = 1000, Height = 600 })
            {
                NGXFolderViewControl folder = OpenFolderView(host, profile, out GridView view);
                // rows 1 and 2 selected, as by a click and a Ctrl+click
                view.FocusedRowHandle = 2;
                view.SelectRow(1);
                // The export path has no extension; the asserts expect the archive as auswahl.zip.
                List<string> seen = AnswerDialogs(() => ContextMenu(folder, 2, "m_ctxExport"), answer(true, Path.Combine(target, "auswahl")));
                // First the export dialog's caption, then the message box reporting the count.
                Assert.Equal(new[] { "Export", "2 Dokument(e) exportiert." }, seen);
                using (ZipArchive zip = ZipFile.OpenRead(Path.Combine(target, "auswahl.zip")))
                    Assert.Equal(new[] { "0001_Dok 11.txt", "0002_Dok 22.txt" }, zip.Entries.Select(e => System.Text.RegularExpressions.Regex.Replace(e.Name, "_[0-9]+_", "_")).OrderBy(n => n));

                // The view is all pages of the filtered list.
                Select(Field<ComboBoxEdit>(folder, "m_cmbDocType"), "Rechnung");
                // With the invoice filter, the current view means every page of the list: 27
                // documents, not just the 25 on screen.
                seen = AnswerDialogs(() => ContextMenu(folder, 0, "m_ctxExport"), answer(false, target));
                Assert.Equal("27 Dokument(e) exportiert.", seen.Last());
                // The *.txt pattern skips the zip written earlier into the same folder.
                Assert.Equal(27, Directory.GetFiles(target, "*.txt").Length);
            }
        }

        [Fact]
        public void FolderViewUploadsDroppedFilesWithTheFilteredType()
        {
            PaperlessClient server;
            ConnectionProfile profile = NewNgxServerWithDocuments(out server);
            string dir = Path.Combine(Root, "drop" + Guid.NewGuid().ToString("N"));
            // Two files plus a subfolder are dropped; the folder counts as no document.
            string[] files = { NewFile(dir, "Vertrag Meier.txt", "Meier"), NewFile(dir, "Vertrag Huber.txt", "Huber"), Path.Combine(dir, "Unterordner") };
            Directory.CreateDirectory(files[2]);
            using (Form host = new Form { Width = 1000, Height = 600 })
            {
                NGXFolderViewControl folder = OpenFolderView(host, profile, out GridView view);
                Select(Field<ComboBoxEdit>(folder, "m_cmbDocType"), "Vertrag");
                List<string> seen = AnswerDialogs(() => Raise(Field<GridControl>(folder, "m_grid"), "OnDragDrop", FileDrop(files)));
                // Only the two files are reported as uploaded.
                Assert.Equal(new[] { "2 Dokument(e) erfolgreich hochgeladen." }, seen);
                // They get the filtered type "Vertrag", so they join its list as its newest
                // entries; their mutual order is not asserted, hence the sort.
                Assert.Equal(new[] { "Vertrag Huber", "Vertrag Meier" }, Titles(view).Take(2).OrderBy(t => t));
                // 3 seeded contracts plus 2 uploads.
                Assert.Equal(5, view.RowCount);
            }
        }

        [Fact]
        public void FolderKeywordingSavesAndGoesToTheNextDocumentKeepingAnEmptiedType()
        {
            PaperlessClient server;
            ConnectionProfile profile = NewNgxServerWithDocuments(out server);
            using (Form host = new Form { Width = 1000, Height = 600 })
            {
                NGXFolderViewControl folder = OpenFolderView(host, profile, out GridView view);
                // Row 0 is Dok 23, the newest document.
                ContextMenu(folder, 0, "m_ctxKeywording");
                FormNGXKeywording form = FormNGXKeywording.GetInstance();
                try
                {
                    var title = Field<TextEdit>(form, "m_txtTitle");
                    // The window fills its fields later, so the test waits for the title before
                    // editing it.
                    PumpUntil(() => title.Text == "Dok 23");
                    title.Text = "Rechnung Meier";
                    Field<ComboBoxEdit>(form, "m_cmbDocType").EditValue = string.Empty;
                    // Saves and steps to the next row of the list, Dok 11.
                    Field<SimpleButton>(form, "m_btnSaveNext").PerformClick();
                    PumpUntil(() => title.Text == "Dok 11");

                    // The patch sends no type for an emptied one, so the server keeps it.
                    PaperlessDocument saved = server.Query(new PaperlessQuery { Fulltext = "Meier" }).Result.Results.Single();
                    // The type was emptied in the form but the stored document still has
                    // "Rechnung".
                    Assert.Equal(server.DocumentTypes.LookupDocType("Rechnung", true).Id, saved.DocumentType);
                    Assert.Equal(new[] { "Rechnung Meier", "Dok 11" }, Titles(view).Take(2));
                    // The renamed document stays first and focus moves to the second row.
                    Assert.Equal(1, view.FocusedRowHandle);
                }
                finally
                {
                    form.Close();
                }
            }
        }

        [Fact]
        public void PostboxKeywordingSavesTheBagAndFilesToNgx()
        {
            ConnectionProfile profile = NewNgxProfile();
            var server = new PaperlessClient(profile.IndexServerURL, profile.Token);
            // The seed document creates the type "Rechnung", the tag "Eingang" and the field
            // Betrag, which the keywording window offers.
            server.StoreDocument(NewFile(Path.Combine(Root, "seed"), "alt.txt", "alt"), null, "Alt", "Rechnung", new[] { "Eingang" }, new Dictionary<string, object> { { "Betrag", "1" } }).Wait();

            string postbox = Path.Combine(Root, "pb" + Guid.NewGuid().ToString("N"));
            string first = NewFile(postbox, "scan1.txt", "Rechnung 4711");
            // The first file's write time is set a minute back; the test expects it to be the
            // entry opened first and the second file to follow.
            File.SetLastWriteTime(first, DateTime.Now.AddMinutes(-1));
            string second = NewFile(postbox, "scan2.txt", "Lieferschein");
            Program.ConnectionProfile = profile;
            using (Form host = new Form())
            try
            {
                FormNGXKeywording form = OpenNgxKeywording(host, postbox);
                var pb = host.Controls.OfType<PostboxControl>().Single();
                var type = Field<ComboBoxEdit>(form, "m_cmbDocType");
                // The window loads its NGX choices later; two items in the type list mark that
                // loading as done.
                PumpUntil(() => type.Properties.Items.Count == 2);
                Field<TextEdit>(form, "m_txtTitle").Text = "Rechnung 4711";
                type.EditValue = "Rechnung";
                // Token values are tag ids as strings.
                Field<TokenEdit>(form, "m_tokenTags").SelectItem(server.Tags.LookupDefinition("Eingang", true).Id.Value.ToString());
                Field<DataTable>(form, "m_customTable").Rows.Add("Betrag", "12,50");
                Field<SimpleButton>(form, "m_btnSave").PerformClick();

                // Save only writes a .kwpb bag next to the file; nothing is uploaded yet.
                KeywordingPropertyBag bag = KeywordingPropertyBag.FromFile(first + ".kwpb");
                Assert.Equal("Rechnung 4711", bag.ShortName);
                // The bag stores the type under "__doctype__" as the id in text form.
                Assert.Equal(Convert.ToString(server.DocumentTypes.LookupDocType("Rechnung", true).Id), bag.Properties.GetPropertyValue("__doctype__", null));

                Field<SimpleButton>(form, "m_btnAutoStore").PerformClick();
                // Filing uploads the entry and then removes the file and its bag, so the test
                // waits for the file to go.
                PumpUntil(() => !File.Exists(first));
                Assert.False(File.Exists(first + ".kwpb"));
                // Focus moves on to the remaining entry and the window shows its file.
                Assert.Equal(second, pb.FocusedEntry.FileName);
                Assert.Equal("scan2.txt", Field<LabelControl>(form, "m_lblFileName").Text);

                PaperlessDocument stored = server.Query(new PaperlessQuery { Fulltext = "4711" }).Result.Results.Single();
                Assert.Equal("Rechnung 4711", stored.Title);
                Assert.Equal(server.DocumentTypes.LookupDocType("Rechnung", true).Id, stored.DocumentType);
                Assert.Equal(new[] { server.Tags.LookupDefinition("Eingang", true).Id.Value }, stored.Tags);
                // The custom field keeps the text "12,50" as entered.
                Assert.Equal("12,50", stored.CustomFields.Single().Value);

                // The second entry, filed with the document type left empty, gets no type; with no
                // entry left the window hides.
                Field<SimpleButton>(form, "m_btnAutoStore").PerformClick();
                PumpUntil(() => !form.Visible);
                // The second entry was filed without a type, so the stored document has none.
                Assert.Null(server.Query(new PaperlessQuery { Fulltext = "Lieferschein" }).Result.Results.Single().DocumentType);
                form.Close();
            }
            finally
            {
                Program.ConnectionProfile = null;
            }
        }

        [Fact]
        public void AIAssistFillsTheFieldsNamedInTheText()
        {
            ConnectionProfile profile = NewNgxProfile();
            var server = new PaperlessClient(profile.IndexServerURL, profile.Token);
            // The seed defines two custom fields, Betrag and Kunde, which are the names the
            // assistant may fill from the scan text.
            server.StoreDocument(NewFile(Path.Combine(Root, "seed"), "alt.txt", "alt"), null, "Alt", "Rechnung", null, new Dictionary<string, object> { { "Betrag", "1" }, { "Kunde", "X" } }).Wait();
            string file = NewFile(Path.Combine(Root, "pb" + Guid.NewGuid().ToString("N")), "scan.txt", "Rechnung\nKunde: Meier GmbH\nBetrag: 12,50 EUR");

            ECMCommanderConfig oldConfig = Program.Config;
            // Port 0 makes the system pick a free port; the listener is stopped at once so the
            // inference server can bind that port.
            var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            probe.Start();
            int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            using (var ai = new AIInference.InferenceServer("http://localhost:" + port))
            using (Form host = new Form())
            {
                // The old configuration is restored in finally, so other tests keep their
                // inference URL.
                Program.Config = new ECMCommanderConfig { InferenceBaseUrl = ai.BaseUrl };
                Program.ConnectionProfile = profile;
                FormNGXKeywording form = OpenNgxKeywording(host, Path.GetDirectoryName(file));
                try
                {
                    var type = Field<ComboBoxEdit>(form, "m_cmbDocType");
                    PumpUntil(() => type.Properties.Items.Count == 2);
                    // Manual mode: the assistant runs only when the button is clicked.
                    Field<ComboBoxEdit>(form, "m_cmbAIMode").EditValue = "manual";
                    SimpleButton btnAI = Field<SimpleButton>(form, "m_btnAI");

                    // Without a document type the code asks for one first.
                    Assert.Equal(new[] { "Please select a document type first." }, AnswerDialogs(btnAI.PerformClick));

                    type.EditValue = "Rechnung";
                    btnAI.PerformClick();
                    var table = Field<DataTable>(form, "m_customTable");
                    PumpUntil(() => table.Rows.Count == 2);
                    // Each field name found in the text as "Name: value" gets the rest of that
                    // line as its value, currency included.
                    Assert.Equal(new[] { "Betrag=12,50 EUR", "Kunde=Meier GmbH" }, table.Rows.Cast<DataRow>().Select(r => r["Name"] + "=" + r["Value"]));
                }
                finally
                {
                    form.Close();
                    Program.Config = oldConfig;
                    Program.ConnectionProfile = null;
                }
            }
        }

        [Fact]
        public void AnUnreachableServerIsReported()
        {
            // The URL has no scheme; the error message quotes it as given.
            ConnectionProfile profile = NewNgxProfile("ngx-server:8000");
            using (Form host = new Form())
            {
                var folder = new NGXFolderViewControl(profile);
                host.Controls.Add(folder);
                // Showing the host triggers the connect, whose failure comes as a message box; the
                // grid stays empty.
                Assert.Equal(new[] { "Fehler beim Verbinden mit NGX: Der NGX-Server unter ngx-server:8000 ist nicht erreichbar." }, AnswerDialogs(host.Show));
                Assert.Equal(0, folder.RowCount);
            }

            Program.ConnectionProfile = profile;
            using (Form host = new Form())
            {
                FormNGXKeywording form = OpenNgxKeywording(host, Path.GetDirectoryName(NewFile(Path.Combine(Root, "pb" + Guid.NewGuid().ToString("N")), "scan.txt", "x")));
                try
                {
                    // The keywording window reports the same failure in its status label, not in a
                    // dialog.
                    PumpUntil(() => Field<LabelControl>(form, "m_lblStatus").Text == "Error loading NGX metadata: Der NGX-Server unter ngx-server:8000 ist nicht erreichbar.");
                }
                finally
                {
                    form.Close();
                    Program.ConnectionProfile = null;
                }
            }
        }

        [Fact]
        public void ObjectEditorShowsNgxDocumentTypesFieldsAndTags()
        {
            ConnectionProfile profile = NewNgxProfile();
            var server = new PaperlessClient(profile.IndexServerURL, profile.Token);
            server.StoreDocument(NewFile(Path.Combine(Root, "seed"), "alt.txt", "alt"), null, "Alt", "Vertrag", new[] { "Wichtig" }, new Dictionary<string, object> { { "Laufzeit", "12" } }).Wait();
            // Only the NGX profile is registered, so the editor's single root node belongs to it.
            Program.ConnectionRegistry = new OpenConnectionRegistry(new[] { profile }, false);
            try
            {
                using (var editor = new FormObjectEditor())
                {
                    editor.Show();
                    var tree = Field<DevExpress.XtraTreeList.TreeList>(editor, "m_tree");
                    var view = (GridView)Field<GridControl>(editor, "m_grid").MainView;
                    Func<string, DevExpress.XtraTreeList.Nodes.TreeListNode, DevExpress.XtraTreeList.Nodes.TreeListNode> child = (text, parent) => parent.Nodes.Single(n => n.Text == text);
                    var root = tree.Nodes.Single();
                    Assert.Equal(new[] { "Global Objects", "Fields", "Tags" }, root.Nodes.Select(n => n.Text));

                    tree.FocusedNode = child("Fields", root);
                    // The field list loads after focus changes; the one seeded field is the only
                    // row.
                    PumpUntil(() => view.RowCount == 1);
                    Assert.Equal("Laufzeit", view.GetRowCellValue(0, "Name"));
                    tree.FocusedNode = child("Tags", root);
                    PumpUntil(() => "Wichtig".Equals(view.GetRowCellValue(0, "Name")));

                    child("Global Objects", root).Expand();
                    var types = child("Document types", child("Global Objects", root));
                    types.Expand();
                    // Document types appear under "Global Objects" only after expansion and
                    // loading, hence the wait.
                    PumpUntil(() => types.Nodes.Count == 1 && types.Nodes[0].Text == "Vertrag");
                    tree.FocusedNode = types.Nodes[0];
                    // The grid shows the type's server id as text, matching the id the server
                    // looks up by name.
                    Assert.Equal(Convert.ToString(server.DocumentTypes.LookupDocType("Vertrag", true).Id), view.GetRowCellValue(0, "Id"));
                    Assert.Equal("NGX Document type: Vertrag", Field<LabelControl>(editor, "m_caption").Text);
                }
            }
            finally
            {
                Program.ConnectionRegistry = null;
            }
        }
    }
}
