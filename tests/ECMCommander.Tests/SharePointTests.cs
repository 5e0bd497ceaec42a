using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using ECMCommander.Configuration;
using ECMCommander.Controls;
using Xunit;

namespace ECMCommander.Tests
{
    public class SharePointTests
    {
        private static string[] Names(GridControl grid)
        {
            GridView view = (GridView)grid.MainView;
            return Enumerable.Range(0, view.RowCount).Select(i => (string)view.GetRowCellValue(i, "Name")).ToArray();
        }

        [Fact]
        public void ListsLibrariesGoesUpAndUploadsDroppedFiles()
        {
            string url = "https://sp.example/sites/t" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string site = Path.Combine(TestEnvironment.Root, "stub", "sharepoint", url.Replace("://", "_").Replace("/", "_"));
            Directory.CreateDirectory(Path.Combine(site, "Dokumente"));
            Directory.CreateDirectory(Path.Combine(site, "Verträge"));
            File.WriteAllText(Path.Combine(site, "Dokumente", "Bericht.docx"), "b");
            File.WriteAllText(Path.Combine(site, "Startseite.aspx"), "s");
            string upload = Path.Combine(TestEnvironment.Root, "Angebot.pdf");
            File.WriteAllText(upload, "a");

            var profile = new ConnectionProfile { ProfileName = "Intranet", Type = "SharePoint", IndexServerURL = url };
            using (Form form = new Form())
            {
                var view = new SharePointFolderViewControl(profile);
                form.Controls.Add(view);
                form.Show();
                Application.DoEvents();
                ListBox libraries = view.Controls.OfType<ListBox>().Single();
                GridControl grid = view.Controls.OfType<GridControl>().Single();
                Assert.Equal(new[] { "Dokumente", "Verträge" }, libraries.Items.Cast<object>().Select(o => o.ToString()));
                Assert.Equal(new[] { "Bericht.docx" }, Names(grid));

                // The drop raises the grid's DragDrop as the shell does; the result box is answered.
                var data = new DataObject(DataFormats.FileDrop, new[] { upload });
                var seen = NgxTests.AnswerDialogs(() => grid.GetType().GetMethod("OnDragDrop", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                    .Invoke(grid, new object[] { new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy) }));
                Assert.Equal(new[] { "1 Datei(en) erfolgreich hochgeladen." }, seen);
                Assert.Equal(new[] { "Angebot.pdf", "Bericht.docx" }, Names(grid));
                Assert.True(File.Exists(Path.Combine(site, "Dokumente", "Angebot.pdf")));

                SimpleButton up = view.Controls.OfType<Panel>().Single().Controls.OfType<SimpleButton>().Single(b => b.Text == "Eine Ebene hoch");
                up.PerformClick();
                Assert.Equal(new[] { "Startseite.aspx" }, Names(grid));
            }
        }
    }
}
