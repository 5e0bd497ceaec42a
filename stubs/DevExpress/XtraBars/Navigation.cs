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

        public NavigationBarItem SelectedItem { get; set; }
        public event NavigationBarItemClickEventHandler ItemClick;

        protected override void OnItemClicked(ToolStripItemClickedEventArgs e)
        {
            base.OnItemClicked(e);
            if (e.ClickedItem is NavigationBarItem item)
            {
                SelectedItem = item;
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
        public string Caption { get; set; }
        public string Text { get; set; }
        public Image Image { get; set; }
    }

    public class AlertControl : Component
    {
        public AlertControl() { }
        public AlertControl(IContainer container) { container?.Add(this); }

        /// <summary>How long an alert stays, in milliseconds.</summary>
        public int AutoFormDelay { get; set; } = 7000;

        public void Show(Form owner, AlertInfo info) => Show(owner, info.Caption, info.Text, info.Image);
        public void Show(Form owner, string caption, string text) => Show(owner, caption, text, null);

        public void Show(Form owner, string caption, string text, Image image)
        {
            var form = new Form
            {
                FormBorderStyle = FormBorderStyle.FixedToolWindow, ShowInTaskbar = false, TopMost = true,
                StartPosition = FormStartPosition.Manual, Text = caption, Size = new Size(320, 110), BackColor = SystemColors.Info
            };
            if (image != null) form.Controls.Add(new PictureBox { Image = image, Dock = DockStyle.Left, Width = image.Width + 12, SizeMode = PictureBoxSizeMode.CenterImage });
            var label = new Label { Text = text, Dock = DockStyle.Fill, Padding = new Padding(8), TextAlign = ContentAlignment.MiddleLeft };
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
