/*
 * Drives the postbox panel of the main window through its ribbon and menu items, against an
 * emptied postbox folder and a new repository. The helpers build the input: PNG pages with set
 * write times, keywording files saved beside a page under PostboxControl.KEYWORDING_EXTENSION, and
 * PDFs of barcode pages. OpenPostbox logs in, selects the archive root and shows the postbox, and
 * Rows reads back each entry's caption and keywording column. Dialogs raised by commands are
 * answered through NgxTests.AnswerDialogs, whose returned list holds the message texts and window
 * titles the asserts compare. Tests that change static Program state set it back in a finally
 * block.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using Belveza.ECM.PaperlessNGX;
using Belveza.Imaging.Barcode;
using DevExpress.XtraBars;
using DevExpress.XtraEditors.Controls;
using ECMCommander.Configuration;
using ECMCommander.Controls;
using ECMCommander.Forms;
using ECMCommander.Interfaces;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using ZXing;
using Xunit;
using static ECMCommander.Tests.TestEnvironment;

namespace ECMCommander.Tests
{
    /// <summary>The postbox, scan, barcode and filing jobs of the main window, each from its ribbon item.</summary>
    public class PostboxTests
    {
        #region Helpers

        /// <summary>The program's postbox, emptied.</summary>
        private static string EmptyPostbox()
        {
            // the test environment first: it puts the user's settings, the postbox too, in the test folder
            Directory.CreateDirectory(Root);
            // The whole folder is deleted recursively, sub-postboxes of earlier tests included,
            // and made anew; Directory.Delete throws if the folder does not exist.
            string postbox = Program.PostboxPath;
            Directory.Delete(postbox, true);
            return Directory.CreateDirectory(postbox).FullName;
        }

        /// <summary>A white PNG page with a text, written some minutes ago (the postbox lists by time).</summary>
        private static string Page(string folder, string name, string text, int minutesAgo = 0)
        {
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, name);
            using (Bitmap bitmap = new Bitmap(300, 200))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.Clear(Color.White);
                    g.DrawString(text, SystemFonts.DefaultFont, Brushes.Black, 10, 10);
                }
                bitmap.Save(file, ImageFormat.Png);
            }
            // The write time is moved minutesAgo back, so in the first test a.png (2 minutes) is
            // listed before b.png (1 minute).
            File.SetLastWriteTime(file, DateTime.Now.AddMinutes(-minutesAgo));
            return file;
        }

        /// <summary>The postbox rows: caption and the keywording column ("Rechnung|Ja").</summary>
        private static string[] Rows(PostboxControl postbox)
        {
            // SubItems[4] is the keywording column with "Ja" or "Nein"; a keyworded entry shows
            // its short name as caption, for example "Rechnung" for a.png.
            return Field<ListView>(postbox, "m_list").Items.Cast<ListViewItem>().Select(i => i.Text + "|" + i.SubItems[4].Text).ToArray();
        }

        /// <summary>The main window on a new repository, the postbox shown; the archive tree has the root selected.</summary>
        private static FormCommander OpenPostbox(out PostboxControl postbox)
        {
            LoginNewRepository();
            FormCommander form = OpenMainWindow();
            ClickNavigation(form, "nbiArchive");
            UI.ArchiveTreeNew tree = Field<UI.ArchiveTreeNew>(form, "arcTree");
            // Waits until the tree has loaded rows beyond its root before selecting the root.
            PumpUntil(() => tree.RowCount > 1);
            Assert.True(tree.SelectObject("1"));
            ClickNavigation(form, "nbiPostbox");
            postbox = Field<PostboxControl>(form, "postboxControl1");
            return form;
        }

        private static ELORepositoryNode[] Children(string parentId)
        {
            return Program.ELOIXWrapper.CollectChildList(parentId, null, true, true).ToArray();
        }

        /// <summary>Answers the folder dialog as a user does: opens the folders down to folder, selects it, OK.</summary>
        private static bool ChooseFolder(Form dialog, string folder)
        {
            TreeView tree = AllControls(dialog).OfType<TreeView>().Single();
            // RealPath is read by reflection from each node's own type.
            Func<TreeNode, string> path = n => (string)n.GetType().GetProperty("RealPath").GetValue(n);
            TreeNode node = tree.Nodes[0];
            while (path(node) != folder)
            {
                node.Expand();
                node = node.Nodes.Cast<TreeNode>().Last(n => path(n) == "MyComputer://" || (folder + "/").StartsWith(path(n).TrimEnd('/') + "/"));
            }
            tree.SelectedNode = node;
            ((Button)dialog.AcceptButton).PerformClick();
            return true;
        }

        /// <summary>A PDF, one page per code ("QR_CODE:A"; null: a blank page), each barcode drawn as on a scanned page.</summary>
        private static void BarcodePdf(string file, params string[] codes)
        {
            using (PdfDocument pdf = new PdfDocument())
            {
                foreach (string code in codes)
                {
                    using (Bitmap page = new Bitmap(400, 500))
                    using (MemoryStream png = new MemoryStream())
                    {
                        using (Graphics g = Graphics.FromImage(page))
                        {
                            g.Clear(Color.White);
                            if (code != null)
                            {
                                // The part before ':' names the ZXing BarcodeFormat and the part
                                // after it is the encoded text, so "QR_CODE:A-1" draws a QR code
                                // of "A-1".
                                BarcodeWriter writer = new BarcodeWriter { Format = (BarcodeFormat)Enum.Parse(typeof(BarcodeFormat), code.Split(':')[0]) };
                                // A 200 by 200 pixel code, drawn at (50, 50) on the 400 by 500
                                // white page.
                                writer.Options.Width = writer.Options.Height = 200;
                                g.DrawImage(writer.Write(code.Split(':')[1]), 50, 50);
                            }
                        }
                        page.Save(png, ImageFormat.Png);
                        // The page, saved as PNG into memory, is stretched over the whole PDF
                        // page.
                        using (XGraphics gfx = XGraphics.FromPdfPage(pdf.AddPage()))
                            gfx.DrawImage(XImage.FromStream(png), 0, 0, gfx.PageSize.Width, gfx.PageSize.Height);
                    }
                }
                pdf.Save(file);
            }
        }

        private static void SetProgram(string property, object value)
        {
            // Sets a static property of Program by name via reflection (a null target means
            // static); used to put ScanClientMode and ScanClientConfig back.
            typeof(Program).GetProperty(property).SetValue(null, value);
        }

        #endregion

        [Fact]
        public void PostboxListsClipsUnclipsAndSendsEntriesWithTheirKeywording()
        {
            string postbox = EmptyPostbox();
            string a = Page(postbox, "a.png", "Seite A", 2);
            KeywordingPropertyBag bag = new KeywordingPropertyBag { ShortName = "Rechnung" };
            bag.Properties.SetPropertyValue("MaskName", "Rechnung");
            bag.Properties.SetPropertyValue("RNR", "R-7");
            // The keywording file lies beside the page under the page's name plus
            // KEYWORDING_EXTENSION; its mask name and RNR value travel with the entry.
            bag.Save(a + PostboxControl.KEYWORDING_EXTENSION);
            Page(postbox, "b.png", "Seite B", 1);
            PostboxControl pb;
            using (FormCommander form = OpenPostbox(out pb))
            {
                // Creates in the repository the Rechnung mask with an RNR line that the bag above
                // refers to.
                ELODocMask mask = new ELODocMask { Name = "Rechnung" };
                mask.Lines.Add(new ELODocMaskLine("RNR", "Rechnungsnummer"));
                Program.ELOIXWrapper.WriteMask(mask);
                // The older a.png comes first, showing its bag's short name; b.png shows its file
                // name without extension and no keywording.
                Assert.Equal(new[] { "Rechnung|Ja", "b|Nein" }, Rows(pb));

                // clip: one PDF of both pages with the keywording of the first
                pb.SelectAll();
                ClickItem(form, "rbtnClip");
                // A single PDF of two pages and a single remaining row show that both pages went
                // into one entry.
                string clipped = Assert.Single(Directory.GetFiles(postbox, "*.pdf"));
                Assert.Equal(2, PdfReader.Open(clipped, PdfDocumentOpenMode.Import).PageCount);
                Assert.Equal(new[] { "Rechnung|Ja" }, Rows(pb));

                // unclip: a PDF per page, each keyworded
                pb.SelectLine(0, false);
                ClickItem(form, "rbtnUnclip");
                // Sorted, as the order of the two new entries is not checked.
                Assert.Equal(new[] { "Rechnung - Seite 1|Ja", "Rechnung - Seite 2|Ja" }, Rows(pb).OrderBy(r => r));

                // copy keeps the entry, move removes it; both go to the folder marked in the archive
                pb.SelectLine(0, false);
                ClickItem(form, "miPostboxCopy");
                Assert.Equal(2, pb.RowCount);
                pb.SelectLine(1, false);
                ClickItem(form, "miPostboxMove");
                Assert.Equal(1, pb.RowCount);
                ELORepositoryNode[] stored = Children("1").Where(n => n.IsDocument).OrderBy(n => n.ShortName).ToArray();
                Assert.Equal(new[] { "Rechnung - Seite 1", "Rechnung - Seite 2" }, stored.Select(n => n.ShortName));
                // Each stored document carries R-7 in RNR, so the keywording survived clip, unclip
                // and the send.
                Assert.All(stored, n => Assert.Equal("R-7", Program.ELOIXWrapper.ReadNode(n.GUID).Keys.GetValue("RNR")));
            }
        }

        [Fact]
        public void EmptyPostboxAndSendWithNothingSelected()
        {
            EmptyPostbox();
            PostboxControl pb;
            using (FormCommander form = OpenPostbox(out pb))
            {
                Assert.Equal(0, pb.RowCount);
                // All four commands run on the empty postbox, and AnswerDialogs collects what the
                // dialogs showed.
                List<string> seen = NgxTests.AnswerDialogs(() =>
                {
                    ClickItem(form, "rbtnClip");
                    ClickItem(form, "rbtnUnclip");
                    ClickItem(form, "miPostboxMove");
                    ClickItem(form, "rbtnFilingAuto");
                });
                // the send stores nothing; the filing shows its status window without actions
                Assert.Equal(new[] { "Bitte wählen Sie mindestens zwei Einträge der Postbox aus.", "Bitte wählen Sie einen Eintrag der Postbox aus.", "Status" }, seen);
                // The status line reports zero entries, and the root folder still holds no
                // documents.
                Assert.StartsWith("0 Eintrag/Einträge in ", form.Status);
                Assert.Empty(Children("1").Where(n => n.IsDocument));
            }
        }

        [Fact]
        public void SubstitutePostboxFilesAreFetchedWithTheirKeywording()
        {
            string postbox = EmptyPostbox();
            string scan = Page(Path.Combine(postbox, "Vertretung Meier"), "brief.png", "Brief");
            // A keyworded page in a subfolder of the postbox, which the sub-postbox dialog offers
            // by the folder's name.
            new KeywordingPropertyBag { ShortName = "Brief Meier" }.Save(scan + PostboxControl.KEYWORDING_EXTENSION);
            PostboxControl pb;
            using (FormCommander form = OpenPostbox(out pb))
            {
                // The second callback selects that subfolder's row in the dialog's list and
                // confirms.
                List<string> seen = NgxTests.AnswerDialogs(() => ClickItem(form, "rbtnShowSubPostbox"), f =>
                {
                    Field<ListView>(f, "m_list").Items.Cast<ListViewItem>().Single(i => i.Text == "Vertretung Meier").Selected = true;
                    f.AcceptButton.PerformClick();
                    return true;
                });
                Assert.Equal(new[] { "Unter-Postboxen" }, seen);
                Assert.Equal(new[] { "Brief Meier|Ja" }, Rows(pb));
                // The files are moved out: the subfolder ends up empty, keywording file included,
                // and the entry shows the bag's short name.
                Assert.Empty(Directory.GetFiles(Path.Combine(postbox, "Vertretung Meier")));
            }
        }

        [Fact]
        public void ScannerSourceIsChosenAndScansLandInThePostbox()
        {
            string postbox = EmptyPostbox();
            // A folder with two page images, chosen as scan source in the folder dialog.
            string scanner = Path.Combine(Root, "scanner" + Guid.NewGuid().ToString("N"));
            Page(scanner, "001.png", "Seite 1");
            Page(scanner, "002.png", "Seite 2");
            PostboxControl pb;
            using (FormCommander form = OpenPostbox(out pb))
            {
                NgxTests.AnswerDialogs(() => ClickItem(form, "rbtnSelectScanSource"), f => ChooseFolder(f, scanner));
                // The choice is saved in the program's configuration, read back here with
                // ECMCommanderConfig.Load.
                Assert.Equal(scanner, ECMCommanderConfig.Load().ScanSourceFolder);

                // each page an entry, then all pages as one PDF document
                ClickItem(form, "rbtnScanMultiple");
                // Scans are named with a Scan_ prefix; the multiple scan gives one PNG per page.
                Assert.Equal(2, Directory.GetFiles(postbox, "Scan_*.png").Length);
                ClickItem(form, "rbtnScanSingle");
                string document = Assert.Single(Directory.GetFiles(postbox, "Scan_*.pdf"));
                Assert.Equal(2, PdfReader.Open(document, PdfDocumentOpenMode.Import).PageCount);
                // Three entries: the two pages of the first scan and the one PDF of the second.
                Assert.Equal(3, pb.RowCount);
            }
        }

        [Fact]
        public void BarcodeRecognitionSplitsTheSelectedEntryWithANewProfile()
        {
            string postbox = EmptyPostbox();
            // Four pages: QR A-1, blank, QR B-2 and Code 128 C-3; a QR-only profile starts
            // documents at pages 1 and 3, giving two documents of two pages each.
            BarcodePdf(Path.Combine(postbox, "stapel.pdf"), "QR_CODE:A-1", null, "QR_CODE:B-2", "CODE_128:C-3");
            PostboxControl pb;
            using (FormCommander form = OpenPostbox(out pb))
            {
                // a new profile (the Plus button of the profile box, tab Erfassung): QR codes only, with meta files
                TabPage tab = Field<TabPage>(form, "tabPostbox");
                ((TabControl)tab.Parent).SelectedTab = tab;
                // Finds the Plus button among all controls: an EditorButton of kind Plus inside a
                // combo box whose Properties object is repositoryItemComboBox3.
                Button plus = AllControls(form).OfType<Button>().Single(b => b.Tag is EditorButton && ((EditorButton)b.Tag).Kind == ButtonPredefines.Plus
                    && b.Parent is DevExpress.XtraEditors.ComboBoxEdit && ((DevExpress.XtraEditors.ComboBoxEdit)b.Parent).Properties == Field<object>(form, "repositoryItemComboBox3"));
                NgxTests.AnswerDialogs(plus.PerformClick, f =>
                {
                    Field<TextBox>(f, "m_name").Text = "Nur QR";
                    BarcodeSplitOptions options = (BarcodeSplitOptions)Field<PropertyGrid>(f, "m_grid").SelectedObject;
                    options.BarcodeFormats = "QR_CODE";
                    options.WriteMetaFiles = true;
                    f.AcceptButton.PerformClick();
                    return true;
                });
                // After the dialog the new profile is the value of the bar's profile box.
                Assert.Equal("Nur QR", Field<BarEditItem>(form, "barEditItem1").EditValue);

                pb.SelectLine(0, false);
                NgxTests.AnswerDialogs(() => ClickItem(form, "mnuBarcodeRecognition"), f =>
                {
                    // Closes the dialog with OK as soon as the Enabled state of its only button
                    // changes.
                    f.Controls.OfType<Button>().Single().EnabledChanged += (s, e) => f.DialogResult = DialogResult.OK;
                    return true;
                });
                // a document starts at each page with a QR code; the scan stays (the profile does not archive)
                Assert.Equal(2, PdfReader.Open(Path.Combine(postbox, "stapel_001.pdf"), PdfDocumentOpenMode.Import).PageCount);
                Assert.Equal(2, PdfReader.Open(Path.Combine(postbox, "stapel_002.pdf"), PdfDocumentOpenMode.Import).PageCount);
                // The .es8 meta file of the second document holds B-2, the code read on its first
                // page.
                Assert.Contains("Value1=B-2", File.ReadAllText(Path.Combine(postbox, "stapel_002.pdf.es8")));
                // Sorted ordinally so the order does not depend on culture; all five rows, the
                // original stapel among them, have no keywording.
                Assert.Equal(new[] { "stapel_001.pdf|Nein", "stapel_001|Nein", "stapel_002.pdf|Nein", "stapel_002|Nein", "stapel|Nein" }, Rows(pb).OrderBy(r => r, StringComparer.Ordinal));
            }
        }

        [Fact]
        public void ScanClientTargetButtonMovesTheSelectedEntryToItsFolder()
        {
            string postbox = EmptyPostbox();
            Page(postbox, "brief.png", "Brief");
            string target = Path.Combine(Root, "ablage" + Guid.NewGuid().ToString("N"));
            string targets = Path.Combine(Root, Guid.NewGuid().ToString("N") + ".json");
            // A targets file with one storage target, captioned Buchhaltung, pointing at a new
            // folder under the root.
            File.WriteAllText(targets, Newtonsoft.Json.JsonConvert.SerializeObject(new ScanClientConfig { Targets = new[] { new StorageTarget { Caption = "Buchhaltung", Location = target } } }));
            try
            {
                // the program's start with the targets' absolute path; its login window is cancelled
                NgxTests.AnswerDialogs(() => Program.Main(new[] { "/scanclient", targets }));
                // Main kept the path of the targets file given after /scanclient.
                Assert.Equal(targets, Program.ScanClientConfig.FileName);
                LoginNewRepository();
                using (FormCommander form = OpenMainWindow())
                {
                    PostboxControl pb = Field<PostboxControl>(form, "postboxControl1");
                    pb.SelectLine(0, false);
                    // Clicks the header button of the postbox group, taken from the nav bar's
                    // private m_headers map.
                    Field<Dictionary<DevExpress.XtraNavBar.NavBarGroup, Button>>(Field<DevExpress.XtraNavBar.NavBarControl>(form, "nbMain"), "m_headers")[Field<DevExpress.XtraNavBar.NavBarGroup>(form, "grpPostbox")].PerformClick();
                    // The target shows up as a ribbon item in grpPostboxFiling, captioned with its
                    // name.
                    BarItem button = Field<DevExpress.XtraBars.Ribbon.RibbonPageGroup>(form, "grpPostboxFiling").ItemLinks.Cast<BarItemLink>().Single(l => l.Item.Caption == "Buchhaltung").Item;
                    Assert.Equal(new[] { "Status" }, NgxTests.AnswerDialogs(() => ClickItem(button)));
                    // The file is moved: present in the target folder and gone from both the
                    // postbox folder and its list.
                    Assert.True(File.Exists(Path.Combine(target, "brief.png")));
                    Assert.Equal(0, pb.RowCount);
                    Assert.Empty(Directory.GetFiles(postbox, "*.png"));
                }
            }
            finally
            {
                // Static scan-client state is set back so that later tests do not see it.
                SetProgram("ScanClientMode", false);
                SetProgram("ScanClientConfig", null);
            }
        }

        [Fact]
        public void AutomaticFilingUploadsTheSelectedEntriesToTheActiveNgxProfile()
        {
            string postbox = EmptyPostbox();
            string file = Path.Combine(postbox, "beleg.txt");
            File.WriteAllText(file, "Beleg 4711");
            KeywordingPropertyBag bag = new KeywordingPropertyBag();
            bag.Properties.SetPropertyValue("__title__", "Beleg 4711");
            bag.Save(file + PostboxControl.KEYWORDING_EXTENSION);
            // An NGX profile with a host name that is new each run; Token is the value
            // PaperlessClient gets below.
            ConnectionProfile ngx = new ConnectionProfile { ProfileName = "Belege", Type = "NGX", IndexServerURL = "http://ngx-" + Guid.NewGuid().ToString("N").Substring(0, 8) + ":8000", Token = "t" };
            try
            {
                using (FormCommander form = NgxTests.OpenMainWindowWith(ngx))
                {
                    // Selects the profile's node in the window's tree before the filing.
                    NgxTests.TreeNodeAt(form, "Belege").TreeView.SelectedNode = NgxTests.TreeNodeAt(form, "Belege");
                    ClickNavigation(form, "nbiPostbox");
                    PostboxControl pb = Field<PostboxControl>(form, "postboxControl1");
                    pb.SelectAll();
                    bool shown = false;
                    // PumpUntil inside the action waits until the dialog callback has run, so the
                    // filing's result message is collected before AnswerDialogs returns.
                    List<string> seen = NgxTests.AnswerDialogs(() =>
                    {
                        ClickItem(form, "rbtnFilingAuto");
                        PumpUntil(() => shown);
                    }, f => { shown = true; return false; });
                    Assert.Equal(new[] { "1 Eintrag(e) in Paperless NGX abgelegt." }, seen);
                    Assert.Equal(0, pb.RowCount);
                    // The entry's keywording file is removed along with it.
                    Assert.False(File.Exists(file + PostboxControl.KEYWORDING_EXTENSION));
                    // The uploaded document is found by a full-text search for 4711 and has the
                    // title from the bag's __title__ property.
                    PaperlessDocument stored = new PaperlessClient(ngx.IndexServerURL, ngx.Token).Query(new PaperlessQuery { Fulltext = "4711" }).Result.Results.Single();
                    Assert.Equal("Beleg 4711", stored.Title);
                }
            }
            finally
            {
                // Resets the profile state even when an assertion above fails.
                NgxTests.ResetProfiles();
            }
        }
    }
}
