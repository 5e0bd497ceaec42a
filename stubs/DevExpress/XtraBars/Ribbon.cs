// Stand-in for DevExpress.XtraBars.Ribbon: RibbonControl (a strip with the application menu
// and the quick toolbar above a TabControl), RibbonPage (a TabPage), RibbonPageGroup (a GroupBox
// with a ToolStrip of its item links), RibbonStatusBar (a StatusStrip), RibbonForm,
// ApplicationMenu and the gallery item of the ribbon.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraBars.Ribbon
{
    public enum RibbonControlStyle { Default, Office2007, Office2010, Office2013, Office2019, OfficeUniversal, TabletOffice }
    public enum RibbonVisibility { Auto, Visible, Hidden }

    public class RibbonForm : XtraForm
    {
        RibbonControl m_ribbon;
        public RibbonControl Ribbon { get => m_ribbon; set { m_ribbon = value; } }
        public RibbonStatusBar StatusBar { get; set; }

        /// <summary>Hidden hides the ribbon; Visible and Auto show it.</summary>
        public RibbonVisibility RibbonVisibility
        {
            get => m_ribbon == null || m_ribbon.Visible ? RibbonVisibility.Visible : RibbonVisibility.Hidden;
            set { if (m_ribbon != null) m_ribbon.Visible = value != RibbonVisibility.Hidden; }
        }
    }

    public class RibbonControl : Panel, ISupportInitialize
    {
        readonly ToolStrip m_top;
        readonly ToolStripDropDownButton m_appButton;
        readonly TabControl m_tabs;
        bool m_syncing;

        public RibbonControl()
        {
            Dock = DockStyle.Top;
            Height = 150;
            Manager = new BarManager();
            ExpandCollapseItem = new BarButtonItem { Caption = "Menüband minimieren" };
            ExpandCollapseItem.ItemClick += (s, e) => Minimized = !Minimized;
            m_tabs = new TabControl { Dock = DockStyle.Fill };
            m_tabs.SelectedIndexChanged += (s, e) => { if (!m_syncing) SelectedPageChanged?.Invoke(this, EventArgs.Empty); };
            m_top = new ToolStrip { Dock = DockStyle.Top, GripStyle = ToolStripGripStyle.Hidden };
            m_appButton = new ToolStripDropDownButton(ApplicationButtonText) { Available = false, ShowDropDownArrow = false };
            m_top.Items.Add(m_appButton);
            m_quickItems = new List<ToolStripItem>();
            Controls.Add(m_tabs);
            Controls.Add(m_top);
            Pages = new RibbonPageCollection(this);
            QuickToolbarItemLinks = new BarItemLinkCollection(this);
            QuickToolbarItemLinks.Changed += (s, e) => FillQuickToolbar();
        }

        readonly List<ToolStripItem> m_quickItems;

        public BarManager Manager { get; }
        public BarItems Items => Manager.Items;
        public List<RepositoryItem> RepositoryItems => Manager.RepositoryItems;
        public RibbonPageCollection Pages { get; }
        public BarItemLinkCollection QuickToolbarItemLinks { get; }
        public BarButtonItem ExpandCollapseItem { get; }
        public int MaxItemId { get => Manager.MaxItemId; set => Manager.MaxItemId = value; }
        public RibbonControlStyle RibbonStyle { get; set; }
        public RibbonStatusBar StatusBar { get; set; }
        public string ApplicationButtonText { get; set; } = "Datei";
        public bool ShowApplicationButton { get => m_appButton.Available; set => m_appButton.Available = value; }

        /// <summary>The menu that drops down from the application button.</summary>
        public object ApplicationButtonDropDownControl
        {
            get => m_appButton.DropDown as ApplicationMenu;
            set
            {
                if (value is ToolStripDropDown dd) { m_appButton.DropDown = dd; m_appButton.Available = true; }
                else m_appButton.Available = false;
            }
        }

        /// <summary>A minimized ribbon shows only its tab headers.</summary>
        public bool Minimized
        {
            get => m_minimized;
            set { m_minimized = value; Height = value ? m_top.Height + m_tabs.ItemSize.Height + 6 : m_fullHeight; }
        }
        bool m_minimized;
        int m_fullHeight = 150;

        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            if (!m_minimized && (specified & BoundsSpecified.Height) != 0) m_fullHeight = height;
            base.SetBoundsCore(x, y, width, height, specified);
        }

        public RibbonPage SelectedPage
        {
            get => m_tabs.SelectedTab as RibbonPage;
            set { if (value != null && m_tabs.TabPages.Contains(value)) m_tabs.SelectedTab = value; }
        }

        public event EventHandler SelectedPageChanged;
        public event ItemClickEventHandler ItemClick { add => Manager.ItemClick += value; remove => Manager.ItemClick -= value; }

        public void BeginInit() => SuspendLayout();
        public void EndInit() { ResumeLayout(); FillQuickToolbar(); }

        void FillQuickToolbar()
        {
            foreach (var v in m_quickItems) { m_top.Items.Remove(v); v.Dispose(); }
            m_quickItems.Clear();
            foreach (var l in QuickToolbarItemLinks)
            {
                var v = l.Item.CreateView(l, ViewPlace.Bar);
                if (v == null) continue;
                v.DisplayStyle = v.Image != null ? ToolStripItemDisplayStyle.Image : ToolStripItemDisplayStyle.Text;
                m_quickItems.Add(v);
                m_top.Items.Add(v);
            }
        }

        /// <summary>Shows the visible pages as tabs, in the order of Pages.</summary>
        internal void SyncTabs()
        {
            m_syncing = true;
            var selected = m_tabs.SelectedTab;
            var wanted = Pages.Where(p => p.Visible).Cast<TabPage>().ToList();
            if (!wanted.SequenceEqual(m_tabs.TabPages.Cast<TabPage>()))
            {
                m_tabs.TabPages.Clear();
                foreach (var p in wanted) m_tabs.TabPages.Add(p);
                if (selected != null && wanted.Contains(selected)) m_tabs.SelectedTab = selected;
            }
            m_syncing = false;
            if (m_tabs.SelectedTab != selected) SelectedPageChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public class RibbonPageCollection : IEnumerable<RibbonPage>
    {
        readonly RibbonControl m_ribbon;
        readonly List<RibbonPage> m_pages = new List<RibbonPage>();
        internal RibbonPageCollection(RibbonControl ribbon) { m_ribbon = ribbon; }
        public int Count => m_pages.Count;
        public RibbonPage this[int index] => m_pages[index];
        public RibbonPage this[string text] => m_pages.FirstOrDefault(p => p.Text == text);
        public void Add(RibbonPage page) => Insert(m_pages.Count, page);
        public void Insert(int index, RibbonPage page)
        {
            m_pages.Insert(index, page);
            page.Ribbon = m_ribbon;
            m_ribbon.SyncTabs();
        }
        public void AddRange(RibbonPage[] pages) { foreach (var p in pages) Add(p); }
        public void Remove(RibbonPage page) { m_pages.Remove(page); page.Ribbon = null; m_ribbon.SyncTabs(); }
        public bool Contains(RibbonPage page) => m_pages.Contains(page);
        public int IndexOf(RibbonPage page) => m_pages.IndexOf(page);
        public IEnumerator<RibbonPage> GetEnumerator() => m_pages.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A ribbon tab: a TabPage that lays out its groups from left to right.</summary>
    public class RibbonPage : TabPage
    {
        readonly FlowLayoutPanel m_flow;
        bool m_visible = true;

        public RibbonPage() : this("") { }
        public RibbonPage(string text) : base(text)
        {
            m_flow = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = false, AutoScroll = true, Padding = new Padding(2) };
            Controls.Add(m_flow);
            Groups = new RibbonPageGroupCollection(this, m_flow);
        }

        public RibbonControl Ribbon { get; internal set; }
        public RibbonPageGroupCollection Groups { get; }

        /// <summary>Hiding a page removes its tab.</summary>
        public new bool Visible
        {
            get => m_visible;
            set { m_visible = value; Ribbon?.SyncTabs(); }
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            foreach (var g in Groups) g.Fit();
        }
    }

    public class RibbonPageGroupCollection : IEnumerable<RibbonPageGroup>
    {
        readonly RibbonPage m_page;
        readonly FlowLayoutPanel m_flow;
        readonly List<RibbonPageGroup> m_groups = new List<RibbonPageGroup>();
        internal RibbonPageGroupCollection(RibbonPage page, FlowLayoutPanel flow) { m_page = page; m_flow = flow; }
        public int Count => m_groups.Count;
        public RibbonPageGroup this[int index] => m_groups[index];
        public RibbonPageGroup this[string text] => m_groups.FirstOrDefault(g => g.Text == text);
        public void Add(RibbonPageGroup group) => Insert(m_groups.Count, group);
        public void Insert(int index, RibbonPageGroup group)
        {
            m_groups.Insert(index, group);
            group.Page = m_page;
            m_flow.Controls.Add(group);
            m_flow.Controls.SetChildIndex(group, index);
            group.Fit();
        }
        public void AddRange(RibbonPageGroup[] groups) { foreach (var g in groups) Add(g); }
        public void Remove(RibbonPageGroup group) { m_groups.Remove(group); m_flow.Controls.Remove(group); group.Page = null; }
        public bool Contains(RibbonPageGroup group) => m_groups.Contains(group);
        public int IndexOf(RibbonPageGroup group) => m_groups.IndexOf(group);
        public IEnumerator<RibbonPageGroup> GetEnumerator() => m_groups.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A ribbon group: a GroupBox with a ToolStrip showing its item links.</summary>
    public class RibbonPageGroup : GroupBox
    {
        readonly ToolStrip m_strip;

        public RibbonPageGroup() : this("") { }
        public RibbonPageGroup(string text)
        {
            Text = text;
            Margin = new Padding(1, 0, 1, 0);
            m_strip = new ToolStrip { Dock = DockStyle.Fill, GripStyle = ToolStripGripStyle.Hidden, BackColor = Color.Transparent, CanOverflow = true };
            m_strip.Renderer = new ToolStripSystemRenderer();
            Controls.Add(m_strip);
            ItemLinks = new BarItemLinkCollection(this);
            ItemLinks.Changed += (s, e) => { LinkViews.Fill(m_strip.Items, ItemLinks, ViewPlace.Ribbon); Fit(); };
        }

        public BarItemLinkCollection ItemLinks { get; }
        public RibbonPage Page { get; internal set; }
        public bool ShowCaptionButton { get; set; }
        public bool AllowTextClipping { get; set; }

        /// <summary>As wide as its items (or its caption), as high as the page allows.</summary>
        internal void Fit()
        {
            int w = Math.Max(m_strip.PreferredSize.Width, TextRenderer.MeasureText(Text ?? "", Font).Width + 8) + 8;
            int h = Parent != null ? Math.Max(40, Parent.ClientSize.Height - Parent.Padding.Vertical - 2 - (Parent is ScrollableControl sc && sc.HorizontalScroll.Visible ? SystemInformation.HorizontalScrollBarHeight : 0)) : 90;
            Size = new Size(w, h);
        }

        protected override void OnTextChanged(EventArgs e) { base.OnTextChanged(e); Fit(); }
    }

    public class RibbonStatusBar : StatusStrip
    {
        public RibbonStatusBar()
        {
            ItemLinks = new BarItemLinkCollection(this);
            ItemLinks.Changed += (s, e) => LinkViews.Fill(Items, ItemLinks, ViewPlace.Status);
        }
        public BarItemLinkCollection ItemLinks { get; }
        public RibbonControl Ribbon { get; set; }
    }

    /// <summary>The application button's menu.</summary>
    public class ApplicationMenu : PopupMenu
    {
        public ApplicationMenu() { }
        public ApplicationMenu(IContainer container) : base(container) { }
        public RibbonControl Ribbon { get; set; }
    }

    public class GalleryItem
    {
        public GalleryItem() { }
        public GalleryItem(Image image, string caption, string description) { Image = image; Caption = caption; Description = description; }
        public string Caption { get; set; }
        public string Description { get; set; }
        public object Value { get; set; }
        public object Tag { get; set; }
        public Image Image { get; set; }
        public bool Checked { get; set; }
    }

    public class GalleryItemCollection : List<GalleryItem> { }

    public class GalleryItemGroup
    {
        public string Caption { get; set; }
        public GalleryItemCollection Items { get; } = new GalleryItemCollection();
    }

    public class GalleryItemGroupCollection : List<GalleryItemGroup> { }

    public class GalleryItemClickEventArgs : EventArgs
    {
        public GalleryItemClickEventArgs(GalleryItem item) { Item = item; }
        public GalleryItem Item { get; }
    }
    public delegate void GalleryItemClickEventHandler(object sender, GalleryItemClickEventArgs e);

    public class RibbonGallery
    {
        public GalleryItemGroupCollection Groups { get; } = new GalleryItemGroupCollection();
        public event GalleryItemClickEventHandler ItemClick;

        /// <summary>Checks the clicked item alone and raises ItemClick.</summary>
        internal void Click(object sender, GalleryItem item)
        {
            foreach (var g in Groups) foreach (var i in g.Items) i.Checked = i == item;
            ItemClick?.Invoke(sender, new GalleryItemClickEventArgs(item));
        }
    }
}

namespace DevExpress.XtraBars
{
    using DevExpress.XtraBars.Ribbon;

    /// <summary>A gallery in the ribbon, shown as a drop-down of its groups' items, captioned with the checked item.</summary>
    public class RibbonGalleryBarItem : BarItem
    {
        public RibbonGallery Gallery { get; } = new RibbonGallery();

        internal override ToolStripItem NewView(BarItemLink link, ViewPlace place)
        {
            var v = new ToolStripDropDownButton();
            v.DropDownItems.Add(new ToolStripMenuItem("-") { Enabled = false });
            v.DropDownOpening += (s, e) =>
            {
                foreach (var old in v.DropDownItems.Cast<ToolStripItem>().ToList()) old.Dispose();
                v.DropDownItems.Clear();
                foreach (var g in Gallery.Groups)
                {
                    if (v.DropDownItems.Count > 0) v.DropDownItems.Add(new ToolStripSeparator());
                    if (!string.IsNullOrEmpty(g.Caption)) v.DropDownItems.Add(new ToolStripLabel(g.Caption) { Font = new Font(v.Font, FontStyle.Bold) });
                    foreach (var gi in g.Items)
                    {
                        var mi = new ToolStripMenuItem(gi.Caption, gi.Image) { Checked = gi.Checked };
                        mi.Click += (o, a) => { Gallery.Click(this, gi); Changed(); };
                        v.DropDownItems.Add(mi);
                    }
                }
            };
            return v;
        }

        internal override void UpdateView(ToolStripItem v, BarItemLink link)
        {
            base.UpdateView(v, link);
            var current = Gallery.Groups.SelectMany(g => g.Items).FirstOrDefault(i => i.Checked);
            if (current != null) v.Text = current.Caption;
        }
    }
}
