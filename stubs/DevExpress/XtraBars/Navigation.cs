// Stand-in for DevExpress.XtraBars.Navigation (OfficeNavigationBar as a ToolStrip of
// NavigationBarItem buttons raising ItemClick) and DevExpress.XtraBars.Alerter (AlertControl
// showing a small window at the lower right of the screen that closes by itself).
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraBars.Navigation
{
    public class NavigationBarItem : ToolStripButton
    {
        public NavigationBarItem()
        {
            ImageOptions.Changed += (s, e) => { Image = ImageOptions.GetSmall(); };
            ImageScaling = ToolStripItemImageScaling.None;
            TextImageRelation = TextImageRelation.ImageAboveText;
        }
        public ImageOptions ImageOptions { get; } = new ImageOptions();
    }

    public class NavigationBarItemEventArgs : EventArgs
    {
        public NavigationBarItemEventArgs(NavigationBarItem item) { Item = item; }
        public NavigationBarItem Item { get; }
    }
    public delegate void NavigationBarItemClickEventHandler(object sender, NavigationBarItemEventArgs e);

    /// <summary>A bar of navigation items; a click selects the item and raises ItemClick.</summary>
    public class OfficeNavigationBar : ToolStrip, ISupportInitialize
    {
        public OfficeNavigationBar()
        {
            GripStyle = ToolStripGripStyle.Hidden;
            Font = new Font(Font.FontFamily, 11f);
            Padding = new Padding(8, 4, 8, 4);
        }

        public event NavigationBarItemClickEventHandler ItemClick;

        protected override void OnItemClicked(ToolStripItemClickedEventArgs e)
        {
            base.OnItemClicked(e);
            if (e.ClickedItem is NavigationBarItem item)
            {
                foreach (ToolStripItem i in Items) if (i is NavigationBarItem n) n.Checked = n == item;
                ItemClick?.Invoke(this, new NavigationBarItemEventArgs(item));
            }
        }

        public void BeginInit() => SuspendLayout();
        public void EndInit() => ResumeLayout();
    }
}

namespace DevExpress.XtraBars.Alerter
{
    public class AlertInfo
    {
        public AlertInfo(string caption, string text) { Caption = caption; Text = text; }
        public AlertInfo(string caption, string text, Image image) : this(caption, text) { Image = image; }
        internal string Caption { get; }
        internal string Text { get; }
        internal Image Image { get; }
    }

    public class AlertControl : Component
    {
        public AlertControl(IContainer container) { container?.Add(this); }

        /// <summary>How long an alert stays, in milliseconds.</summary>
        public int AutoFormDelay { get; set; } = 7000;

        /// <summary>Shows the alert at the lower right of the owner's screen, closing after AutoFormDelay.</summary>
        public void Show(Form owner, AlertInfo info)
        {
            // The alert is a plain tool window that appears at once, whereas DevExpress's alert
            // windows come with their own look and a showing effect.
            var form = new Form
            {
                FormBorderStyle = FormBorderStyle.FixedToolWindow, ShowInTaskbar = false, TopMost = true,
                StartPosition = FormStartPosition.Manual, Text = info.Caption, Size = new Size(320, 110), BackColor = SystemColors.Info
            };
            if (info.Image != null) form.Controls.Add(new PictureBox { Image = info.Image, Dock = DockStyle.Left, Width = info.Image.Width + 12, SizeMode = PictureBoxSizeMode.CenterImage });
            var label = new Label { Text = info.Text, Dock = DockStyle.Fill, Padding = new Padding(8), TextAlign = ContentAlignment.MiddleLeft };
            form.Controls.Add(label);
            label.BringToFront();
            Rectangle area = Screen.FromControl(owner ?? form).WorkingArea;
            form.Location = new Point(area.Right - form.Width - 8, area.Bottom - form.Height - 8);
            var timer = new Timer { Interval = Math.Max(1, AutoFormDelay) };
            timer.Tick += (s, e) => { timer.Dispose(); form.Close(); };
            form.FormClosed += (s, e) => { timer.Dispose(); form.Dispose(); };
            label.Click += (s, e) => form.Close();
            form.Show(owner);
            timer.Start();
        }
    }
}
