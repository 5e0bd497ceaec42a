/*
 * Tests the split dialog for postbox PDFs: thumbnails, blank-page and barcode detection, writing
 * the parts with index files, the AI scenarios and the error messages. NewScan builds a five-page
 * PDF in the postbox. Split opens the main window, selects that file and runs a test's steps
 * inside the dialog on its own message loop, answering the split confirmation and collecting every
 * dialog text. Cards reduces the page cards to a short state string, and Index gives a page's part
 * a document type and one field value. Tests that change Program.Config or the connection profile
 * restore them in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using ECMCommander.Configuration;
using ECMCommander.Controls;
using ECMCommander.Forms;
using PdfSharp.Drawing;
using Xunit;
using static ECMCommander.Tests.TestEnvironment;

namespace ECMCommander.Tests
{
    public class SplitDocumentTests
    {
        /// <summary>
        /// A scan of five pages in the postbox: a QR code with text, a printed page, an empty page,
        /// a second QR code, a letter's page of text only. Gives the file.
        /// </summary>
        private static string NewScan(params string[] codes)
        {
            // A six-character random suffix keeps the scans of different tests apart in the shared
            // postbox.
            string file = Path.Combine(Program.PostboxPath, "scan" + Guid.NewGuid().ToString("N").Substring(0, 6) + ".pdf");
            const string letter = "Brief";
            using (var pdf = new PdfSharp.Pdf.PdfDocument())
            {
                // Page order: indexes 0 and 3 carry the given codes, "" gives a grey rectangle,
                // null leaves the page blank, and the letter marker draws text; codes needs at
                // least two entries or codes[1] throws.
                foreach (string code in new[] { codes[0], "", null, codes[1], letter })
                {
                    var page = pdf.AddPage();
                    // The page is added before this check, so a null code still yields a page,
                    // just with nothing on it.
                    if (code == null)
                        continue;
                    if (code == letter)
                    {
                        DrawLetter(page);
                        continue;
                    }
                    // A non-empty code becomes a 400x400 QR image of its text; an empty one
                    // becomes a 400x300 bitmap that is filled grey below, so the printed page
                    // carries no barcode.
                    Bitmap image = code.Length > 0
                        ? new ZXing.BarcodeWriter { Format = ZXing.BarcodeFormat.QR_CODE, Options = { Width = 400, Height = 400 } }.Write(code)
                        : new Bitmap(400, 300);
                    if (code.Length == 0)
                        using (Graphics g = Graphics.FromImage(image))
                            g.Clear(Color.DimGray);
                    using (var ms = new MemoryStream())
                    using (XGraphics g = XGraphics.FromPdfPage(page))
                    {
                        // Save leaves the stream positioned at the end of the PNG data; resetting
                        // it lets XImage read the image from its start.
                        image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                        ms.Position = 0;
                        // Every image is drawn into the same 300x300-point box at (100,100), which
                        // later lets one pixel position probe the printed page's grey area.
                        g.DrawImage(XImage.FromStream(ms), 100, 100, 300, 300);
                    }
                }
                pdf.Save(file);
            }
            return file;
        }

        /// <summary>
        /// Opens the main window, selects the file in the postbox and clicks "Dokument aufteilen";
        /// work runs in the split dialog (its message boxes answered: the split confirmed). Gives
        /// the texts of the dialogs shown.
        /// </summary>
        private static List<string> Split(string file, Action<FormSplitDocument> work)
        {
            // The form is closed in finally, even when the dialog or an assertion fails.
            FormCommander form = OpenMainWindow();
            Exception failure = null;
            bool ran = false;
            try
            {
                ClickNavigation(form, "nbiPostbox");
                PostboxControl postbox = Field<PostboxControl>(form, "postboxControl1");
                // With a null file nothing is selected, which the error test uses to get the
                // no-PDF message instead of the dialog.
                if (file != null)
                    postbox.SelectLine(postbox.Controls.OfType<ListView>().Single().Items.Cast<ListViewItem>().ToList()
                        .FindIndex(i => ((Interfaces.IPostboxEntry)i.Tag).FileName == file), false);
                // The callback receives each form that opens and returns true when it handled it.
                // The split dialog gets work queued with BeginInvoke so it runs once the dialog's
                // own loop is pumping, and is closed afterwards. A message box whose private text
                // starts with "Das Dokument wird" is answered Yes. Any other form returns false.
                List<string> seen = NgxTests.AnswerDialogs(() => ClickItem(form, "m_splitDocumentButton"), f =>
                {
                    if (f is FormSplitDocument split)
                        split.BeginInvoke((Action)(() =>
                        {
                            ran = true;
                            // An exception thrown here would be lost on the dialog's loop, so it
                            // is kept and rethrown after AnswerDialogs returns.
                            try { work(split); }
                            catch (Exception ex) { failure = ex; }
                            // work may already have closed or disposed the dialog, so Close is
                            // called only on a live form.
                            if (!split.IsDisposed) split.Close();
                        }));
                    else if ((f.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)?.GetValue(f) as string ?? "").StartsWith("Das Dokument wird"))
                        f.DialogResult = DialogResult.Yes;
                    else
                        return false;
                    return true;
                });
                // Wrapping marks the failure as coming from inside the dialog, with the original
                // kept as the inner exception.
                if (failure != null)
                    throw new Exception("Im Aufteilen-Dialog", failure);
                // Fails if the dialog never ran for a real file; the assertion message joins the
                // dialog texts seen, which shows what appeared instead.
                Assert.True(ran || file == null, string.Join(" | ", seen));
                return seen;
            }
            finally
            {
                form.Close();
            }
        }

        /// <summary>
        /// Finds a bar item of the split dialog by its private field name and clicks it.
        /// </summary>
        private static void Click(FormSplitDocument split, string field)
        {
            ClickItem(Field<BarItem>(split, field));
        }

        /// <summary>The state of each page card: "S" document start, "L" empty, "B" barcode badge.</summary>
        private static string Cards(FormSplitDocument split)
        {
            // Each card contributes S, L and B in that order, then "-", and the cards are joined
            // by spaces; a barcode start on page 1 plus an empty page 3 reads "SB- - L- - -".
            return string.Join(" ", Field<FlowLayoutPanel>(split, "m_flow").Controls.Cast<Control>().Select(card =>
                (card.Controls.OfType<CheckEdit>().Single(c => c.Text == "Neues Dokument hier").Checked ? "S" : "")
                + (card.Controls.OfType<CheckEdit>().Single(c => c.Text == "Leer").Checked ? "L" : "")
                + (card.Controls.OfType<Label>().Single(l => l.Text == "BC").Visible ? "B" : "") + "-"));
        }

        [Fact]
        public void ThumbnailsShowEachPageOfThePostboxPdf()
        {
            LoginNewRepository();
            string file = NewScan("A", "B");
            Split(file, split =>
            {
                // The cards are in flow order, so cards[1] is the grey printed page, cards[2] the
                // blank one and cards[4] the letter.
                Control[] cards = Field<FlowLayoutPanel>(split, "m_flow").Controls.Cast<Control>().ToArray();
                Assert.Equal(new[] { "Seite 1", "Seite 2", "Seite 3", "Seite 4", "Seite 5" }, cards.Select(c => c.Controls.OfType<Label>().First(l => l.Text.StartsWith("Seite")).Text));
                // A4 at 110 dpi, the printed page's grey area drawn into it, the empty page white
                Bitmap printed = (Bitmap)cards[1].Controls.OfType<PictureBox>().First(p => p.Width == 240).Image;
                Bitmap empty = (Bitmap)cards[2].Controls.OfType<PictureBox>().First(p => p.Width == 240).Image;
                // 909x1286 is A4 (595x842 points) times 110/72, rounded: 595*110/72 = 909.0 and
                // 842*110/72 = 1286.4. The grey box spans 100 to 400 points, about 153 to 611
                // pixels, so (300,300) falls inside it.
                Assert.Equal(new Size(909, 1286), printed.Size);
                Assert.Equal(Color.DimGray.ToArgb(), printed.GetPixel(300, 300).ToArgb());
                Assert.Equal(Color.White.ToArgb(), empty.GetPixel(300, 300).ToArgb());
                // the letter's text drawn by PDFium
                Assert.True(DarkPixels(cards[4].Controls.OfType<PictureBox>().First(p => p.Width == 240).Image) > 5000);
                // the lens shows the page large, at 180 dpi
                NgxTests.Raise(cards[1].Controls.OfType<PictureBox>().Single(p => p.Width == 22), "OnClick", EventArgs.Empty);
                Assert.True(Field<Panel>(split, "m_previewPanel").Visible);
                // The same A4 page at 180 dpi: 595*180/72 = 1487.5, shown as 1488, and 842*180/72
                // = 2105.
                Assert.Equal(new Size(1488, 2105), Field<PictureBox>(split, "m_largePreview").Image.Size);
            });
        }

        [Fact]
        public void BlankPagesAreDetected()
        {
            LoginNewRepository();
            Split(NewScan("A", "B"), split =>
            {
                // Barcode detection is switched off, so blank-page detection alone decides the
                // cards.
                Field<CheckEdit>(split, "m_chkUseBarcodes").Checked = false;
                Click(split, "m_btnDetect");
                // only the empty page, not the letter's page of text
                Assert.Equal("- - L- - -", Cards(split));
            });
        }

        [Fact]
        public void PagesWithABarcodeStartADocument()
        {
            LoginNewRepository();
            Split(NewScan("Rechnungsnummer: 4711", "Rechnungsnummer: 4712"), split =>
            {
                // Blank-page detection is off, so the empty page 3 stays unmarked and only the
                // barcode pages 1 and 4 become starts with a badge.
                Field<CheckEdit>(split, "m_chkUseBlankPages").Checked = false;
                Click(split, "m_btnDetect");
                Assert.Equal("SB- - - SB- -", Cards(split));
                // The status counts both QR codes found on pages 1 and 4.
                Assert.Equal("Barcodes: 2 erkannt", Field<Label>(split, "m_lblBarcodeStatus").Text);
            });
        }

        /// <summary>Selects the page's card and gives its part the document type and a field value.</summary>
        private static void Index(FormSplitDocument split, int page, string value)
        {
            // Clicking a card selects the part it belongs to before the type and field are set for
            // that part.
            NgxTests.Raise(Field<FlowLayoutPanel>(split, "m_flow").Controls[page], "OnClick", EventArgs.Empty);
            var type = Field<ComboBoxEdit>(split, "m_cmbDocType");
            // The entry is found by its text ending in " - Rechnung", so a mask named Rechnung
            // must exist in the repository; without one FindIndex gives -1.
            type.SelectedIndex = type.Properties.Items.Cast<object>().ToList().FindIndex(i => i.ToString().EndsWith(" - Rechnung"));
            // Adds one field row, and the first row's text box receives the value.
            Field<SimpleButton>(split, "m_btnAddField").PerformClick();
            Field<FlowLayoutPanel>(split, "m_fieldsFlow").Controls[0].Controls.OfType<TextEdit>().Single().EditValue = value;
        }

        [Fact]
        public void SplitWritesThePartsWithTheirIndexFilesIntoThePostbox()
        {
            IELOIXWrapper wrapper = LoginNewRepository();
            // A Rechnung mask with a single line RNR, so Index can choose it and fill that one
            // field.
            ELODocMask mask = new ELODocMask { Name = "Rechnung" };
            mask.Lines.Add(new ELODocMaskLine("RNR", "Rechnungsnummer"));
            wrapper.WriteMask(mask);
            string file = NewScan("A", "B");
            Split(file, split =>
            {
                // With the default options pages 1 and 4 start documents and the empty page 3 is
                // left out, so each part gets two pages; cards 0 and 3 are their start pages.
                Click(split, "m_btnDetect");
                Index(split, 0, "4711");
                Index(split, 3, "4712");
                Click(split, "m_btnSplit");
            });
            // After the split the scan is gone from the postbox, and name_Teil1 and name_Teil2
            // each come with a PDF and an .es8 index file.
            Assert.False(File.Exists(file));
            for (int i = 1; i <= 2; i++)
            {
                string part = Path.ChangeExtension(file, null) + "_Teil" + i;
                using (var pdf = PdfSharp.Pdf.IO.PdfReader.Open(part + ".pdf", PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import))
                    Assert.Equal(2, pdf.PageCount);
                ELORepositoryNode node = new ELOESWSerializer(wrapper).Load(part + ".es8");
                Assert.Equal("Rechnung", node.MaskName);
                // Part i carries the value given to its start page: 4711 for part 1 and 4712 for
                // part 2.
                Assert.Equal("471" + i, node.Keys.Single(k => k.Name == "RNR").Values[0]);
            }
        }

        /// <summary>A base URL on a free local port.</summary>
        private static string FreeUrl()
        {
            // Port 0 lets the system pick an unused loopback port; the listener is stopped right
            // away so the port is free for the caller.
            var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            probe.Start();
            int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return "http://localhost:" + port;
        }

        [Fact]
        public void AIScenariosSplitAtTheBarcodePagesAndLearnFromTheSplit()
        {
            IELOIXWrapper wrapper = LoginNewRepository();
            // The mask's name must match the document type the AI returns, so the part's .es8 can
            // name it.
            wrapper.WriteMask(new ELODocMask { Name = "Rechnung" });
            ECMCommanderConfig oldConfig = Program.Config;
            // an NGX profile active: its document types and fields are asked of the AI
            var ngx = new ConnectionProfile { ProfileName = "Belege", Type = "NGX", IndexServerURL = "http://ngx-" + Guid.NewGuid().ToString("N").Substring(0, 8) + ":8000", Token = "t" };
            string seed = Path.Combine(Root, "seed" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(seed);
            File.WriteAllText(Path.Combine(seed, "alt.txt"), "alt");
            // The old document is stored with type Rechnung and a Rechnungsnummer field, and Wait
            // makes sure it exists before any split starts.
            new Belveza.ECM.PaperlessNGX.PaperlessClient(ngx.IndexServerURL, ngx.Token).StoreDocument(Path.Combine(seed, "alt.txt"), null, "Alt", "Rechnung", null,
                new Dictionary<string, object> { { "Rechnungsnummer", "1" } }).Wait();
            // The inference server runs on its own free port and is disposed after all three
            // scenarios; its Training list records each learning request in order.
            using (var ai = new AIInference.InferenceServer(FreeUrl()))
            {
                // Program.Config and the connection profile are global, so they are replaced for
                // this run and restored in finally.
                Program.Config = new ECMCommanderConfig { InferenceBaseUrl = ai.BaseUrl };
                Program.ConnectionProfile = ngx;
                try
                {
                    // Each scenario's display name goes out as a lower-case key: Belege as belege,
                    // Lebenslauf as cv, Fahrzeugdokumente as vehicle, as the assertion after the
                    // loop checks.
                    foreach (string scenario in new[] { "Belege", "Lebenslauf", "Fahrzeugdokumente" })
                    {
                        string file = NewScan("Rechnungsnummer: 4711", "Rechnungsnummer: 4712");
                        Split(file, split =>
                        {
                            Field<ComboBoxEdit>(split, "m_cmbAIScenario").EditValue = scenario;
                            // a start set by hand on page 2: the AI's documents replace it
                            Field<FlowLayoutPanel>(split, "m_flow").Controls[1].Controls.OfType<CheckEdit>().Single(c => c.Text == "Neues Dokument hier").Checked = true;
                            // Detection runs after the manual start was set on page 2, so the
                            // result shows whether the AI's groups override it.
                            Click(split, "m_btnDetect");
                            // The AI's groups start on pages 1 and 4, the hand-set start on page 2
                            // is cleared, and the blank page 3 is still marked empty.
                            Assert.Equal("SB- - L- SB- -", Cards(split));
                            Assert.Equal("KI: 2 Dokument(e) erkannt", Field<Label>(split, "m_lblAIStatus").Text);
                            Click(split, "m_btnSplit");
                        });
                        // Exactly two parts are written: Teil2 exists and Teil3 does not.
                        Assert.True(File.Exists(Path.ChangeExtension(file, null) + "_Teil2.pdf"));
                        Assert.False(File.Exists(Path.ChangeExtension(file, null) + "_Teil3.pdf"));
                        // the type that the AI names is the part's document type
                        Assert.Equal("Rechnung", new ELOESWSerializer(wrapper).Load(Path.ChangeExtension(file, null) + "_Teil2.es8").MaskName);
                        // The last training request describes the split as done: page ids 0,1 and
                        // 3,4 (zero-based, the empty page 2 left out), and for the second group
                        // its type Rechnung and the corrected Rechnungsnummer 4712.
                        Newtonsoft.Json.Linq.JObject learned = ai.Training.Last();
                        Assert.Equal(new[] { "0,1", "3,4" }, learned["groups"].Select(g => string.Join(",", g["page_ids"])));
                        Assert.Equal(2, learned["groups"][1]["learning_ids"].Count());
                        Assert.Equal("Rechnung", (string)learned["groups"][1]["doctype"]);
                        Assert.Equal("4712", (string)learned["groups"][1]["corrected_fields"]["Rechnungsnummer"]);
                    }
                    Assert.Equal(new[] { "belege", "cv", "vehicle" }, ai.Training.Select(t => (string)t["scenario"]));
                }
                finally
                {
                    // Restored whatever happened, so later tests see the previous configuration
                    // and no NGX profile.
                    Program.Config = oldConfig;
                    Program.ConnectionProfile = null;
                }
            }
        }

        [Fact]
        public void ErrorsOfTheSplitAreReported()
        {
            LoginNewRepository();
            // no PDF chosen in the postbox: a message, no dialog
            Assert.Equal(new[] { "Es ist kein PDF-Dokument zur Anzeige ausgewählt." }, Split(null, null));

            // The configuration is swapped inside the dialog below, so the previous one is saved
            // here and restored in finally.
            ECMCommanderConfig oldConfig = Program.Config;
            using (var ai = new AIInference.InferenceServer(FreeUrl()))
            {
                try
                {
                    // The steps run in a single dialog, so every message they raise lands in one
                    // list.
                    List<string> seen = Split(NewScan("A", "B"), split =>
                    {
                        Field<ComboBoxEdit>(split, "m_cmbAIScenario").EditValue = "Belege";
                        // the AI server not reachable, then one that does not know the endpoint
                        Program.Config = new ECMCommanderConfig { InferenceBaseUrl = FreeUrl() };
                        // FreeUrl here names a port with nothing listening, so the AI request
                        // cannot connect and detection reports a failure.
                        Click(split, "m_btnDetect");
                        // The real server under a /v2 prefix answers, but rejects POST
                        // /v2/split/belege as an unknown endpoint.
                        Program.Config = new ECMCommanderConfig { InferenceBaseUrl = ai.BaseUrl + "/v2" };
                        Click(split, "m_btnDetect");
                        // every page empty: nothing to split
                        foreach (Control card in Field<FlowLayoutPanel>(split, "m_flow").Controls)
                            card.Controls.OfType<CheckEdit>().Single(c => c.Text == "Leer").Checked = true;
                        // With every card marked empty no page is left to split, so a message is
                        // shown instead of parts being written.
                        Click(split, "m_btnSplit");
                    });
                    // The six texts collected include the three failures checked at positions 1, 3
                    // and 5; the others are not asserted.
                    Assert.Equal(6, seen.Count);
                    Assert.StartsWith("KI-Erkennung fehlgeschlagen.", seen[1]);
                    Assert.Contains("Unbekannter Endpunkt: POST /v2/split/belege", seen[3]);
                    Assert.Equal("Es wurden keine Seiten zum Aufteilen gefunden.", seen[5]);
                }
                finally
                {
                    // Restores the configuration even if a step or assertion fails, since the
                    // steps above replaced it twice.
                    Program.Config = oldConfig;
                }
            }
        }
    }
}
