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
        public object Value { get; protected set; }
        public override string ToString() => Value?.ToString() ?? "";
    }
}

namespace DevExpress.XtraEditors
{
    /// <summary>Arguments of the owner-drawn items of a list or combo box: the handler may change the appearance.</summary>
    public class ListBoxDrawItemEventArgs : EventArgs
    {
        /// <summary>
        /// Only the item and its appearance are carried; the DevExpress arguments also give the
        /// item's index, bounds and drawing surface, so a handler here can change colours but
        /// cannot draw.
        /// </summary>
        public ListBoxDrawItemEventArgs(object item, AppearanceObject appearance) { Item = item; Appearance = appearance; }
        public object Item { get; }
        public AppearanceObject Appearance { get; }
    }
    public delegate void ListBoxDrawItemEventHandler(object sender, ListBoxDrawItemEventArgs e);

    public class BaseCheckedListBoxControl : CheckedListBox, System.ComponentModel.ISupportInitialize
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

        public void BeginInit() { }
        public void EndInit() { }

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
            public int Add(object value, bool isChecked)
            {
                var item = new CheckedListBoxItem(value, isChecked);
                return Inner.Add(item, item.CheckState);
            }
            public void Clear() => Inner.Clear();
            public IEnumerator GetEnumerator() => Inner.GetEnumerator();
        }

        public class CheckedItemCollection : IEnumerable
        {
            readonly BaseCheckedListBoxControl m_owner;
            internal CheckedItemCollection(BaseCheckedListBoxControl owner) { m_owner = owner; }
            IEnumerable<object> Values => ((CheckedListBox)m_owner).CheckedItems.Cast<CheckedListBoxItem>().Select(i => i.Value);
            public IEnumerator GetEnumerator() => Values.GetEnumerator();
        }
    }

    public class CheckedListBoxControl : BaseCheckedListBoxControl
    {
        public CheckedListBoxControl() { CheckOnClick = true; }
    }

    /// <summary>
    /// Only the WinForms ListBox members are here; none of the DevExpress ListBoxControl's own
    /// properties or events exist.
    /// </summary>
    public class ListBoxControl : ListBox { }
}
