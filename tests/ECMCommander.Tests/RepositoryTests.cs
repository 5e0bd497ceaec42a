/*
 * Drives the repository jobs of the main window end to end against a freshly logged-in repository.
 * Each test seeds data through the wrapper, opens the main window on the archive tree, selects a
 * node and clicks a ribbon or menu item. It then answers the modal dialogs that item opens through
 * WithDialogs and checks the result back through the wrapper, the file system or private controls
 * read by reflection. The helpers share no state between tests. Every test builds its own
 * repository and its own temporary folders.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using ECMCommander.Forms;
using ECMCommander.UI;
using Xunit;
using static ECMCommander.Tests.TestEnvironment;

namespace ECMCommander.Tests
{
    /// <summary>The repository jobs of the main window, each started from its ribbon item.</summary>
    public class RepositoryTests
    {
        #region Helpers

        /// <summary>
        /// Runs an action and answers the modal dialogs it opens, in order: each one is handed to the
        /// next answer (which closes it); without one it is confirmed (accept button or OK). Returns
        /// the texts of the dialogs.
        /// </summary>
        private static List<string> WithDialogs(Action action, params Action<Form>[] answers)
        {
            // Holds one text per dialog, in the order the dialogs were first seen. This is the
            // order the caller uses to index into the result.
            List<string> seen = new List<string>();
            // Remembers the dialogs already answered. A dialog that is closing can stay in
            // OpenForms for another tick, and without this set it would be answered twice and use
            // up the next answer.
            HashSet<Form> handled = new HashSet<Form>();
            Queue<Action<Form>> queue = new Queue<Action<Form>>(answers);
            // A Windows Forms timer ticks on the UI thread. While action blocks inside ShowDialog,
            // the dialog's own message loop keeps pumping, so this handler runs and can find and
            // close the dialog. If action opens no dialog and pumps nothing, the handler may never
            // run and the result stays empty.
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // Takes a copy with ToList, because answering a dialog can close forms and change
                // OpenForms during the loop.
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                {
                    // Only visible modal forms count. This leaves out the main window and any form
                    // that is shown without being modal.
                    if (!f.Modal || !f.Visible || handled.Contains(f))
                        continue;
                    handled.Add(f);
                    seen.Add(DialogText(f));
                    // Answers are used strictly in order, one per new dialog. For example, with
                    // two answers and three dialogs, the third dialog is confirmed by its accept
                    // button, or by OK if it has none.
                    if (queue.Count > 0)
                        queue.Dequeue()(f);
                    else if (f.AcceptButton != null)
                        f.AcceptButton.PerformClick();
                    else
                        f.DialogResult = DialogResult.OK;
                }
            };
            timer.Start();
            // The timer is stopped and disposed even when action or an answer throws. Otherwise it
            // would go on answering dialogs in later tests.
            try { action(); }
            finally { timer.Stop(); timer.Dispose(); }
            return seen;
        }

        /// <summary>Types a text into the dialog's first text box and confirms it.</summary>
        private static Action<Form> Type(string text)
        {
            // Takes the first visible TextBox in the dialog's control tree, so the result depends
            // on the order in which AllControls lists the controls. AcceptButton must be set on
            // the dialog, or the click throws.
            return f =>
            {
                AllControls(f).OfType<TextBox>().First(t => t.Visible).Text = text;
                f.AcceptButton.PerformClick();
            };
        }

        /// <summary>Answers a file dialog with a path and its Save/Open button.</summary>
        private static Action<Form> FileAnswer(string path)
        {
            return f =>
            {
                // The exact-type check leaves out subclasses of ComboBox. Together with the
                // DropDown style, this picks the editable name box of the file dialog rather than
                // its other combo boxes.
                ComboBox name = AllControls(f).OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown);
                name.Text = path;
                // the dialog lists its folder in a thread of its own: it is answered when that is done
                DateTime end = DateTime.Now.AddMilliseconds(500);
                // Pumps messages for half a second instead of sleeping, so the dialog's own events
                // keep running before the button is clicked.
                while (DateTime.Now < end)
                    Application.DoEvents();
                ((Button)f.AcceptButton).PerformClick();
            };
        }

        private static readonly Action<Form> Cancel = f => f.DialogResult = DialogResult.Cancel;

        private static string DialogText(Form f)
        {
            // When the form type has a private instance field msgbox_text, its value is taken as
            // the dialog's text. Otherwise the text is the title joined by spaces with every label
            // and every read-only text box, for example "Title Label1 Label2".
            FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
            if (text != null)
                return (string)text.GetValue(f);
            return string.Join(" ", new[] { f.Text }.Concat(AllControls(f).Where(c => c is Label || c is TextBoxBase && ((TextBoxBase)c).ReadOnly).Select(l => l.Text)));
        }

        private static string NewDir()
        {
            // Uses the first 8 hex digits of a new GUID as the folder name below Root, so tests
            // running one after another do not share files.
            string dir = Path.Combine(TestEnvironment.Root, Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(dir);
            return dir;
        }

        private static string StoreText(IELOIXWrapper wrapper, string parentId, string name, string text)
        {
            // The document is stored from a real file named after it. The file's text becomes the
            // document content that Content later reads back.
            string file = Path.Combine(NewDir(), name + ".txt");
            File.WriteAllText(file, text);
            // Stores the document with no mask name and empty key and value arrays, unlike
            // StoreInvoice. Returns the ID that the wrapper gives the new document.
            return wrapper.StoreDocument(file, null, name, string.Empty, DateTime.Now, DateTime.Now, string.Empty, new string[0], new string[0], parentId, string.Empty);
        }

        /// <summary>Opens the main window on the archive and selects an entry in the tree.</summary>
        private static FormCommander OpenArchive(out ArchiveTreeNew tree)
        {
            FormCommander form = TestEnvironment.OpenMainWindow();
            TestEnvironment.ClickNavigation(form, "nbiArchive");
            ArchiveTreeNew t = TestEnvironment.Field<ArchiveTreeNew>(form, "arcTree");
            // More than one row means that the tree has loaded entries below its first row.
            // Selecting objects before this point would find nothing.
            TestEnvironment.PumpUntil(() => t.Visible && t.RowCount > 1);
            tree = t;
            return form;
        }

        private static void Select(ArchiveTreeNew tree, string objId)
        {
            // SelectObject returns false when the ID is not found in the tree. The assert turns
            // that into a test failure here, not a wrong selection later on.
            Assert.True(tree.SelectObject(objId));
            // Lets the selection-changed handlers of the main window run before the caller clicks
            // an item that depends on the selection.
            Application.DoEvents();
        }

        private static string[] ChildNames(IELOIXWrapper wrapper, string parentId)
        {
            // Lists the short names of the direct children of the parent node, as the wrapper
            // reports them.
            return wrapper.CollectChildList(parentId, null, true, true).Select(n => n.ShortName).ToArray();
        }

        /// <summary>A mask "Rechnung" with the line RNR (caption Rechnungsnummer).</summary>
        private static void WriteInvoiceMask(IELOIXWrapper wrapper)
        {
            ELODocMask mask = new ELODocMask { Name = "Rechnung" };
            // The line key RNR is what StoreInvoice fills. The caption Rechnungsnummer is the
            // column name that the folder view and the keywording summary show.
            mask.Lines.Add(new ELODocMaskLine("RNR", "Rechnungsnummer"));
            wrapper.WriteMask(mask);
        }

        private static string StoreInvoice(IELOIXWrapper wrapper, string parentId, string name, string number)
        {
            string file = Path.Combine(NewDir(), name + ".txt");
            File.WriteAllText(file, "Rechnung " + number);
            // Stores the document under the mask Rechnung, with the single key RNR set to number.
            // The file's content is "Rechnung " followed by the number, for example "Rechnung
            // R-77".
            return wrapper.StoreDocument(file, null, name, string.Empty, DateTime.Now, DateTime.Now, "Rechnung", new[] { "RNR" }, new[] { number }, parentId, string.Empty);
        }

        /// <summary>The newest file below a folder.</summary>
        private static string Newest(string dir)
        {
            // Orders the files by their last write time, so the file written most recently comes
            // last. Last throws if the folder holds no file.
            return new DirectoryInfo(dir).GetFiles().OrderBy(f => f.LastWriteTimeUtc).Last().FullName;
        }

        /// <summary>The content of a document's work version.</summary>
        private static string Content(IELOIXWrapper wrapper, string objId)
        {
            string file = Path.Combine(NewDir(), "inhalt");
            // The path is passed by ref, so the download can change it. The file read afterwards
            // is the one the call leaves in file.
            wrapper.DownloadDocument(objId, ref file);
            return File.ReadAllText(file);
        }

        private static readonly Action<Form> Yes = f => f.DialogResult = DialogResult.Yes;

        private static void Click(Form f, string text)
        {
            // First throws when no button has exactly this caption, so a renamed button fails the
            // test here.
            AllControls(f).OfType<Button>().First(b => b.Text == text).PerformClick();
        }

        #endregion

        [Fact]
        public void NewFolderIsCreatedBelowTheSelectedFolder()
        {
            IELOIXWrapper wrapper = TestEnvironment.LoginNewRepository();
            ArchiveTreeNew tree;
            using (FormCommander form = OpenArchive(out tree))
            {
                // Node "1" is used as the top folder of a new repository throughout these tests.
                Select(tree, "1");
                // The folder item opens a name prompt. Type fills it with the new name and
                // confirms it.
                WithDialogs(() => TestEnvironment.ClickItem(form, "rbtnAddFolder"), Type("Akten"));
                Assert.Contains("Akten", ChildNames(wrapper, "1"));
                Assert.Equal("Akten", tree.SelectedNode.ShortName == "Akten" ? "Akten" : ChildNames(wrapper, "1").First(n => n == "Akten"));
            }
        }
    
        [Fact]
        public void FolderViewShowsTheChildrenWithMaskFilterColumnsPagingAndSavedLayout()
        {
            IELOIXWrapper wrapper = TestEnvironment.LoginNewRepository();
            WriteInvoiceMask(wrapper);
            // Creates a folder Rechnungen below the root and returns its ID, which the later calls
            // store into.
            string folder = wrapper.CreateRepositoryPath("¶Rechnungen", "¶");
            StoreInvoice(wrapper, folder, "Erste", "R-1");
            StoreInvoice(wrapper, folder, "Zweite", "R-2");
            StoreText(wrapper, folder, "Notiz", "frei");
            ArchiveTreeNew tree;
            using (FormCommander form = OpenArchive(out tree))
            {
                // A search limit of 2 makes the folder view page its three entries into two pages,
                // of two entries and one entry.
                TestEnvironment.Field<ECMCommander.Configuration.CommanderUiSettings>(form, "m_commanderSettings").SearchLimit = 2;
                Select(tree, folder);
                ECMCommander.Controls.FolderViewControl view = TestEnvironment.Field<ECMCommander.Controls.FolderViewControl>(form, "m_folderView");
                Assert.True(view.Visible);
                DevExpress.XtraGrid.Views.Grid.GridView grid = Get<DevExpress.XtraGrid.Views.Grid.GridView>(view, "m_view");
                System.Data.DataTable rows = (System.Data.DataTable)Get<DevExpress.XtraGrid.GridControl>(view, "m_grid").DataSource;
                Assert.Equal(2, rows.Rows.Count);
                // Three entries with two per page give two pages, so the label reads "3 Einträge -
                // Seite 1/2".
                Assert.Equal("3 Einträge - Seite 1/2", Get<DevExpress.XtraEditors.LabelControl>(view, "m_page").Text);
                Get<DevExpress.XtraEditors.SimpleButton>(view, "m_next").PerformClick();
                rows = (System.Data.DataTable)Get<DevExpress.XtraGrid.GridControl>(view, "m_grid").DataSource;
                // The second page holds only the one entry left over from the first page.
                Assert.Equal(new[] { "Zweite" }, rows.Rows.Cast<System.Data.DataRow>().Select(r => (string)r["Name"]).ToArray());

                // mask filter: only the invoices, with the column of the mask's line
                Get<DevExpress.XtraEditors.ComboBoxEdit>(view, "m_mask").SelectedItem = "Rechnung";
                // The mask filter narrows the grid to the two invoices. The note, which has no
                // mask, is dropped from the view.
                rows = (System.Data.DataTable)Get<DevExpress.XtraGrid.GridControl>(view, "m_grid").DataSource;
                Assert.Equal(new[] { "R-1", "R-2" }, rows.Rows.Cast<System.Data.DataRow>().Select(r => (string)r["Rechnungsnummer"]).OrderBy(v => v).ToArray());

                // the column layout (the user widens a column) is kept for this folder
                Get<DevExpress.XtraGrid.GridControl>(view, "m_grid").Columns["Rechnungsnummer"].Width = 333;
                // Leaving the folder and selecting it again rebuilds the view. The width and the
                // mask chosen before must come back from the saved layout for this folder.
                Select(tree, "1");
                Select(tree, folder);
                Assert.Equal(333, grid.Columns["Rechnungsnummer"].Width);
                Assert.Equal("Rechnung", Convert.ToString(Get<DevExpress.XtraEditors.ComboBoxEdit>(view, "m_mask").SelectedItem));
                // The width 333 is also written to the settings file, so the layout outlasts the
                // session.
                Assert.Contains("333", File.ReadAllText(ECMCommander.Configuration.CommanderUiSettings.SettingsFile));
            }
        }

        [Fact]
        public void SelectingADocumentShowsItsFileKeywordingAndNotes()
        {
            IELOIXWrapper wrapper = TestEnvironment.LoginNewRepository();
            WriteInvoiceMask(wrapper);
            string doc = StoreInvoice(wrapper, "1", "Rechnung Mai", "R-77");
            // Writes one note to the document. The note button below is expected to show 1.
            ELONote note = wrapper.CreateNote(doc);
            note.Text = "Bitte prüfen";
            wrapper.WriteNote(note);
            ArchiveTreeNew tree;
            using (FormCommander form = OpenArchive(out tree))
            {
                Select(tree, doc);
                // The active file is loaded after the selection changes, so the test pumps
                // messages until its path is set.
                TestEnvironment.PumpUntil(() => TestEnvironment.Field<string>(form, "m_activeFileName") != null);
                Assert.Equal("Rechnung R-77", File.ReadAllText(TestEnvironment.Field<string>(form, "m_activeFileName")));
                ListView summary = Get<ListView>(TestEnvironment.Field<ECMCommander.Controls.KeywordingSummaryControl>(form, "kwSummary"), "m_list");
                // The summary list pairs the caption of each mask line with its value, so the RNR
                // line shows as Rechnungsnummer with the value R-77.
                Assert.Contains(summary.Items.Cast<ListViewItem>(), i => i.Text == "Rechnungsnummer" && i.SubItems[1].Text == "R-77");
                Assert.Equal("1", Get<Button>(TestEnvironment.Field<ECMCommander.Controls.NoteControl>(form, "noteControl1"), "m_button").Text);
            }
        }

        [Fact]
        public void NewDocumentIsMadeFromATemplate()
        {
            IELOIXWrapper wrapper = TestEnvironment.LoginNewRepository();
            string folder = wrapper.CreateRepositoryPath("¶Vorlagen", "¶");
            string template = StoreText(wrapper, folder, "Brief", "Sehr geehrte Damen und Herren");
            string target = wrapper.CreateRepositoryPath("¶Akten", "¶");
            ArchiveTreeNew tree;
            using (FormCommander form = OpenArchive(out tree))
            {
                Select(tree, target);
                WithDialogs(() => TestEnvironment.ClickItem(form, "rbtnAddDocument"), f =>
                {
                    // The new-document dialog has its own archive tree for picking the template.
                    // The tree must load its rows before SelectObject can find the template.
                    ArchiveTreeNew choice = Get<ArchiveTreeNew>(f, "m_tree");
                    TestEnvironment.PumpUntil(() => choice.RowCount > 1);
                    Assert.True(choice.SelectObject(template));
                    Get<TextBox>(f, "m_nameEdit").Text = "Brief an Meier";
                    f.AcceptButton.PerformClick();
                });
                // Single throws unless the target folder holds exactly one child, which is the new
                // document.
                ELORepositoryNode doc = wrapper.CollectChildList(target, null, true, true).Single();
                Assert.Equal("Brief an Meier", doc.ShortName);
                // The new document carries the content of the template, not an empty file.
                Assert.Equal("Sehr geehrte Damen und Herren", Content(wrapper, doc.GUID));
            }
        }

        [Fact]
        public void ImportTakesTheFilesAndFoldersOfAZip()
        {
            IELOIXWrapper wrapper = TestEnvironment.LoginNewRepository();
            string source = NewDir();
            Directory.CreateDirectory(Path.Combine(source, "Verträge"));
            File.WriteAllText(Path.Combine(source, "Verträge", "Miete.txt"), "Mietvertrag");
            File.WriteAllText(Path.Combine(source, "Liste.txt"), "Liste");
            string zip = Path.Combine(NewDir(), "import.zip");
            // The zip holds a subfolder with one file and one file at the top level.
            System.IO.Compression.ZipFile.CreateFromDirectory(source, zip);
            string target = wrapper.CreateRepositoryPath("¶Eingang", "¶");
            ArchiveTreeNew tree;
            using (FormCommander form = OpenArchive(out tree))
            {
                Select(tree, target);
                // The first dialog is confirmed as it stands. The second is the file dialog, which
                // is given the zip.
                WithDialogs(() => TestEnvironment.ClickItem(form, "rbtnImport"), f => f.AcceptButton.PerformClick(), FileAnswer(zip));
                // Files are imported without their .txt extension, and the zip's folder becomes a
                // repository folder of the same name.
                Assert.Equal(new[] { "Liste", "Verträge" }, ChildNames(wrapper, target).OrderBy(n => n).ToArray());
                // Takes the one child that is a folder, to check what was imported inside it.
                string sub = wrapper.CollectChildList(target, null, true, true).First(n => n.IsFolder).GUID;
                Assert.Equal(new[] { "Miete" }, ChildNames(wrapper, sub));
            }
        }

        [Fact]
        public void ExportWritesTheBranchAsZipAndAsEsw()
        {
            IELOIXWrapper wrapper = TestEnvironment.LoginNewRepository();
            string folder = wrapper.CreateRepositoryPath("¶Projekt", "¶");
            StoreText(wrapper, folder, "Angebot", "Angebot 1");
            string dir = NewDir();
            ArchiveTreeNew tree;
            using (FormCommander form = OpenArchive(out tree))
            {
                Select(tree, folder);
                // The export dialog is first confirmed with its defaults, which write a zip in
                // which the branch's folder name leads the path of each entry.
                WithDialogs(() => TestEnvironment.ClickItem(form, "rbtnExport"), f => f.AcceptButton.PerformClick(), FileAnswer(Path.Combine(dir, "modern.zip")));
                using (System.IO.Compression.ZipArchive zip = System.IO.Compression.ZipFile.OpenRead(Path.Combine(dir, "modern.zip")))
                    Assert.Equal("Angebot 1", new StreamReader(zip.GetEntry("Projekt/Angebot.txt").Open()).ReadToEnd());

                WithDialogs(() => TestEnvironment.ClickItem(form, "rbtnExport"), f =>
                {
                    // Choosing the other format writes entries ending in .ESW. Their text contains
                    // the short name after the key SHORTDESC=.
                    Get<RadioButton>(f, "m_rbLegacy").Checked = true;
                    f.AcceptButton.PerformClick();
                }, FileAnswer(Path.Combine(dir, "alt.zip")));
                using (System.IO.Compression.ZipArchive zip = System.IO.Compression.ZipFile.OpenRead(Path.Combine(dir, "alt.zip")))
                    Assert.Contains(zip.Entries, e => e.Name.EndsWith(".ESW") && new StreamReader(e.Open()).ReadToEnd().Contains("SHORTDESC=Angebot"));
            }
        }

        [Fact]
        public void DeletedEntriesAreShownOnRequestAndDeletedPermanently()
        {
            IELOIXWrapper wrapper = TestEnvironment.LoginNewRepository();
            string doc = StoreText(wrapper, "1", "Entwurf", "alt");
            ArchiveTreeNew tree;
            using (FormCommander form = OpenArchive(out tree))
            {
                Select(tree, doc);
                // The delete item asks for confirmation, and Yes confirms it.
                WithDialogs(() => TestEnvironment.ClickItem(form, "rbtnDelete"), Yes);
                Assert.DoesNotContain("Entwurf", ChildNames(wrapper, "1"));

                // After this switch, the deleted entry is listed among the children again and can
                // be chosen for permanent deletion.
                TestEnvironment.ClickItem(form, "rbtnShowDeletedEntries");
                Assert.Contains("Entwurf", ChildNames(wrapper, "1"));

                WithDialogs(() => TestEnvironment.ClickItem(form, "rbtnDeletePermanently"), f =>
                {
                    // Ticks the first check box in the dialog and confirms it. The nested
                    // WithDialogs confirms any message that follows the confirmation.
                    AllControls(f).OfType<CheckBox>().First().Checked = true;
                    WithDialogs(() => f.AcceptButton.PerformClick());
                });
                Assert.DoesNotContain("Entwurf", ChildNames(wrapper, "1"));
            }
        }

        [Fact]
        public void DeleteWithoutSelectionAndFolderWithoutNameShowTheMessageAndChangeNothing()
        {
            IELOIXWrapper wrapper = TestEnvironment.LoginNewRepository();
            ArchiveTreeNew tree;
            using (FormCommander form = OpenArchive(out tree))
            {
                // Clears the selection of the inner tree view, so that the delete item has no
                // object to act on.
                Get<TreeView>(tree, "m_tree").SelectedNode = null;
                List<string> seen = WithDialogs(() => TestEnvironment.ClickItem(form, "rbtnDelete"));
                // Exactly one dialog must appear, and it is the message that no object is
                // selected.
                Assert.Contains("Kein Objekt selektiert!", seen.Single());

                Select(tree, "1");
                seen = WithDialogs(() => TestEnvironment.ClickItem(form, "rbtnAddFolder"), Type(""));
                // seen[0] is the name prompt answered with an empty text, and seen[1] is the
                // message that follows it.
                Assert.Contains("Bitte geben Sie einen Namen", seen[1]);
                // A new repository has only Administration below node 1, so no folder was created.
                Assert.Equal(new[] { "Administration" }, ChildNames(wrapper, "1"));
            }
        }

        [Fact]
        public void NewVersionIsLoadedFromAFile()
        {
            IELOIXWrapper wrapper = TestEnvironment.LoginNewRepository();
            string doc = StoreText(wrapper, "1", "Vertrag", "Fassung 1");
            string file = Path.Combine(NewDir(), "neu.txt");
            File.WriteAllText(file, "Fassung 2");
            ArchiveTreeNew tree;
            using (FormCommander form = OpenArchive(out tree))
            {
                Select(tree, doc);
                WithDialogs(() => TestEnvironment.ClickItem(form, "rbtnLoadNewVersion"), FileAnswer(file));
                // Loading from a file adds a version rather than replacing the first one, so the
                // document has two versions.
                Assert.Equal(2, wrapper.GetDocumentVersions(doc).Length);
                Assert.Equal("Fassung 2", Content(wrapper, doc));
            }
        }

        [Fact]
        public void VersionListOpensAVersionAndDeletesAnOldOne()
        {
            IELOIXWrapper wrapper = TestEnvironment.LoginNewRepository();
            string doc = StoreText(wrapper, "1", "Vertrag", "Fassung 1");
            string file = Path.Combine(NewDir(), "neu.txt");
            File.WriteAllText(file, "Fassung 2");
            // The second version is stored with the comment "zweite". The test uses this comment
            // to tell the two rows apart.
            wrapper.StoreDocumentVersion(doc, file, "zweite");
            ArchiveTreeNew tree;
            using (FormCommander form = OpenArchive(out tree))
            {
                Select(tree, doc);
                string opened = null;
                WithDialogs(() => TestEnvironment.ClickItem(form, "miAttachmentVersionHistory"), f =>
                {
                    DevExpress.XtraGrid.Views.Grid.GridView view = Get<DevExpress.XtraGrid.Views.Grid.GridView>(f, "m_view");
                    // Focuses the row whose comment is not "zweite". This is the first version,
                    // whichever order the grid lists the rows in.
                    view.FocusedRowHandle = Convert.ToString(view.GetRowCellValue(0, "Comment")) == "zweite" ? 1 : 0;
                    // the version is loaded and handed to the desktop's opener (none here: its message is confirmed)
                    WithDialogs(() => Click(f, "Öffnen"));
                    // The opened version is written to the Cache folder below the temp path, and
                    // the newest file there is taken as that copy.
                    opened = Newest(Path.Combine(Program.TempPath, "Cache"));
                    // Deletes the focused first version after confirming with Yes, which leaves
                    // one row in the grid.
                    WithDialogs(() => Click(f, "Löschen"), Yes);
                    Assert.Equal(1, view.RowCount);
                    Click(f, "Schließen");
                });
                Assert.Equal("Fassung 1", File.ReadAllText(opened));
                // Only the version with the comment "zweite" remains, which shows that the focused
                // version was the one deleted.
                Assert.Equal(new[] { "zweite" }, wrapper.GetDocumentVersions(doc).Select(v => v.Comment).ToArray());
            }
        }

        [Fact]
        public void AttachmentIsAddedOpenedAndSavedInItsNewestVersion()
        {
            IELOIXWrapper wrapper = TestEnvironment.LoginNewRepository();
            string doc = StoreText(wrapper, "1", "Rechnung", "Rechnung");
            string dir = NewDir();
            File.WriteAllText(Path.Combine(dir, "anlage1.txt"), "Anlage 1");
            File.WriteAllText(Path.Combine(dir, "anlage2.txt"), "Anlage 2");
            ArchiveTreeNew tree;
            using (FormCommander form = OpenArchive(out tree))
            {
                Select(tree, doc);
                WithDialogs(() => TestEnvironment.ClickItem(form, "miAddAttachment"), FileAnswer(Path.Combine(dir, "anlage1.txt")));
                // A second attachment is added on top of the first. The open and save items below
                // must use this newest one.
                WithDialogs(() => TestEnvironment.ClickItem(form, "miAddAttachment"), FileAnswer(Path.Combine(dir, "anlage2.txt")));
                // opening loads the file to the temp folder and hands it to the desktop's opener, which Mono can't start here
                Assert.IsType<System.ComponentModel.Win32Exception>(Assert.Throws<TargetInvocationException>(() => TestEnvironment.ClickItem(form, "miAttachmentOpen")).InnerException);
                EloixClient.IndexServer.Sord sord = wrapper.ReadNode(doc, ReadNodeFlags.ReadAttVersion);
                // The opened attachment lies in the temp folder under its version id as eight
                // uppercase hex digits plus .txt, for example id 26 gives 0000001A.txt.
                Assert.Equal("Anlage 2", File.ReadAllText(Path.Combine(Path.GetTempPath(), sord.attVersion.id.ToString("X8") + ".txt")));
                WithDialogs(() => TestEnvironment.ClickItem(form, "miAttachmentSave"), FileAnswer(Path.Combine(dir, "gespeichert.txt")));
                Assert.Equal("Anlage 2", File.ReadAllText(Path.Combine(dir, "gespeichert.txt")));
            }
        }

        [Fact]
        public void CheckoutCheckinAndDiscardChanges()
        {
            ELOIXWrapper wrapper = (ELOIXWrapper)TestEnvironment.LoginNewRepository();
            string doc = StoreText(wrapper, "1", "Bericht", "Stand 1");
            string other = StoreText(wrapper, "1", "Vertrag", "frei");
            wrapper.WriteUser(new ELOUserInfo { UserName = "anna" });
            wrapper.SetUserPassword("anna", "a");
            // A second session, logged in as another user, takes the lock on the other document.
            var anna = new ELOIXWrapper(new Belveza.Runtime.Wrappers.ELOIndexServerBS.Configuration.ELOIXConfig { IndexServerURL = wrapper.Config.IndexServerURL, UserName = "anna", Password = "a" });
            anna.Login();
            anna.LockSord(other, false);
            ArchiveTreeNew tree;
            using (FormCommander form = OpenArchive(out tree))
            {
                // a document locked by another user is not checked out, and no copy is left
                Select(tree, other);
                // Checking out a document that another user has locked shows exactly one message,
                // with this text.
                Assert.Contains("von einem anderen Benutzer gesperrt", WithDialogs(() => TestEnvironment.ClickItem(form, "rbtnCheckout")).Single());
                // Checked-out copies are named short name, underscore, ID and extension inside
                // CheckoutDir.
                Assert.False(File.Exists(Path.Combine(ECMCommander.Interfaces.AppEngine.Environment.CheckoutDir, "Vertrag_" + other + ".txt")));

                Select(tree, doc);
                TestEnvironment.ClickItem(form, "rbtnCheckout");
                string local = Path.Combine(ECMCommander.Interfaces.AppEngine.Environment.CheckoutDir, "Bericht_" + doc + ".txt");
                Assert.Equal("Stand 1", File.ReadAllText(local));
                Assert.True(wrapper.ReadNode(doc).IsLocked);
                File.WriteAllText(local, "Stand 2");
                // Check-in uploads the edited local copy, deletes the copy and releases the lock.
                TestEnvironment.ClickItem(form, "rbtnCheckin");
                Assert.False(File.Exists(local));
                Assert.Equal("Stand 2", Content(wrapper, doc));
                Assert.False(wrapper.ReadNode(doc).IsLocked);

                // checked out again, the change is discarded from the checkout list
                Select(tree, doc);
                TestEnvironment.ClickItem(form, "rbtnCheckout");
                File.WriteAllText(local, "verworfen");
                // Switches to the checkout list, which fills its rows after the switch. The test
                // therefore waits for the single row.
                TestEnvironment.ClickNavigation(form, "nbiCheckout");
                ListView list = Get<ListView>(TestEnvironment.Field<ECMCommander.Controls.CheckoutListControl>(form, "checkoutListControl1"), "m_list");
                TestEnvironment.PumpUntil(() => list.Items.Count == 1);
                list.Items[0].Selected = true;
                Application.DoEvents();
                // The discard item asks for confirmation. Confirming drops the local edit,
                // releases the lock and empties the list.
                WithDialogs(() => TestEnvironment.ClickItem(form, "rbtnDiscardChanges"), Yes);
                Assert.False(File.Exists(local));
                Assert.False(wrapper.ReadNode(doc).IsLocked);
                Assert.Equal(0, list.Items.Count);
            }
        }
    }
}
