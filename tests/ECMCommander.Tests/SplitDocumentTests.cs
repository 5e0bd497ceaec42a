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
        /// a second QR code, a printed page. Gives the file.
        /// </summary>
        private static string NewScan(params string[] codes)
        {
            string file = Path.Combine(Program.PostboxPath, "scan" + Guid.NewGuid().ToString("N").Substring(0, 6) + ".pdf");
            using (var pdf = new PdfSharp.Pdf.PdfDocument())
            {
                foreach (string code in new[] { codes[0], "", null, codes[1], "" })
                {
                    var page = pdf.AddPage();
                    if (code == null)
                        continue;
                    Bitmap image = code.Length > 0
                        ? new ZXing.BarcodeWriter { Format = ZXing.BarcodeFormat.QR_CODE, Options = { Width = 400, Height = 400 } }.Write(code)
                        : new Bitmap(400, 300);
                    if (code.Length == 0)
                        using (Graphics g = Graphics.FromImage(image))
                            g.Clear(Color.DimGray);
                    using (var ms = new MemoryStream())
                    using (XGraphics g = XGraphics.FromPdfPage(page))
                    {
                        image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                        ms.Position = 0;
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
            FormCommander form = OpenMainWindow();
            Exception failure = null;
            bool ran = false;
            try
            {
                ClickNavigation(form, "nbiPostbox");
                PostboxControl postbox = Field<PostboxControl>(form, "postboxControl1");
                postbox.Refresh();
                if (file != null)
                    postbox.SelectLine(postbox.Controls.OfType<ListView>().Single().Items.Cast<ListViewItem>().ToList()
                        .FindIndex(i => ((Interfaces.IPostboxEntry)i.Tag).FileName == file), false);
                List<string> seen = NgxTests.AnswerDialogs(() => ClickItem(form, "m_splitDocumentButton"), f =>
                {
                    if (f is FormSplitDocument split)
                        split.BeginInvoke((Action)(() =>
                        {
                            ran = true;
                            try { work(split); }
                            catch (Exception ex) { failure = ex; }
                            if (!split.IsDisposed) split.Close();
                        }));
                    else if ((f.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)?.GetValue(f) as string ?? "").StartsWith("Das Dokument wird"))
                        f.DialogResult = DialogResult.Yes;
                    else
                        return false;
                    return true;
                });
                if (failure != null)
                    throw new Exception("Im Aufteilen-Dialog", failure);
                Assert.True(ran || file == null, string.Join(" | ", seen));
                return seen;
            }
            finally
            {
                form.Close();
            }
        }

        private static void Click(FormSplitDocument split, string field)
        {
            ClickItem(Field<BarItem>(split, field));
        }

        /// <summary>The state of each page card: "S" document start, "L" empty, "B" barcode badge.</summary>
        private static string Cards(FormSplitDocument split)
        {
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
                Control[] cards = Field<FlowLayoutPanel>(split, "m_flow").Controls.Cast<Control>().ToArray();
                Assert.Equal(new[] { "Seite 1", "Seite 2", "Seite 3", "Seite 4", "Seite 5" }, cards.Select(c => c.Controls.OfType<Label>().First(l => l.Text.StartsWith("Seite")).Text));
                // A4 at 110 dpi, the printed page's grey area drawn into it, the empty page white
                Bitmap printed = (Bitmap)cards[1].Controls.OfType<PictureBox>().First(p => p.Width == 240).Image;
                Bitmap empty = (Bitmap)cards[2].Controls.OfType<PictureBox>().First(p => p.Width == 240).Image;
                Assert.Equal(new Size(909, 1286), printed.Size);
                Assert.Equal(Color.DimGray.ToArgb(), printed.GetPixel(300, 300).ToArgb());
                Assert.Equal(Color.White.ToArgb(), empty.GetPixel(300, 300).ToArgb());
            });
        }

        [Fact]
        public void BlankPagesAreDetected()
        {
            LoginNewRepository();
            Split(NewScan("A", "B"), split =>
            {
                Field<CheckEdit>(split, "m_chkUseBarcodes").Checked = false;
                Click(split, "m_btnDetect");
                Assert.Equal("- - L- - -", Cards(split));
            });
        }

        [Fact]
        public void PagesWithABarcodeStartADocument()
        {
            LoginNewRepository();
            Split(NewScan("Rechnungsnummer: 4711", "Rechnungsnummer: 4712"), split =>
            {
                Field<CheckEdit>(split, "m_chkUseBlankPages").Checked = false;
                Click(split, "m_btnDetect");
                Assert.Equal("SB- - - SB- -", Cards(split));
                Assert.Equal("Barcodes: 2 erkannt", Field<Label>(split, "m_lblBarcodeStatus").Text);
            });
        }

        /// <summary>Selects the page's card and gives its part the document type and a field value.</summary>
        private static void Index(FormSplitDocument split, int page, string value)
        {
            NgxTests.Raise(Field<FlowLayoutPanel>(split, "m_flow").Controls[page], "OnClick", EventArgs.Empty);
            var type = Field<ComboBoxEdit>(split, "m_cmbDocType");
            type.SelectedIndex = type.Properties.Items.Cast<object>().ToList().FindIndex(i => i.ToString().EndsWith(" - Rechnung"));
            Field<SimpleButton>(split, "m_btnAddField").PerformClick();
            Field<FlowLayoutPanel>(split, "m_fieldsFlow").Controls[0].Controls.OfType<TextEdit>().Single().EditValue = value;
        }

        [Fact]
        public void SplitWritesThePartsWithTheirIndexFilesIntoThePostbox()
        {
            IELOIXWrapper wrapper = LoginNewRepository();
            ELODocMask mask = new ELODocMask { Name = "Rechnung" };
            mask.Lines.Add(new ELODocMaskLine("RNR", "Rechnungsnummer"));
            wrapper.WriteMask(mask);
            string file = NewScan("A", "B");
            Split(file, split =>
            {
                Click(split, "m_btnDetect");
                Index(split, 0, "4711");
                Index(split, 3, "4712");
                Click(split, "m_btnSplit");
            });
            Assert.False(File.Exists(file));
            for (int i = 1; i <= 2; i++)
            {
                string part = Path.ChangeExtension(file, null) + "_Teil" + i;
                using (var pdf = PdfSharp.Pdf.IO.PdfReader.Open(part + ".pdf", PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import))
                    Assert.Equal(2, pdf.PageCount);
                ELORepositoryNode node = new ELOESWSerializer(wrapper).Load(part + ".es8");
                Assert.Equal("Rechnung", node.MaskName);
                Assert.Equal("471" + i, node.Keys.Single(k => k.Name == "RNR").Values[0]);
            }
        }
    }
}
