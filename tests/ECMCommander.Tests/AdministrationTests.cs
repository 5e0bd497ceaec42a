/*
 * UI-level tests of the administration features reached from the main commander window. Most tests
 * log in through TestEnvironment.LoginNewRepository, seed entries, users, masks or files, open the
 * main window with OpenMain, and drive a feature through ribbon items, keys or controls fetched by
 * name. They then check the repository, files on disk or the texts of the dialogs that appeared.
 * WithDialogs answers modal dialogs from a timer while the blocking action runs, with per-form
 * callbacks such as FileAnswer, CheckInTree and BulkReset. Static program state that a test swaps
 * is restored in a finally block.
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
using Xunit;
using static ECMCommander.Tests.TestEnvironment;

namespace ECMCommander.Tests
{
    public class AdministrationTests
    {
        /// <summary>
        /// Parent id under which the script editor test stores its three scripts, so that they
        /// appear in the editor's script tree and in the Ctrl+R list.
        /// </summary>
        private const string AdminGuid = "(E10E1000-E100-E100-E100-E10E10E10E00)";

        private static object Call(object obj, string name, params object[] args)
        {
            return obj.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(obj, args);
        }

        /// <summary>
        /// Clicks a bar or ribbon item where it is shown (it must be enabled there); an item of a
        /// sub menu after opening that menu.
        /// </summary>
        private static void Click(DevExpress.XtraBars.BarItem item, DevExpress.XtraBars.BarSubItem menu = null)
        {
            // The sub menu's first view must be opened as a drop-down before the item's view
            // inside it is clicked; the cast assumes that first view is a ToolStripDropDownItem,
            // and First throws if the menu has no views.
            if (menu != null)
                ((ToolStripDropDownItem)Get<List<ToolStripItem>>(menu, "m_views").First()).ShowDropDown();
            // Only the item's first view is used; First throws if the item has none.
            ToolStripItem view = Get<List<ToolStripItem>>(item, "m_views").First();
            // Checked before clicking because ToolStripItem.PerformClick does nothing on a
            // disabled item, which would let a test go on as if the click had happened; the
            // message names the item by caption.
            Assert.True(view.Enabled, item.Caption + " ist gesperrt");
            view.PerformClick();
        }

        /// <summary>
        /// Makes a new, empty directory under TestEnvironment.Root on each call. Files of the same
        /// name, such as the a.js written by StoreVersion, therefore never collide.
        /// </summary>
        private static string NewFolder()
        {
            // The "N" format gives 32 hex digits without hyphens, of which the first 8 form the
            // name, e.g. "3f2a9c1b".
            string dir = Path.Combine(TestEnvironment.Root, Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Writes text into a file named name + ext in a fresh folder and stores it under parentId.
        /// It returns StoreDocument's result, which the tests use as the document's id for
        /// ReadDocument, SelectObject and versions. With name "Anlegen" and ext ".js" the file is
        /// Anlegen.js; the localization test passes "" as ext and the full file name as name.
        /// </summary>
        private static string StoreText(IELOIXWrapper wrapper, string parentId, string name, string ext, string text)
        {
            string file = Path.Combine(NewFolder(), name + ext);
            File.WriteAllText(file, text);
            return wrapper.StoreDocument(file, null, name, string.Empty, DateTime.Now, DateTime.Now, string.Empty,
                new string[0], new string[0], parentId, string.Empty);
        }

        /// <summary>
        /// Answers the modal dialogs that open while an action runs: each one is handed to
        /// answer, which closes it, or else confirmed with its accept button; the texts of the
        /// dialogs are collected.
        /// </summary>
        private static List<string> WithDialogs(Action action, Func<Form, bool> answer = null)
        {
            // Texts of every modal dialog answered, in the order they were first seen; an empty
            // list means none appeared, which tests check with Assert.Empty.
            List<string> seen = new List<string>();
            // A form stays visible for a while after it is answered, so later ticks would
            // otherwise answer and record it again.
            HashSet<Form> handled = new HashSet<Form>();
            // A Windows Forms timer ticks on the UI thread. It fires while the action sits in a
            // modal dialog's message loop, and also during DoEvents calls, so dialogs are answered
            // from inside the blocked action.
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // ToList takes a snapshot, because answering a form can close it and change
                // Application.OpenForms during the loop.
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                {
                    // Skipped: non-modal or hidden forms, forms already handled, and progress
                    // dialogs, which are neither answered nor recorded.
                    if (!f.Modal || !f.Visible || handled.Contains(f) || f is ECMCommander.UI.ProgressDialog) continue;
                    handled.Add(f);
                    seen.Add(DialogText(f));
                    // An answer callback returns true when it has dealt with the form itself; on
                    // false, which some callbacks return after filling in fields, the form is
                    // confirmed here.
                    if (answer == null || !answer(f))
                    {
                        // Without an accept button, setting DialogResult closes a modal form as if
                        // OK were pressed.
                        if (f.AcceptButton != null) f.AcceptButton.PerformClick();
                        else f.DialogResult = DialogResult.OK;
                    }
                }
            };
            // The timer is started before the action, since the action only returns once its
            // dialogs are closed.
            timer.Start();
            // The timer is stopped and disposed even when the action throws, as in the registry
            // test, so no stray timer answers dialogs of later code.
            try { action(); }
            finally { timer.Stop(); timer.Dispose(); }
            return seen;
        }

        /// <summary>Answers a file dialog with a path and its Save/Open button.</summary>
        private static Func<Form, bool> FileAnswer(string path)
        {
            // Returns false for forms without a file name box, such as the message shown after
            // saving, so WithDialogs confirms those as usual.
            return f =>
            {
                // The exact-type check excludes subclasses of ComboBox; the first plain ComboBox
                // in DropDown style is taken as the file name box.
                ComboBox name = AllControls(f).OfType<ComboBox>().FirstOrDefault(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown);
                if (name == null) return false;
                name.Text = path;
                ((Button)f.AcceptButton).PerformClick();
                return true;
            };
        }

        /// <summary>
        /// Forms with a private instance field msgbox_text give that field's text. Any other form
        /// gives its title followed by its labels' texts, joined by spaces: a form titled "Fehler"
        /// with labels "A" and "B" gives "Fehler A B".
        /// </summary>
        private static string DialogText(Form f)
        {
            FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
            if (text != null) return (string)text.GetValue(f);
            return string.Join(" ", new[] { f.Text }.Concat(AllControls(f).OfType<Label>().Select(l => l.Text)));
        }

        /// <summary>
        /// The main window as the program opens it after the login; with an entry given, that
        /// entry selected in the archive tree.
        /// </summary>
        private static FormCommander OpenMain(string select = null)
        {
            // Without an entry to select, the window is returned as opened, with its default view.
            FormCommander form = TestEnvironment.OpenMainWindow();
            if (select != null)
            {
                TestEnvironment.ClickNavigation(form, "nbiArchive");
                var tree = TestEnvironment.Field<ECMCommander.UI.ArchiveTreeNew>(form, "arcTree");
                // Waits until the archive tree is shown and has more than one row, so that there
                // is content beyond a single root row before SelectObject searches it.
                TestEnvironment.PumpUntil(() => tree.Visible && tree.RowCount > 1);
                // SelectObject reports whether the entry was found and selected; the test stops
                // here if it was not.
                Assert.True(tree.SelectObject(select));
                // Lets the selection's events run, so ribbon items that depend on the selected
                // entry, such as the lock removal button, are updated before the test uses them.
                Application.DoEvents();
            }
            return form;
        }

        /// <summary>Clicks a ribbon item of the main window, by its field or its caption.</summary>
        private static void ClickRibbon(FormCommander main, string item)
        {
            // A FormCommander field of that name wins. Otherwise the string is taken as a caption,
            // so "Verbindungen" or "Lizenzschlüssel" find their item among the ribbon items. First
            // throws when no caption matches.
            FieldInfo field = typeof(FormCommander).GetField(item, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            TestEnvironment.ClickItem(field != null ? (DevExpress.XtraBars.BarItem)field.GetValue(main)
                : main.Ribbon.Items.Cast<DevExpress.XtraBars.BarItem>().First(i => i.Caption == item));
        }

        /// <summary>Clicks a ribbon item of the main window and returns the window it opened.</summary>
        private static T Open<T>(FormCommander main, string item) where T : Form
        {
            // Only returns once the click's handler returns, so the window must be shown
            // non-modally; Last picks the most recently opened form of that type.
            ClickRibbon(main, item);
            return Application.OpenForms.OfType<T>().Last();
        }

        /// <summary>Presses a key combination in a window, as the keyboard does.</summary>
        private static void PressKeys(Form form, Keys keys)
        {
            // The message's wParam holds only the key code while keyData keeps the modifiers:
            // Ctrl+R gives wParam Keys.R and keyData Keys.Control | Keys.R.
            Message msg = Message.Create(form.Handle, 0x100, (IntPtr)(keys & Keys.KeyCode), IntPtr.Zero);
            // ProcessCmdKey is protected and takes the message by ref, so it is called through
            // reflection with an argument array.
            object[] args = { msg, keys };
            form.GetType().GetMethod("ProcessCmdKey", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, args);
            // Lets whatever the shortcut started be processed before the caller checks it.
            Application.DoEvents();
        }

        [Fact]
        public void ScriptEditorOpensRunsSavesAndExportsScripts()
        {
            IELOIXWrapper wrapper = TestEnvironment.LoginNewRepository();
            // The script calls CreateStructure with a path whose levels are separated by ¶; the
            // test later looks up the same path with "¶" as separator.
            string guid = StoreText(wrapper, AdminGuid, "Anlegen", ".js", "Elo.CreateStructure('¶Aus Skript¶Unterordner', 0);");
            string faulty = StoreText(wrapper, AdminGuid, "Fehler", ".js", "var a = 1;\nElo.Unbekannt();");
            // Not opened in the editor; it is run later through Ctrl+R and still has to appear in
            // the export.
            StoreText(wrapper, AdminGuid, "Tastatur", ".js", "Elo.CreateStructure('¶Per Tastatur', 0);");

            using (FormCommander main = OpenMain())
            {
                using (FormScriptEditor editor = Open<FormScriptEditor>(main, "rbtnScriptEditor"))
                {
                    var tree = Get<ECMCommander.UI.ArchiveTreeNew>(editor, "tvScripts");
                    var tabs = Get<DevExpress.XtraTab.XtraTabControl>(editor, "m_scriptTabs");
                    var run = Get<DevExpress.XtraBars.BarButtonItem>(editor, "btnRunScript");
                    // Selecting a script in the editor's tree opens it in a tab, whose first
                    // control holds the script text.
                    Assert.True(tree.SelectObject(guid));
                    Control box = tabs.SelectedTabPage.Controls[0];
                    Assert.Contains("CreateStructure", box.Text);

                    // the script's call on the automation object reaches the repository
                    Assert.Empty(WithDialogs(() => Click(run)));
                    // Once the script has created the path, the lookup gives a non-empty id.
                    Assert.NotEqual("", wrapper.LookupRepositoryPath("¶Aus Skript¶Unterordner", "¶"));

                    Assert.True(tree.SelectObject(faulty));
                    // Selecting a second script opens a second tab next to the first.
                    Assert.Equal(2, tabs.TabPages.Count);
                    Assert.Contains(WithDialogs(() => Click(run)), t => t.Contains("Zeile: 2"));

                    // edited scripts are saved as new versions
                    Control faultyBox = tabs.SelectedTabPage.Controls[0];
                    // Editing marks the tab caption with a trailing "*", which saving removes.
                    faultyBox.Text = "var a = 2;";
                    Click(Get<DevExpress.XtraBars.BarButtonItem>(editor, "btnSave"));
                    Assert.False(tabs.SelectedTabPage.Text.EndsWith("*"));
                    box.Text = "Elo.CreateStructure('¶Zweiter Lauf', 0);";
                    faultyBox.Text = "var a = 3;";
                    // Save all writes both open tabs, including the first one edited just before.
                    Click(Get<DevExpress.XtraBars.BarButtonItem>(editor, "btnSaveAll"));
                    Assert.Equal(box.Text, ReadDocument(wrapper, guid));
                    Assert.Equal("var a = 3;", ReadDocument(wrapper, faulty));
                    // Three versions: the first store, the single save on btnSave, and the save
                    // from btnSaveAll.
                    Assert.Equal(3, wrapper.GetDocumentVersions(faulty).Length);

                    string zip = Path.Combine(NewFolder(), "Scripts.zip");
                    // The export item sits in the tools sub menu; FileAnswer fills the save dialog
                    // with the zip path, and the success message is then confirmed.
                    List<string> seen = WithDialogs(() => Click(Get<DevExpress.XtraBars.BarButtonItem>(editor, "miExportScripts"), Get<DevExpress.XtraBars.BarSubItem>(editor, "miTools")), FileAnswer(zip));
                    Assert.Contains(seen, t => t.Contains("Scripte erfolgreich exportiert!"));
                    using (var archive = System.IO.Compression.ZipFile.OpenRead(zip))
                        Assert.Equal(new[] { "Anlegen.js", "Fehler.js", "Tastatur.js" }, archive.Entries.Select(e => e.FullName).OrderBy(n => n));
                }

                // Ctrl+R in the main window runs the script picked from the list
                WithDialogs(() => PressKeys(main, Keys.Control | Keys.R), f =>
                {
                    // The name is typed into the dialog's first text box; returning false lets
                    // WithDialogs confirm the dialog.
                    AllControls(f).OfType<TextBox>().First().Text = "Tastatur";
                    return false;
                });
                // The path is found only if the picked script ran.
                Assert.NotEqual("", wrapper.LookupRepositoryPath("¶Per Tastatur", "¶"));
            }
        }

        /// <summary>
        /// Downloads into a fresh folder; copy is passed by ref, and the file is read from whatever
        /// path it holds afterward.
        /// </summary>
        private static string ReadDocument(IELOIXWrapper wrapper, string guid)
        {
            string copy = Path.Combine(NewFolder(), "copy");
            wrapper.DownloadDocument(guid, ref copy);
            return File.ReadAllText(copy);
        }

        private static DevExpress.XtraTreeList.Nodes.TreeListNode FindNode(DevExpress.XtraTreeList.Nodes.TreeListNode parent, string caption)
        {
            // Expands only this node, not its descendants, so that its children exist before they
            // are searched by caption; First throws if none matches.
            parent.Expand(false);
            return parent.Nodes.First(n => n.Text == caption);
        }

        /// <summary>
        /// Sets the export, import and preview boxes and starts the run. The log is read right
        /// after the click, so the run must have finished by the time PerformClick returns.
        /// </summary>
        private static string RunGitTransfer(FormGitExportImport form, bool export, bool import, bool preview)
        {
            Get<DevExpress.XtraEditors.CheckEdit>(form, "chkExport").Checked = export;
            Get<DevExpress.XtraEditors.CheckEdit>(form, "chkImport").Checked = import;
            Get<DevExpress.XtraEditors.CheckEdit>(form, "chkPreview").Checked = preview;
            Get<DevExpress.XtraEditors.SimpleButton>(form, "cmdStart").PerformClick();
            return Get<DevExpress.XtraEditors.MemoEdit>(form, "memoLog").Text;
        }

        [Fact]
        public void GitTransferExportsPreviewsAndImportsAFolder()
        {
            IELOIXWrapper wrapper = TestEnvironment.LoginNewRepository();
            string folder = wrapper.CreateRepositoryPath("¶Administration¶Skripte", "¶");
            string guid = StoreText(wrapper, folder, "a", ".js", "eins");
            // Export target; the exported folder appears in it as a subfolder named after the
            // repository folder.
            string dir = NewFolder();

            using (FormCommander main = OpenMain())
            using (FormGitExportImport form = Open<FormGitExportImport>(main, "m_gitExportImportButton"))
            {
                Get<DevExpress.XtraEditors.ButtonEdit>(form, "txtExportDir").Text = dir;
                var tree = Get<DevExpress.XtraTreeList.TreeList>(form, "treeList");
                // Only the "Skripte" folder below the tree's first root is checked for the
                // transfer.
                FindNode(tree.Nodes[0], "Skripte").CheckState = CheckState.Checked;

                RunGitTransfer(form, true, false, false);
                Assert.Equal("eins", File.ReadAllText(Path.Combine(dir, "Skripte", "a.js")));
                // The export also writes a file named ".elo" at the top of the target directory.
                Assert.True(File.Exists(Path.Combine(dir, ".elo")));

                File.WriteAllText(Path.Combine(dir, "Skripte", "a.js"), "zwei");
                // b.js exists only on disk, so importing must create it in the repository.
                File.WriteAllText(Path.Combine(dir, "Skripte", "b.js"), "neu");
                // Import alone, as a preview: the log names each planned action and the repository
                // stays unchanged, as the "eins" read on the next lines shows.
                string log = RunGitTransfer(form, false, true, true);
                Assert.Contains("[Vorschau] AKTUALISIEREN Dokument: a.js", log);
                Assert.Contains("[Vorschau] ANLEGEN Dokument: b.js", log);
                Assert.Equal("eins", ReadDocument(wrapper, guid));

                // The same import without preview updates a.js as a new content and creates b
                // under the same folder.
                RunGitTransfer(form, false, true, false);
                Assert.Equal("zwei", ReadDocument(wrapper, guid));
                Assert.Equal("neu", ReadDocument(wrapper, wrapper.LookupRepositoryPath("¶Administration¶Skripte¶b", "¶")));
            }
        }

        [Fact]
        public void GitSyncCarriesEachSidesChangeAndAsksOnAConflict()
        {
            IELOIXWrapper wrapper = TestEnvironment.LoginNewRepository();
            string folder = wrapper.CreateRepositoryPath("¶Administration¶Skripte", "¶");
            string guid = StoreText(wrapper, folder, "a", ".js", "eins");
            // file is the path that the export writes for a.js: the folder's name, then the
            // document's name and extension.
            string dir = NewFolder(), file = Path.Combine(dir, "Skripte", "a.js");

            // The folder is selected in the archive tree before the transfer window opens.
            using (FormCommander main = OpenMain(folder))
            using (FormGitExportImport form = Open<FormGitExportImport>(main, "m_gitExportImportButton"))
            {
                Get<DevExpress.XtraEditors.ButtonEdit>(form, "txtExportDir").Text = dir;
                // Here the tree's first root node itself is checked.
                Get<DevExpress.XtraTreeList.TreeList>(form, "treeList").Nodes[0].CheckState = CheckState.Checked;
                // With export and import both on and nothing changed yet, the document is logged
                // as unchanged, and the file is written on disk.
                Assert.Contains("UNVERÄNDERT Dokument: a.js", RunGitTransfer(form, true, true, false));
                Assert.Equal("eins", File.ReadAllText(file));

                File.WriteAllText(file, "Datei");
                // Only the file changed, so the sync carries it into the repository.
                RunGitTransfer(form, true, true, false);
                Assert.Equal("Datei", ReadDocument(wrapper, guid));

                StoreVersion(wrapper, guid, "Repository");
                // Only the repository changed, so the sync carries it back into the file.
                RunGitTransfer(form, true, true, false);
                Assert.Equal("Repository", File.ReadAllText(file));

                File.WriteAllText(file, "beide: Datei");
                StoreVersion(wrapper, guid, "beide: Repository");
                // Both sides changed, so the sync asks; the callback answers every modal form with
                // Yes, after which the file's text wins on both sides.
                List<string> seen = WithDialogs(() => RunGitTransfer(form, true, true, false),
                    f => { f.DialogResult = DialogResult.Yes; return true; });
                Assert.Contains(seen, t => t.Contains("sowohl im Dateisystem als auch in ELO"));
                Assert.Equal("beide: Datei", ReadDocument(wrapper, guid));
                Assert.Equal("beide: Datei", File.ReadAllText(file));
            }
        }

        /// <summary>
        /// Adds a new version to the document from a fresh a.js file, so its content becomes text.
        /// </summary>
        private static void StoreVersion(IELOIXWrapper wrapper, string guid, string text)
        {
            string file = Path.Combine(NewFolder(), "a.js");
            File.WriteAllText(file, text);
            wrapper.StoreDocumentVersion(guid, file, null);
        }

        [Fact]
        public void ObjectEditorShowsSchemaObjectsAndSavesMaskAndAspectLines()
        {
            ELOIXWrapper wrapper = (ELOIXWrapper)TestEnvironment.LoginNewRepository();
            var ix = wrapper.IndexServer;
            // A mask with one line is checked in directly on the index server, so the editor has a
            // document type to show.
            ix.checkinDocMask(new EloixClient.IndexServer.DocMask { name = "Rechnung", lines = new[] { new EloixClient.IndexServer.DocMaskLine { key = "BETRAG", name = "Betrag" } } },
                EloixClient.IndexServer.DocMaskC.mbAll, EloixClient.IndexServer.LockC.NO);
            // A keyword list with one child, which the editor shows as a node captioned by its
            // text.
            ix.checkinKeywords(new[] { new EloixClient.IndexServer.Keyword { id = "Farben", children = new[] { new EloixClient.IndexServer.Keyword { id = "Farben.1", text = "rot" } } } });
            // The aspect's packageName equals the guid of the package level added below, so the
            // editor lists it under that level.
            var aspect = new EloixClient.IndexServer.Aspect { name = "Adresse", packageName = "(L1)" };
            aspect.lines["ORT"] = new EloixClient.IndexServer.AspectLine { key = "ORT", displayName = "Ort" };
            string aspectGuid = ix.checkinAspect(aspect, null, EloixClient.IndexServer.LockC.NO);
            // Packages are written through a repository opened by the index server URL, and Save
            // stores the added package.
            var repository = EloixClient.Server.IXRepository.Open(wrapper.Config.IndexServerURL, false);
            repository.Data.Packages.Add(new EloixClient.IndexServer.Package { guid = "(P1)", name = "Kunden",
                levels = { new EloixClient.IndexServer.PackageLevelData { guid = "(L1)", name = "Basis", level = 1 } } });
            repository.Save();

            // Both statics are set to null while the editor is open and put back in the finally
            // block, so later tests see their former values.
            var registry = Program.ConnectionRegistry;
            var profiles = Program.ProfileManager;
            using (FormCommander main = OpenMain())
            try
            {
                Program.ConnectionRegistry = null;
                Program.ProfileManager = null;
                using (FormObjectEditor form = Open<FormObjectEditor>(main, "m_objectEditorButton"))
                {
                    var tree = Get<DevExpress.XtraTreeList.TreeList>(form, "m_tree");
                    var grid = Get<DevExpress.XtraGrid.Views.Grid.GridView>(form, "m_gridView");
                    var global = FindNode(tree.Nodes[0], "Global Objects");
                    // The keyword appears as Global Objects, Keyword Lists, the list, and then its
                    // child.
                    Assert.Equal("rot", FindNode(FindNode(FindNode(global, "Keyword Lists"), "Farben"), "rot").Text);

                    // Focusing the mask's node fills the grid with its lines; row 0 is the single
                    // line, whose name shows in the Caption column.
                    tree.FocusedNode = FindNode(FindNode(global, "Document types"), "Rechnung");
                    Assert.Equal("Betrag", grid.GetRowCellValue(0, "Caption"));
                    grid.SetRowCellValue(0, "Caption", "Rechnungsbetrag");
                    // Saving reports through a message, which WithDialogs confirms and records.
                    List<string> seen = WithDialogs(() => Get<DevExpress.XtraEditors.SimpleButton>(form, "m_saveButton").PerformClick());
                    Assert.Contains(seen, t => t.Contains("Maske wurde gespeichert."));
                    // Read back from the index server: the new caption is stored as the line's
                    // name.
                    Assert.Equal("Rechnungsbetrag", ix.checkoutDocMask("Rechnung", null, EloixClient.IndexServer.LockC.NO).lines[0].name);

                    // The level's caption is its number and its name: level 1 with name "Basis"
                    // gives "1 - Basis".
                    var level = FindNode(FindNode(FindNode(tree.Nodes[0], "Packages"), "Kunden"), "1 - Basis");
                    tree.FocusedNode = FindNode(FindNode(level, "Aspects"), "Adresse");
                    grid.SetRowCellValue(0, "DisplayName", "Wohnort");
                    seen = WithDialogs(() => Get<DevExpress.XtraEditors.SimpleButton>(form, "m_saveButton").PerformClick());
                    Assert.Contains(seen, t => t.Contains("Aspect wurde gespeichert."));
                    // The edited DisplayName is stored on the aspect line under its key.
                    Assert.Equal("Wohnort", ix.checkoutAspect(aspectGuid, null, EloixClient.IndexServer.LockC.NO).lines["ORT"].displayName);
                }
            }
            finally
            {
                Program.ConnectionRegistry = registry;
                Program.ProfileManager = profiles;
            }
        }

        [Fact]
        public void LocalizationFilesFromDiskAndRepositoryAreEditedSideBySide()
        {
            IELOIXWrapper wrapper = TestEnvironment.LoginNewRepository();
            string dir = NewFolder();
            File.WriteAllText(Path.Combine(dir, "texte_de.properties"), "gruss=Hallo\nende=Tsch\\u00fcss\n");
            // The English file lacks the second key, which the test fills in through the editor.
            File.WriteAllText(Path.Combine(dir, "texte_en.properties"), "gruss=Hello\n");
            string folder = wrapper.CreateRepositoryPath("¶Sprachen", "¶");
            // Stored with an empty extension and the full file name as name, so the repository
            // entry carries the properties file name.
            StoreText(wrapper, folder, "app_de.properties", "", "a=b");

            using (FormCommander main = OpenMain(folder))
            {
                // from disk: nothing chosen is refused; both files side by side, the English one saved
                List<string> seen = WithDialogs(() => ClickRibbon(main, "m_editLocalizationButton"), f =>
                {
                    if (f is FormLocalizationSourceDialog source)
                    {
                        // after the timer's turn, so that the message shown is answered too
                        source.BeginInvoke((Action)(() =>
                        {
                            source.PrefillFolderPath(dir);
                            var files = Get<DevExpress.XtraEditors.CheckedListBoxControl>(source, "m_clbFiles");
                            // Both files unchecked: OK is refused with a message, which the
                            // callback leaves to WithDialogs' default confirm.
                            files.SetItemChecked(0, false);
                            files.SetItemChecked(1, false);
                            Get<DevExpress.XtraEditors.SimpleButton>(source, "m_btnOk").PerformClick();
                            // Checking both files again lets the second OK open the editor.
                            files.SetItemChecked(0, true);
                            files.SetItemChecked(1, true);
                            Get<DevExpress.XtraEditors.SimpleButton>(source, "m_btnOk").PerformClick();
                        }));
                        return true;
                    }
                    // Other forms, such as the refusal message, get the default confirm.
                    if (!(f is FormLocalizationEditor editor)) return false;
                    var view = Get<DevExpress.XtraGrid.Views.Grid.GridView>(editor, "m_view");
                    // Rows follow the keys of the files in order, so row 1 is the second key;
                    // column Lang_0 holds the German value, Lang_1 the English one.
                    Assert.Equal("Tschüss", view.GetRowCellValue(1, "Lang_0"));
                    view.SetRowCellValue(1, "Lang_1", "Goodbye");
                    Click(Get<DevExpress.XtraBars.BarButtonItem>(editor, "m_btnSave"));
                    // The editor is closed here and true returned, so WithDialogs does not confirm
                    // it.
                    editor.Close();
                    return true;
                });
                Assert.Contains(seen, t => t.Contains("Bitte mindestens eine Sprachdatei auswählen."));
                // The English file is written with both keys in row order, the second now filled
                // in.
                Assert.Equal("gruss=Hello\nende=Goodbye\n", File.ReadAllText(Path.Combine(dir, "texte_en.properties")));

                // from the repository: the files of the selected folder
                string shown = null;
                WithDialogs(() => ClickRibbon(main, "m_editLocalizationButton"), f =>
                {
                    if (f is FormLocalizationSourceDialog source)
                    {
                        // Index 1 picks the repository as the source; with the folder selected in
                        // the archive tree, its files are loaded.
                        Get<DevExpress.XtraEditors.RadioGroup>(source, "m_rgSource").SelectedIndex = 1;
                        Get<DevExpress.XtraEditors.SimpleButton>(source, "m_btnOk").PerformClick();
                        return true;
                    }
                    if (!(f is FormLocalizationEditor editor)) return false;
                    var view = Get<DevExpress.XtraGrid.Views.Grid.GridView>(editor, "m_view");
                    // Row 0 of the stored file: key and value joined again as "a=b".
                    shown = view.GetRowCellValue(0, "Key") + "=" + view.GetRowCellValue(0, "Lang_0");
                    editor.Close();
                    return true;
                });
                Assert.Equal("a=b", shown);
            }
        }

        [Fact]
        public void BusinessSolutionsReportIsBuiltAndSavedAsHtml()
        {
            ELOIXWrapper wrapper = (ELOIXWrapper)TestEnvironment.LoginNewRepository();
            ELODocMask mask = new ELODocMask { Name = "ELO Business Solution" };
            // The mask has one line, whose key the solution folder below fills.
            mask.Lines.Add(new ELODocMaskLine("BS_VERSION_NO", "Version"));
            wrapper.WriteMask(mask);
            string parent = wrapper.CreateRepositoryPath("¶Administration¶Business Solutions", "¶");
            // The folder uses the mask named above; the report is expected to list it with its
            // version.
            ELORepositoryNode solution = wrapper.ReadNode(wrapper.CreateFolder(parent, "Rechnungswesen", "ELO Business Solution"));
            solution.Keys.SetValue("BS_VERSION_NO", "1.02");
            wrapper.WriteNode(solution);
            // The build.json under the ".eloinst" subfolder supplies the setup name and workflow
            // template the HTML must contain.
            string eloinst = wrapper.CreateFolder(solution.GUID, ".eloinst", null);
            StoreText(wrapper, eloinst, "build", ".json", "{ \"setupName\": \"rewe-setup\", \"workflowTemplates\": [\"Freigabe\"] }");

            using (FormCommander main = OpenMain())
            using (FormExportBusinessSolutions form = Open<FormExportBusinessSolutions>(main, "m_exportBusinessSolutionsButton"))
            {
                var save = Get<DevExpress.XtraEditors.SimpleButton>(form, "m_btnSave");
                // The run finishes later; the save button becomes enabled once the report is
                // built, which PumpUntil waits for.
                Get<DevExpress.XtraEditors.SimpleButton>(form, "m_btnRun").PerformClick();
                TestEnvironment.PumpUntil(() => save.Enabled);
                string log = Get<DevExpress.XtraEditors.MemoEdit>(form, "m_log").Text;
                Assert.Contains("BS: Rechnungswesen", log);
                Assert.Contains("Version: 1.02", log);
                // The log counts the solutions collected: here the one folder created.
                Assert.Contains("1 Business Solutions gesammelt.", log);

                string html = Path.Combine(NewFolder(), "bericht.html");
                // After saving, the file is opened through the shell; without a program for .html
                // files that start fails.
                WithDialogs(() => { try { save.PerformClick(); } catch (System.ComponentModel.Win32Exception) { } }, FileAnswer(html));
                string text = File.ReadAllText(html);
                Assert.Contains("Rechnungswesen", text);
                Assert.Contains("rewe-setup", text);
                Assert.Contains("Freigabe", text);
            }
        }

        [Fact]
        public void FlowsReportEndsAtPowerShell()
        {
            TestEnvironment.LoginNewRepository();
            // Folder in the program's base directory where the report scripts are looked for; it
            // is created and deleted by this test.
            string scripts = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Scripts", "FlowsReport");
            using (FormCommander main = OpenMain())
            using (FormFlowsReport form = Open<FormFlowsReport>(main, "m_flowsReportButton"))
            {
                var log = Get<DevExpress.XtraEditors.MemoEdit>(form, "m_log");
                // Already on opening, the log reports the module missing.
                Assert.Contains("ELOFlowsReport.psm1 wurde nicht gefunden", log.Text);
                List<string> seen = WithDialogs(() => Get<DevExpress.XtraEditors.SimpleButton>(form, "m_btnRun").PerformClick());
                // Running with no package selected is refused with a message.
                Assert.Contains(seen, t => t.Contains("Bitte mindestens ein Paket auswählen."));

                // With the report scripts in place the package list is asked of PowerShell,
                // which this machine lacks.
                Directory.CreateDirectory(scripts);
                // An empty module file is enough to get past the check that the file exists.
                File.WriteAllText(Path.Combine(scripts, "ELOFlowsReport.psm1"), "");
                try
                {
                    Get<DevExpress.XtraEditors.SimpleButton>(form, "m_btnLoadPackages").PerformClick();
                    // Loading the packages runs in the background; the test waits until the log
                    // shows the load error.
                    TestEnvironment.PumpUntil(() => log.Text.Contains("Fehler beim Laden der Pakete"));
                }
                finally
                {
                    // Removes the whole Scripts directory, so the module is missing again for
                    // later runs.
                    Directory.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Scripts"), true);
                }
            }
        }

        /// <summary>Checks the nodes of these names in the tree of a dialog and confirms it.</summary>
        private static Func<Form, bool> CheckInTree(params string[] names)
        {
            return f =>
            {
                // Only the children of the tree's root nodes are matched by text; deeper nodes and
                // roots are never checked.
                TreeView tree = AllControls(f).OfType<TreeView>().First();
                foreach (TreeNode node in tree.Nodes)
                    foreach (TreeNode child in node.Nodes)
                        if (names.Contains(child.Text)) child.Checked = true;
                // The dialog is confirmed with its accept button and true is returned, so
                // WithDialogs does not confirm it a second time.
                f.AcceptButton.PerformClick();
                return true;
            };
        }

        /// <summary>Answers the bulk reset: the users chosen in the user tree, the key files wanted or not.</summary>
        private static Func<Form, bool> BulkReset(bool keyFiles)
        {
            return f =>
            {
                // Forms other than the bulk reset, such as messages, get WithDialogs' default
                // confirm.
                if (!(f is FormBulkReset form)) return false;
                // As in the localization test, the clicks are posted to the form's message queue
                // and run after this tick returns, so the user tree that cmdSelect opens is
                // answered by a later tick.
                form.BeginInvoke((Action)(() =>
                {
                    Get<Button>(form, "cmdSelect").PerformClick();
                    // Password tracking is always on, so the new passwords are written to the file
                    // read by the test.
                    form.TrackPasswords = true;
                    form.StoreKeyFiles = keyFiles;
                    Get<Button>(form, "cmdOK").PerformClick();
                }));
                return true;
            };
        }

        [Fact]
        public void BulkResetGivesTheChosenUsersNewPasswordsAndWritesThemToTheFile()
        {
            ELOIXWrapper wrapper = (ELOIXWrapper)TestEnvironment.LoginNewRepository();
            wrapper.WriteUser(new ELOUserInfo { UserName = "anna" });
            wrapper.WriteUser(new ELOUserInfo { UserName = "bert" });
            // File read after the reset; it is deleted first so its lines come only from this run,
            // and File.Delete does not throw when the file is absent.
            string file = Path.Combine(Program.TempPath, "UserPasswords.txt");
            File.Delete(file);

            using (FormCommander main = OpenMain())
            {
                // The file of new passwords is opened through the shell; without a program for
                // .txt files that start fails.
                Func<Form, bool> users = CheckInTree("anna"), reset = BulkReset(false);
                // The shell start failure arrives wrapped in a TargetInvocationException, and only
                // that case is swallowed. User tree forms get the tree callback, all others the
                // reset callback.
                WithDialogs(() => { try { ClickRibbon(main, "m_userManagerButton"); } catch (TargetInvocationException e) when (e.InnerException is System.ComponentModel.Win32Exception) { } },
                    f => f is FormUserTree ? users(f) : reset(f));
                // Single requires exactly one line, so only the checked user was reset.
                string line = File.ReadAllLines(file).Single();
                Assert.StartsWith("anna;", line);
                string password = line.Substring("anna;".Length);
                // The new password must have the same length as the string literal it is compared
                // with.
                Assert.Equal("<default-password>".Length, password.Length);
                var config = new Belveza.Runtime.Wrappers.ELOIndexServerBS.Configuration.ELOIXConfig
                    { IndexServerURL = wrapper.Config.IndexServerURL, UserName = "anna", Password = password };
                // Logging in with the new password proves the reset reached the index server.
                new ELOIXWrapper(config).Login();

                // The key files need the classic client's COM server, which this machine lacks:
                // the run stops before any password is set.
                reset = BulkReset(true);
                List<string> seen = WithDialogs(() => { try { ClickRibbon(main, "m_userManagerButton"); } catch (TargetInvocationException e) when (e.InnerException is System.ComponentModel.Win32Exception) { } },
                    f => f is FormUserTree ? users(f) : reset(f));
                // The failure is shown as a dialog whose text begins with "Fehler: ".
                Assert.Contains(seen, t => t.StartsWith("Fehler: "));
                // The first run's password still works after the failed second run.
                new ELOIXWrapper(config).Login();
            }
        }

        [Fact]
        public void CheckPermissionsShowsTheRightsOfEachUserThroughTheirGroups()
        {
            ELOIXWrapper wrapper = (ELOIXWrapper)TestEnvironment.LoginNewRepository();
            ELOUserInfo group = new ELOUserInfo { UserName = "Buchhaltung", IsGroup = true };
            wrapper.WriteUser(group);
            // The first user is a member of the group; the second is in no group.
            wrapper.WriteUser(new ELOUserInfo { UserName = "anna", GroupList = new[] { group.ID } });
            wrapper.WriteUser(new ELOUserInfo { UserName = "bert" });
            ELORepositoryNode folder = wrapper.ReadNode(wrapper.CreateRepositoryPath("¶Rechnungen", "¶"));
            // The folder's ACL is built from the rights letters followed by the group's ID, so
            // only the group's member gets those rights.
            folder.ACL = "RWL" + group.ID;
            wrapper.WriteNode(folder);

            using (FormCommander main = OpenMain(folder.GUID))
            using (FormCheckPermissions form = Open<FormCheckPermissions>(main, "m_checkPermissionsButton"))
            {
                var check = Get<DevExpress.XtraEditors.SimpleButton>(form, "cmdCheck");
                // Checking with no names entered is refused with a message.
                Assert.Contains(WithDialogs(() => check.PerformClick()), t => t.Contains("Bitte mindestens einen Benutzer oder eine Gruppe eingeben."));

                // One name per line; the result columns follow this order.
                Get<DevExpress.XtraEditors.MemoEdit>(form, "memUsers").Text = "anna\r\nbert";
                check.PerformClick();
                var table = (System.Data.DataTable)Get<DevExpress.XtraGrid.GridControl>(form, "gridResults").DataSource;
                // Each row holds the right's name, then one column per user: the group member has
                // it, the other user has not.
                Assert.Equal(new object[] { "Lesen", "Ja", "Nein" }, table.Rows[0].ItemArray);
                Assert.Equal(new object[] { "Schreiben", "Ja", "Nein" }, table.Rows[1].ItemArray);
                // Delete is not in the ACL, so neither user has it; row 2 is not checked.
                Assert.Equal(new object[] { "Löschen", "Nein", "Nein" }, table.Rows[3].ItemArray);
            }
        }

        [Fact]
        public void ConnectionListShowsTheOpenSessions()
        {
            ELOIXWrapper wrapper = (ELOIXWrapper)TestEnvironment.LoginNewRepository();
            wrapper.WriteUser(new ELOUserInfo { UserName = "anna" });
            wrapper.SetUserPassword("anna", "a");
            // A second session, opened by logging in as the new user, must appear in the list next
            // to the administrator's.
            new ELOIXWrapper(new Belveza.Runtime.Wrappers.ELOIndexServerBS.Configuration.ELOIXConfig
                { IndexServerURL = wrapper.Config.IndexServerURL, UserName = "anna", Password = "a" }).Login();

            using (FormCommander main = OpenMain())
            using (FormConnectionList form = Open<FormConnectionList>(main, "Verbindungen"))
            {
                var table = (System.Data.DataTable)Get<BindingSource>(form, "bsConnectionList").DataSource;
                // Each entry shows the user name with its ID in parentheses; the administrator has
                // ID 0. The rows are sorted before comparing, since their order in the table is
                // not checked.
                Assert.Equal(new[] { "Administrator (0)", "anna (" + wrapper.GetUserInfo("anna").ID + ")" },
                    table.Rows.Cast<System.Data.DataRow>().Select(r => (string)r["User"]).OrderBy(u => u));
                // The status counts both sessions.
                Assert.Equal("2 aktive Verbindungen.", Get<ToolStripStatusLabel>(form, "sbLblStatus").Text);
            }
        }

        [Fact]
        public void MoveDocumentsCarriesAFoldersDocumentsToAnotherStoragePath()
        {
            ELOIXWrapper wrapper = (ELOIXWrapper)TestEnvironment.LoginNewRepository();
            // A second storage path; checkinStorage returns its numeric id, compared below with
            // the document's path.
            int archive = wrapper.IndexServer.checkinStorage(new EloixClient.IndexServer.StoreInfo { name = "Langzeit" });
            string folder = wrapper.CreateRepositoryPath("¶Akten", "¶");
            string guid = StoreText(wrapper, folder, "Vertrag", ".txt", "Inhalt");

            using (FormCommander main = OpenMain(folder))
            using (FormCountEntries form = Open<FormCountEntries>(main, "m_moveDocumentsButton"))
            {
                // Field cmdCancel is the button that starts the move.
                var start = Get<DevExpress.XtraEditors.SimpleButton>(form, "cmdCancel");
                // With the default target equal to the source, the move is refused with a message.
                Assert.Contains(WithDialogs(() => start.PerformClick()), t => t.Contains("Ziel-Archivpfad darf nicht mit dem Quell-Archivpfad übereinstimmen."));
                // Index 1 picks a different storage path than the current one.
                Get<DevExpress.XtraEditors.ComboBoxEdit>(form, "cboTargetStoragePath").SelectedIndex = 1;
                Assert.Empty(WithDialogs(() => start.PerformClick()));
                // The document's path field now holds the new storage path's id.
                Assert.Equal(archive, wrapper.IndexServer.checkoutSord(guid, EloixClient.IndexServer.EditInfoC.mbSord, EloixClient.IndexServer.LockC.NO).sord.path);
                // The content is still readable after the move.
                Assert.Equal("Inhalt", ReadDocument(wrapper, guid));
            }
        }

        [Fact]
        public void RemoveLockFreesAnEntryLockedByAnotherUser()
        {
            ELOIXWrapper wrapper = (ELOIXWrapper)TestEnvironment.LoginNewRepository();
            wrapper.WriteUser(new ELOUserInfo { UserName = "anna" });
            wrapper.SetUserPassword("anna", "a");
            // Stored under parent id "1"; the entry is then selected directly by its id in
            // OpenMain.
            string guid = StoreText(wrapper, "1", "Vertrag", ".txt", "Inhalt");
            ELOIXWrapper anna = new ELOIXWrapper(new Belveza.Runtime.Wrappers.ELOIndexServerBS.Configuration.ELOIXConfig
                { IndexServerURL = wrapper.Config.IndexServerURL, UserName = "anna", Password = "a" });
            anna.Login();
            // The lock is set in the second user's session, so the administrator sees an entry
            // locked by someone else.
            anna.IndexServer.lockSord(guid, true);

            using (FormCommander main = OpenMain(guid))
            {
                // The button is enabled for the selected entry, which was locked by the other
                // session.
                Assert.True(Get<DevExpress.XtraBars.BarItem>(main, "m_removeLockButton").Enabled);
                ClickRibbon(main, "m_removeLockButton");
            }
            // Read after the window is closed: a LockID of -1 means the entry is no longer locked.
            Assert.Equal(-1, wrapper.ReadNode(guid).LockID);
        }

        [Fact]
        public void AboutFromTheHelpButtonAndExitFromTheRibbon()
        {
            TestEnvironment.LoginNewRepository();
            using (FormCommander main = OpenMain())
            {
                // The help button's About dialog must name the program and a version.
                Assert.Contains(WithDialogs(() => ClickRibbon(main, "m_helpButton")), t => t.StartsWith("About ECMCommander") && t.Contains("Version "));
                ClickRibbon(main, "miFileExit");
                // Exit hides the main window and leaves the COM server stack not ready.
                Assert.False(main.Visible);
                Assert.False(ECMCommander.ComServer.ELOComServerStack.IsReady);
            }
        }

        [Fact]
        public void TrayMenuShowsTheLogFileAboutAndExits()
        {
            TestEnvironment.LoginNewRepository();
            using (FormCommander main = OpenMain())
            {
                // the program configures no log file
                Assert.Contains(WithDialogs(() => Get<ToolStripMenuItem>(main, "miNILogFile").PerformClick()), t => t.StartsWith("Kein Logging aktiviert."));
                // The tray menu opens the same About dialog.
                Assert.Contains(WithDialogs(() => Get<ToolStripMenuItem>(main, "miMenuAbout").PerformClick()), t => t.StartsWith("About ECMCommander"));
                Get<ToolStripMenuItem>(main, "miNIExit").PerformClick();
                Assert.False(main.Visible);
            }
        }

        [Fact]
        public void CtrlBSavesAScreenshotOfTheWindow()
        {
            TestEnvironment.LoginNewRepository();
            using (FormCommander main = OpenMain())
            {
                // Exactly one dialog appears; its text starts with the notice and ends with the
                // image path on its last line.
                string text = WithDialogs(() => PressKeys(main, Keys.Control | Keys.B)).Single();
                Assert.StartsWith("Screenshot gespeichert:", text);
                // The last line, trimmed, is the file path: a text "Screenshot
                // gespeichert:\nC:\x.png" gives "C:\x.png". The image must have the window's size.
                using (var image = System.Drawing.Image.FromFile(text.Split('\n').Last().Trim()))
                    Assert.Equal(main.Size, image.Size);
            }
        }

        [Fact]
        public void CtrlPOpensTheProfileManagerAndSavesItsProfiles()
        {
            TestEnvironment.LoginNewRepository();
            using (FormCommander main = OpenMain())
            {
                WithDialogs(() => PressKeys(main, Keys.Control | Keys.P), f =>
                {
                    if (!(f is FormProfileManager form)) return false;
                    // A new profile is named here; returning false lets WithDialogs confirm the
                    // manager, which stores its profiles.
                    form.AddProfile().ProfileName = "Testprofil";
                    return false;
                });
                // The profile file on disk must contain the new name.
                Assert.Contains("Testprofil", File.ReadAllText(Program.ProfileManager.FileName));
            }
        }

        [Fact]
        public void SkinChosenInTheRibbonIsAppliedAndKept()
        {
            TestEnvironment.LoginNewRepository();
            // Skin in use before the test, put back in the finally block.
            string before = DevExpress.LookAndFeel.UserLookAndFeel.Default.SkinName;
            using (FormCommander main = OpenMain())
            try
            {
                // Skin items are captioned "Skin: " plus the skin name; the last one that is not
                // the current skin is picked.
                var skin = Get<DevExpress.XtraBars.BarSubItem>(main, "m_skinDropDownButton").ItemLinks.Cast<DevExpress.XtraBars.BarItemLink>()
                    .Select(l => l.Item).Last(i => i.Caption != "Skin: " + before);
                // The drop-down is opened first, so the chosen skin's item can be clicked.
                ClickRibbon(main, "m_skinDropDownButton");
                TestEnvironment.ClickItem(skin);
                Assert.Equal(skin.Caption, "Skin: " + DevExpress.LookAndFeel.UserLookAndFeel.Default.SkinName);
                // The chosen skin is stored in the program's configuration, so a fresh Load
                // returns it.
                Assert.Equal(DevExpress.LookAndFeel.UserLookAndFeel.Default.SkinName, ECMCommander.Configuration.ECMCommanderConfig.Load().SkinName);
            }
            finally
            {
                main.SetSkin(before);
            }
        }

        [Fact]
        public void AIChatGivesTheCodesOwnAnswer()
        {
            TestEnvironment.LoginNewRepository();
            using (FormCommander main = OpenMain())
                Assert.Contains(WithDialogs(() => ClickRibbon(main, "btnAIChat")), t => t.Contains("No config for AI has been made in commander config file"));
        }

        [Fact]
        public void RegisterComServerEndsAtTheRegistry()
        {
            TestEnvironment.LoginNewRepository();
            using (FormCommander main = OpenMain())
            {
                // Stays null, since WithDialogs throws before it returns.
                List<string> seen = null;
                // Windows has the key HKCU\SOFTWARE\Classes to write the server under; this machine's
                // registry (Mono's stand-in) has none, so registering fails there.
                var error = Assert.Throws<TargetInvocationException>(() => seen = WithDialogs(() => ClickRibbon(main, "m_registerComServerButton"), f =>
                {
                    // The registration dialog gets a name in its first text box and is confirmed
                    // by WithDialogs; other forms are only confirmed.
                    if (!(f is FormRegisterComServer)) return false;
                    AllControls(f).OfType<TextBox>().First().Text = "ECMCommander.Test";
                    return false;
                }));
                // The error surfaces as a NullReferenceException thrown inside RegisterCOMServer,
                // wrapped by the reflection call.
                Assert.IsType<NullReferenceException>(error.InnerException);
                Assert.Contains("RegisterCOMServer", error.InnerException.StackTrace);
            }
        }

        /// <summary>
        /// Starts the program as a user does and cancels its login window: from then on the test
        /// process has the program as its entry assembly, where the program's code looks for its
        /// embedded files (Utils.GetResourceStream).
        /// </summary>
        private static void StartProgram()
        {
            // Once an entry assembly is set, the program is already started in this AppDomain and
            // is not started again.
            if (Assembly.GetEntryAssembly() != null) return;
            // ExecuteAssembly runs the program's Main and returns when Main does; every modal form
            // it shows, including the login window, is cancelled.
            WithDialogs(() => AppDomain.CurrentDomain.ExecuteAssembly(typeof(Program).Assembly.Location, new string[0]),
                f => { f.DialogResult = DialogResult.Cancel; return true; });
        }

        private static object Sql(string database, string sql, params object[] values)
        {
            // Each call opens and disposes its own connection through the DSN defined by the
            // licence test's odbc.ini.
            using (var connection = new System.Data.Odbc.OdbcConnection("DSN=ECMCommanderTest;UID=ecm;PWD=x;DATABASE=" + database))
            using (var command = connection.CreateCommand())
            {
                connection.Open();
                command.CommandText = sql;
                // ODBC binds "?" placeholders by position; the names p0, p1 and so on only need to
                // be distinct.
                foreach (object v in values) command.Parameters.AddWithValue("p" + command.Parameters.Count, v);
                // Gives the first column of the first row, or null for statements without rows
                // such as CREATE and INSERT.
                return command.ExecuteScalar();
            }
        }

        [Fact]
        public void LicenceKeyAndDatabaseTasksWorkOnTheRepositoryDatabases()
        {
            // The PostgreSQL server that .ci/run starts; the DSN, databases and tables are made here.
            string host = Environment.GetEnvironmentVariable("ECMCOMMANDER_TEST_PGHOST");
            // Without the host variable, the test stops at once with a message that names it.
            Assert.False(string.IsNullOrEmpty(host), "ECMCOMMANDER_TEST_PGHOST fehlt: der PostgreSQL-Server aus .ci/run läuft nicht");
            string ini = Path.Combine(NewFolder(), "odbc.ini");
            // Defines the DSN that Sql and the connection profile use: the PostgreSQL Unicode
            // driver on the given host and port 5432.
            File.WriteAllText(ini, "[ECMCommanderTest]\nDriver=PostgreSQL Unicode\nServername=" + host + "\nPort=5432\n");
            // ODBCINI points the ODBC driver manager at this file for its DSNs.
            Environment.SetEnvironmentVariable("ODBCINI", ini);
            // Both databases share one random suffix: am "am1a2b3c4d" gives dm "dm1a2b3c4d".
            string am = "am" + Guid.NewGuid().ToString("N").Substring(0, 8), dm = "dm" + am.Substring(2);
            Sql("postgres", "CREATE DATABASE " + am);
            Sql("postgres", "CREATE DATABASE " + dm);
            Sql(am, "CREATE TABLE amoptions (optid integer, remark varchar(80), optval varchar(200))");
            Sql(dm, "CREATE TABLE objekte (objid integer, objtype integer, objstatus integer, objchildcount integer, objdoc integer)");
            Sql(dm, "CREATE TABLE relation (parentid integer, objectid integer, relstatus integer)");
            Sql(dm, "CREATE TABLE elodmdocs (docid integer, ext varchar(10))");
            // folder 1 claims five children and has two (a third is deleted); documents 3 (PDF) and 4 (unknown type)
            foreach (int[] o in new[] { new[] { 1, 1, 5, 0 }, new[] { 2, 2, 0, 0 }, new[] { 3, 254, 0, 30 }, new[] { 4, 254, 0, 40 } })
                Sql(dm, "INSERT INTO objekte VALUES (?, ?, 0, ?, ?)", o[0], o[1], o[2], o[3]);
            // All relations have parent 1; the child with relstatus 1 is the deleted one.
            foreach (int[] r in new[] { new[] { 2, 0 }, new[] { 3, 0 }, new[] { 4, 1 } })
                Sql(dm, "INSERT INTO relation VALUES (1, ?, ?)", r[0], r[1]);
            // Rows keyed by the objdoc values 30 and 40 of documents 3 and 4.
            Sql(dm, "INSERT INTO elodmdocs VALUES (30, ?), (40, ?)", "PDF", "xyz");

            // The connection profile is replaced with one that points at the two new databases and
            // is put back in the finally block.
            var profile = Program.ConnectionProfile;
            Program.ConnectionProfile = new ECMCommander.Configuration.ConnectionProfile
                { DBDSNName = "ECMCommanderTest", DBUserName = "ecm", DBPassword = "x", AccessManagerDBName = am, DocumentManagerDBName = dm };
            try
            {
                using (FormCommander main = OpenMain())
                {
                    string shown = null;
                    // Records the key the dialog shows before changing it. The first run sees ""
                    // and enters "Testwert 1"; the second sees "Testwert 1" and enters "Testwert
                    // 2". Returning false lets WithDialogs confirm, which saves.
                    Func<Form, bool> key = f =>
                    {
                        if (!(f is FormLicenseKey form)) return false;
                        shown = form.AMLicenseKey;
                        Get<TextBox>(form, "txtAMLicenseKey").Text = "Testwert " + (shown == "" ? 1 : 2);
                        return false;
                    };
                    WithDialogs(() => ClickRibbon(main, "Lizenzschlüssel"), key);
                    Assert.Equal("", shown);
                    WithDialogs(() => ClickRibbon(main, "Lizenzschlüssel"), key);
                    Assert.Equal("Testwert 1", shown);
                    // A direct connection reads the last saved key from the database.
                    Assert.Equal("Testwert 2", new ELODirectConnection().GetAMLicenseKey());
                    // The second save updated the one row instead of adding another; PostgreSQL's
                    // COUNT returns a 64-bit integer, hence 1L.
                    Assert.Equal(1L, Sql(am, "SELECT COUNT(*) FROM amoptions"));

                    // The program must be started before the database tasks run.
                    StartProgram();
                    Assert.Empty(WithDialogs(() => ClickRibbon(main, "Kinderanzahl korrigieren")));
                    Assert.Empty(WithDialogs(() => ClickRibbon(main, "Dokumenttypen zuordnen")));
                    // The child count is set to the folder's two live relations, not the five
                    // claimed.
                    Assert.Equal(2, Sql(dm, "SELECT objchildcount FROM objekte WHERE objid = ?", 1));
                    // The PDF document's type changes to 255; the document with an unknown
                    // extension keeps 254.
                    Assert.Equal(255, Sql(dm, "SELECT objtype FROM objekte WHERE objid = ?", 3));
                    Assert.Equal(254, Sql(dm, "SELECT objtype FROM objekte WHERE objid = ?", 4));
                }
            }
            finally
            {
                Program.ConnectionProfile = profile;
            }
        }
    }
}
