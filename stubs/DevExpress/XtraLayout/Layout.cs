// Stand-in for DevExpress.XtraLayout: LayoutControl (a panel) places the controls of its root
// group's items by the items' designed bounds, stretched to the panel's size: the space of hidden
// items goes to their neighbours, splitters and size-limited items keep their size, and a
// splitter can be dragged to widen the item before it (and narrow the one after it). Also LayoutControlGroup,
// LayoutControlItem, SplitterItem and DevExpress.XtraLayout.Utils.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraLayout.Utils;

namespace DevExpress.XtraLayout.Utils
{
    /// <summary>
    /// Only Always and Never exist in this stub; DevExpress also has OnlyInCustomization and
    /// OnlyInRuntime.
    /// </summary>
    public enum LayoutVisibility { Always, Never }

    public struct Padding
    {
        internal Padding(int all) : this(all, all, all, all) { }
        public Padding(int left, int right, int top, int bottom) { Left = left; Right = right; Top = top; Bottom = bottom; }
        /// <summary>
        /// The sides can only be read inside this assembly and set only through a constructor,
        /// whereas DevExpress Padding exposes Left, Right, Top and Bottom publicly.
        /// </summary>
        internal int Left { get; }
        internal int Right { get; }
        internal int Top { get; }
        internal int Bottom { get; }
    }
}

namespace DevExpress.XtraLayout
{
    public enum SizeConstraintsType { Default, Custom }

    public class OptionsCustomizationForm
    {
        public Rectangle DesignTimeCustomizationFormPositionAndSize { get; set; }
    }

    public abstract class BaseLayoutItem : Component, ISupportInitialize
    {
        Point m_location;
        Size m_size;
        LayoutVisibility m_visibility;

        public string Name { get; set; }
        public string Text { get; set; } = "";
        public string CustomizationFormText { get; set; }
        public bool TextVisible { get; set; } = true;
        public Locations TextLocation { get; set; }
        public Size TextSize { get; set; }
        public Utils.Padding Padding { get; set; } = new Utils.Padding(2);
        public Size MaxSize { get; set; }
        public Size MinSize { get; set; }
        public SizeConstraintsType SizeConstraintsType { get; set; }
        internal LayoutControlGroup Parent { get; set; }

        public Point Location { get => m_location; set { m_location = value; Relayout(); } }
        public Size Size { get => m_size; set { m_size = value; Relayout(); } }

        /// <summary>The bounds given at the last layout, in the layout control.</summary>
        internal Rectangle Bounds { get; set; }

        public virtual LayoutVisibility Visibility
        {
            get => m_visibility;
            set { m_visibility = value; Relayout(); }
        }

        internal bool IsVisible => m_visibility != LayoutVisibility.Never;

        /// <summary>The least width an item is given.</summary>
        const int MinWidth = 20;

        /// <summary>
        /// The width shown (at least MinWidth); setting it resizes the item and the next shown item right of it by
        /// as much (the layout keeps its width), so a width read and set again stays the same.
        /// </summary>
        public int Width
        {
            get => Bounds.Width > 0 ? Bounds.Width : m_size.Width;
            set
            {
                Owner?.ArrangeNow();
                int right = m_location.X + m_size.Width;
                var next = Parent?.Items.Where(i => i != this && i.IsVisible && !(i is SplitterItem) && i.Location.X >= right).OrderBy(i => i.Location.X).FirstOrDefault();
                if (next == null) return;
                // shown pixels to designed units of the item
                double scale = Bounds.Width > 0 && m_size.Width > 0 ? Bounds.Width / (double)m_size.Width : 1;
                int delta = (int)Math.Round((Math.Max(MinWidth, value) - Width) / scale);
                delta = Math.Max(1 - m_size.Width, Math.Min(delta, next.m_size.Width - 1));
                if (delta == 0) return;
                m_size.Width += delta;
                foreach (var i in Parent.Items.Where(i => i != this && i.Location.X >= right && i.Location.X <= next.Location.X))
                    i.m_location.X += delta;
                next.m_size.Width -= delta;
                Relayout();
            }
        }

        internal virtual LayoutControl Owner => Parent?.Owner;
        protected void Relayout() => Owner?.PerformLayout();

        public void BeginInit() { }
        public void EndInit() => Relayout();
    }

    public class LayoutControlItem : BaseLayoutItem
    {
        Control m_control;

        public Control Control
        {
            get => m_control;
            set { m_control = value; if (value != null && Owner != null && value.Parent != Owner) Owner.Controls.Add(value); Relayout(); }
        }

        /// <summary>Showing or hiding the item shows or hides its control.</summary>
        public override LayoutVisibility Visibility
        {
            get => base.Visibility;
            set { base.Visibility = value; if (m_control != null) m_control.Visible = IsVisible; }
        }
    }

