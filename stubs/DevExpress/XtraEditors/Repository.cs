// Stand-in for DevExpress.XtraEditors.Repository: the settings objects ("Properties") of the
// editors. A repository item may serve several editors (its own editor, the editor of a bar
// edit item, a grid cell editor); every change is applied to all of them.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItem : Component, ISupportInitialize
    {
        readonly List<Control> m_editors = new List<Control>();
        bool m_readOnly;
        int m_init;

        public RepositoryItem() { Appearance.Changed += (s, e) => Changed(); }

        public string Name { get; set; }
        public object Tag { get; set; }
        public bool AutoHeight { get; set; } = true;
        public bool ReadOnly { get => m_readOnly; set { m_readOnly = value; Changed(); } }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public FormatInfo DisplayFormat { get; } = new FormatInfo();
        public FormatInfo EditFormat { get; } = new FormatInfo();
        public string NullText { get; set; } = "";
        public BorderStyles BorderStyle { get; set; }

        public event EventHandler EditValueChanged;

        /// <summary>The editors this item's settings are applied to.</summary>
        protected IEnumerable<Control> Editors => m_editors;

        /// <summary>Binds an editor: it gets the settings now and on every later change.</summary>
        internal void Attach(Control editor)
        {
            m_editors.Add(editor);
            editor.Disposed += (s, e) => m_editors.Remove(editor);
            ApplyTo(editor);
        }

        protected void Changed()
        {
            if (m_init > 0) return;
            foreach (var c in m_editors.ToArray()) ApplyTo(c);
        }

        /// <summary>Applies the settings to one editor control.</summary>
        protected virtual void ApplyTo(Control c)
        {
            if (c is TextBoxBase tb) tb.ReadOnly = m_readOnly;
            Appearance.ApplyTo(c);
            if (BorderStyle == BorderStyles.NoBorder && c is TextBoxBase t) t.BorderStyle = System.Windows.Forms.BorderStyle.None;
        }

        /// <summary>Makes a new editor bound to this item (used by bar edit items and grid cells).</summary>
        public virtual Control CreateEditor() { var e = new TextEdit(); Attach(e); return e; }

        internal void RaiseEditValueChanged(object sender) => EditValueChanged?.Invoke(sender, EventArgs.Empty);

        public void BeginInit() => m_init++;
        public void EndInit() { if (m_init > 0) m_init--; Changed(); }
    }

    public class MaskProperties
    {
        public string EditMask { get; set; }
    }

    public class RepositoryItemTextEdit : RepositoryItem
    {
        char m_passwordChar;
        string m_nullValuePrompt;
        public char PasswordChar { get => m_passwordChar; set { m_passwordChar = value; Changed(); } }
        public string NullValuePrompt { get => m_nullValuePrompt; set { m_nullValuePrompt = value; Changed(); } }
        public int MaxLength { get; set; }
        public MaskProperties Mask { get; } = new MaskProperties();
        public override Control CreateEditor() => new TextEdit(this);

        protected override void ApplyTo(Control c)
        {
            base.ApplyTo(c);
            if (c is TextBox tb)
            {
                if (m_passwordChar != '\0') tb.PasswordChar = m_passwordChar;
                if (MaxLength > 0) tb.MaxLength = MaxLength;
            }
        }
    }

    public class RepositoryItemButtonEdit : RepositoryItemTextEdit
    {
        TextEditStyles m_style;
        public RepositoryItemButtonEdit()
        {
            Buttons.Add(new EditorButton(DefaultButtonKind));
            Buttons.Changed += (s, e) => Changed();
        }
        protected virtual ButtonPredefines DefaultButtonKind => ButtonPredefines.Ellipsis;
        public EditorButtonCollection Buttons { get; } = new EditorButtonCollection();
        public TextEditStyles TextEditStyle { get => m_style; set { m_style = value; Changed(); } }

        public event ButtonPressedEventHandler ButtonClick;
        internal void RaiseButtonClick(object sender, EditorButton b) => ButtonClick?.Invoke(sender, new ButtonPressedEventArgs(b));

        public override Control CreateEditor() => new ButtonEdit(this);

        protected override void ApplyTo(Control c)
        {
            base.ApplyTo(c);
            if (c is TextBox tb && m_style != TextEditStyles.Standard) tb.ReadOnly = true;
            if (c is IButtonHost host) host.ShowButtons(Buttons, b => RaiseButtonClick(c, b));
        }
    }

    /// <summary>Editors that show the editor buttons of their repository item.</summary>
    internal interface IButtonHost
    {
        void ShowButtons(IEnumerable<EditorButton> buttons, Action<EditorButton> click);
    }

    public class RepositoryItemComboBox : RepositoryItemButtonEdit
    {
        bool m_autoComplete = true;
        public RepositoryItemComboBox() { Items.Changed += (s, e) => Changed(); }
        protected override ButtonPredefines DefaultButtonKind => ButtonPredefines.Combo;
        public ComboBoxItemCollection Items { get; } = new ComboBoxItemCollection();
        public bool AutoComplete { get => m_autoComplete; set { m_autoComplete = value; Changed(); } }
        public DefaultBoolean AllowNullInput { get; set; }
        public int DropDownRows { get; set; } = 7;

        public event CancelEventHandler QueryPopUp;
        /// <summary>Raised for each list item drawn; a handler that sets the appearance colours the item.</summary>
        public event ListBoxDrawItemEventHandler DrawItem { add { m_drawItem += value; Changed(); } remove { m_drawItem -= value; Changed(); } }
        ListBoxDrawItemEventHandler m_drawItem;
        internal void RaiseDrawItem(object sender, ListBoxDrawItemEventArgs e) => m_drawItem?.Invoke(sender, e);
        internal void RaiseQueryPopUp(object sender, CancelEventArgs e) => QueryPopUp?.Invoke(sender, e);

        public override Control CreateEditor() => new ComboBoxEdit(this);

        protected override void ApplyTo(Control c)
        {
            base.ApplyTo(c);
            if (c is ComboBox cb)
            {
                var style = TextEditStyle == TextEditStyles.Standard ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList;
                if (cb.DropDownStyle != style) cb.DropDownStyle = style;
                cb.DrawMode = m_drawItem != null ? DrawMode.OwnerDrawFixed : DrawMode.Normal;
                object keep = cb.SelectedItem; string text = cb.Text;
                cb.BeginUpdate();
                cb.Items.Clear();
                foreach (var i in Items) cb.Items.Add(i);
                cb.EndUpdate();
                if (keep != null && cb.Items.Contains(keep)) cb.SelectedItem = keep;
                else if (style == ComboBoxStyle.DropDown) cb.Text = text;
            }
        }
    }

    public class RepositoryItemDateEdit : RepositoryItemButtonEdit
    {
        protected override ButtonPredefines DefaultButtonKind => ButtonPredefines.Combo;
        public override Control CreateEditor() => new DateEdit(this);
    }

    public class RepositoryItemSpinEdit : RepositoryItemButtonEdit
    {
        bool m_float = true; decimal m_min, m_max, m_inc = 1;
        public bool IsFloatValue { get => m_float; set { m_float = value; Changed(); } }
        public decimal MinValue { get => m_min; set { m_min = value; Changed(); } }
        public decimal MaxValue { get => m_max; set { m_max = value; Changed(); } }
        public decimal Increment { get => m_inc; set { m_inc = value; Changed(); } }
        public override Control CreateEditor() => new SpinEdit(this);

        protected override void ApplyTo(Control c)
        {
            base.ApplyTo(c);
            if (c is NumericUpDown n)
            {
                // Min and max both 0 mean: no limit.
                n.Minimum = m_min == 0 && m_max == 0 ? decimal.MinValue : m_min;
                n.Maximum = m_min == 0 && m_max == 0 ? decimal.MaxValue : m_max;
                n.DecimalPlaces = m_float ? 2 : 0;
                n.Increment = m_inc;
            }
        }
    }

    public class RepositoryItemCheckEdit : RepositoryItem
    {
        string m_caption;
        CheckStyles m_style;
        int m_radioGroup = -1;
        public string Caption { get => m_caption; set { m_caption = value; Changed(); } }
        public CheckStyles CheckStyle { get => m_style; set { m_style = value; Changed(); } }
        /// <summary>Check editors with the same index and parent behave as radio buttons.</summary>
        public int RadioGroupIndex { get => m_radioGroup; set { m_radioGroup = value; Changed(); } }
        public override Control CreateEditor() => new CheckEdit(this);

        protected override void ApplyTo(Control c)
        {
            base.ApplyTo(c);
            if (c is CheckBox cb)
            {
                if (m_caption != null) cb.Text = m_caption;
                cb.AutoCheck = !ReadOnly && m_radioGroup < 0;
            }
        }
    }

    public class RepositoryItemMemoEdit : RepositoryItemTextEdit
    {
        ScrollBars m_scroll = ScrollBars.Vertical;
        bool m_wrap = true;
        public ScrollBars ScrollBars { get => m_scroll; set { m_scroll = value; Changed(); } }
        public bool WordWrap { get => m_wrap; set { m_wrap = value; Changed(); } }
        public override Control CreateEditor() => new MemoEdit(this);

        protected override void ApplyTo(Control c)
        {
            base.ApplyTo(c);
            if (c is TextBox tb) { tb.ScrollBars = m_scroll; tb.WordWrap = m_wrap; }
        }
    }

    public class RepositoryItemProgressBar : RepositoryItem
    {
        public int Minimum { get; set; }
        public int Maximum { get; set; } = 100;
        public override Control CreateEditor() => new ProgressBar { Minimum = Minimum, Maximum = Maximum };
    }

    public class RepositoryItemMarqueeProgressBar : RepositoryItem
    {
        bool m_stopped;
        /// <summary>A stopped marquee bar stands still and empty.</summary>
        public bool Stopped { get => m_stopped; set { m_stopped = value; Changed(); } }
        public override Control CreateEditor() => new MarqueeProgressBarControl(this);

        protected override void ApplyTo(Control c)
        {
            base.ApplyTo(c);
            if (c is ProgressBar p)
            {
                p.Style = m_stopped ? ProgressBarStyle.Continuous : ProgressBarStyle.Marquee;
                p.MarqueeAnimationSpeed = m_stopped ? 0 : 30;
                if (m_stopped) p.Value = p.Minimum;
            }
        }
    }

    public class RepositoryItemRadioGroup : RepositoryItem
    {
        public RepositoryItemRadioGroup() { Items.Changed += (s, e) => Changed(); }
        public RadioGroupItemCollection Items { get; } = new RadioGroupItemCollection();
        public override Control CreateEditor() => new RadioGroup(this);

        protected override void ApplyTo(Control c)
        {
            base.ApplyTo(c);
            if (c is RadioGroup rg) rg.BuildButtons(Items);
        }
    }

    public class RepositoryItemTokenEdit : RepositoryItem
    {
        public RepositoryItemTokenEdit() { Tokens.Changed += (s, e) => Changed(); }
        public TokenEditTokenCollection Tokens { get; } = new TokenEditTokenCollection();
        public TokenEditMode EditMode { get; set; }
        public char[] Separators { get; } = { ',', ';' };
        public override Control CreateEditor() => new TokenEdit(this);

        protected override void ApplyTo(Control c)
        {
            base.ApplyTo(c);
            if (c is TokenEdit te) te.ShowTokens();
        }
    }
}
