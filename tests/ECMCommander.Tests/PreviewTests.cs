/*
 * Stores seven documents of different kinds in a fresh repository, opens the main window on the
 * archive tree, and selects each document in turn. For each one it checks which preview control
 * becomes the visible one in the main panel and what text that viewer holds. The helper Shown does
 * the select-pump-read step each time. The PDF case also pages forward through the viewer bar. The
 * web case then expects that bar to be hidden again, so the order of the selections matters.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using ECMCommander.Forms;
using ECMCommander.UI;
using ECMCommander.UI.Preview;
using Xunit;
using static ECMCommander.Tests.TestEnvironment;

namespace ECMCommander.Tests
{
    /// <summary>The preview of the main window: each kind of file in its own viewer.</summary>
    public class PreviewTests
    {
        /// <summary>The viewer that the main window shows after the document is selected, and its texts.</summary>
        private static Control Shown(FormCommander form, ArchiveTreeNew tree, string objId, out string texts)
        {
            Assert.True(tree.SelectObject(objId));
            // Runs the queued window messages so that the selection's handlers can switch the
            // viewer before the panel is read.
            Application.DoEvents();
            Panel panel = TestEnvironment.Field<Panel>(form, "panelMain");
            // Single requires exactly one visible preview control in panelMain, and throws if none
            // or several are visible.
            Control viewer = panel.Controls.OfType<IPreviewControl>().Cast<Control>().Single(c => c.Visible);
            // Joins the Text of every control AllControls yields for the viewer, so Contains
            // checks can match text held by any nested control.
            texts = string.Join("\n", AllControls(viewer).Select(c => c.Text));
            return viewer;
        }

        [Fact]
        public void EachKindOfFileShowsInItsViewer()
        {
            IELOIXWrapper wrapper = TestEnvironment.LoginNewRepository();
            string dir = Path.Combine(TestEnvironment.Root, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // Writes text to a file of that name in dir, except when text is null, because the
            // image and PDF files were already written. It then stores the file under parent "1",
            // with the name minus its extension as short name, and returns the new entry's id.
            Func<string, string, string> store = (name, text) =>
            {
                string file = Path.Combine(dir, name);
                if (text != null)
                    File.WriteAllText(file, text);
                return wrapper.StoreDocument(file, null, Path.GetFileNameWithoutExtension(name), string.Empty, DateTime.Now, DateTime.Now, string.Empty, new string[0], new string[0], "1", string.Empty);
            };
            // A blank 40 by 30 PNG, which the image viewer is expected to report as one page.
            using (Bitmap bitmap = new Bitmap(40, 30))
                bitmap.Save(Path.Combine(dir, "Bild.png"), System.Drawing.Imaging.ImageFormat.Png);
            // Two pages: the first with the drawn letter, the second left empty, so the page count
            // is 2 and only the first page has dark pixels.
            using (var pdf = new PdfSharp.Pdf.PdfDocument())
            {
                TestEnvironment.DrawLetter(pdf.AddPage());
                pdf.AddPage();
                pdf.Save(Path.Combine(dir, "Brief.pdf"));
            }
            string code = store("Skript.js", "var antwort = 42;");
            string image = store("Bild.png", null);
            string pdfDoc = store("Brief.pdf", null);
            string web = store("Seite.html", "<html><body><p>Hallo Web</p></body></html>");
            string mail = store("Nachricht.eml", "From: anna@example.org\r\nTo: ben@example.org\r\nSubject: Angebot Mai\r\nContent-Type: text/plain\r\n\r\nAnbei das Angebot.\r\n");
            string map = store("Tour.gpx", "<gpx><wpt lat=\"48.1\" lon=\"11.5\"><name>Start</name></wpt><trk><trkseg><trkpt lat=\"48.1\" lon=\"11.5\"/><trkpt lat=\"48.2\" lon=\"11.6\"/></trkseg></trk></gpx>");
            // An extension with no dedicated viewer; the fallback viewer is expected to show it in
            // capitals as "Typ: XYZ".
            string other = store("Daten.xyz", "x");

            using (FormCommander form = TestEnvironment.OpenMainWindow())
            {
                TestEnvironment.ClickNavigation(form, "nbiArchive");
                ArchiveTreeNew tree = TestEnvironment.Field<ArchiveTreeNew>(form, "arcTree");
                // Waits until the tree is shown with more than its first row before selecting
                // anything.
                TestEnvironment.PumpUntil(() => tree.Visible && tree.RowCount > 1);
                string texts;

                Assert.IsType<PreviewCodeControl>(Shown(form, tree, code, out texts));
                Assert.Contains("var antwort = 42;", texts);
                Assert.Equal(1, Assert.IsType<PreviewImageControl>(Shown(form, tree, image, out texts)).PageCount);
                PreviewPDFControl pages = Assert.IsType<PreviewPDFControl>(Shown(form, tree, pdfDoc, out texts));
                Assert.Equal(2, pages.PageCount);
                // the letter's text drawn by PDFium, the empty page white
                Assert.True(TestEnvironment.DarkPixels(AllControls(pages).OfType<PictureBox>().Single().Image) > 5000);
                // the viewer bar shows after an image and pages through it
                Assert.True(TestEnvironment.Field<Control>(form, "viewerBarDockCtl").Visible);
                var viewerBar = TestEnvironment.Field<DevExpress.XtraBars.Bar>(form, "barViewer");
                // Finds the next-page item among the bar's links by its name. PageIndex is
                // zero-based, so 1 is the empty second page, which must have 0 dark pixels.
                TestEnvironment.ClickItem(viewerBar.ItemLinks.Select(l => l.Item).Single(i => i.Name == "bbiViewerNextPage"));
                Assert.Equal(1, pages.PageIndex);
                Assert.Equal(0, TestEnvironment.DarkPixels(AllControls(pages).OfType<PictureBox>().Single().Image));
                Assert.IsType<PreviewWebControl>(Shown(form, tree, web, out texts));
                // After the web viewer is selected, the viewer bar that the PDF had shown must be
                // hidden.
                Assert.False(TestEnvironment.Field<Control>(form, "viewerBarDockCtl").Visible);
                Assert.IsType<PreviewEmailControl>(Shown(form, tree, mail, out texts));
                Assert.Contains("Angebot Mai", texts);
                Assert.Contains("Anbei das Angebot.", texts);
                Assert.IsType<PreviewMapControl>(Shown(form, tree, map, out texts));
                // The GPX holds one wpt and a two-point track, and only the waypoint is expected
                // in the count text.
                Assert.Contains("1 Wegpunkt(e)", texts);
                Assert.IsType<PreviewAnyControl>(Shown(form, tree, other, out texts));
                Assert.Contains("Typ: XYZ", texts);
            }
        }
    }
}
