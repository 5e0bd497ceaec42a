using System.Linq;
using System.Windows.Forms;

namespace ECMCommander.UI
{
    /// <summary>
    /// Selection of a ListView through the items themselves: also works while the list is not
    /// visible (e.g. when a script selects rows of the hidden postbox).
    /// </summary>
    internal static class ListViewSelection
    {
        public static ListViewItem[] Selection(this ListView list)
        {
            return list.Items.Cast<ListViewItem>().Where(i => i.Selected).ToArray();
        }

        public static void ClearSelection(this ListView list)
        {
            foreach (ListViewItem item in list.Items)
                item.Selected = false;
        }
    }
}
