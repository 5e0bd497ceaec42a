/*
 * Tests searching, filtering, exporting and saving searches, and the drag-to-clipboard feature of
 * the main window. Each test first calls newRepository, which fills the two instance fields and
 * the wrapper that later checks use. Each test then opens a main window, clicks ribbon items and
 * answers the dialogs they open through withDialogs. The hits are read from the private list of
 * the search results control, sorted so that the order does not matter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Configuration;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using ECMCommander.Forms;
using ECMCommander.UI;
using Xunit;
using static ECMCommander.Tests.TestEnvironment;

namespace ECMCommander.Tests
{
    /// <summary>
    /// Search (search mask, hits, filters, export, saved searches) and the clipboard, in a
    /// repository with the document types "Rechnung" and "Vertrag".
    /// </summary>
    public class SearchTests
    {
        /// <summary>
        /// The administrator session of the current repository, set by newRepository.
        /// </summary>
        private IELOIXWrapper m_wrapper;
        /// <summary>
        /// Hold the ID of the first invoice and the ID of the ¶Akten folder that all documents are
        /// stored in. store needs m_folder to be set before it is called.
        /// </summary>
        private string m_mueller, m_folder;

        /// <summary>
        /// Three documents of two types below ¶Akten; "Rechnung Schmidt" is stored by the user
        /// Meier, the others by the administrator.
        /// </summary>
        private void newRepository()
        {
            m_wrapper = TestEnvironment.LoginNewRepository();
            // The concrete wrapper type is needed here, and below for the second user's session.
            ELOIXWrapper admin = (ELOIXWrapper)m_wrapper;
            admin.WriteMask(mask("Rechnung", "KUNDE", "BETRAG"));
            admin.WriteMask(mask("Vertrag", "PARTNER"));
            admin.WriteUser(new ELOUserInfo { UserName = "Meier" });
            admin.SetUserPassword("Meier", "pw");
            m_folder = admin.CreateRepositoryPath("¶Akten", "¶");
            m_mueller = store(admin, "Rechnung Müller", "Rechnung", "KUNDE", "Müller", new DateTime(2024, 1, 5));
            store(admin, "Vertrag Müller", "Vertrag", "PARTNER", "Müller", new DateTime(2023, 6, 1));
            // A second session logged in as the new user stores the third document. A created-by
            // filter can then tell that document apart from the other two.
            ELOIXWrapper meier = new ELOIXWrapper(new ELOIXConfig { IndexServerURL = admin.Config.IndexServerURL, UserName = "Meier", Password = "pw" });
            meier.Login();
            store(meier, "Rechnung Schmidt", "Rechnung", "KUNDE", "Schmidt", new DateTime(2024, 3, 5));
        }

        private static ELODocMask mask(string name, params string[] lines)
        {
            ELODocMask m = new ELODocMask { Name = name };
            foreach (string line in lines)
                m.Lines.Add(new ELODocMaskLine(line, line));
            return m;
        }

        private string store(IELOIXWrapper w, string name, string mask, string key, string value, DateTime date)
        {
            // A GUID file name keeps the stored files apart. Root is created first because a new
            // repository does not create it.
            string file = Path.Combine(TestEnvironment.Root, Guid.NewGuid().ToString("N") + ".txt");
            Directory.CreateDirectory(TestEnvironment.Root);
            File.WriteAllText(file, name);
            // The date argument becomes the document date that the hits, the date filter and the
            // exports show.
            return w.StoreDocument(file, null, name, string.Empty, DateTime.Now, date, mask, new[] { key }, new[] { value }, m_folder, null);
        }

        /// <summary>
        /// Runs action; each modal dialog it opens is handed to answer (which fills and closes it);
        /// a message box is closed with OK. Returns the titles and texts of the dialogs.
        /// </summary>
        private static List<string> withDialogs(Action action, Action<Form> answer = null)
        {
            List<string> seen = new List<string>();
            HashSet<Form> handled = new HashSet<Form>();
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (!f.Modal || !f.Visible || handled.Contains(f))
                        continue;
                    handled.Add(f);
                    FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                    // Records "title: text". The text part is empty for dialogs that are not
                    // message boxes, so a message becomes for example "Filter: Es gibt keine
                    // Treffer zum Filtern. Bitte zuerst suchen."
                    seen.Add(f.Text + ": " + (text != null ? (string)text.GetValue(f) : string.Empty));
                    // Only dialogs without msgbox_text go to answer, and every one of them goes to
                    // the same answer. Message boxes, and all dialogs when there is no answer, are
                    // closed with OK.
                    if (text == null && answer != null)
                        answer(f);
                    else
                        f.DialogResult = DialogResult.OK;
                }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                timer.Stop();
                timer.Dispose();
            }
            return seen;
        }

        /// <summary>Fills the search mask (the index line key gets value) and clicks "Suchen".</summary>
        private static Action<Form> searchFor(string shortName, string key = null, string value = null)
        {
            return f =>
            {
                FormMask mask = (FormMask)f;
                // The mask must be open in search mode, not in the mode that edits a document's
                // keywording.
                Assert.True(mask.SearchMode);
                // both buttons lie inside the dialog, at its bottom right
                foreach (Control button in new[] { (Control)mask.AcceptButton, (Control)mask.CancelButton })
                    Assert.True(mask.ClientRectangle.Contains(mask.RectangleToClient(button.RectangleToScreen(button.ClientRectangle))) && button.Visible);
                Get<TextEdit>(mask, "m_txtShortName").Text = shortName ?? string.Empty;
                if (key != null)
                    Get<List<KeyValuePair<ELODocMaskLine, TextEdit>>>(mask, "m_lineEdits").Single(p => p.Key.Name == key).Value.Text = value;
                mask.AcceptButton.PerformClick();
            };
        }

        /// <summary>Picks the row with this text in the list dialog (search box, then OK).</summary>
        private static Action<Form> pick(string value)
        {
            return f =>
            {
                // The first text box is taken to be the list dialog's search box. Confirming it
                // picks the matching row.
                AllControls(f).OfType<TextBox>().First().Text = value;
                f.AcceptButton.PerformClick();
            };
        }

        /// <summary>Answers a file dialog with a path and its Save button.</summary>
        private static Action<Form> saveAs(string path)
        {
            return f =>
            {
                // Unlike the other test file, this helper clicks Save at once, without pumping
                // while the folder loads.
                AllControls(f).OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                ((Button)f.AcceptButton).PerformClick();
            };
        }

        private static string[] hits(FormCommander form)
        {
            ListView list = Get<ListView>(Get<SearchResultsControl>(form, "searchResultsControl1"), "m_list");
            // Sorts the hit texts so the tests can compare them regardless of the list's order.
            return list.Items.Cast<ListViewItem>().Select(i => i.Text).OrderBy(t => t).ToArray();
        }

        private static BarItem maskButton(FormCommander form, string caption)
        {
            // The per-type search buttons are the items in the group whose Tag is an int. Single
            // fails if no button, or more than one, carries the caption.
            return TestEnvironment.Field<DevExpress.XtraBars.Ribbon.RibbonPageGroup>(form, "grpSearchMain").ItemLinks
                .Select(l => l.Item).Single(i => i.Tag is int && i.Caption == caption);
        }

        [Fact]
        public void SearchButtonsOfTheDocumentTypesOpenTheSearchMaskAndShowTheHits()
        {
            newRepository();
            using (FormCommander form = TestEnvironment.OpenMainWindow())
            {
                TestEnvironment.ClickNavigation(form, "nbiArchive");
                // the search button of a document type: the mask with its index lines, preset
                withDialogs(() => TestEnvironment.ClickItem(maskButton(form, "Rechnung")), f =>
                {
                    // The button of a document type opens the mask with that type already chosen.
                    Assert.Equal("Rechnung", Get<ComboBoxEdit>(f, "m_cmbMask").SelectedItem.ToString());
                    // "Mü" in the KUNDE line finds only the invoice. The contract with the same
                    // name uses PARTNER, which lies on another mask.
                    searchFor(null, "KUNDE", "Mü")(f);
                });
                Assert.Equal(new[] { "Rechnung Müller" }, hits(form));
                // the hits show in the group "Suche"; a hit selected is displayed
                NavBarShows(form, "grpSearch");
                // The single label of the results control gives the hit count.
                Assert.Contains("1 Treffer", AllControls(Get<SearchResultsControl>(form, "searchResultsControl1")).OfType<Label>().Single().Text);

                // the general search: all masks, by short name
                withDialogs(() => TestEnvironment.ClickItem(form, "rbtnDoSearch"), searchFor("Vertrag"));
                Assert.Equal(new[] { "Vertrag Müller" }, hits(form));
            }
        }

        /// <summary>Sets the range of the date filter dialog and confirms it.</summary>
        private static Action<Form> dates(DateTime from, DateTime to)
        {
            return f =>
            {
                // Sorts the pickers by their current values, so the earlier one gets from and the
                // later one gets to.
                DateTimePicker[] pickers = AllControls(f).OfType<DateTimePicker>().OrderBy(p => p.Value).ToArray();
                pickers[0].Value = from;
                pickers[1].Value = to;
                f.AcceptButton.PerformClick();
            };
        }

        /// <summary>Answers the list dialog with field and then the prompt for its value with value.</summary>
        private static Action<Form> indexField(string field, string value)
        {
            return f =>
            {
                // The filter first asks for the index field in a list dialog, then asks for its
                // value in a plain prompt.
                if (f is Belveza.Forms.SearchListDialog)
                    pick(field)(f);
                else
                {
                    AllControls(f).OfType<TextBox>().First().Text = value;
                    f.AcceptButton.PerformClick();
                }
            };
        }

        [Fact]
        public void FiltersNarrowTheHitsOfTheSearch()
        {
            newRepository();
            using (FormCommander form = TestEnvironment.OpenMainWindow())
            {
                withDialogs(() => TestEnvironment.ClickItem(form, "rbtnDoSearch"), searchFor("Rechnung"));
                // The second search has no criterion and replaces the first search's hits with all
                // five entries.
                withDialogs(() => TestEnvironment.ClickItem(form, "rbtnDoSearch"), searchFor(null));
                Assert.Equal(new[] { "Administration", "Akten", "Rechnung Müller", "Rechnung Schmidt", "Vertrag Müller" }, hits(form));

                withDialogs(() => TestEnvironment.ClickItem(form, "rbtnFilterMask"), pick("Vertrag"));
                Assert.Equal(new[] { "Vertrag Müller" }, hits(form));
                // each filter starts again from all hits of the search
                withDialogs(() => TestEnvironment.ClickItem(form, "rbtnFilterType"), pick("Ordner"));
                Assert.Equal(new[] { "Administration", "Akten" }, hits(form));
                withDialogs(() => TestEnvironment.ClickItem(form, "rbtnFilterCreatedBy"), pick("Meier"));
                Assert.Equal(new[] { "Rechnung Schmidt" }, hits(form));
                // "mül" in KUNDE keeps only the invoice whose customer is Müller. The lowercase
                // value still matches it.
                withDialogs(() => TestEnvironment.ClickItem(form, "rbtnFilterIndex"), indexField("KUNDE", "mül"));
                Assert.Equal(new[] { "Rechnung Müller" }, hits(form));
                // The range 2023-01-01 to 2024-02-01 takes in the dates 2024-01-05 and 2023-06-01
                // but not 2024-03-05. The two folders drop out as well.
                withDialogs(() => TestEnvironment.ClickItem(form, "rbtnFilterDate"), dates(new DateTime(2023, 1, 1), new DateTime(2024, 2, 1)));
                Assert.Equal(new[] { "Rechnung Müller", "Vertrag Müller" }, hits(form));
            }
        }

        [Fact]
        public void HitsExportToExcelAndHtml()
        {
            newRepository();
            string dir = Path.Combine(TestEnvironment.Root, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            using (FormCommander form = TestEnvironment.OpenMainWindow())
            {
                // A search in the invoice mask with no criterion finds the two invoices. They are
                // the hits that both exports write.
                withDialogs(() => TestEnvironment.ClickItem(maskButton(form, "Rechnung")), searchFor(null));
                string xlsx = Path.Combine(dir, "Treffer.xlsx"), html = Path.Combine(dir, "Treffer.html");
                withDialogs(() => TestEnvironment.ClickItem(form, "rbtnExportSearchExcel"), saveAs(xlsx));
                withDialogs(() => TestEnvironment.ClickItem(form, "rbtnExportSearchHtml"), saveAs(html));

                // the workbook: one sheet, a header row and a row per hit with the index values
                using (ZipArchive zip = ZipFile.OpenRead(xlsx))
                {
                    // The workbook is a zip package. Its content-types part must be present.
                    Assert.NotNull(zip.GetEntry("[Content_Types].xml"));
                    XNamespace ns = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
                    XDocument sheet = XDocument.Load(zip.GetEntry("xl/worksheets/sheet1.xml").Open());
                    // Reads each row as the values of its cells, in the order of the cells.
                    string[][] rows = sheet.Descendants(ns + "row").Select(r => r.Elements(ns + "c").Select(c => c.Value).ToArray()).ToArray();
                    Assert.Equal(new[] { "Kurzname", "Maske", "Datum", "ID", "KUNDE" }, rows[0]);
                    Assert.Equal(new[] { "Rechnung Müller", "Rechnung Schmidt" }, rows.Skip(1).Select(r => r[0]).OrderBy(t => t));
                    // The date 2024-03-05 appears as 05.03.2024. The fifth column holds the mask's
                    // KUNDE value.
                    Assert.Contains(rows, r => r[0] == "Rechnung Schmidt" && r[2] == "05.03.2024" && r[4] == "Schmidt");
                }
                // The page is decoded first, so that umlauts written as entities compare as plain
                // text.
                string page = System.Net.WebUtility.HtmlDecode(File.ReadAllText(html));
                Assert.Contains("<th>KUNDE</th>", page);
                Assert.Contains("<td>Rechnung Müller</td><td>Rechnung</td><td>05.01.2024</td>", page);
            }
        }

        [Fact]
        public void SavedSearchesAreListedAndRunAgain()
        {
            newRepository();
            // A random suffix keeps the name unique, because saved searches stay in the settings
            // file after the test.
            string name = "Kunde Schmidt " + Guid.NewGuid().ToString("N").Substring(0, 6);
            using (FormCommander form = TestEnvironment.OpenMainWindow())
            {
                // "Suche speichern": the search mask, then the name; the search runs
                List<string> dialogs = withDialogs(() => TestEnvironment.ClickItem(Get<BarItem>(form, "m_saveSearchButton")), f =>
                {
                    // Saving opens the search mask first and a name prompt next. The answer fills
                    // whichever of the two it is given.
                    if (f is FormMask)
                    {
                        Get<ComboBoxEdit>(f, "m_cmbMask").SelectedIndex = Get<ComboBoxEdit>(f, "m_cmbMask").Properties.Items.Cast<object>().ToList().FindIndex(i => i.ToString() == "Rechnung");
                        searchFor(null, "KUNDE", "Schmidt")(f);
                    }
                    else
                    {
                        AllControls(f).OfType<TextBox>().First().Text = name;
                        f.AcceptButton.PerformClick();
                    }
                });
                // Two dialogs were seen: the mask and the name prompt.
                Assert.Equal(2, dialogs.Count);
                Assert.Equal(new[] { "Rechnung Schmidt" }, hits(form));
                Assert.Contains(name, File.ReadAllText(ECMCommander.Configuration.CommanderUiSettings.SettingsFile));
            }
            // listed in a new session, beside the hits and in the ribbon menu, and run again from there
            using (FormCommander form = TestEnvironment.OpenMainWindow())
            {
                // A second main window reads the saved search back from the settings.
                ListBoxControl list = Get<ListBoxControl>(form, "m_savedSearchList");
                Assert.Contains(name, list.Items.Cast<object>().Select(i => ((ECMCommander.Configuration.SavedSearchSettings)i).Name));
                BarSubItem menu = Get<BarSubItem>(form, "m_savedSearchesMenu");
                ((ToolStripDropDownItem)Get<List<ToolStripItem>>(menu, "m_views").First()).ShowDropDown();
                BarItem entry = menu.ItemLinks.Select(l => l.Item).Single(i => i.Caption == name);
                Get<List<ToolStripItem>>(entry, "m_views").First().PerformClick();
                Assert.Equal(new[] { "Rechnung Schmidt" }, hits(form));
                NavBarShows(form, "grpSearch");
            }
        }

        [Fact]
        public void SearchWithoutCriterionFindsAllAndOneWithoutHitsLeavesNothingToFilterOrExport()
        {
            newRepository();
            using (FormCommander form = TestEnvironment.OpenMainWindow())
            {
                // no criterion: all entries of the repository (folders and documents) except the root
                withDialogs(() => TestEnvironment.ClickItem(form, "rbtnDoSearch"), searchFor(null));
                // With no criterion, the search finds the two folders and the three documents,
                // which makes five hits.
                Assert.Equal(5, hits(form).Length);
                // no hits: the count says so, filter and export report that there is nothing
                withDialogs(() => TestEnvironment.ClickItem(maskButton(form, "Vertrag")), searchFor(null, "PARTNER", "Schmidt"));
                Assert.Empty(hits(form));
                Assert.Contains("0 Treffer", AllControls(Get<SearchResultsControl>(form, "searchResultsControl1")).OfType<Label>().Single().Text);
                // With no hits, the filter only shows this message and opens no filter dialog.
                Assert.Equal(new[] { "Filter: Es gibt keine Treffer zum Filtern. Bitte zuerst suchen." }, withDialogs(() => TestEnvironment.ClickItem(form, "rbtnFilterMask")));
                Assert.Equal(new[] { "Export: Es gibt keine Treffer zum Exportieren." }, withDialogs(() => TestEnvironment.ClickItem(form, "rbtnExportSearchExcel")));
            }
        }

        /// <summary>The header of the group in the navigation bar, its centre in screen coordinates.</summary>
        private static Button header(FormCommander form, string group, out System.Drawing.Point centre)
        {
            // The navigation bar keeps a header button for each group. The group is looked up
            // through the form's private field of that name.
            Button b = Get<Dictionary<DevExpress.XtraNavBar.NavBarGroup, Button>>(form.NavBar, "m_headers")[TestEnvironment.Field<DevExpress.XtraNavBar.NavBarGroup>(form, group)];
            centre = b.PointToScreen(new System.Drawing.Point(b.Width / 2, b.Height / 2));
            return b;
        }

        /// <summary>A drag of the tree node onto the header of the group, as the mouse does it.</summary>
        private static void dragOnto(FormCommander form, TreeNode node, string group)
        {
            System.Drawing.Point centre;
            Button target = header(form, group, out centre);
            // Key state 1 and the header's screen centre describe a left-button drag over the
            // header. Copy and Move are allowed.
            DragEventArgs e = new DragEventArgs(new DataObject(node), 1, centre.X, centre.Y, DragDropEffects.Copy | DragDropEffects.Move, DragDropEffects.None);
            foreach (string step in new[] { "OnDragEnter", "OnDragOver", "OnDragDrop" })
                typeof(Control).GetMethod(step, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, new object[] { e });
            // The header must accept the drop as a copy.
            Assert.Equal(DragDropEffects.Copy, e.Effect);
            Application.DoEvents();
        }

        [Fact]
        public void EntriesDraggedOntoTheClipboardAreListedShownAndRemoved()
        {
            newRepository();
            using (FormCommander form = TestEnvironment.OpenMainWindow())
            {
                TestEnvironment.ClickNavigation(form, "nbiArchive");
                ArchiveTreeNew tree = TestEnvironment.Field<ArchiveTreeNew>(form, "arcTree");
                TestEnvironment.PumpUntil(() => tree.Visible && tree.RowCount > 1);
                TreeView archive = Get<TreeView>(tree, "m_tree");
                // a document and its folder onto the clipboard; the document a second time is kept once
                foreach (string id in new[] { m_mueller, m_folder, m_mueller })
                {
                    Assert.True(tree.SelectObject(id));
                    dragOnto(form, archive.SelectedNode, "grpClipboard");
                }
                TestEnvironment.ClickNavigation(form, "nbiClipboard");
                ArchiveTree clipboard = TestEnvironment.Field<ArchiveTree>(form, "clipboard");
                TreeNodeCollection entries = Get<TreeView>(clipboard, "m_tree").Nodes;
                TestEnvironment.PumpUntil(() => entries.Count == 2);
                Assert.Equal(new[] { "Akten", "Rechnung Müller" }, entries.Cast<TreeNode>().Select(n => n.Text).OrderBy(t => t));

                // go to an entry: a click on it shows it, "Gehe Zu" shows it in the archive
                TreeView clipboardTree = Get<TreeView>(clipboard, "m_tree");
                clipboardTree.SelectedNode = entries.Cast<TreeNode>().Single(n => n.Text == "Rechnung Müller");
                // Selecting an entry in the clipboard makes it the current object of the main
                // window.
                Assert.Equal(m_mueller, form.GetCurrentObject().ID.ToString());
                Assert.True(TestEnvironment.Field<BarItem>(form, "rbtnGotoItem").Enabled);
                TestEnvironment.ClickItem(form, "rbtnGotoItem");
                NavBarShows(form, "grpArchive");
                // Go to switches to the archive group and selects the same object in the archive
                // tree.
                Assert.Equal(m_mueller, tree.SelectedNode.ID.ToString());

                // remove an entry: "Löschen" in the clipboard takes it off the clipboard, not out of the repository
                TestEnvironment.ClickNavigation(form, "nbiClipboard");
                clipboardTree.SelectedNode = entries.Cast<TreeNode>().Single(n => n.Text == "Rechnung Müller");
                Assert.True(TestEnvironment.Field<BarItem>(form, "rbtnDelete").Enabled);
                TestEnvironment.ClickItem(form, "rbtnDelete");
                TestEnvironment.PumpUntil(() => entries.Count == 1);
                Assert.Equal("Akten", entries[0].Text);
                // The document is still in the repository under its short name, so Löschen acted
                // only on the clipboard.
                Assert.Equal("Rechnung Müller", m_wrapper.ReadNode(m_mueller).ShortName);
                // The clipboard is reached through GetCurrent rather than through the form, and is
                // emptied before the window closes.
                ELOClipboardManager.GetCurrent().Clear();
            }
        }

        private static void NavBarShows(FormCommander form, string group)
        {
            // The group must be the very object that the navigation bar shows as active.
            Assert.Same(TestEnvironment.Field<DevExpress.XtraNavBar.NavBarGroup>(form, group), form.NavBar.ActiveGroup);
        }
    }
}
