/*
 * Opens the main window on a freshly logged-in repository and checks its navigation. The first
 * test compares the visible ribbon page captions in their order and selects objects in the archive
 * tree by id and by repository path. The second shows the tile view and follows a tile into its
 * folder. Both wait by pumping messages until the tree or tile panel has content after the
 * navigation click.
 */
using System.Linq;
using System.Windows.Forms;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using ECMCommander.Forms;
using ECMCommander.UI;
using Xunit;

namespace ECMCommander.Tests
{
    public class MainWindowTests
    {
        [Fact]
        public void MainWindowOpensWithRibbonPagesAndArchiveRoot()
        {
            IELOIXWrapper wrapper = TestEnvironment.LoginNewRepository();
            using (FormCommander form = TestEnvironment.OpenMainWindow())
            {
                string[] pages = form.Ribbon.Pages.Where(p => p.Visible).Select(p => p.Text).ToArray();
                Assert.Equal(new[] { "Start", "Dokument", "Archiv", "Erfassung", "Aufgaben", "Administration", "Ansicht", "Recherche", "Entwicklung" }, pages);

                TestEnvironment.ClickNavigation(form, "nbiArchive");
                ArchiveTreeNew tree = TestEnvironment.Field<ArchiveTreeNew>(form, "arcTree");
                TestEnvironment.PumpUntil(() => tree.Visible && tree.RowCount > 1);
                // Id "1" selects the repository root; the tree's selected node and the window's
                // current object must then be one instance.
                Assert.True(tree.SelectObject("1"));
                Assert.Equal(1, tree.SelectedNode.ID);
                Assert.Same(tree.SelectedNode, form.GetCurrentObject());
                // LookupRepositoryPath takes a path with ¶ as separator and returns the id that
                // the tree then selects.
                Assert.True(tree.SelectObject(wrapper.LookupRepositoryPath("¶Administration", "¶")));
            }
        }

        [Fact]
        public void TilesShowTheTopFoldersAndATileGoesToItsFolder()
        {
            IELOIXWrapper wrapper = TestEnvironment.LoginNewRepository();
            // A second top folder, so the tiles must read Administration, Akten in that order;
            // clicking the second one must make this folder the current object.
            string akten = wrapper.CreateRepositoryPath("¶Akten", "¶");
            using (FormCommander form = TestEnvironment.OpenMainWindow())
            {
                TestEnvironment.ClickNavigation(form, "nbiTiles");
                // The tile panel is the first child of the single RenderTileControl in the tiles
                // container; its child controls are the tiles.
                Control tiles = TestEnvironment.Field<Control>(form, "nbgContainerTiles").Controls.OfType<RenderTileControl>().Single().Controls[0];
                TestEnvironment.PumpUntil(() => tiles.Controls.Count > 0);
                Assert.Equal(new[] { "Administration", "Akten" }, tiles.Controls.Cast<Control>().Select(c => c.Text));
                ((Button)tiles.Controls[1]).PerformClick();
                Application.DoEvents();
                Assert.Equal(akten, form.GetCurrentObject().ID.ToString());
            }
        }
    }
}
