/*
 * Builds a panel of colored buttons, one for each child of entry "1", sorted by short name without
 * regard to case in the current culture. Loading is lazy: the first time the control becomes
 * visible LoadTiles runs, and a flag keeps later visibility changes from loading again. LoadTiles
 * can also be called directly to rebuild the tiles. Each button keeps its repository node in Tag,
 * which the click handler reads to jump to that entry in the main window.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using DevExpress.XtraEditors;
using ECMCommander.ComServer;
using ECMCommander.Interfaces;

namespace ECMCommander.UI
{
    /// <summary>
    /// Tiles of the navigation bar: one tile per top-level folder of the repository
    /// in its color; a click selects the folder in the main window.
    /// </summary>
    public class RenderTileControl : XtraUserControl
    {
        private readonly FlowLayoutPanel m_panel;
        private bool m_loaded;

        public RenderTileControl()
        {
            m_panel = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true, Padding = new Padding(4) };
            Controls.Add(m_panel);
            // Only the first time the control becomes visible loads the tiles; a direct call to
            // LoadTiles rebuilds them.
            VisibleChanged += (s, e) => { if (Visible && !m_loaded) LoadTiles(); };
        }

        /// <summary>Reads the top-level folders and rebuilds the tiles.</summary>
        public void LoadTiles()
        {
            IELOIXWrapper wrapper = AppEngine.IXWrapperInterface;
            if (wrapper == null || DesignMode)
                return;
            // The flag is set before the read, so a read that throws is not retried when
            // visibility changes.
            m_loaded = true;
            m_panel.SuspendLayout();
            m_panel.Controls.Clear();
            ELOColorList colors = wrapper.GetColorList();
            foreach (ELORepositoryNode node in wrapper.CollectChildList("1", null, true, false).OrderBy(n => n.ShortName, StringComparer.CurrentCultureIgnoreCase))
            {
                // A ColorID of 0, a missing color list or an unknown ID leaves the tile SteelBlue.
                ELOColor color = node.ColorID != 0 && colors != null ? colors.GetByID(node.ColorID) : null;
                Button tile = new Button
                {
                    Text = node.ShortName,
                    Size = new Size(96, 72),
                    FlatStyle = FlatStyle.Flat,
                    BackColor = color != null ? Utils.ConvertRGBColor(color.RGB) : Color.SteelBlue,
                    ForeColor = Color.White,
                    Font = new Font(Font, FontStyle.Bold),
                    Tag = node,
                    Margin = new Padding(4)
                };
                tile.Click += tile_Click;
                m_panel.Controls.Add(tile);
            }
            m_panel.ResumeLayout();
        }

        private void tile_Click(object sender, EventArgs e)
        {
            ELORepositoryNode node = (ELORepositoryNode)((Control)sender).Tag;
            IMainForm main = ELOComServerStack.MainForm;
            // Without a main window the click does nothing; otherwise the jump uses the node's
            // GUID.
            if (main != null)
                main.GotoId(node.GUID);
        }
    }
}
