// Stand-in for the DevExpress.XtraBars items (BarItem, BarButtonItem, BarLargeButtonItem,
// BarCheckItem, BarSubItem, BarEditItem, BarStaticItem, BarButtonGroup, the skin items), their
// links and enums. Every item is shown by WinForms ToolStripItems ("views") in the bars, ribbon
// groups, menus and status bars that link it; a change of caption, image, visibility, enabled
// or checked state shows in all views, and a click on a view raises ItemClick with the item.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraBars
{
    public enum BarItemVisibility { Always, Never, OnlyInCustomizing, OnlyInRuntime }
    public enum BarItemPaintStyle { Standard, Caption, CaptionInMenu, CaptionGlyph }
    public enum BarItemLinkAlignment { Default, Left, Right }
    public enum BarButtonStyle { Default, DropDown, Check, CheckDropDown }
    public enum BarStaticItemSize { None, Content, Spring }
    public enum BarLinkUserDefines { None, Caption, PaintStyle, Width, Glyph, KeyTip, ImageIndex }
    public enum CheckBoxVisibility { None, BeforeText, AfterText }
    public enum BarDockStyle { None, Left, Top, Right, Bottom, Standalone }
    public enum BarCanDockStyle { Floating = 1, Left = 2, Top = 4, Right = 8, Bottom = 16, Standalone = 32, All = 63 }
    public enum RibbonItemStyles { Default = 0, Large = 1, SmallWithText = 2, SmallWithoutText = 4, All = 7 }

    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item, BarItemLink link) { Item = item; Link = link; }
        public BarItem Item { get; }
        public BarItemLink Link { get; }
    }
    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class BarItemAppearances
    {
        public AppearanceObject Normal { get; } = new AppearanceObject();
    }

    /// <summary>Where a view of an item is shown: in a tool bar or ribbon group, a drop-down menu or a status bar.</summary>
    internal enum ViewPlace { Bar, Ribbon, Menu, Status }

    public class BarItem : Component
    {
        readonly List<ToolStripItem> m_views = new List<ToolStripItem>();
        string m_caption = "", m_hint;
        bool m_enabled = true;
        BarItemVisibility m_visibility;
        BarManager m_manager;
        internal readonly List<BarItemLink> m_links = new List<BarItemLink>();

        public BarItem() { ImageOptions.Changed += (s, e) => Changed(); ItemAppearance.Normal.Changed += (s, e) => Changed(); }

        public string Caption { get => m_caption; set { m_caption = value ?? ""; Changed(); } }
        public string Name { get; set; }
        public int Id { get; set; }
        public object Tag { get; set; }
        public string Hint { get => m_hint; set { m_hint = value; Changed(); } }
        public string Description { get; set; }
        public Guid CategoryGuid { get; set; }
        public bool Enabled { get => m_enabled; set { m_enabled = value; Changed(); } }
        public BarItemVisibility Visibility { get => m_visibility; set { m_visibility = value; Changed(); } }
        public BarItemPaintStyle PaintStyle { get; set; }
        public BarItemLinkAlignment Alignment { get; set; }
        public RibbonItemStyles RibbonStyle { get; set; }
        public int Width { get; set; }
        public ImageOptions ImageOptions { get; } = new ImageOptions();
        public BarItemAppearances ItemAppearance { get; } = new BarItemAppearances();
        public Image Glyph { get => ImageOptions.Image; set => ImageOptions.Image = value; }
        public Image LargeGlyph { get => ImageOptions.LargeImage; set => ImageOptions.LargeImage = value; }

        public BarManager Manager
        {
            get => m_manager;
            set { m_manager = value; if (value != null && !value.Items.Contains(this)) value.Items.Add(this); }
        }

        /// <summary>The links that show this item.</summary>
        public IReadOnlyList<BarItemLink> Links => m_links;

        public event ItemClickEventHandler ItemClick;

        /// <summary>Clicks the item as the user would.</summary>
        public void PerformClick() => OnClick(m_links.FirstOrDefault());

        internal virtual void OnClick(BarItemLink link)
        {
            var e = new ItemClickEventArgs(this, link);
            ItemClick?.Invoke(this, e);
            m_manager?.RaiseItemClick(this, e);
        }

        /// <summary>Refreshes every view after a property change.</summary>
        protected void Changed()
        {
            foreach (var v in m_views.ToArray()) UpdateView(v, (BarItemLink)v.Tag);
        }

        /// <summary>Makes a view of this item for a link at the given place; null for none.</summary>
        internal ToolStripItem CreateView(BarItemLink link, ViewPlace place)
        {
            var v = NewView(link, place);
            if (v == null) return null;
            v.Tag = link;
            v.ImageScaling = ToolStripItemImageScaling.None;
            m_views.Add(v);
            v.Disposed += (s, e) => m_views.Remove(v);
            UpdateView(v, link);
            return v;
        }

        internal virtual ToolStripItem NewView(BarItemLink link, ViewPlace place)
        {
            ToolStripItem v = place == ViewPlace.Menu ? new ToolStripMenuItem() : (ToolStripItem)new ToolStripButton();
            v.Click += (s, e) => OnClick(link);
            return v;
        }

        internal virtual bool ShowsLargeInRibbon => (RibbonStyle & RibbonItemStyles.Large) != 0 || ImageOptions.LargeImage != null || ImageOptions.SvgImage != null;

        internal virtual void UpdateView(ToolStripItem v, BarItemLink link)
        {
            bool large = link?.Large == true;
            v.Text = large ? WrapCaption(m_caption) : m_caption;
            v.ToolTipText = m_hint ?? "";
            v.Enabled = m_enabled;
            v.Available = m_visibility != BarItemVisibility.Never && m_visibility != BarItemVisibility.OnlyInCustomizing && (link == null || link.Visible);
            v.Alignment = Alignment == BarItemLinkAlignment.Right ? ToolStripItemAlignment.Right : ToolStripItemAlignment.Left;
            Image img = large ? ImageOptions.GetLarge() : ImageOptions.GetSmall();
            if (img == null && ImageOptions.ImageIndex >= 0 && m_manager?.Images is ImageList il && ImageOptions.ImageIndex < il.Images.Count)
                img = il.Images[ImageOptions.ImageIndex];
            v.Image = img;
            v.DisplayStyle = img == null || PaintStyle == BarItemPaintStyle.Caption ? ToolStripItemDisplayStyle.Text : ToolStripItemDisplayStyle.ImageAndText;
            v.TextImageRelation = large ? TextImageRelation.ImageAboveText : TextImageRelation.ImageBeforeText;
            var app = ItemAppearance.Normal;
            if (!app.ForeColor.IsEmpty) v.ForeColor = app.ForeColor;
            if (app.Font != null) v.Font = app.Font;
            if (Width > 0 && v is ToolStripLabel) { v.AutoSize = false; v.Width = Width; }
            if (app.TextOptions.HAlignment == HorzAlignment.Far) v.TextAlign = ContentAlignment.MiddleRight;
        }

        /// <summary>Large ribbon buttons show a long caption on two lines, as the ribbon does.</summary>
        static string WrapCaption(string s)
        {
            if (s.Length < 12 || s.Contains("\n")) return s;
            int mid = s.Length / 2, best = -1;
            for (int i = 0; i < s.Length; i++)
                if (s[i] == ' ' && (best < 0 || Math.Abs(i - mid) < Math.Abs(best - mid))) best = i;
            return best < 0 ? s : s.Substring(0, best) + "\n" + s.Substring(best + 1);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var l in m_links.ToArray()) l.Collection?.Remove(l);
                foreach (var v in m_views.ToArray()) v.Dispose();
                m_manager?.Items.Remove(this);
            }
            base.Dispose(disposing);
        }
    }

    public class BarButtonItem : BarItem
    {
        bool m_down;
        public BarButtonItem() { }
        public BarButtonItem(BarManager manager, string caption) { Caption = caption; Manager = manager; }
        public BarButtonItem(BarManager manager, string caption, int imageIndex) : this(manager, caption) { ImageOptions.ImageIndex = imageIndex; }

        public BarButtonStyle ButtonStyle { get; set; }
        /// <summary>Pressed state of a button with ButtonStyle Check.</summary>
        public bool Down { get => m_down; set { m_down = value; Changed(); } }

        internal override void OnClick(BarItemLink link)
        {
            if (ButtonStyle == BarButtonStyle.Check || ButtonStyle == BarButtonStyle.CheckDropDown) Down = !Down;
            base.OnClick(link);
        }

        internal override void UpdateView(ToolStripItem v, BarItemLink link)
        {
            base.UpdateView(v, link);
            if (v is ToolStripButton b) b.Checked = m_down;
            else if (v is ToolStripMenuItem m) m.Checked = m_down;
        }
    }

    public class BarLargeButtonItem : BarButtonItem
    {
        public BarLargeButtonItem() { }
        public BarLargeButtonItem(BarManager manager, string caption) : base(manager, caption) { }
    }

    public class BarCheckItem : BarItem
    {
        bool m_checked;
        public BarCheckItem() { }
        public BarCheckItem(BarManager manager, string caption) { Caption = caption; Manager = manager; }
        public BarCheckItem(BarManager manager, bool isChecked) { Manager = manager; m_checked = isChecked; }

        public bool Checked
        {
            get => m_checked;
            set
            {
                if (m_checked == value) return;
                m_checked = value;
                Changed();
                CheckedChanged?.Invoke(this, new ItemClickEventArgs(this, Links.FirstOrDefault()));
            }
        }
        public bool BindableChecked { get => Checked; set => Checked = value; }
        public CheckBoxVisibility CheckBoxVisibility { get; set; }
        public int GroupIndex { get; set; }

        /// <summary>Raised when the check state changes, by a click or by code.</summary>
        public event ItemClickEventHandler CheckedChanged;

        internal override void OnClick(BarItemLink link)
        {
            Checked = !Checked;
            base.OnClick(link);
        }

        internal override void UpdateView(ToolStripItem v, BarItemLink link)
        {
            base.UpdateView(v, link);
            if (v is ToolStripButton b) b.Checked = m_checked;
            else if (v is ToolStripMenuItem m) m.Checked = m_checked;
        }
    }

    /// <summary>A sub menu: its links drop down; Popup is raised before they are shown, so a handler can fill them.</summary>
    public class BarSubItem : BarItem
    {
        public BarSubItem() { ItemLinks = new BarItemLinkCollection(this); }
        public BarSubItem(BarManager manager, string caption) : this() { Caption = caption; Manager = manager; }

        public BarItemLinkCollection ItemLinks { get; }
        public LinksInfo LinksPersistInfo => new LinksInfo(ItemLinks);

        public event EventHandler Popup;
        public event EventHandler CloseUp;

        public BarItemLink AddItem(BarItem item) => ItemLinks.Add(item);
        public void AddItems(BarItem[] items) { foreach (var i in items) ItemLinks.Add(i); }

        internal override ToolStripItem NewView(BarItemLink link, ViewPlace place)
        {
            ToolStripDropDownItem v = place == ViewPlace.Menu ? new ToolStripMenuItem() : (ToolStripDropDownItem)new ToolStripDropDownButton();
            v.DropDownItems.Add(new ToolStripMenuItem("-") { Enabled = false });
            v.DropDownOpening += (s, e) =>
            {
                Popup?.Invoke(this, EventArgs.Empty);
                LinkViews.Fill(v.DropDownItems, ItemLinks, ViewPlace.Menu);
                if (v.DropDownItems.Count == 0) v.DropDownItems.Add(new ToolStripMenuItem("-") { Enabled = false });
            };
            v.DropDownClosed += (s, e) => CloseUp?.Invoke(this, EventArgs.Empty);
            if (place != ViewPlace.Menu) v.Click += (s, e) => OnClick(link);
            return v;
        }
    }

    /// <summary>An item with an editor from a repository item; EditValue is the editor's value.</summary>
    public class BarEditItem : BarItem
    {
        RepositoryItem m_edit;
        object m_value;
        bool m_syncing;

        public BarEditItem() { }
        public BarEditItem(BarManager manager) { Manager = manager; }
        public BarEditItem(BarManager manager, RepositoryItem edit) { Manager = manager; Edit = edit; }

        public RepositoryItem Edit { get => m_edit; set { m_edit = value; Changed(); } }
        public int EditWidth { get; set; } = 100;
        public bool CanOpenEdit { get; set; } = true;

        public object EditValue
        {
            get => m_value;
            set
            {
                if (Equals(m_value, value)) return;
                m_value = value;
                Changed();
                EditValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler EditValueChanged;

        internal override bool ShowsLargeInRibbon => false;

        internal override ToolStripItem NewView(BarItemLink link, ViewPlace place)
        {
            if (m_edit == null) return base.NewView(link, place);
            Control editor = m_edit.CreateEditor();
            editor.Width = Width > 0 ? Width : EditWidth;
            if (editor is IEditValue ev)
                ev.EditValueChanged += (s, e) => { if (!m_syncing) EditValue = ev.EditValue; };
            var label = new Label { AutoSize = true, Anchor = AnchorStyles.Left, Margin = new Padding(0, 4, 3, 0) };
            var panel = new FlowLayoutPanel { AutoSize = true, WrapContents = false, BackColor = Color.Transparent, Margin = Padding.Empty };
            panel.Controls.Add(label);
            panel.Controls.Add(editor);
            return new ToolStripControlHost(panel) { AutoSize = true };
        }

        internal override void UpdateView(ToolStripItem v, BarItemLink link)
        {
            if (!(v is ToolStripControlHost host)) { base.UpdateView(v, link); return; }
            v.Enabled = Enabled;
            v.Available = Visibility != BarItemVisibility.Never && (link == null || link.Visible);
            var label = host.Control.Controls[0];
            label.Text = Caption;
            label.Visible = !string.IsNullOrEmpty(Caption);
            if (host.Control.Controls[1] is IEditValue ev && !Equals(ev.EditValue, m_value))
            {
                m_syncing = true;
                ev.EditValue = m_value;
                m_syncing = false;
            }
        }
    }

    /// <summary>A text, optionally with an image, that cannot be clicked through.</summary>
    public class BarStaticItem : BarItem
    {
        public BarStaticItemSize AutoSize { get; set; } = BarStaticItemSize.Content;
        public DevExpress.XtraEditors.Controls.BorderStyles Border { get; set; }
        public Size Size { get; set; }
        public StringAlignment TextAlignment { get; set; }
        internal override bool ShowsLargeInRibbon => false;

        internal override ToolStripItem NewView(BarItemLink link, ViewPlace place)
        {
            ToolStripItem v = place == ViewPlace.Status ? new ToolStripStatusLabel { Spring = AutoSize == BarStaticItemSize.Spring } : new ToolStripLabel();
            v.Click += (s, e) => OnClick(link);
            return v;
        }
    }

    /// <summary>A group of buttons shown side by side; its links are shown in place of the group.</summary>
    public class BarButtonGroup : BarItem
    {
        public BarButtonGroup() { ItemLinks = new BarItemLinkCollection(this); }
        public BarItemLinkCollection ItemLinks { get; }
        public void AddItem(BarItem item) => ItemLinks.Add(item);
        internal override ToolStripItem NewView(BarItemLink link, ViewPlace place) => null;
    }

    /// <summary>Drop-down of the skin names (the program only declares fields of these two types).</summary>
    public class SkinDropDownButtonItem : BarSubItem { }
    public class SkinPaletteDropDownButtonItem : BarSubItem { }

    /// <summary>The link of an item in a bar, group, menu or status bar.</summary>
    public class BarItemLink
    {
        bool m_beginGroup, m_visible = true;
        internal BarItemLink(BarItem item, BarItemLinkCollection collection) { Item = item; Collection = collection; }

        public BarItem Item { get; }
        internal BarItemLinkCollection Collection { get; set; }
        public bool BeginGroup { get => m_beginGroup; set { m_beginGroup = value; Collection?.OnChanged(); } }
        public bool Visible { get => m_visible; set { m_visible = value; Collection?.OnChanged(); } }
        public string Caption => Item.Caption;
        /// <summary>Shown large (image above the caption): in a ribbon group, when the item has a large image.</summary>
        internal bool Large => Collection?.Owner is Ribbon.RibbonPageGroup && Item.ShowsLargeInRibbon;
    }

    public class BarItemLinkCollection : IEnumerable<BarItemLink>
    {
        readonly List<BarItemLink> m_links = new List<BarItemLink>();
        internal BarItemLinkCollection(object owner) { Owner = owner; }

        public object Owner { get; }
        public event EventHandler Changed;
        internal void OnChanged() => Changed?.Invoke(this, EventArgs.Empty);

        public int Count => m_links.Count;
        public BarItemLink this[int index] => m_links[index];

        public BarItemLink Add(BarItem item) => Insert(m_links.Count, item);
        public BarItemLink Add(BarItem item, bool beginGroup)
        {
            var l = Add(item);
            l.BeginGroup = beginGroup;
            return l;
        }
        public BarItemLink Add(BarItem item, bool beginGroup, string keyTip, string dropDownKeyTip, bool userDefined) => Add(item, beginGroup);
        public BarItemLink Add(BarItem item, string keyTip) => Add(item);

        public BarItemLink Insert(int index, BarItem item)
        {
            var l = new BarItemLink(item, this);
            m_links.Insert(index, l);
            item.m_links.Add(l);
            OnChanged();
            return l;
        }

        public void AddRange(BarItem[] items) { foreach (var i in items) Add(i); }

        public void Remove(BarItemLink link)
        {
            if (!m_links.Remove(link)) return;
            link.Item.m_links.Remove(link);
            link.Collection = null;
            OnChanged();
        }
        public void RemoveAt(int index) => Remove(m_links[index]);

        public void Clear()
        {
            foreach (var l in m_links) { l.Item.m_links.Remove(l); l.Collection = null; }
            m_links.Clear();
            OnChanged();
        }

        public int IndexOf(BarItemLink link) => m_links.IndexOf(link);
        public IEnumerator<BarItemLink> GetEnumerator() => m_links.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>Designer form of links: each entry adds a link to the owner.</summary>
    public class LinkPersistInfo
    {
        public LinkPersistInfo(BarItem item) { Item = item; }
        public LinkPersistInfo(BarItem item, bool beginGroup) { Item = item; BeginGroup = beginGroup; }
        public LinkPersistInfo(BarLinkUserDefines userDefine, BarItem item, BarItemPaintStyle paintStyle) { Item = item; }
        public LinkPersistInfo(BarLinkUserDefines userDefine, BarItem item, bool beginGroup, BarItemPaintStyle paintStyle) { Item = item; BeginGroup = beginGroup; }
        public LinkPersistInfo(BarLinkUserDefines userDefine, BarItem item, string caption, bool beginGroup, bool visible, bool userDefinedCaption, int width, int userImageIndex, BarItemPaintStyle paintStyle) { Item = item; BeginGroup = beginGroup; }
        public BarItem Item { get; }
        public bool BeginGroup { get; }
    }

    public class LinksInfo
    {
        readonly BarItemLinkCollection m_links;
        internal LinksInfo(BarItemLinkCollection links) { m_links = links; }
        public void AddRange(LinkPersistInfo[] infos) { foreach (var i in infos) m_links.Add(i.Item, i.BeginGroup); }
        public void Add(LinkPersistInfo info) => m_links.Add(info.Item, info.BeginGroup);
    }

    /// <summary>Builds the views of a link list into a ToolStrip item collection.</summary>
    internal static class LinkViews
    {
        public static void Fill(ToolStripItemCollection target, IEnumerable<BarItemLink> links, ViewPlace place)
        {
            foreach (ToolStripItem old in target.Cast<ToolStripItem>().ToList())
            {
                target.Remove(old);
                old.Dispose();
            }
            bool rightStarted = false;
            foreach (var link in links)
            {
                var inner = link.Item is BarButtonGroup g ? g.ItemLinks.AsEnumerable() : new[] { link };
                bool first = true;
                foreach (var l in inner)
                {
                    if (place == ViewPlace.Status && !rightStarted && l.Item.Alignment == BarItemLinkAlignment.Right)
                    {
                        // A spring label pushes the right-aligned items of a status bar to its right end.
                        target.Add(new ToolStripStatusLabel { Spring = true });
                        rightStarted = true;
                    }
                    if (first && link.BeginGroup && target.Count > 0) target.Add(new ToolStripSeparator());
                    first = false;
                    var v = l.Item.CreateView(l, place);
                    if (v != null) target.Add(v);
                }
            }
        }
    }
}
