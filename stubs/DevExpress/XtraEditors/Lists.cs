// Stand-in for the DevExpress.XtraEditors list controls: CheckedListBoxControl (on CheckedListBox)
// and ListBoxControl (on ListBox), with their item types and the owner-draw event arguments.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Controls
{
    public class ListBoxItem
    {
        public ListBoxItem() { }
        public ListBoxItem(object value) { Value = value; }
        public object Value { get; set; }
        public object Tag { get; set; }
        public override string ToString() => Value?.ToString() ?? "";
    }
}

namespace DevExpress.XtraEditors
{
    /// <summary>Arguments of the owner-drawn items of a list or combo box: the handler may change the appearance.</summary>
    public class ListBoxDrawItemEventArgs : EventArgs
    {
        public ListBoxDrawItemEventArgs(Graphics g, Rectangle bounds, int index, object item, AppearanceObject appearance)
        {
            Graphics = g; Bounds = bounds; Index = index; Item = item; Appearance = appearance;
        }
        public Graphics Graphics { get; }
        public Rectangle Bounds { get; }
        public int Index { get; }
        public object Item { get; }
        public AppearanceObject Appearance { get; }
        public bool Handled { get; set; }
    }
    public delegate void ListBoxDrawItemEventHandler(object sender, ListBoxDrawItemEventArgs e);

    public class BaseCheckedListBoxControl : CheckedListBox
    {
        public BaseCheckedListBoxControl()
        {
            Items = new CheckedListBoxItemCollection(this);
            CheckedItems = new CheckedItemCollection(this);
        }

        /// <summary>The items; each is a CheckedListBoxItem holding the value added.</summary>
        public new CheckedListBoxItemCollection Items { get; }

        /// <summary>The values of the checked items.</summary>
        public new CheckedItemCollection CheckedItems { get; }

        public int ItemCount => base.Items.Count;

        public object GetItemValue(int index) => ((CheckedListBoxItem)base.Items[index]).Value;

        protected override void OnItemCheck(ItemCheckEventArgs ice)
        {
            ((CheckedListBoxItem)base.Items[ice.Index]).CheckState = ice.NewValue;
            base.OnItemCheck(ice);
        }

        public class CheckedListBoxItemCollection : IEnumerable
        {
            readonly BaseCheckedListBoxControl m_owner;
            internal CheckedListBoxItemCollection(BaseCheckedListBoxControl owner) { m_owner = owner; }
            CheckedListBox.ObjectCollection Inner => ((CheckedListBox)m_owner).Items;

            public int Count => Inner.Count;
            public CheckedListBoxItem this[int index] => (CheckedListBoxItem)Inner[index];
            public int Add(CheckedListBoxItem item) => Inner.Add(item, item.CheckState);
            public int Add(object value) => Add(value as CheckedListBoxItem ?? new CheckedListBoxItem(value));
            public int Add(object value, bool isChecked) => Add(new CheckedListBoxItem(value, isChecked));
            public int Add(object value, string description) => Add(new CheckedListBoxItem(value, description));
            public int Add(object value, CheckState state, bool enabled) => Add(new CheckedListBoxItem(value, null, state) { Enabled = enabled });
            public void AddRange(object[] values) { foreach (var v in values) Add(v); }
            public void Clear() => Inner.Clear();
            public void RemoveAt(int index) => Inner.RemoveAt(index);
            public void Remove(object value) { int i = IndexOf(value); if (i >= 0) Inner.RemoveAt(i); }
            public int IndexOf(object value)
            {
                for (int i = 0; i < Inner.Count; i++)
                    if (Inner[i] == value || Equals(((CheckedListBoxItem)Inner[i]).Value, value)) return i;
                return -1;
            }
            public bool Contains(object value) => IndexOf(value) >= 0;
            public IEnumerator GetEnumerator() => Inner.GetEnumerator();
        }

        public class CheckedItemCollection : IEnumerable
        {
            readonly BaseCheckedListBoxControl m_owner;
            internal CheckedItemCollection(BaseCheckedListBoxControl owner) { m_owner = owner; }
            IEnumerable<object> Values => ((CheckedListBox)m_owner).CheckedItems.Cast<CheckedListBoxItem>().Select(i => i.Value);
            public int Count => ((CheckedListBox)m_owner).CheckedItems.Count;
            public object this[int index] => Values.ElementAt(index);
            public IEnumerator GetEnumerator() => Values.GetEnumerator();
        }
    }

    public class CheckedListBoxControl : BaseCheckedListBoxControl
    {
        public CheckedListBoxControl() { CheckOnClick = true; }
    }

    public class ListBoxControl : ListBox
    {
        public ListBoxControl() { IntegralHeight = false; }

        public int ItemCount => Items.Count;
        public object GetItemValue(int index) => Items[index];
    }
}
