// Stand-in for the DevExpress.XtraEditors controls and forms that are not value editors:
// XtraForm, XtraUserControl, XtraMessageBox, LabelControl, HyperlinkLabelControl, SimpleButton,
// PanelControl, SplitContainerControl, SplitterControl, each on the nearest WinForms class.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors
{
    public class FormIconOptions
    {
        readonly Form m_form;
        internal FormIconOptions(Form form) { m_form = form; }
        public Icon Icon { get => m_form.Icon; set { if (value != null) m_form.Icon = value; } }
        public Svg.SvgImage SvgImage { get; set; }
    }

    public class XtraForm : Form
    {
        public XtraForm()
        {
            IconOptions = new FormIconOptions(this);
            Appearance = AppearanceObject.For(this);
        }
        public FormIconOptions IconOptions { get; }
        public AppearanceObject Appearance { get; }
    }

    public class XtraUserControl : UserControl
    {
        public XtraUserControl() { Appearance = AppearanceObject.For(this); }
        public AppearanceObject Appearance { get; }
    }

    /// <summary>Message boxes, shown by the WinForms MessageBox.</summary>
    public static class XtraMessageBox
    {
        public static DialogResult Show(string text) => MessageBox.Show(text);
        public static DialogResult Show(string text, string caption) => MessageBox.Show(text, caption);
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons) => MessageBox.Show(text, caption, buttons);
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) => MessageBox.Show(text, caption, buttons, icon);
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton) => MessageBox.Show(text, caption, buttons, icon, defaultButton);
        public static DialogResult Show(IWin32Window owner, string text) => MessageBox.Show(owner, text);
        public static DialogResult Show(IWin32Window owner, string text, string caption) => MessageBox.Show(owner, text, caption);
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons) => MessageBox.Show(owner, text, caption, buttons);
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) => MessageBox.Show(owner, text, caption, buttons, icon);
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton) => MessageBox.Show(owner, text, caption, buttons, icon, defaultButton);
    }

    public class LabelControl : Label
    {
        LabelAutoSizeMode m_mode;

        public LabelControl()
        {
            AutoSize = true;
            Appearance = new AppearanceObject();
            Appearance.Changed += (s, e) => ApplyAppearance();
        }

        public AppearanceObject Appearance { get; }
        public object StyleController { get; set; }
        public bool AllowHtmlString { get; set; }

        /// <summary>Horizontal/Default: the label grows with its text; Vertical: it keeps its width and wraps; None: fixed.</summary>
        public LabelAutoSizeMode AutoSizeMode
        {
            get => m_mode;
            set { m_mode = value; AutoSize = value == LabelAutoSizeMode.Default || value == LabelAutoSizeMode.Horizontal; FitHeight(); }
        }

        void ApplyAppearance()
        {
            Appearance.ApplyTo(this);
            switch (Appearance.TextOptions.HAlignment)
            {
                case HorzAlignment.Center: TextAlign = ContentAlignment.MiddleCenter; break;
                case HorzAlignment.Far: TextAlign = ContentAlignment.MiddleRight; break;
                default: TextAlign = ContentAlignment.TopLeft; break;
            }
            FitHeight();
        }

        void FitHeight()
        {
            if (m_mode != LabelAutoSizeMode.Vertical || Width <= 0) return;
            int h = TextRenderer.MeasureText(Text ?? "", Font, new Size(Width, 0), TextFormatFlags.WordBreak).Height;
            if (h > 0 && h != Height) Height = h;
        }

        protected override void OnTextChanged(EventArgs e) { base.OnTextChanged(e); FitHeight(); }
        protected override void OnSizeChanged(EventArgs e) { base.OnSizeChanged(e); FitHeight(); }
    }

    public class HyperlinkLabelControl : LinkLabel
    {
        public HyperlinkLabelControl() { AutoSize = true; Appearance = AppearanceObject.For(this); }
        public AppearanceObject Appearance { get; }
    }

    public class SimpleButton : Button
    {
        public SimpleButton()
        {
            Appearance = AppearanceObject.For(this);
            ImageOptions.Changed += (s, e) => { Image = ImageOptions.GetSmall(); TextImageRelation = Image != null ? TextImageRelation.ImageBeforeText : TextImageRelation.Overlay; };
        }
        public AppearanceObject Appearance { get; }
        public ImageOptions ImageOptions { get; } = new ImageOptions();
        public object StyleController { get; set; }
    }

    /// <summary>A panel with DevExpress border styles; Default and the flat styles draw a single line.</summary>
    public class PanelControl : Panel, ISupportInitialize
    {
        BorderStyles m_border;

        public PanelControl()
        {
            Appearance = AppearanceObject.For(this);
            base.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        }

        public AppearanceObject Appearance { get; }

        public new BorderStyles BorderStyle
        {
            get => m_border;
            set
            {
                m_border = value;
                base.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None
                    : value == BorderStyles.Style3D ? System.Windows.Forms.BorderStyle.Fixed3D : System.Windows.Forms.BorderStyle.FixedSingle;
            }
        }

        public void BeginInit() => SuspendLayout();
        public void EndInit() => ResumeLayout(false);
    }

    /// <summary>Two panels with a splitter; SplitterPosition is kept until the control is large enough for it.</summary>
    public class SplitContainerControl : SplitContainer
    {
        int m_position = -1;

        /// <summary>True (the default): the panels stand side by side.</summary>
        public bool Horizontal
        {
            get => Orientation == Orientation.Vertical;
            set => Orientation = value ? Orientation.Vertical : Orientation.Horizontal;
        }

        public int SplitterPosition
        {
            get => SplitterDistance;
            set { m_position = value; ApplyPosition(); }
        }

        void ApplyPosition()
        {
            if (m_position < 0) return;
            int size = Orientation == Orientation.Vertical ? Width : Height;
            if (m_position >= Panel1MinSize && m_position <= size - Panel2MinSize - SplitterWidth)
            {
                SplitterDistance = m_position;
                m_position = -1;
            }
        }

        protected override void OnSizeChanged(EventArgs e) { base.OnSizeChanged(e); ApplyPosition(); }
    }

    public class SplitterControl : Splitter
    {
        public SplitterControl() { Appearance = AppearanceObject.For(this); }
        public AppearanceObject Appearance { get; }
    }
}
