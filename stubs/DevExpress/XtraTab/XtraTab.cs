// Stand-in for DevExpress.XtraTab: XtraTabControl on TabControl (SelectedTabPage,
// SelectedPageChanged, close buttons drawn in the tab headers raising CloseButtonClick) and
// XtraTabPage on TabPage.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraTab
{
    public enum ClosePageButtonShowMode { Default, InActiveTabPageHeader, InAllTabPageHeaders, InActiveTabPageAndTabControlHeader, InAllTabPagesAndTabControlHeader, InTabControlHeader }

    public class TabPageChangedEventArgs : EventArgs
    {
        public TabPageChangedEventArgs(XtraTabPage prevPage, XtraTabPage page) { PrevPage = prevPage; Page = page; }
        public XtraTabPage PrevPage { get; }
        public XtraTabPage Page { get; }
    }
    public delegate void TabPageChangedEventHandler(object sender, TabPageChangedEventArgs e);

    public class XtraTabPage : TabPage
    {
        public XtraTabPage() { }
        public XtraTabPage(string text) : base(text) { }
    }

    public class XtraTabControl : TabControl
    {
        XtraTabPage m_previous;
        ClosePageButtonShowMode m_closeMode;

        public XtraTabPage SelectedTabPage { get => SelectedTab as XtraTabPage; set => SelectedTab = value; }

        /// <summary>Headers with close buttons are drawn by the control: the text and a cross at the right.</summary>
        public ClosePageButtonShowMode ClosePageButtonShowMode
        {
            get => m_closeMode;
            set
            {
                m_closeMode = value;
                bool draw = value == ClosePageButtonShowMode.InAllTabPageHeaders || value == ClosePageButtonShowMode.InActiveTabPageHeader
                    || value == ClosePageButtonShowMode.InActiveTabPageAndTabControlHeader || value == ClosePageButtonShowMode.InAllTabPagesAndTabControlHeader;
                DrawMode = draw ? TabDrawMode.OwnerDrawFixed : TabDrawMode.Normal;
                Padding = draw ? new Point(16, 3) : new Point(6, 3);
            }
        }

        public event TabPageChangedEventHandler SelectedPageChanged;
        public event EventHandler CloseButtonClick;

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            var page = SelectedTabPage;
            SelectedPageChanged?.Invoke(this, new TabPageChangedEventArgs(m_previous, page));
            m_previous = page;
        }

        bool HasCloseButton(int index) => m_closeMode == ClosePageButtonShowMode.InAllTabPageHeaders || m_closeMode == ClosePageButtonShowMode.InAllTabPagesAndTabControlHeader || index == SelectedIndex;

        Rectangle CloseRect(int index)
        {
            var r = GetTabRect(index);
            return new Rectangle(r.Right - 16, r.Top + (r.Height - 12) / 2, 12, 12);
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            base.OnDrawItem(e);
            var r = GetTabRect(e.Index);
            TextRenderer.DrawText(e.Graphics, TabPages[e.Index].Text, Font, new Rectangle(r.X + 4, r.Y, r.Width - 20, r.Height), ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
            if (HasCloseButton(e.Index)) TextRenderer.DrawText(e.Graphics, "×", Font, CloseRect(e.Index), ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (DrawMode != TabDrawMode.OwnerDrawFixed) return;
            for (int i = 0; i < TabCount; i++)
                if (HasCloseButton(i) && CloseRect(i).Contains(e.Location))
                {
                    CloseButtonClick?.Invoke(this, new ViewInfo.ClosePageButtonEventArgs(TabPages[i] as XtraTabPage));
                    return;
                }
        }
    }
}

namespace DevExpress.XtraTab.ViewInfo
{
    public class ClosePageButtonEventArgs : EventArgs
    {
        public ClosePageButtonEventArgs(XtraTabPage page) { Page = page; }
        public XtraTabPage Page { get; }
    }
}
