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
    /// <summary>
    /// This stub's enum holds only Office2010, while DevExpress's RibbonControlStyle offers several
    /// ribbon styles.
    /// </summary>
    public enum RibbonControlStyle { Office2010 }
    /// <summary>
    /// There is no Auto value here, unlike DevExpress's RibbonVisibility, which also has Auto next
    /// to Visible and Hidden.
    /// </summary>
    public enum RibbonVisibility { Visible, Hidden }

    public class RibbonForm : XtraForm
    {
        RibbonControl m_ribbon;
        public RibbonControl Ribbon { get => m_ribbon; set { m_ribbon = value; } }
        public RibbonStatusBar StatusBar { get; set; }

        /// <summary>Hidden hides the ribbon, Visible shows it.</summary>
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
        /// <summary>
        /// The application button's caption is fixed in this stub, whereas DevExpress's
        /// RibbonControl lets it be set through its ApplicationButtonText property.
        /// </summary>
        const string ApplicationButtonText = "Datei";

        public RibbonControl()
        {
            Dock = DockStyle.Top;
            Height = 150;
            Manager = new BarManager();
            ExpandCollapseItem = new BarButtonItem();
            m_tabs = new TabControl { Dock = DockStyle.Fill };
            m_top = new ToolStrip { Dock = DockStyle.Top, GripStyle = ToolStripGripStyle.Hidden };
            m_appButton = new ToolStripDropDownButton(ApplicationButtonText) { Available = false, ShowDropDownArrow = false };
            m_top.Items.Add(m_appButton);
            m_quickItems = new List<ToolStripItem>();
            m_top.Visible = false;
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

        /// <summary>The strip above the tabs shows only while it has the application button or quick toolbar items.</summary>
        void UpdateTopStrip() => m_top.Visible = m_appButton.Available || m_quickItems.Count > 0;

        /// <summary>The menu that drops down from the application button.</summary>
        public object ApplicationButtonDropDownControl
        {
            // The getter gives null for any drop-down that is not an ApplicationMenu, and a value
            // that is not a ToolStripDropDown only hides the button; in DevExpress the property
            // returns the control that was set.
            get => m_appButton.DropDown as ApplicationMenu;
            set
            {
                if (value is ToolStripDropDown dd) { m_appButton.DropDown = dd; m_appButton.Available = true; }
                else m_appButton.Available = false;
                UpdateTopStrip();
            }
        }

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
            UpdateTopStrip();
        }

        /// <summary>Shows the visible pages as tabs, in the order of Pages.</summary>
        internal void SyncTabs()
        {
            var selected = m_tabs.SelectedTab;
            var wanted = Pages.Where(p => p.Visible).Cast<TabPage>().ToList();
            if (wanted.SequenceEqual(m_tabs.TabPages.Cast<TabPage>())) return;
            m_tabs.TabPages.Clear();
            foreach (var p in wanted) m_tabs.TabPages.Add(p);
            if (selected != null && wanted.Contains(selected)) m_tabs.SelectedTab = selected;
        }
    }

    public class RibbonPageCollection : IEnumerable<RibbonPage>
    {
        readonly RibbonControl m_ribbon;
        readonly List<RibbonPage> m_pages = new List<RibbonPage>();
        internal RibbonPageCollection(RibbonControl ribbon) { m_ribbon = ribbon; }
        public int Count => m_pages.Count;
        public RibbonPage this[int index] => m_pages[index];
        public void Add(RibbonPage page)
        {
            m_pages.Add(page);
            page.Ribbon = m_ribbon;
            m_ribbon.SyncTabs();
        }
        public void AddRange(RibbonPage[] pages) { foreach (var p in pages) Add(p); }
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
            Groups = new RibbonPageGroupCollection(this, m_flow);
            Controls.Add(m_flow);
        }

        internal RibbonControl Ribbon { get; set; }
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
            FitGroups();
        }

        /// <summary>Groups fill the page's height, leaving room for the scroll bar when they are wider than the page.</summary>
        internal void FitGroups()
        {
            if (Groups == null) return;
            int width = Groups.Where(g => g.Visible).Sum(g => g.Width + g.Margin.Horizontal) + m_flow.Padding.Horizontal;
            int h = ClientSize.Height - m_flow.Padding.Vertical - 2 - (width > ClientSize.Width ? SystemInformation.HorizontalScrollBarHeight : 0);
            foreach (var g in Groups) if (g.Height != Math.Max(40, h)) g.Height = Math.Max(40, h);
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
        public void Add(RibbonPageGroup group)
        {
            m_groups.Add(group);
            group.Page = m_page;
            m_flow.Controls.Add(group);
            group.Fit();
            m_page.FitGroups();
        }
        public void AddRange(RibbonPageGroup[] groups) { foreach (var g in groups) Add(g); }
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
            Margin = new Padding(1, 0, 1, 0);
            m_strip = new ToolStrip { Dock = DockStyle.Fill, GripStyle = ToolStripGripStyle.Hidden, CanOverflow = true, RenderMode = ToolStripRenderMode.System };
            Controls.Add(m_strip);
            m_strip.Layout += (s, e) => Fit();
            ItemLinks = new BarItemLinkCollection(this);
            ItemLinks.Changed += (s, e) => { LinkViews.Fill(m_strip.Items, ItemLinks, ViewPlace.Ribbon); Fit(); };
            Text = text;
        }

        public BarItemLinkCollection ItemLinks { get; }
        internal RibbonPage Page { get; set; }

        /// <summary>Whether the group is shown when its page is (the control's own Visible also depends on the page).</summary>
        public new bool Visible { get => m_visible; set { m_visible = value; base.Visible = value; Page?.FitGroups(); } }
        bool m_visible = true;

        /// <summary>As wide as its items (or its caption); the page sets the height.</summary>
        internal void Fit()
        {
            int w = Math.Max(m_strip.PreferredSize.Width, TextRenderer.MeasureText(Text ?? "", Font).Width + 8) + 8;
            if (Width != w) { Width = w; Page?.FitGroups(); }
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
        public ApplicationMenu(IContainer container) : base(container) { }
        public RibbonControl Ribbon { get; set; }
    }

    public class GalleryItem
    {
        public string Caption { get; set; }
        public object Value { get; set; }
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

        /// <summary>Shows the gallery's current check in the views.</summary>
        internal void RefreshViews() => Changed();

        internal override ToolStripItem NewView(BarItemLink link, ViewPlace place)
        {
            // DevExpress shows a ribbon gallery's items inside the ribbon itself; here the gallery
            // is only a drop-down button whose menu is rebuilt from Gallery.Groups each time it
            // opens.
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
                        var mi = new ToolStripMenuItem(gi.Caption) { Checked = gi.Checked };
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