    public class SplitterItem : BaseLayoutItem
    {
        internal bool IsVertical => Size.Height >= Size.Width;
    }

    public class LayoutGroupItemCollection : List<BaseLayoutItem>
    {
        readonly LayoutControlGroup m_group;
        internal LayoutGroupItemCollection(LayoutControlGroup group) { m_group = group; }
        public void AddRange(BaseLayoutItem[] items)
        {
            foreach (var i in items) { Add(i); i.Parent = m_group; }
            m_group.Owner?.PerformLayout();
        }
    }

    public class LayoutControlGroup : BaseLayoutItem
    {
        LayoutControl m_owner;
        public LayoutControlGroup()
        {
            Items = new LayoutGroupItemCollection(this);
            Padding = new Utils.Padding(10);
        }
        public LayoutGroupItemCollection Items { get; }
        public DefaultBoolean EnableIndentsWithoutBorders { get; set; }
        public bool GroupBordersVisible { get; set; } = true;
        internal override LayoutControl Owner => m_owner ?? base.Owner;
        internal void SetOwner(LayoutControl owner) => m_owner = owner;
    }

    public class LayoutControl : Panel, ISupportInitialize
    {
        LayoutControlGroup m_root;
        int m_init;
        readonly Dictionary<BaseLayoutItem, Control> m_parts = new Dictionary<BaseLayoutItem, Control>();

        public LayoutControl() { Root = new LayoutControlGroup(); }

        public LayoutControlGroup Root
        {
            get => m_root;
            set { m_root = value; value?.SetOwner(this); PerformLayout(); }
        }

        public OptionsCustomizationForm OptionsCustomizationForm { get; } = new OptionsCustomizationForm();

        /// <summary>Raised after layout passes that changed the bounds of an item (once for the passes of one step).</summary>
        public event EventHandler LayoutUpdate;
        string m_lastBounds;
        bool m_updatePending;

        public void BeginInit() => m_init++;
        public void EndInit() { if (m_init > 0) m_init--; PerformLayout(); }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            if (m_init > 0 || m_root == null) return;
            Arrange();
            string bounds = string.Join(";", m_root.Items.Select(i => i.IsVisible ? i.Bounds.ToString() : "-"));
            if (bounds == m_lastBounds) return;
            m_lastBounds = bounds;
            if (!IsHandleCreated) { LayoutUpdate?.Invoke(this, EventArgs.Empty); return; }
            // once after the changes of one step (e.g. an item and its splitter shown)
            if (m_updatePending) return;
            m_updatePending = true;
            BeginInvoke((Action)(() => { m_updatePending = false; LayoutUpdate?.Invoke(this, EventArgs.Empty); }));
        }

        /// <summary>Places the items now, also while layout is suspended (the shown widths are read next).</summary>
        internal void ArrangeNow()
        {
            if (m_init == 0 && m_root != null) Arrange();
        }

        void Arrange()
        {
            var pad = m_root.Padding;
            var items = m_root.Items.Where(i => i.IsVisible).ToList();
            var xs = Axis(items, i => i.Location.X, i => i.Size.Width, FixedWidth, ClientSize.Width - pad.Left - pad.Right);
            var ys = Axis(items, i => i.Location.Y, i => i.Size.Height, FixedHeight, ClientSize.Height - pad.Top - pad.Bottom);
            // Only the root group's direct items are placed. A nested LayoutControlGroup here gets
            // bounds, but its own items and controls are never arranged, while DevExpress lays out
            // nested groups and their items.
            foreach (var item in m_root.Items)
            {
                if (!item.IsVisible) { if (m_parts.TryGetValue(item, out var p)) p.Visible = false; HideText(item); continue; }
                int x = xs[item.Location.X] + pad.Left, y = ys[item.Location.Y] + pad.Top;
                var r = new Rectangle(x, y, xs[item.Location.X + item.Size.Width] + pad.Left - x, ys[item.Location.Y + item.Size.Height] + pad.Top - y);
                item.Bounds = r;
                if (item is SplitterItem s) PlaceSplitter(s, r);
                else if (item is LayoutControlItem li && li.Control != null) PlaceControl(li, r);
            }
        }

