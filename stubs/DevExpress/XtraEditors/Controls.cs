// Stand-in for DevExpress.XtraEditors.Controls: editor buttons, list items, border and
// edit styles and the event arguments of the editors.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.XtraEditors.Controls
{
    /// <summary>
    /// Only three of the DevExpress border styles exist here; the library also has Simple, HotFlat,
    /// UltraFlat, Style3D and more.
    /// </summary>
    public enum BorderStyles { Default, NoBorder, Flat }
    /// <summary>
    /// DevExpress defines many more button kinds, such as Close, Delete, Search and the arrow and
    /// spin kinds.
    /// </summary>
    public enum ButtonPredefines { Glyph, Ellipsis, Plus, Combo }
    public enum TextEditStyles { Standard, DisableTextEditor, HideTextEditor }
    public enum CheckStyles { Standard }

    /// <summary>A button of a button editor; shown as a small WinForms button beside the text.</summary>
    public class EditorButton
    {
        public EditorButton() : this(ButtonPredefines.Ellipsis) { }
        public EditorButton(ButtonPredefines kind) { Kind = kind; }
        public ButtonPredefines Kind { get; }

        /// <summary>The text a button of this kind shows.</summary>
        internal string DisplayText => Kind == ButtonPredefines.Plus ? "+" : Kind == ButtonPredefines.Glyph ? "✎" : "...";
    }

    public class EditorButtonCollection : Collection<EditorButton>
    {
        internal event EventHandler Changed;
        public void AddRange(EditorButton[] buttons) { foreach (var b in buttons) Add(b); }
        protected override void InsertItem(int index, EditorButton item) { base.InsertItem(index, item); Changed?.Invoke(this, EventArgs.Empty); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); Changed?.Invoke(this, EventArgs.Empty); }
        protected override void ClearItems() { base.ClearItems(); Changed?.Invoke(this, EventArgs.Empty); }
    }

    public class ButtonPressedEventArgs : EventArgs
    {
        public ButtonPressedEventArgs(EditorButton button) { Button = button; }
        public EditorButton Button { get; }
    }
    public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);

    public class ClosedEventArgs : EventArgs
    {
        /// <summary>
        /// The close mode is dropped, so handlers cannot read the CloseMode property that the
        /// DevExpress arguments carry.
        /// </summary>
        public ClosedEventArgs(PopupCloseMode closeMode) { }
    }
    public delegate void ClosedEventHandler(object sender, ClosedEventArgs e);

    /// <summary>Item of a radio group: a value and the text shown for it.</summary>
    public class RadioGroupItem
    {
        bool m_enabled = true;
        public RadioGroupItem(object value, string description) { Value = value; Description = description; }
        internal object Value { get; }
        internal string Description { get; }
        internal RadioGroupItemCollection Owner { get; set; }

        /// <summary>A disabled item shows greyed and cannot be chosen.</summary>
        public bool Enabled { get => m_enabled; set { m_enabled = value; Owner?.ItemChanged(); } }
    }

    /// <summary>A list of items that tells its owner when it changes.</summary>
    public class NotifyingCollection<T> : Collection<T>
    {
        int m_update;
        internal event EventHandler Changed;
        public void AddRange(IEnumerable<T> items) { BeginUpdate(); foreach (var i in items) Add(i); EndUpdate(); }
        public void BeginUpdate() => m_update++;
        public void EndUpdate() { if (--m_update <= 0) { m_update = 0; OnChanged(); } }
        protected void OnChanged() { if (m_update == 0) Changed?.Invoke(this, EventArgs.Empty); }
        protected override void InsertItem(int index, T item) { base.InsertItem(index, item); OnChanged(); }
        protected override void SetItem(int index, T item) { base.SetItem(index, item); OnChanged(); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); OnChanged(); }
        protected override void ClearItems() { base.ClearItems(); OnChanged(); }
    }

    public class RadioGroupItemCollection : NotifyingCollection<RadioGroupItem>
    {
        protected override void InsertItem(int index, RadioGroupItem item) { item.Owner = this; base.InsertItem(index, item); }
        internal void ItemChanged() => OnChanged();
        internal int GetItemIndexByValue(object value)
        {
            for (int i = 0; i < Count; i++) if (Equals(this[i].Value, value)) return i;
            return -1;
        }
    }

    public class ComboBoxItemCollection : NotifyingCollection<object>
    {
        public void AddRange(object[] items) => base.AddRange(items);
        public void AddRange(System.Collections.ICollection items) { BeginUpdate(); foreach (var i in items) Add(i); EndUpdate(); }
    }

    /// <summary>Item of a checked list: a value, its text and its check state.</summary>
    public class CheckedListBoxItem : ListBoxItem
    {
        internal CheckedListBoxItem(object value, bool isChecked) { Value = value; CheckState = isChecked ? CheckState.Checked : CheckState.Unchecked; }
        internal CheckState CheckState { get; set; }
    }
}

namespace DevExpress.XtraEditors
{
    /// <summary>
    /// Only Normal is defined here; DevExpress also has close modes such as Cancel and Immediate.
    /// </summary>
    public enum PopupCloseMode { Normal }
    public enum LabelAutoSizeMode { Default, None, Horizontal, Vertical }
    public enum TokenEditMode { Default, Manual }
}
