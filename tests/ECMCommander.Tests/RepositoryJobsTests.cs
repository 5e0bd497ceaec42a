/*
 * Runs further repository jobs of the main window end to end, each against its own freshly
 * logged-in repository. A test stores folders or documents through the wrapper and opens the
 * window with one entry selected via OpenAt. It then clicks a ribbon or bar item by its name and
 * checks the outcome twice: in the UI, through dialogs found by title with OpenForm and private
 * fields read by name, and in the repository, through the wrapper. Dialogs a job raises are
 * answered by NgxTests.AnswerDialogs, which returns the texts it saw and can take a callback that
 * handles each form.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using DevExpress.XtraBars;
using ECMCommander.Configuration;
using ECMCommander.Forms;
using ECMCommander.UI;
using Xunit;
using static ECMCommander.Tests.TestEnvironment;

namespace ECMCommander.Tests
{
    /// <summary>
    /// More repository jobs of the main window (browse extras, full text, counting, links, report,
    /// print, e-mail, font colours), each started from its ribbon item.
    /// </summary>
    public class RepositoryJobsTests
    {
        /// <summary>
        /// Each file gets its own GUID-named folder under Root, so equal names across tests never
        /// collide; the returned value is the id of the stored entry.
        /// </summary>
        private static string Store(IELOIXWrapper wrapper, string parentId, string name, string ext, string text)
        {
            string file = Path.Combine(TestEnvironment.Root, Guid.NewGuid().ToString("N"), name + ext);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, text);
            return wrapper.StoreDocument(file, null, name, string.Empty, DateTime.Now, DateTime.Now, string.Empty, new string[0], new string[0], parentId, string.Empty);
        }

        /// <summary>The main window on the archive with the entry objId selected in the tree.</summary>
        private static FormCommander OpenAt(string objId, out ArchiveTreeNew tree)
        {
            FormCommander form = TestEnvironment.OpenMainWindow();
            TestEnvironment.ClickNavigation(form, "nbiArchive");
            // The copy t exists because C# does not let a lambda capture an out parameter such as
            // tree.
            ArchiveTreeNew t = tree = TestEnvironment.Field<ArchiveTreeNew>(form, "arcTree");
            // Waits until the tree shows more than one row, so SelectObject runs on a populated
            // tree.
            TestEnvironment.PumpUntil(() => t.Visible && t.RowCount > 1);
            Assert.True(tree.SelectObject(objId));
            Application.DoEvents();
            return form;
        }

        private static FormCommander OpenAt(string objId)
        {
            ArchiveTreeNew tree;
            return OpenAt(objId, out tree);
        }

        private static Form OpenForm(string title)
        {
            // Returns the last visible form in Application.OpenForms whose title matches exactly,
            // or null when there is none.
            return Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Text == title);
        }

        [Fact]
        public void LastArchivePathIsRestoredAtTheNextStart()
        {
            IELOIXWrapper wrapper = TestEnvironment.LoginNewRepository();
            // The second argument is the separator used in the path string, here "¶".
            string folder = wrapper.CreateRepositoryPath("¶Akten¶2024", "¶");
            // A unique JSON file under Root keeps this test's saved profile apart from any other.
            Program.ProfileManager = new ConnectionProfileManager { FileName = Path.Combine(TestEnvironment.Root, Guid.NewGuid().ToString("N") + ".json") };
            Program.ConnectionProfile = new ConnectionProfile { ProfileName = "Archiv", IndexServerURL = "http://x/ix" };
            Program.ProfileManager.Profiles.Add(Program.ConnectionProfile);
            try
            {
                // The save runs while the window is still open on the folder. The profile is then
                // reloaded from that file, and a new window is expected to start with the folder
                // selected.
                using (OpenAt(folder))
                    Program.ProfileManager.Save();
                Program.ProfileManager = ConnectionProfileManager.Load(Program.ProfileManager.FileName);
                Program.ConnectionProfile = Program.ProfileManager.Profiles[0];
                using (FormCommander form = TestEnvironment.OpenMainWindow())
                    Assert.Equal(folder, TestEnvironment.Field<ArchiveTreeNew>(form, "arcTree").SelectedNode.ID.ToString());
            }
            finally
            {
                // Program.ProfileManager and Program.ConnectionProfile are static, so they are
                // reset even when an assertion fails, leaving later tests unaffected.
                NgxTests.ResetProfiles();
            }
        }

        [Fact]
        public void RefreshShowsEntriesStoredMeanwhile()
        {
            IELOIXWrapper wrapper = TestEnvironment.LoginNewRepository();
            string folder = wrapper.CreateRepositoryPath("¶Akten", "¶");
            ArchiveTreeNew tree;
            using (FormCommander form = OpenAt(folder, out tree))
            {
                // The inner TreeView of the archive tree is read through its private field m_tree.
                TreeNode node = Get<TreeView>(tree, "m_tree").SelectedNode;
                node.Expand();
                Store(wrapper, folder, "Neu", ".txt", "neu");
                // The entry was stored after the node was expanded, so the node stays empty until
                // the refresh reloads it.
                Assert.Empty(node.Nodes);
                TestEnvironment.ClickItem(form, "rbtnRefresh");
                Assert.Equal("Neu", node.Nodes.Cast<TreeNode>().Single().Text);
            }
        }

        [Fact]
        public void FulltextIsAddedShownAndRemoved()
        {
            IELOIXWrapper wrapper = TestEnvironment.LoginNewRepository();
            string doc = Store(wrapper, "1", "Brief", ".txt", "Sehr geehrte Damen");
            using (FormCommander form = OpenAt(doc))
            {
                List<string> seen = NgxTests.AnswerDialogs(() => TestEnvironment.ClickItem(form, "rbtnShowFulltext"));
                // Before any full text exists, showing it raises exactly one dialog, with this
                // message.
                Assert.Equal(new[] { "Kein Volltext hinterlegt" }, seen);

                TestEnvironment.ClickItem(form, "rbtnAddFulltext");
                Assert.Equal("Sehr geehrte Damen", wrapper.GetFulltextContent(doc, null));
                Assert.NotNull(OpenForm("Volltextmarkierung gestartet"));
                // Waits for the job-completion form before the stored full text is shown.
                TestEnvironment.PumpUntil(() => OpenForm("Jobs erfolgreich beendet") != null);
                // the text goes to a .txt file handed to the desktop's file opener (this machine has none)
                DateTime start = DateTime.Now.AddSeconds(-1);
                try { TestEnvironment.ClickItem(form, "rbtnShowFulltext"); }
                catch (TargetInvocationException e) when (e.InnerException is System.ComponentModel.Win32Exception) { }
                Assert.Contains(new DirectoryInfo(Path.GetTempPath()).GetFiles("*.txt").Where(f => f.LastWriteTime >= start), f => File.ReadAllText(f.FullName) == "Sehr geehrte Damen");

                TestEnvironment.ClickItem(form, "rbtnRemoveFulltext");
                // After removal, the full-text content reads back as an empty string rather than
                // the old text.
                Assert.Equal(string.Empty, wrapper.GetFulltextContent(doc, null));
            }
        }

        [Fact]
        public void CountEntriesCountsTheTreeAndWritesTheDetailedReport()
        {
            // The cast to the concrete wrapper gives access to IndexServer for the raw checkout
            // and checkin below.
            ELOIXWrapper wrapper = (ELOIXWrapper)TestEnvironment.LoginNewRepository();
            string folder = wrapper.CreateRepositoryPath("¶Akten¶Alt", "¶");
            Store(wrapper, folder, "Eins", ".txt", "12345");
            string second = Store(wrapper, folder, "Zwei", ".txt", "123");
            // a document type above the base document type is still a document
            var sord = wrapper.IndexServer.checkoutSord(second, EloixClient.IndexServer.EditInfoC.mbSord, EloixClient.IndexServer.LockC.NO).sord;
            sord.type = 255;
            wrapper.IndexServer.checkinSord(sord, EloixClient.IndexServer.SordC.mbAll, EloixClient.IndexServer.LockC.NO);
            using (FormCommander form = OpenAt(wrapper.LookupRepositoryPath("¶Akten", "¶")))
            {
                TestEnvironment.ClickItem(form, "rbtnCountEntries");
                FormCountEntries count = (FormCountEntries)OpenForm("Einträge zählen");
                // The counting run is started through cmdCancel.
                Get<DevExpress.XtraEditors.SimpleButton>(count, "cmdCancel").PerformClick();
                var rows = Get<List<FormCountEntries.CountResultEntry>>(count, "m_entries");
                // Waits until both result rows, folders and documents, are filled.
                TestEnvironment.PumpUntil(() => rows.Count == 2);
                // Worked numbers: the selected Akten plus Alt make 2 folders with 0 bytes, and
                // Eins (5 bytes) plus Zwei (3 bytes) make 2 documents with 8 bytes. Zwei counts as
                // a document despite its type of 255.
                Assert.Equal(new[] { "Ordner 2 0", "Dokumente 2 8" }, rows.Select(r => r.Type + " " + r.Count + " " + r.BytesCount));
                count.Close();

                TestEnvironment.ClickItem(form, "rbtnCountEntries");
                count = (FormCountEntries)OpenForm("Einträge zählen");
                Get<DevExpress.XtraEditors.CheckEdit>(count, "chkDetailedReport").Checked = true;
                string dir = Path.Combine(TestEnvironment.Root, Guid.NewGuid().ToString("N"));
                Get<DevExpress.XtraEditors.TextEdit>(count, "txtReportDir").Text = dir;
                bool done = false;
                // The callback sets DialogResult.No on each answered form. The assignment's value
                // is No, so done becomes true once the first dialog is answered.
                List<string> seen = NgxTests.AnswerDialogs(() =>
                {
                    Get<DevExpress.XtraEditors.SimpleButton>(count, "cmdCancel").PerformClick();
                    // Keeps pumping inside the click until a dialog has been answered, so the
                    // detailed report exists before the assertions.
                    TestEnvironment.PumpUntil(() => done);
                }, f => done = (f.DialogResult = DialogResult.No) == DialogResult.No);
                // The last row is the average document size: 8 bytes over 2 documents gives 4,
                // with 0 in the count column.
                Assert.Equal("Ø Dokumentgröße 0 4", Get<List<FormCountEntries.CountResultEntry>>(count, "m_entries").Select(r => r.Type + " " + r.Count + " " + r.BytesCount).Last());
                Assert.StartsWith("Detaillierter Bericht erstellt", seen.Single());
                string report = File.ReadAllText(Directory.GetFiles(dir, "*_p1.html").Single());
                Assert.Contains("<strong>Akten</strong>", report);
                // Splitting on the row marker and subtracting one counts its occurrences: the two
                // documents in ¶Akten¶Alt.
                Assert.Equal(2, report.Split(new[] { "<td>¶Akten¶Alt</td><td>Dokument</td>" }, StringSplitOptions.None).Length - 1);
                count.Close();
            }
        }

        [Fact]
        public void CountEntriesOfAStoragePathAndMoveThemToAnother()
        {
            IELOIXWrapper wrapper = TestEnvironment.LoginNewRepository();
            ELOIXWrapper ix = (ELOIXWrapper)wrapper;
            // Creates a second storage path named "Zweiter"; its returned id is later compared
            // with the document's path.
            int second = ix.IndexServer.checkinStorage(new EloixClient.IndexServer.StoreInfo { name = "Zweiter" });
            string doc = Store(wrapper, "1", "Eins", ".txt", "12345");
            using (FormCommander form = OpenAt("1"))
            {
                TestEnvironment.ClickItem(form, "rbtnCountEntries");
                FormCountEntries count = (FormCountEntries)OpenForm("Einträge zählen");
                // With the second count mode on the root entry "1", the result is a single row: 1
                // document of 5 bytes.
                Get<DevExpress.XtraEditors.RadioGroup>(count, "rgCountMode").SelectedIndex = 1;
                Get<DevExpress.XtraEditors.SimpleButton>(count, "cmdCancel").PerformClick();
                var rows = Get<List<FormCountEntries.CountResultEntry>>(count, "m_entries");
                TestEnvironment.PumpUntil(() => rows.Count == 1);
                Assert.Equal("Dokumente 1 5", rows[0].Type + " " + rows[0].Count + " " + rows[0].BytesCount);
                count.Close();

                // The move job opens the same form class under another title, again started
                // through cmdCancel.
                TestEnvironment.ClickItem(form, "m_moveDocumentsButton");
                count = (FormCountEntries)OpenForm("Dokumente verschieben");
                Get<DevExpress.XtraEditors.ComboBoxEdit>(count, "cboTargetStoragePath").SelectedItem = "Zweiter";
                Get<DevExpress.XtraEditors.SimpleButton>(count, "cmdCancel").PerformClick();
                // The document's path now holds the new storage id. The download below checks that
                // its content survived the move.
                Assert.Equal(second, ((EloixClient.IndexServer.Sord)wrapper.ReadNode(doc)).path);
                string file = null;
                // file starts as null and is filled by DownloadDocument with the local path of the
                // download.
                wrapper.DownloadDocument(doc, ref file);
                Assert.Equal("12345", File.ReadAllText(file));
                count.Close();
            }
        }

        [Fact]
        public void LinksAreAddedListedAndFollowed()
        {
            IELOIXWrapper wrapper = TestEnvironment.LoginNewRepository();
            string invoice = Store(wrapper, "1", "Rechnung", ".txt", "R");
            string order = Store(wrapper, "1", "Bestellung", ".txt", "B");
            ArchiveTreeNew tree;
            using (FormCommander form = OpenAt(invoice, out tree))
            {
                TestEnvironment.ClickItem(form, "rbtnLinks");
                Form dialog = OpenForm("Links");
                LinkControl links = AllControls(dialog).OfType<LinkControl>().Single();
                // Picks Bestellung in the browse dialog's tree. AcceptButton is clicked via
                // BeginInvoke, so the click runs after the callback returns, within the dialog's
                // own message loop.
                NgxTests.AnswerDialogs(() => AllControls(links).OfType<Button>().Single(b => b.Text == "Verknüpfen ...").PerformClick(), f =>
                {
                    ArchiveTreeNew browser = AllControls(f).OfType<ArchiveTreeNew>().Single();
                    browser.Expand();
                    browser.SelectObject(order);
                    f.BeginInvoke((Action)(() => f.AcceptButton.PerformClick()));
                    return true;
                });
                // Exactly one link, pointing to Bestellung, must exist in the repository, compared
                // by node ID.
                Assert.Equal(new[] { order }, wrapper.CollectLinks(invoice, false).Select(id => wrapper.ReadNode(id).ID.ToString()));
                ListView list = AllControls(links).OfType<ListView>().Single();
                Assert.Equal("Bestellung", list.Items.Cast<ListViewItem>().Single().Text);
                list.Items[0].Selected = true;
                AllControls(links).OfType<Button>().Single(b => b.Text == "Gehe zu").PerformClick();
                // Following the selected link moves the main tree's selection to the linked entry.
                Assert.Equal(order, tree.SelectedNode.ID.ToString());
                dialog.Close();
            }
        }

        [Fact]
        public void PublicLinksAreCreatedListedAndDeleted()
        {
            IELOIXWrapper wrapper = TestEnvironment.LoginNewRepository();
            string doc = Store(wrapper, "1", "Angebot", ".txt", "A");
            using (FormCommander form = OpenAt(doc))
            {
                // Returning false leaves every form other than the link dialog to AnswerDialogs,
                // whose seen texts must then include the created link's URL.
                List<string> seen = NgxTests.AnswerDialogs(() => TestEnvironment.ClickItem(form, "rbtnCreateExternalLinks"), f =>
                {
                    if (f.Text != "Externer Link")
                        return false;
                    f.BeginInvoke((Action)(() => f.AcceptButton.PerformClick()));
                    return true;
                });
                // Single requires that exactly one public download exists after creation.
                string url = wrapper.GetPublicDownloads().Single().Url;
                Assert.Contains(seen, s => s.Contains(url));

                TestEnvironment.ClickItem(form, "rbtnShowExternalLinks");
                Form overview = OpenForm("Externe Links");
                var view = AllControls(overview).OfType<DevExpress.XtraGrid.GridControl>().Single();
                Assert.Equal("Angebot", ((DevExpress.XtraGrid.Views.Grid.GridView)view.MainView).GetRowCellValue(0, "ShortName"));
                NgxTests.AnswerDialogs(() => AllControls(overview).OfType<Button>().Single(b => b.Text == "Löschen").PerformClick(), f =>
                {
                    // Confirms the deletion with Yes; afterwards no public download may remain.
                    f.DialogResult = DialogResult.Yes;
                    return true;
                });
                Assert.Empty(wrapper.GetPublicDownloads());
                overview.Close();
            }
        }

        [Fact]
        public void ReportListsTheEntriesOfTheFolder()
        {
            IELOIXWrapper wrapper = TestEnvironment.LoginNewRepository();
            string folder = wrapper.CreateRepositoryPath("¶Akten", "¶");
            // The angle brackets in the name check that the report escapes them as &lt; and &gt;.
            string doc = Store(wrapper, folder, "Vertrag <A>", ".txt", "V");
            using (FormCommander form = OpenAt(doc))
            {
                TestEnvironment.ClickItem(form, "rbtnReport");
                // The report is shown as a file whose path the window keeps in m_activeFileName.
                string shown = TestEnvironment.Field<string>(form, "m_activeFileName");
                string html = File.ReadAllText(shown);
                Assert.Contains("Akten</h2>", html);
                Assert.Contains("0 Ordner, 1 Dokumente", html);
                Assert.Contains("<td>Vertrag &lt;A&gt;</td>", html);
            }
        }

        [Fact]
        public void PrintShowsThePagesOfTheDocument()
        {
            IELOIXWrapper wrapper = TestEnvironment.LoginNewRepository();
            string doc = Store(wrapper, "1", "Brief", ".txt", "Zeile 1\r\nZeile 2");
            string file = Path.Combine(TestEnvironment.Root, Guid.NewGuid().ToString("N") + ".pdf");
            using (var letter = new PdfSharp.Pdf.PdfDocument())
            {
                TestEnvironment.DrawLetter(letter.AddPage());
                letter.Save(file);
            }
            string pdf = wrapper.StoreDocument(file, null, "Rechnung", string.Empty, DateTime.Now, DateTime.Now, string.Empty, new string[0], new string[0], "1", string.Empty);
            ArchiveTreeNew tree;
            using (FormCommander form = OpenAt(doc, out tree))
            {
                // Waits until the preview has a file for the selected document before printing.
                TestEnvironment.PumpUntil(() => TestEnvironment.Field<string>(form, "m_activeFileName") != null);
                int pages = -1;
                List<string> seen = NgxTests.AnswerDialogs(() => TestEnvironment.ClickItem(form, "rbtnPrint"), f =>
                {
                    // One PictureBox per page is expected; the two text lines fit on a single
                    // page.
                    pages = AllControls(f).OfType<PictureBox>().Count();
                    f.Close();
                    return true;
                });
                Assert.Single(seen);
                Assert.Equal(1, pages);
                // a PDF page of text: its text drawn by PDFium
                Assert.True(tree.SelectObject(pdf));
                // Waits until the active file has switched to the PDF before printing again.
                TestEnvironment.PumpUntil(() => TestEnvironment.Field<string>(form, "m_activeFileName").EndsWith(".pdf"));
                int dark = -1;
                NgxTests.AnswerDialogs(() => TestEnvironment.ClickItem(form, "rbtnPrint"), f =>
                {
                    dark = TestEnvironment.DarkPixels(AllControls(f).OfType<PictureBox>().Single().Image);
                    f.Close();
                    return true;
                });
                Assert.True(dark > 5000);
            }
        }

        [Fact]
        public void EmailHandsTheDocumentTheLinkAndThePdfToTheMailProgram()
        {
            IELOIXWrapper wrapper = TestEnvironment.LoginNewRepository();
            using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(40, 30))
                bitmap.Save(Path.Combine(TestEnvironment.Root, "bild.png"));
            string doc = wrapper.StoreDocument(Path.Combine(TestEnvironment.Root, "bild.png"), null, "Bild", string.Empty, DateTime.Now, DateTime.Now, string.Empty, new string[0], new string[0], "1", string.Empty);
            using (FormCommander form = OpenAt(doc))
            {
                TestEnvironment.PumpUntil(() => TestEnvironment.Field<string>(form, "m_activeFileName") != null);
                // the mail goes as an XML file to MAPISendMail.dll through rundll32.exe, Windows hosts missing here
                foreach (string[] item in new[] { new[] { "rbtnEmail", "Bild.png" }, new[] { "rbtnEmailLink", "/download/" }, new[] { "rbtnEmailPDF", "Bild.pdf" } })
                {
                    // Each mail item must be enabled for the selected image document.
                    Assert.True(TestEnvironment.Field<BarItem>(form, item[0]).Enabled);
                    DateTime start = DateTime.Now.AddSeconds(-1);
                    List<string> seen = NgxTests.AnswerDialogs(() => TestEnvironment.ClickItem(form, item[0]));
                    // Sending fails on this machine, so exactly one error dialog is expected for
                    // each item.
                    Assert.StartsWith("Fehler beim Versenden der E-Mail", seen.Single());
                    // Reads the newest XML file in the temp folder that was written since this
                    // item's click.
                    string xml = File.ReadAllText(new DirectoryInfo(Path.GetTempPath()).GetFiles("*.xml").Where(f => f.LastWriteTime >= start).OrderBy(f => f.LastWriteTime).Last().FullName);
                    Assert.Contains("<subject>Bild</subject>", xml);
                    Assert.Contains(item[1], xml);
                }
            }
        }

        [Fact]
        public void FontColourOfTheSelectedEntryIsStored()
        {
            IELOIXWrapper wrapper = TestEnvironment.LoginNewRepository();
            string doc = Store(wrapper, "1", "Brief", ".txt", "B");
            ArchiveTreeNew tree;
            using (FormCommander form = OpenAt(doc, out tree))
            {
                BarEditItem colours = TestEnvironment.Field<BarEditItem>(form, "miFontColors");
                // The first colour with a non-zero ID; despite its name, it is not required to be
                // red.
                ELOColor red = wrapper.GetColorList().Cast<ELOColor>().First(c => c.ID != 0);
                // EditValue is set to the combo's own item with the same ID, which stores that
                // colour on the selected entry.
                colours.EditValue = TestEnvironment.Field<DevExpress.XtraEditors.Repository.RepositoryItemComboBox>(form, "cmbFontColors").Items.Cast<ELOColor>().Single(c => c.ID == red.ID);
                Assert.Equal(red.ID, wrapper.ReadNode(doc).ColorID);
                // the archive tree paints the entry in its colour
                TestEnvironment.ClickItem(form, "rbtnRefresh");
                // After a refresh, the tree node's ForeColor must equal the colour's RGB value as
                // converted by Utils.ConvertRGBColor.
                Assert.Equal(Utils.ConvertRGBColor(red.RGB), Get<TreeView>(tree, "m_tree").SelectedNode.ForeColor);
            }
        }
    }
}
