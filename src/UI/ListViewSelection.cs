using System.Linq;
using System.Windows.Forms;

namespace ECMCommander.UI
{
    /// <summary>
    /// Auswahl einer ListView ueber die Eintraege selbst: gilt auch, solange die Liste nicht
    /// sichtbar ist (z.B. wenn ein Skript Zeilen der verborgenen Postbox waehlt).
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
