// Stand-in for DevExpress.XtraBars BarManager, Bar (a ToolStrip), BarDockControl,
// StandaloneBarDockControl and PopupMenu (a ContextMenuStrip). The manager places each bar
// in the dock control of its side, or in its standalone dock control; missing side dock
// controls are made on the manager's form.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraBars
{
    public class BarManager : Component, ISupportInitialize
    {
        Control m_form;
        int m_init;

        public BarManager()
        {
            Bars = new BarCollection(this);
            Items = new BarItems(this);
            DockControls = new BarDockControls(this);
        }
        public BarManager(IContainer container) : this() { container?.Add(this); }

        public BarCollection Bars { get; }
        public BarItems Items { get; }
        public BarDockControls DockControls { get; }
        public List<RepositoryItem> RepositoryItems { get; } = new List<RepositoryItem>();
        public object Images { get; set; }
        public object LargeImages { get; set; }
        public int MaxItemId { get; set; }
        public bool AllowCustomization { get; set; }
        public bool AllowQuickCustomization { get; set; }
        public bool AllowShowToolbarsPopup { get; set; }
        public Bar MainMenu { get; set; }
        public Bar StatusBar { get; set; }

        /// <summary>The form (or control) on which missing dock controls are made.</summary>
        public Control Form { get => m_form; set { m_form = value; UpdateDocking(); } }

        public event ItemClickEventHandler ItemClick;
        internal void RaiseItemClick(BarItem item, ItemClickEventArgs e) => ItemClick?.Invoke(this, e);

        public int GetNewItemId() => ++MaxItemId;

        public void BeginInit() => m_init++;
        public void EndInit() { if (m_init > 0) m_init--; UpdateDocking(); }
        /// <summary>Places the bars now.</summary>
        public void ForceInitialize() { m_init = 0; UpdateDocking(); }

        /// <summary>Puts every bar into the dock control where it belongs.</summary>
        internal void UpdateDocking()
        {
            if (m_init > 0) return;
            foreach (Bar bar in Bars)
            {
                BarDockControl target;
                if (bar.DockStyle == BarDockStyle.Standalone) target = bar.StandaloneBarDockControl;
                else if (bar.DockStyle == BarDockStyle.None) target = null;
                else target = FindOrMakeDockControl(bar.DockStyle);
                if (target != null && bar.Parent != target)
                {
                    target.Controls.Add(bar);
                    target.FitToBars();
                }
            }
        }

        BarDockControl FindOrMakeDockControl(BarDockStyle side)
        {
            var dock = side == BarDockStyle.Top ? DockStyle.Top : side == BarDockStyle.Bottom ? DockStyle.Bottom : side == BarDockStyle.Left ? DockStyle.Left : DockStyle.Right;
            var dc = DockControls.FirstOrDefault(d => !(d is StandaloneBarDockControl) && d.Dock == dock);
            if (dc == null && m_form != null)
            {
                dc = new BarDockControl { Dock = dock };
                DockControls.Add(dc);
                m_form.Controls.Add(dc);
            }
            return dc;
        }
    }

    public class BarCollection : IEnumerable<Bar>
    {
        readonly BarManager m_manager;
        readonly List<Bar> m_bars = new List<Bar>();
        internal BarCollection(BarManager manager) { m_manager = manager; }
        public int Count => m_bars.Count;
        public Bar this[int index] => m_bars[index];
        public Bar this[string name] => m_bars.FirstOrDefault(b => b.BarName == name);
        public void Add(Bar bar)
        {
            if (m_bars.Contains(bar)) return;
            m_bars.Add(bar);
            bar.SetManager(m_manager);
            m_manager.UpdateDocking();
        }
        public void AddRange(Bar[] bars) { foreach (var b in bars) Add(b); }
        public void Remove(Bar bar) { m_bars.Remove(bar); bar.Parent?.Controls.Remove(bar); }
        public bool Contains(Bar bar) => m_bars.Contains(bar);
        public IEnumerator<Bar> GetEnumerator() => m_bars.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class BarItems : IEnumerable<BarItem>
    {
        readonly BarManager m_manager;
        readonly List<BarItem> m_items = new List<BarItem>();
        internal BarItems(BarManager manager) { m_manager = manager; }
        public int Count => m_items.Count;
        public BarItem this[int index] => m_items[index];
        public BarItem this[string name] => m_items.FirstOrDefault(i => i.Name == name);
        public void Add(BarItem item)
        {
            if (m_items.Contains(item)) return;
            m_items.Add(item);
            if (item.Manager != m_manager) item.Manager = m_manager;
        }
        public void AddRange(BarItem[] items) { foreach (var i in items) Add(i); }
        public void Remove(BarItem item) => m_items.Remove(item);
        public bool Contains(BarItem item) => m_items.Contains(item);
        public int IndexOf(BarItem item) => m_items.IndexOf(item);
        public IEnumerator<BarItem> GetEnumerator() => m_items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class BarDockControls : IEnumerable<BarDockControl>
    {
        readonly BarManager m_manager;
        readonly List<BarDockControl> m_controls = new List<BarDockControl>();
        internal BarDockControls(BarManager manager) { m_manager = manager; }
        public int Count => m_controls.Count;
        public void Add(BarDockControl dc)
        {
            if (m_controls.Contains(dc)) return;
            m_controls.Add(dc);
            dc.Manager = m_manager;
        }
        public IEnumerator<BarDockControl> GetEnumerator() => m_controls.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class BarOptions
    {
        public bool UseWholeRow { get; set; }
        public bool MultiLine { get; set; }
        public bool DrawDragBorder { get; set; } = true;
        public bool AllowQuickCustomization { get; set; } = true;
        public bool DrawBorder { get; set; } = true;
        public bool DisableClose { get; set; }
        public bool DisableCustomization { get; set; }
    }

    /// <summary>A tool bar: a ToolStrip showing the views of its item links.</summary>
    public class Bar : ToolStrip
    {
        BarManager m_manager;
        BarDockStyle m_dockStyle = BarDockStyle.Top;
        StandaloneBarDockControl m_standalone;
        internal bool WantVisible = true;

        public Bar()
        {
            GripStyle = ToolStripGripStyle.Hidden;
            Dock = System.Windows.Forms.DockStyle.Top;
            ItemLinks = new BarItemLinkCollection(this);
            ItemLinks.Changed += (s, e) => LinkViews.Fill(Items, ItemLinks, ViewPlace.Bar);
        }
        public Bar(BarManager manager) : this() { manager?.Bars.Add(this); }
        public Bar(BarManager manager, string name) : this() { BarName = name; Text = name; manager?.Bars.Add(this); }

        public string BarName { get; set; }
        public int DockCol { get; set; }
        public int DockRow { get; set; }
        public Point FloatLocation { get; set; }
        public BarCanDockStyle CanDockStyle { get; set; } = BarCanDockStyle.All;
        public BarOptions OptionsBar { get; } = new BarOptions();
        public BarItemLinkCollection ItemLinks { get; }
        public LinksInfo LinksPersistInfo => new LinksInfo(ItemLinks);
        public BarManager Manager => m_manager;

        public BarDockStyle DockStyle { get => m_dockStyle; set { m_dockStyle = value; m_manager?.UpdateDocking(); } }
        public StandaloneBarDockControl StandaloneBarDockControl { get => m_standalone; set { m_standalone = value; m_manager?.UpdateDocking(); } }

        internal void SetManager(BarManager manager) => m_manager = manager;

        public BarItemLink AddItem(BarItem item)
        {
            if (m_manager != null && item.Manager == null) item.Manager = m_manager;
            return ItemLinks.Add(item);
        }
        public void AddItems(BarItem[] items) { foreach (var i in items) AddItem(i); }

        protected override void SetVisibleCore(bool value)
        {
            WantVisible = value;
            base.SetVisibleCore(value);
            (Parent as BarDockControl)?.FitToBars();
        }
    }

    /// <summary>A panel at one side of a form that holds bars; its size follows the bars in it.</summary>
    public class BarDockControl : Panel
    {
        public BarManager Manager { get; set; }

        internal void FitToBars()
        {
            var bars = Controls.OfType<Bar>().Where(b => b.WantVisible).ToList();
            if (Dock == DockStyle.Left || Dock == DockStyle.Right) Width = bars.Sum(b => b.PreferredSize.Width);
            else Height = bars.Sum(b => b.PreferredSize.Height);
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            if (Controls.Count > 0) FitToBars();
        }
    }

    /// <summary>A dock control that can be placed anywhere; bars with DockStyle Standalone name it.</summary>
    public class StandaloneBarDockControl : BarDockControl
    {
    }

    /// <summary>A context menu showing the views of its item links.</summary>
    public class PopupMenu : ContextMenuStrip
    {
        public PopupMenu() { Init(); }
        public PopupMenu(IContainer container) : base(container) { Init(); }
        public PopupMenu(BarManager manager) { Manager = manager; Init(); }

        void Init()
        {
            ItemLinks = new BarItemLinkCollection(this);
            Items.Add(new ToolStripMenuItem("-") { Enabled = false });
            Opening += (s, e) =>
            {
                BeforePopup?.Invoke(this, e);
                LinkViews.Fill(Items, ItemLinks, ViewPlace.Menu);
                if (Items.Count == 0) e.Cancel = true;
            };
        }

        public BarItemLinkCollection ItemLinks { get; private set; }
        public LinksInfo LinksPersistInfo => new LinksInfo(ItemLinks);
        public BarManager Manager { get; set; }
        public event CancelEventHandler BeforePopup;

        public BarItemLink AddItem(BarItem item) => ItemLinks.Add(item);
        public void AddItems(BarItem[] items) { foreach (var i in items) ItemLinks.Add(i); }
        public void ShowPopup(Point screenPoint) => Show(screenPoint);
        public void HidePopup() => Close();
    }
}
