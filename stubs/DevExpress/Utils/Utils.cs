// Stand-in for DevExpress.Utils: the enums, appearance and image option objects that the
// stand-in controls share. Appearance and image changes are handed on to the owning WinForms control.
using System;
using System.ComponentModel;
using System.Drawing;

namespace DevExpress.Utils
{
    public enum DefaultBoolean { True, False, Default }
    public enum FormatType { None, Numeric, DateTime, Custom }
    public enum HorzAlignment { Default, Near, Center, Far }
    public enum VertAlignment { Default, Top, Center, Bottom }
    public enum Locations { Default, Top, Left, Bottom, Right }
    public enum Trimming { Default, None, Character, Word, EllipsisCharacter, EllipsisWord, EllipsisPath }
    public enum WordWrap { Default, Wrap, NoWrap }

    /// <summary>Display format of a column or editor: a .NET format string for the value.</summary>
    public class FormatInfo
    {
        public FormatType FormatType { get; set; }
        public string FormatString { get; set; } = "";

        public string Format(object value)
        {
            if (value == null || value == DBNull.Value) return "";
            if (!string.IsNullOrEmpty(FormatString) && value is IFormattable f)
                return FormatString.Contains("{") ? string.Format(FormatString, value) : f.ToString(FormatString, null);
            return value.ToString();
        }
    }

    public class AppearanceOptions
    {
        public bool UseBackColor { get; set; }
        public bool UseForeColor { get; set; }
        public bool UseFont { get; set; }
        public bool UseTextOptions { get; set; }
    }

    public class TextOptions
    {
        internal Action Changed;
        WordWrap m_wrap; HorzAlignment m_h; VertAlignment m_v; Trimming m_trim;
        public WordWrap WordWrap { get => m_wrap; set { m_wrap = value; Changed?.Invoke(); } }
        public HorzAlignment HAlignment { get => m_h; set { m_h = value; Changed?.Invoke(); } }
        public VertAlignment VAlignment { get => m_v; set { m_v = value; Changed?.Invoke(); } }
        public Trimming Trimming { get => m_trim; set { m_trim = value; Changed?.Invoke(); } }
    }

    /// <summary>Colours and font of a control or part; a control that owns it applies each change.</summary>
    public class AppearanceObject
    {
        Color m_back = Color.Empty, m_fore = Color.Empty; Font m_font;
        public event EventHandler Changed;

        public AppearanceObject() { TextOptions.Changed = OnChanged; }

        public Color BackColor { get => m_back; set { m_back = value; OnChanged(); } }
        public Color ForeColor { get => m_fore; set { m_fore = value; OnChanged(); } }
        public Font Font { get => m_font; set { m_font = value; OnChanged(); } }
        public AppearanceOptions Options { get; } = new AppearanceOptions();
        public TextOptions TextOptions { get; } = new TextOptions();

        void OnChanged() => Changed?.Invoke(this, EventArgs.Empty);

        /// <summary>Applies the set colours and font to a control.</summary>
        public void ApplyTo(System.Windows.Forms.Control c)
        {
            if (!m_back.IsEmpty) c.BackColor = m_back;
            if (!m_fore.IsEmpty) c.ForeColor = m_fore;
            if (m_font != null) c.Font = m_font;
        }

        /// <summary>Connects the appearance to a control so that later changes show.</summary>
        public static AppearanceObject For(System.Windows.Forms.Control c)
        {
            var a = new AppearanceObject();
            a.Changed += (s, e) => a.ApplyTo(c);
            return a;
        }
    }

    /// <summary>Images of a bar item, button, navigation group or item.</summary>
    public class ImageOptions
    {
        Image m_image, m_large; Svg.SvgImage m_svg; int m_index = -1;
        public event EventHandler Changed;
        public Image Image { get => m_image; set { m_image = value; OnChanged(); } }
        public Image LargeImage { get => m_large; set { m_large = value; OnChanged(); } }
        public Svg.SvgImage SvgImage { get => m_svg; set { m_svg = value; OnChanged(); } }
        public Size SvgImageSize { get; set; }
        public int ImageIndex { get => m_index; set { m_index = value; OnChanged(); } }
        public int SmallImageIndex { get => m_index; set { m_index = value; OnChanged(); } }
        public int LargeImageIndex { get; set; } = -1;
        void OnChanged() => Changed?.Invoke(this, EventArgs.Empty);

        /// <summary>The small image: the set image, else the SVG image drawn at 16x16.</summary>
        public Image GetSmall() => m_image ?? m_svg?.Render(SvgImageSize.IsEmpty ? new Size(16, 16) : SvgImageSize);
        /// <summary>The large image: the set large image, else the SVG drawn at 32x32, else the small one.</summary>
        public Image GetLarge() => m_large ?? m_svg?.Render(new Size(32, 32)) ?? m_image;
    }
}
