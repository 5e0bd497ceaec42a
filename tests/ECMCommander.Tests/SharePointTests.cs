/*
 * Runs the main window against a SharePoint connection profile whose site is a folder tree under
 * the test Root, and checks the folder view from end to end. The test builds the site's libraries
 * and files on disk and opens the window with the profile. It then selects the profile's tree node
 * so the navigation bar activates its group, reads the library list and the grid, drops a file
 * onto the grid, and goes up one level. Names reads the grid's Name column row by row, and the
 * profiles are reset in the finally block whatever the outcome.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraNavBar;
using ECMCommander.Configuration;
using ECMCommander.Controls;
using ECMCommander.Forms;
using Xunit;
using static ECMCommander.Tests.TestEnvironment;

namespace ECMCommander.Tests
{
    public class SharePointTests
    {
        /// <summary>
        /// Reads the Name cell of every row of the grid's main view in display order, so assertions
        /// compare against the order the view shows, e.g. Angebot.pdf before Bericht.docx after the
        /// upload.
        /// </summary>
        private static string[] Names(GridControl grid)
        {
            GridView view = (GridView)grid.MainView;
            return Enumerable.Range(0, view.RowCount).Select(i => (string)view.GetRowCellValue(i, "Name")).ToArray();
        }

        [Fact]
        public void ListsLibrariesGoesUpAndUploadsDroppedFiles()
        {
            // A random eight-character suffix on the URL gives each run its own site folder, so
            // files from an earlier run can't appear in the listing.
            var profile = new ConnectionProfile { ProfileName = "Intranet", Type = "SharePoint", IndexServerURL = "https://sp.example/sites/t" + Guid.NewGuid().ToString("N").Substring(0, 8) };
            // the site's folder in the stand-in's store: its subfolders are the libraries
            string site = Path.Combine(Root, "stub", "sharepoint", profile.IndexServerURL.Replace("://", "_").Replace("/", "_"));
            // The URL becomes a folder name by turning "://" and every "/" into "_"; the two
            // subfolders must show up in the list box in this order.
            Directory.CreateDirectory(Path.Combine(site, "Dokumente"));
            Directory.CreateDirectory(Path.Combine(site, "Verträge"));
            File.WriteAllText(Path.Combine(site, "Dokumente", "Bericht.docx"), "b");
            // A file at the site's top level, not inside a library: the grid shows it only after
            // going up.
            File.WriteAllText(Path.Combine(site, "Startseite.aspx"), "s");
            Directory.CreateDirectory(Path.Combine(Root, "upload"));
            string upload = Path.Combine(Root, "upload", "Angebot.pdf");
            // The dropped file lives outside the site folder; the assertions below check that the
            // upload copies it into the selected library.
            File.WriteAllText(upload, "a");
            try
            {
                using (FormCommander form = NgxTests.OpenMainWindowWith(profile))
                {
                    // The profile's node in the archive tree shows its group, which builds the view.
                    TreeNode node = NgxTests.TreeNodeAt(form, "Intranet");
                    node.TreeView.SelectedNode = node;
                    NavBarGroup group = Field<NavBarControl>(form, "nbMain").ActiveGroup;
                    Assert.Equal("Intranet", group.Caption);
                    // The view sits three container levels below the group's control container;
                    // Single fails the test unless exactly one such view is there.
                    SharePointFolderViewControl view = group.ControlContainer.Controls[0].Controls[0].Controls.OfType<SharePointFolderViewControl>().Single();
                    ListBox libraries = view.Controls.OfType<ListBox>().Single();
                    GridControl grid = view.Controls.OfType<GridControl>().Single();
                    Assert.Equal(new[] { "Dokumente", "Verträge" }, libraries.Items.Cast<object>().Select(libraries.GetItemText));
                    // The grid starts on the first library, Dokumente, so it lists only that
                    // library's file.
                    Assert.Equal(new[] { "Bericht.docx" }, Names(grid));

                    // AnswerDialogs collects the texts of the dialogs the drop raises; a single
                    // success message reporting one uploaded file is expected.
                    var seen = NgxTests.AnswerDialogs(() => NgxTests.Raise(grid, "OnDragDrop", NgxTests.FileDrop(upload)));
                    Assert.Equal(new[] { "1 Datei(en) erfolgreich hochgeladen." }, seen);
                    Assert.Equal(new[] { "Angebot.pdf", "Bericht.docx" }, Names(grid));
                    Assert.True(File.Exists(Path.Combine(site, "Dokumente", "Angebot.pdf")));

                    SimpleButton up = view.Controls.OfType<Panel>().Single().Controls.OfType<SimpleButton>().Single(b => b.Text == "Eine Ebene hoch");
                    // Going up leaves the library for the site's top level, where the grid shows
                    // only the loose page file and not the library folders.
                    up.PerformClick();
                    Assert.Equal(new[] { "Startseite.aspx" }, Names(grid));
                }
            }
            finally
            {
                // Runs even when an assertion fails, so the SharePoint profile does not carry over
                // into later tests.
                NgxTests.ResetProfiles();
            }
        }
    }
}
