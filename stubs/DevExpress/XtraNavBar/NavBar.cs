// Stand-in for DevExpress.XtraNavBar: NavBarControl as a panel of group header buttons with the
// active group's control container between them (headers of the groups up to the active one
// above it, the others below; with hidden captions the other groups as a strip of small buttons
// at the bottom), NavBarGroup, NavBarGroupControlContainer, hit test and events. Drags over a
// header reach the bar's drag events, as over the group in the real control.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraNavBar
{
    public enum NavBarViewKind { Default, ExplorerBar, NavigationPane }
    public enum NavBarGroupStyle { Default, ControlContainer }

    public class NavBarGroupEventArgs : EventArgs
    {
        public NavBarGroupEventArgs(NavBarGroup group) { Group = group; }
        public NavBarGroup Group { get; }
    }
    public delegate void NavBarGroupEventHandler(object sender, NavBarGroupEventArgs e);

    public class NavBarHitInfo
    {
        internal NavBarHitInfo(NavBarGroup group) { Group = group; }
        public NavBarGroup Group { get; }
        public bool InGroup => Group != null;
    }

    public class OptionsNavPane
    {
        public int ExpandedWidth { get; set; }
    }

    public class NavBarGroupControlContainer : Panel
    {
        public NavBarGroupControlContainer() { Appearance = AppearanceObject.For(this); }
        public AppearanceObject Appearance { get; }
    }

    public class NavBarGroup : Component
    {
        string m_caption = "";
        bool m_visible = true;

        public NavBarGroup() { ImageOptions.Changed += (s, e) => NavBar?.UpdateHeader(this); }

        public string Caption { get => m_caption; set { m_caption = value ?? ""; NavBar?.UpdateHeader(this); } }
        public string Name { get; set; }
        public object Tag { get; set; }
        public bool Expanded { get; set; }
        public int GroupClientHeight { get; set; }
        public NavBarGroupStyle GroupStyle { get; set; }
        public ImageOptions ImageOptions { get; } = new ImageOptions();
        public NavBarGroupControlContainer ControlContainer { get; set; }
        internal NavBarControl NavBar { get; set; }

        public bool Visible
        {
            get => m_visible;
            set { m_visible = value; NavBar?.OnGroupVisibilityChanged(this); }
        }
    }

    public class NavBarGroupCollection : IEnumerable<NavBarGroup>
    {
        readonly NavBarControl m_owner;
        readonly List<NavBarGroup> m_groups = new List<NavBarGroup>();
        internal NavBarGroupCollection(NavBarControl owner) { m_owner = owner; }
        public int Count => m_groups.Count;
        public NavBarGroup Add(NavBarGroup group)
        {
            m_groups.Add(group);
            group.NavBar = m_owner;
            m_owner.OnGroupsChanged();
            return group;
        }
        public void AddRange(NavBarGroup[] groups) { foreach (var g in groups) Add(g); }
        public void Remove(NavBarGroup group)
        {
            if (!m_groups.Remove(group)) return;
            group.NavBar = null;
            m_owner.OnGroupsChanged();
        }
        public int IndexOf(NavBarGroup group) => m_groups.IndexOf(group);
        internal bool Contains(NavBarGroup group) => m_groups.Contains(group);
        public IEnumerator<NavBarGroup> GetEnumerator() => m_groups.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class NavBarControl : Panel, ISupportInitialize
    {
        const int HeaderHeight = 26;
        const int StripHeight = 22;
        readonly Dictionary<NavBarGroup, Button> m_headers = new Dictionary<NavBarGroup, Button>();
        NavBarGroup m_active;
        bool m_hideCaptions;
        int m_init;

        public NavBarControl()
        {
            Groups = new NavBarGroupCollection(this);
            BorderStyle = BorderStyle.FixedSingle;
        }

        public NavBarGroupCollection Groups { get; }
        public object ContentButtonHint { get; set; }
        /// <summary>
        /// Stored but never read by the layout, which gives every visible group a header; the
        /// DevExpress control limits the group headers shown in the navigation pane to this number.
        /// </summary>
        public int NavigationPaneMaxVisibleGroups { get; set; } = -1;
        public OptionsNavPane OptionsNavPane { get; } = new OptionsNavPane();
        /// <summary>
        /// PaintStyleKind and View are only stored. OnLayout always draws the same header buttons,
        /// whereas in DevExpress they choose the view and how it is painted.
        /// </summary>
        public NavBarViewKind PaintStyleKind { get; set; }
        public ViewInfo.BaseViewInfoRegistrator View { get; set; }
        public object SmallImages { get; set; }

        /// <summary>With captions hidden only the active group's container shows.</summary>
        public bool HideGroupCaptions { get => m_hideCaptions; set { m_hideCaptions = value; PerformLayout(); } }

        /// <summary>The group whose container is shown; an invisible group is never shown.</summary>
        public NavBarGroup ActiveGroup
        {
            get => m_active;
            set
            {
                if (value == m_active) return;
                var old = m_active;
                m_active = value;
                if (old != null) { old.Expanded = false; GroupCollapsed?.Invoke(this, new NavBarGroupEventArgs(old)); }
                if (value != null) value.Expanded = true;
                PerformLayout();
                if (m_init == 0) ActiveGroupChanged?.Invoke(this, new NavBarGroupEventArgs(value));
            }
        }

        public event NavBarGroupEventHandler ActiveGroupChanged;
        public event NavBarGroupEventHandler GroupCollapsed;

        public NavBarHitInfo CalcHitInfo(Point clientPoint)
        {
            foreach (var kv in m_headers)
                if (kv.Value.Visible && kv.Value.Bounds.Contains(clientPoint)) return new NavBarHitInfo(kv.Key);
            var c = m_active?.ControlContainer;
            if (c != null && c.Visible && c.Bounds.Contains(clientPoint)) return new NavBarHitInfo(m_active);
            return new NavBarHitInfo(null);
        }

        public void BeginInit() => m_init++;
        public void EndInit() { if (m_init > 0) m_init--; PerformLayout(); }

        internal void OnGroupsChanged()
        {
            foreach (var g in m_headers.Keys.Where(g => !Groups.Contains(g)).ToList())
            {
                m_headers[g].Dispose();
                m_headers.Remove(g);
                if (g.ControlContainer != null) g.ControlContainer.Visible = false;
            }
            foreach (var g in Groups.Where(g => !m_headers.ContainsKey(g)))
            {
                var b = new Button { FlatStyle = FlatStyle.Flat, TextAlign = ContentAlignment.MiddleLeft, ImageAlign = ContentAlignment.MiddleLeft, TextImageRelation = TextImageRelation.ImageBeforeText, Height = HeaderHeight };
                b.FlatAppearance.BorderSize = 0;
                b.BackColor = SystemColors.ControlLight;
                var group = g;
                b.Click += (s, e) => ActiveGroup = group;
                b.AllowDrop = true;
                b.DragEnter += (s, e) => OnDragEnter(e);
                b.DragOver += (s, e) => OnDragOver(e);
                b.DragDrop += (s, e) => OnDragDrop(e);
                b.DragLeave += (s, e) => OnDragLeave(e);
                m_headers[g] = b;
                Controls.Add(b);
                UpdateHeader(g);
            }
            if (m_active != null && !Groups.Contains(m_active)) m_active = null;
            PerformLayout();
        }

        internal void UpdateHeader(NavBarGroup g)
        {
            if (!m_headers.TryGetValue(g, out var b)) return;
            b.Text = g.Caption;
            int idx = g.ImageOptions.SmallImageIndex;
            b.Image = g.ImageOptions.GetSmall() ?? (SmallImages is ImageList il && idx >= 0 && idx < il.Images.Count ? il.Images[idx] : null);
            if (m_hideCaptions) PerformLayout();
        }

        internal void OnGroupVisibilityChanged(NavBarGroup g)
        {
            if (g == m_active && !g.Visible) ActiveGroup = Groups.FirstOrDefault(x => x.Visible);
            else if (m_active == null && g.Visible) ActiveGroup = g;
            PerformLayout();
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            if (m_init > 0) return;
            var visible = Groups.Where(g => g.Visible).ToList();
            var shown = m_active != null && m_active.Visible ? m_active : visible.FirstOrDefault();
            var client = ClientRectangle;
            int top = client.Top, bottom = client.Bottom;
            int activeIndex = visible.IndexOf(shown);
            for (int i = 0; i < visible.Count && !m_hideCaptions; i++)
            {
                var h = m_headers[visible[i]];
                if (i <= activeIndex) { h.SetBounds(client.Left, top, client.Width, HeaderHeight); top += HeaderHeight; }
            }
            for (int i = visible.Count - 1; i > activeIndex && !m_hideCaptions; i--)
            {
                bottom -= HeaderHeight;
                m_headers[visible[i]].SetBounds(client.Left, bottom, client.Width, HeaderHeight);
            }
            if (m_hideCaptions)
            {
                // the groups other than the shown one, in rows from the bottom
                var rows = new List<List<Button>>();
                int x = 0;
                foreach (var h in visible.Where(g => g != shown).Select(g => m_headers[g]))
                {
                    h.Width = Math.Min(client.Width, TextRenderer.MeasureText(h.Text, h.Font).Width + (h.Image != null ? h.Image.Width + 4 : 0) + 12);
                    if (rows.Count == 0 || x + h.Width > client.Width) { rows.Add(new List<Button>()); x = 0; }
                    rows[rows.Count - 1].Add(h);
                    x += h.Width;
                }
                for (int r = rows.Count - 1; r >= 0; r--)
                {
                    bottom -= StripHeight;
                    int left = client.Left;
                    foreach (var h in rows[r]) { h.SetBounds(left, bottom, h.Width, StripHeight); left += h.Width; }
                }
            }
            foreach (var kv in m_headers) kv.Value.Visible = kv.Key.Visible && (!m_hideCaptions || kv.Key != shown);
            foreach (var g in Groups)
            {
                var c = g.ControlContainer;
                if (c == null) continue;
                if (c.Parent != this) Controls.Add(c);
                c.Visible = g == shown;
                if (g == shown) c.SetBounds(client.Left, top, client.Width, Math.Max(0, bottom - top));
            }
        }
    }
}

namespace DevExpress.XtraNavBar.ViewInfo
{
    /// <summary>Selects a paint style of the navigation bar; the stand-in draws one style.</summary>
    public class BaseViewInfoRegistrator { }
    public class XP1ViewInfoRegistrator : BaseViewInfoRegistrator { }
}
