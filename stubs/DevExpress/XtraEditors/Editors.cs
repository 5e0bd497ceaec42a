// Stand-in for the DevExpress.XtraEditors value editors (TextEdit, ButtonEdit, MemoEdit,
// ComboBoxEdit, CheckEdit, SpinEdit, DateEdit, RadioGroup, TokenEdit, SearchControl,
// MarqueeProgressBarControl), each on the nearest WinForms control, holding EditValue.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    /// <summary>The editors that hold a value, as bar edit items and grid cells use them.</summary>
    internal interface IEditValue
    {
        object EditValue { get; set; }
        event EventHandler EditValueChanged;
    }

    /// <summary>Shows editor buttons as small buttons at the right edge inside an editor.</summary>
    internal static class EditorButtons
    {
        public static void Show(Control host, IEnumerable<EditorButton> buttons, Action<EditorButton> click, int rightGap)
        {
            foreach (var old in host.Controls.OfType<Button>().Where(b => b.Tag is EditorButton).ToList())
            {
                host.Controls.Remove(old);
                old.Dispose();
            }
            int x = host.Width - rightGap;
            foreach (var eb in buttons.Where(b => b.Visible && b.Kind != ButtonPredefines.Combo && b.Kind != ButtonPredefines.DropDown).Reverse())
            {
                var b = new Button { Text = eb.DisplayText, Tag = eb, Enabled = eb.Enabled, Width = 22, FlatStyle = FlatStyle.Flat, Cursor = Cursors.Default, TabStop = false };
                b.FlatAppearance.BorderSize = 0;
                b.Height = Math.Max(12, host.Height - 2);
                x -= b.Width;
                b.Location = new Point(x, 1);
                b.Anchor = AnchorStyles.Top | AnchorStyles.Right;
                b.Click += (s, e) => click(eb);
                host.Controls.Add(b);
            }
        }
    }

    public class TextEdit : TextBox, IButtonHost, IEditValue
    {
        readonly RepositoryItemTextEdit m_props;
        object m_value;
        bool m_setting;

        public TextEdit() : this(null) { }
        internal TextEdit(RepositoryItemTextEdit props)
        {
            m_props = props ?? CreateProperties();
            m_props.Attach(this);
        }

        protected virtual RepositoryItemTextEdit CreateProperties() => new RepositoryItemTextEdit();

        public RepositoryItemTextEdit Properties => m_props;

        /// <summary>The value: what was set, as long as the text still shows it; else the text.</summary>
        [Browsable(false)]
        public virtual object EditValue
        {
            get => m_value != null && Text == m_props.DisplayFormat.Format(m_value) ? m_value : (object)Text;
            set
            {
                m_setting = true;
                m_value = value;
                Text = value == null || value == DBNull.Value ? "" : m_props.DisplayFormat.Format(value);
                m_setting = false;
                OnEditValueChanged(EventArgs.Empty);
            }
        }

        public object StyleController { get; set; }

        public event EventHandler EditValueChanged;

        protected virtual void OnEditValueChanged(EventArgs e)
        {
            EditValueChanged?.Invoke(this, e);
            m_props.RaiseEditValueChanged(this);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            if (!m_setting)
            {
                m_value = null;
                OnEditValueChanged(e);
            }
        }

        void IButtonHost.ShowButtons(IEnumerable<EditorButton> buttons, Action<EditorButton> click) => EditorButtons.Show(this, buttons, click, 2);
    }

    public class ButtonEdit : TextEdit
    {
        public ButtonEdit() : this(null) { }
        internal ButtonEdit(RepositoryItemButtonEdit props) : base(props) { }
        protected override RepositoryItemTextEdit CreateProperties() => new RepositoryItemButtonEdit();
        public new RepositoryItemButtonEdit Properties => (RepositoryItemButtonEdit)base.Properties;

        /// <summary>Raised, like the Properties' ButtonClick, when one of the editor buttons is clicked.</summary>
        public event ButtonPressedEventHandler ButtonClick
        {
            add => Properties.ButtonClick += value;
            remove => Properties.ButtonClick -= value;
        }
    }

    public class MemoEdit : TextEdit
    {
        public MemoEdit() : this(null) { }
        internal MemoEdit(RepositoryItemMemoEdit props) : base(props)
        {
            Multiline = true;
            AcceptsReturn = true;
        }
        protected override RepositoryItemTextEdit CreateProperties() => new RepositoryItemMemoEdit();
        public new RepositoryItemMemoEdit Properties => (RepositoryItemMemoEdit)base.Properties;
    }

    public class SearchControl : TextEdit
    {
    }

    public class ComboBoxEdit : ComboBox, IButtonHost, IEditValue
    {
        readonly RepositoryItemComboBox m_props;
        object m_value;
        object m_lastRaised;
        bool m_setting;

        public ComboBoxEdit() : this(null) { }
        internal ComboBoxEdit(RepositoryItemComboBox props)
        {
            m_props = props ?? new RepositoryItemComboBox();
            m_props.Attach(this);
        }

        public RepositoryItemComboBox Properties => m_props;
        public object StyleController { get; set; }

        /// <summary>The selected item; when none is selected, the typed text or the value set that is not in the list.</summary>
        [Browsable(false)]
        public object EditValue
        {
            get
            {
                if (SelectedIndex >= 0) return SelectedItem;
                if (DropDownStyle == ComboBoxStyle.DropDownList) return m_value;
                return m_value != null && Text == Convert.ToString(m_value) ? m_value : (string.IsNullOrEmpty(Text) ? m_value : Text);
            }
            set
            {
                m_setting = true;
                m_value = value;
                int idx = value == null ? -1 : Items.IndexOf(value);
                if (idx < 0 && value != null)
                    for (int i = 0; i < Items.Count && idx < 0; i++)
                        if (Equals(Convert.ToString(Items[i]), Convert.ToString(value))) idx = i;
                SelectedIndex = idx;
                if (idx < 0 && DropDownStyle != ComboBoxStyle.DropDownList) Text = value == null ? "" : Convert.ToString(value);
                m_setting = false;
                RaiseIfChanged();
            }
        }

        public event EventHandler EditValueChanged;
        public event ClosedEventHandler Closed;

        void RaiseIfChanged()
        {
            object v = EditValue;
            if (Equals(v, m_lastRaised)) return;
            m_lastRaised = v;
            EditValueChanged?.Invoke(this, EventArgs.Empty);
            m_props.RaiseEditValueChanged(this);
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            if (!m_setting) { if (SelectedIndex >= 0) m_value = null; RaiseIfChanged(); }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            if (!m_setting && DropDownStyle != ComboBoxStyle.DropDownList) RaiseIfChanged();
        }

        protected override void OnDropDown(EventArgs e)
        {
            var ce = new CancelEventArgs();
            m_props.RaiseQueryPopUp(this, ce);
            base.OnDropDown(e);
            if (ce.Cancel) BeginInvoke((Action)(() => DroppedDown = false));
        }

        protected override void OnDropDownClosed(EventArgs e)
        {
            base.OnDropDownClosed(e);
            Closed?.Invoke(this, new ClosedEventArgs(PopupCloseMode.Normal));
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index < 0) return;
            var app = new DevExpress.Utils.AppearanceObject { ForeColor = e.ForeColor, Font = e.Font };
            var args = new ListBoxDrawItemEventArgs(e.Graphics, e.Bounds, e.Index, Items[e.Index], app);
            m_props.RaiseDrawItem(this, args);
            if (!args.Handled)
                TextRenderer.DrawText(e.Graphics, GetItemText(Items[e.Index]), app.Font ?? e.Font, e.Bounds,
                    (e.State & DrawItemState.Selected) != 0 ? e.ForeColor : app.ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
            e.DrawFocusRectangle();
        }

        /// <summary>Extra editor buttons sit left of the drop-down arrow.</summary>
        void IButtonHost.ShowButtons(IEnumerable<EditorButton> buttons, Action<EditorButton> click) => EditorButtons.Show(this, buttons, click, 20);
    }

    public class CheckEdit : CheckBox, IEditValue
    {
        readonly RepositoryItemCheckEdit m_props;

        public CheckEdit() : this(null) { }
        internal CheckEdit(RepositoryItemCheckEdit props)
        {
            m_props = props ?? new RepositoryItemCheckEdit();
            m_props.Attach(this);
        }

        public RepositoryItemCheckEdit Properties => m_props;
        public object StyleController { get; set; }

        [Browsable(false)]
        public object EditValue { get => Checked; set => Checked = value is bool b ? b : value != null && value != DBNull.Value && Convert.ToBoolean(value); }

        public event EventHandler EditValueChanged;

        protected override void OnCheckedChanged(EventArgs e)
        {
            base.OnCheckedChanged(e);
            // A checked radio-style editor unchecks the others of its group in the same parent.
            if (Checked && m_props.RadioGroupIndex >= 0 && Parent != null)
                foreach (var other in Parent.Controls.OfType<CheckEdit>())
                    if (other != this && other.m_props.RadioGroupIndex == m_props.RadioGroupIndex) other.Checked = false;
            EditValueChanged?.Invoke(this, e);
            m_props.RaiseEditValueChanged(this);
        }

        protected override void OnClick(EventArgs e)
        {
            if (m_props.RadioGroupIndex >= 0 && !m_props.ReadOnly) Checked = true;
            base.OnClick(e);
        }
    }

    public class SpinEdit : NumericUpDown, IEditValue
    {
        readonly RepositoryItemSpinEdit m_props;

        public SpinEdit() : this(null) { }
        internal SpinEdit(RepositoryItemSpinEdit props)
        {
            m_props = props ?? new RepositoryItemSpinEdit();
            m_props.Attach(this);
        }

        public RepositoryItemSpinEdit Properties => m_props;

        [Browsable(false)]
        public object EditValue { get => Value; set => Value = value == null || value == DBNull.Value ? 0 : Convert.ToDecimal(value); }

        public event EventHandler EditValueChanged;

        protected override void OnValueChanged(EventArgs e)
        {
            base.OnValueChanged(e);
            EditValueChanged?.Invoke(this, e);
            m_props.RaiseEditValueChanged(this);
        }
    }

    public class DateEdit : DateTimePicker, IEditValue
    {
        readonly RepositoryItemDateEdit m_props;
        bool m_empty;

        public DateEdit() : this(null) { }
        internal DateEdit(RepositoryItemDateEdit props)
        {
            m_props = props ?? new RepositoryItemDateEdit();
            m_props.Attach(this);
            Format = DateTimePickerFormat.Short;
        }

        public RepositoryItemDateEdit Properties => m_props;

        public DateTime DateTime { get => Value; set => EditValue = value; }

        /// <summary>The date, or null when the editor was cleared.</summary>
        [Browsable(false)]
        public object EditValue
        {
            get => m_empty ? null : (object)Value;
            set
            {
                m_empty = value == null || value == DBNull.Value;
                if (!m_empty) Value = value is DateTime d ? d : Convert.ToDateTime(value);
                EditValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler EditValueChanged;

        protected override void OnValueChanged(EventArgs e)
        {
            m_empty = false;
            base.OnValueChanged(e);
            EditValueChanged?.Invoke(this, e);
            m_props.RaiseEditValueChanged(this);
        }
    }

    /// <summary>A panel of radio buttons, one per item of Properties.Items.</summary>
    public class RadioGroup : Panel, IEditValue
    {
        readonly RepositoryItemRadioGroup m_props;
        int m_index = -1;

        public RadioGroup() : this(null) { }
        internal RadioGroup(RepositoryItemRadioGroup props)
        {
            m_props = props ?? new RepositoryItemRadioGroup();
            m_props.Attach(this);
        }

        public RepositoryItemRadioGroup Properties => m_props;

        public int SelectedIndex
        {
            get => m_index;
            set
            {
                if (value == m_index) return;
                m_index = value;
                var buttons = Controls.OfType<RadioButton>().ToList();
                for (int i = 0; i < buttons.Count; i++) buttons[i].Checked = i == value;
                SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
                EditValueChanged?.Invoke(this, EventArgs.Empty);
                m_props.RaiseEditValueChanged(this);
            }
        }

        [Browsable(false)]
        public object EditValue
        {
            get => m_index >= 0 && m_index < m_props.Items.Count ? m_props.Items[m_index].Value : null;
            set => SelectedIndex = m_props.Items.GetItemIndexByValue(value);
        }

        public event EventHandler SelectedIndexChanged;
        public event EventHandler EditValueChanged;

        internal void BuildButtons(RadioGroupItemCollection items)
        {
            SuspendLayout();
            Controls.Clear();
            for (int i = 0; i < items.Count; i++)
            {
                int idx = i;
                var rb = new RadioButton { Text = items[i].Description, Enabled = items[i].Enabled, Checked = i == m_index, AutoCheck = false };
                rb.Click += (s, e) => SelectedIndex = idx;
                Controls.Add(rb);
            }
            ResumeLayout(false);
            ArrangeButtons();
        }

        protected override void OnResize(EventArgs eventargs)
        {
            base.OnResize(eventargs);
            ArrangeButtons();
        }

        /// <summary>Items fill columns from top to bottom, as many rows as the height takes.</summary>
        void ArrangeButtons()
        {
            var buttons = Controls.OfType<RadioButton>().ToList();
            if (buttons.Count == 0) return;
            const int rowHeight = 20;
            int rows = Math.Max(1, Math.Min(buttons.Count, (ClientSize.Height - 4) / rowHeight));
            int cols = (buttons.Count + rows - 1) / rows;
            int colWidth = Math.Max(20, (ClientSize.Width - 8) / cols);
            for (int i = 0; i < buttons.Count; i++)
                buttons[i].SetBounds(4 + (i / rows) * colWidth, 2 + (i % rows) * rowHeight, colWidth, rowHeight);
        }
    }

    /// <summary>A token of a token editor: a value and the text shown for it.</summary>
    public class TokenEditToken
    {
        public TokenEditToken() { }
        public TokenEditToken(string description, object value) { Description = description; Value = value; }
        public string Description { get; set; }
        public object Value { get; set; }
        public override string ToString() => Description ?? Convert.ToString(Value);
    }

    public class TokenEditTokenCollection : NotifyingCollection<TokenEditToken> { }

    /// <summary>Token editor as a checked list: every token of Properties.Tokens is a line, the checked ones are selected.</summary>
    public class TokenEdit : CheckedListBox, IEditValue
    {
        readonly RepositoryItemTokenEdit m_props;
        bool m_building;

        public TokenEdit() : this(null) { }
        internal TokenEdit(RepositoryItemTokenEdit props)
        {
            CheckOnClick = true;
            m_props = props ?? new RepositoryItemTokenEdit();
            m_props.Attach(this);
        }

        public RepositoryItemTokenEdit Properties => m_props;

        internal void ShowTokens()
        {
            var selected = new HashSet<TokenEditToken>(CheckedItems.Cast<TokenEditToken>());
            m_building = true;
            BeginUpdate();
            Items.Clear();
            foreach (var t in m_props.Tokens) Items.Add(t, selected.Contains(t));
            EndUpdate();
            m_building = false;
        }

        /// <summary>Selects a token, given as the token or as its value.</summary>
        public void SelectItem(object item)
        {
            var token = item as TokenEditToken ?? m_props.Tokens.FirstOrDefault(t => Equals(t.Value, item) || Equals(Convert.ToString(t.Value), Convert.ToString(item)));
            int idx = token == null ? -1 : Items.IndexOf(token);
            if (idx < 0) throw new ArgumentException("No such token: " + item);
            SetItemChecked(idx, true);
        }

        /// <summary>The selected tokens.</summary>
        public List<TokenEditToken> GetTokenList() => CheckedItems.Cast<TokenEditToken>().ToList();

        /// <summary>The values of the selected tokens, comma separated; null clears the selection.</summary>
        [Browsable(false)]
        public object EditValue
        {
            get
            {
                var list = GetTokenList();
                return list.Count == 0 ? null : string.Join(", ", list.Select(t => Convert.ToString(t.Value)));
            }
            set
            {
                m_building = true;
                var wanted = value == null ? new string[0] : Convert.ToString(value).Split(m_props.Separators, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToArray();
                for (int i = 0; i < Items.Count; i++)
                    SetItemChecked(i, wanted.Contains(Convert.ToString(((TokenEditToken)Items[i]).Value)));
                m_building = false;
                EditValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler EditValueChanged;

        protected override void OnItemCheck(ItemCheckEventArgs ice)
        {
            base.OnItemCheck(ice);
            // ItemCheck comes before the check state changes; the value is reported afterwards.
            if (!m_building) BeginInvoke((Action)(() => { EditValueChanged?.Invoke(this, EventArgs.Empty); m_props.RaiseEditValueChanged(this); }));
        }
    }

    /// <summary>A progress bar that runs as a marquee unless Properties.Stopped is set.</summary>
    public class MarqueeProgressBarControl : ProgressBar
    {
        readonly RepositoryItemMarqueeProgressBar m_props;

        public MarqueeProgressBarControl() : this(null) { }
        internal MarqueeProgressBarControl(RepositoryItemMarqueeProgressBar props)
        {
            m_props = props ?? new RepositoryItemMarqueeProgressBar();
            m_props.Attach(this);
        }

        public RepositoryItemMarqueeProgressBar Properties => m_props;
        public object StyleController { get; set; }
        public object EditValue { get => Value; set => Value = Math.Max(Minimum, Math.Min(Maximum, Convert.ToInt32(value ?? 0))); }
    }
}