        /// <summary>New positions of all item edges on one axis: covered free spans stretch, fixed spans keep, uncovered spans vanish.</summary>
        static Dictionary<int, int> Axis(List<BaseLayoutItem> items, Func<BaseLayoutItem, int> pos, Func<BaseLayoutItem, int> len, Func<BaseLayoutItem, bool> isFixed, int available)
        {
            var edges = items.SelectMany(i => new[] { pos(i), pos(i) + len(i) }).Distinct().OrderBy(e => e).ToList();
            var spans = new List<(int a, int b, bool covered, bool fixedLen)>();
            for (int k = 0; k + 1 < edges.Count; k++)
            {
                int a = edges[k], b = edges[k + 1];
                var cover = items.Where(i => pos(i) <= a && pos(i) + len(i) >= b).ToList();
                spans.Add((a, b, cover.Count > 0, cover.Any(isFixed)));
            }
            int fixedSum = spans.Where(s => s.covered && s.fixedLen).Sum(s => s.b - s.a);
            int freeSum = spans.Where(s => s.covered && !s.fixedLen).Sum(s => s.b - s.a);
            double scale = freeSum > 0 ? Math.Max(0, available - fixedSum) / (double)freeSum : 1;
            var map = new Dictionary<int, int>();
            double at = 0;
            if (edges.Count > 0) map[edges[0]] = 0;
            foreach (var s in spans)
            {
                if (s.covered) at += s.fixedLen ? s.b - s.a : (s.b - s.a) * scale;
                map[s.b] = (int)Math.Round(at);
            }
            return map;
        }

        static bool FixedWidth(BaseLayoutItem i) =>
            i is SplitterItem s && s.IsVertical || i.SizeConstraintsType == SizeConstraintsType.Custom && i.MaxSize.Width > 0;

        static bool FixedHeight(BaseLayoutItem i)
        {
            if (i is SplitterItem s) return !s.IsVertical;
            if (i.SizeConstraintsType == SizeConstraintsType.Custom && i.MaxSize.Height > 0) return true;
            var c = (i as LayoutControlItem)?.Control;
            return c is Label || c is ButtonBase || c is ComboBox || c is ProgressBar || c is TextBox tb && !tb.Multiline;
        }

        void PlaceControl(LayoutControlItem item, Rectangle r)
        {
            var p = item.Padding;
            r = new Rectangle(r.X + p.Left, r.Y + p.Top, Math.Max(0, r.Width - p.Left - p.Right), Math.Max(0, r.Height - p.Top - p.Bottom));
            if (item.TextVisible && !string.IsNullOrEmpty(item.Text))
            {
                var label = TextLabel(item);
                var measured = TextRenderer.MeasureText(item.Text, Font);
                var ts = new Size(Math.Max(item.TextSize.Width, measured.Width), measured.Height);
                if (item.TextLocation == Locations.Top)
                {
                    label.SetBounds(r.X, r.Y, r.Width, ts.Height);
                    r = new Rectangle(r.X, r.Y + ts.Height + 3, r.Width, Math.Max(0, r.Height - ts.Height - 3));
                }
                else
                {
                    label.SetBounds(r.X, r.Y, ts.Width, Math.Min(r.Height, ts.Height + 4));
                    r = new Rectangle(r.X + ts.Width + 5, r.Y, Math.Max(0, r.Width - ts.Width - 5), r.Height);
                }
                label.Visible = true;
            }
            else HideText(item);
            if (item.Control.Parent != this) Controls.Add(item.Control);
            item.Control.Bounds = r;
        }

        Control TextLabel(LayoutControlItem item)
        {
            if (!m_parts.TryGetValue(item, out var label))
            {
                label = new Label { AutoSize = false };
                m_parts[item] = label;
                Controls.Add(label);
            }
            label.Text = item.Text;
            return label;
        }

        void HideText(BaseLayoutItem item)
        {
            if (item is LayoutControlItem && m_parts.TryGetValue(item, out var label)) label.Visible = false;
        }

        void PlaceSplitter(SplitterItem s, Rectangle r)
        {
            if (!m_parts.TryGetValue(s, out var bar))
            {
                bar = new Control { Cursor = s.IsVertical ? Cursors.VSplit : Cursors.HSplit };
                int start = 0;
                bar.MouseDown += (o, e) => start = s.IsVertical ? e.X : e.Y;
                // The size changes only when the mouse button is released, by the distance between
                // press and release. The bar does not follow the mouse while it is dragged.
                bar.MouseUp += (o, e) =>
                {
                    int delta = (s.IsVertical ? e.X : e.Y) - start;
                    var before = m_root.Items.Where(i => i.IsVisible && !(i is SplitterItem))
                        .FirstOrDefault(i => s.IsVertical ? i.Location.X + i.Size.Width == s.Location.X : i.Location.Y + i.Size.Height == s.Location.Y);
                    // Dragging a horizontal splitter changes nothing here, because only vertical
                    // splitters resize a neighbour. In DevExpress a horizontal splitter resizes
                    // the items above and below it.
                    if (delta != 0 && before != null && s.IsVertical) before.Width = Math.Max(20, before.Width + delta);
                };
                m_parts[s] = bar;
                Controls.Add(bar);
            }
            bar.Bounds = r;
            bar.Visible = true;
        }
    }
}
