/*
 * Builds a dialog at run time from AddControl calls. Each call stores an Entry with its editor and
 * rebuilds the whole two-column table, sorted by Raster and caption. When the form closes with OK,
 * valueOf reads one value per entry in the order the entries were added, not in display order.
 * Until then, Values is an empty array, and a cancelled close leaves it unchanged.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using ECMCommander.Interfaces;

namespace ECMCommander.UI
{
    /// <summary>
    /// The dialog built by scripts (CreateAutoDlg / AddAutoDlgControl / ShowAutoDlg):
    /// controls laid out by grid (100 top, 0 bottom, same grid alphabetically), after OK one
    /// value per control in the order they were added.
    /// </summary>
    public class AutoDialog : XtraForm, IAutoDialog, IDialog
    {
        /// <summary>
        /// One per AddControl call; Keys is filled only for combo and list boxes and maps a list
        /// index to the returned key.
        /// </summary>
        private class Entry
        {
            public ControlType Type;
            public int Raster;
            public string Caption;
            public object Default;
            public Control Editor;
            public List<string> Keys;
        }

        private readonly List<Entry> m_entries = new List<Entry>();
        private readonly TableLayoutPanel m_table;
        private object[] m_values = new object[0];

        public AutoDialog()
        {
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            AutoSize = true;
            // The form follows the table's size as controls are added.
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            m_table = new TableLayoutPanel { Dock = DockStyle.Top, ColumnCount = 2, AutoSize = true, Padding = new Padding(10), MinimumSize = new Size(380, 0) };
            m_table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            // Column 0 fits the captions, and column 1 takes the remaining width for the editors.
            m_table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(6) };
            SimpleButton cancel = new SimpleButton { Text = "Abbrechen", DialogResult = DialogResult.Cancel, Width = 100 };
            SimpleButton ok = new SimpleButton { Text = "OK", DialogResult = DialogResult.OK, Width = 100 };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            Controls.Add(buttons);
            // Top-docked controls added later dock first, so the table sits above the button row.
            Controls.Add(m_table);
            AcceptButton = ok;
            CancelButton = cancel;
            // Values are read while closing, when the editors still exist, and only for OK.
            FormClosing += (s, e) => { if (DialogResult == DialogResult.OK) m_values = m_entries.Select(valueOf).ToArray(); };
        }

        /// <summary>Adds a control (see AddAutoDlgControl of the script interface).</summary>
        public void AddControl(ControlType controlType, int rasterInc, string caption, object defValue)
        {
            // A null caption becomes empty so that sorting and labels never see null.
            Entry entry = new Entry { Type = controlType, Raster = rasterInc, Caption = caption ?? string.Empty, Default = defValue };
            entry.Editor = createEditor(entry);
            m_entries.Add(entry);
            // The table is cleared and rebuilt on every call, so the sort order covers all entries
            // added so far.
            layoutControls();
        }

        /// <summary>One value per control after OK: text, selection (key before ":"), 1/0 for check boxes.</summary>
        public object[] Values
        {
            get { return m_values; }
        }

        private Control createEditor(Entry entry)
        {
            string def = Convert.ToString(entry.Default) ?? string.Empty;
            switch (entry.Type)
            {
                case ControlType.EditLineType:
                    return new TextEdit { Text = def, Width = 260, Anchor = AnchorStyles.Left | AnchorStyles.Right };
                case ControlType.MultiTextType:
                    return new MemoEdit { Text = def, Width = 260, Height = 80, Anchor = AnchorStyles.Left | AnchorStyles.Right };
                case ControlType.ComboBoxType:
                case ControlType.ListBoxType:
                    {
                        // "Value1¶1¶Value2": a number after an entry preselects it.
                        List<string> items = new List<string>();
                        int selected = 0;
                        int priority;
                        // Empty tokens are dropped. Example: "A:Apple¶B:Banana¶1" gives the items
                        // "A:Apple" and "B:Banana", and "1" sets selected to 1, so Banana is
                        // preselected.
                        foreach (string token in def.Split(new[] { '¶' }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            if (int.TryParse(token.Trim(), out priority) && items.Count > 0 && !token.Contains(":"))
                                selected = items.Count - 1;
                            else
                                items.Add(token);
                        }
                        // The key is the text before the first colon and the display text is what
                        // follows it; an item without a colon uses the whole token for both.
                        entry.Keys = items.Select(i => i.Contains(":") ? i.Substring(0, i.IndexOf(':')) : i).ToList();
                        string[] texts = items.Select(i => i.Contains(":") ? i.Substring(i.IndexOf(':') + 1) : i).ToArray();
                        ListControl list;
                        if (entry.Type == ControlType.ComboBoxType)
                        {
                            ComboBox combo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 260 };
                            combo.Items.AddRange(texts);
                            list = combo;
                        }
                        else
                        {
                            ListBox box = new ListBox { Width = 260, Height = 90 };
                            box.Items.AddRange(texts);
                            list = box;
                        }
                        // The index is clamped to the list. With no items nothing is selected, and
                        // valueOf then returns an empty string.
                        if (texts.Length > 0)
                            list.SelectedIndex = Math.Min(selected, texts.Length - 1);
                        return list;
                    }
                case ControlType.ButtonType:
                    // Only a boolean true default checks the box; other values such as 1 leave it
                    // unchecked.
                    return new CheckEdit { Text = entry.Caption, Checked = entry.Default is bool && (bool)entry.Default, AutoSize = true };
                case ControlType.GroupBoxType:
                    return new Label { Text = entry.Caption, Font = new Font(Font, FontStyle.Bold), AutoSize = true, Margin = new Padding(0, 10, 0, 2) };
                default:
                    // Any other type becomes a plain label that wraps at 420 pixels.
                    return new Label { Text = entry.Caption, AutoSize = true, MaximumSize = new Size(420, 0) };
            }
        }

        private void layoutControls()
        {
            m_table.SuspendLayout();
            m_table.Controls.Clear();
            m_table.RowStyles.Clear();
            int row = 0;
            // Higher Raster comes first, so 100, 50 and 0 show top to bottom; equal values sort by
            // caption, ignoring case under the current culture.
            foreach (Entry e in m_entries.OrderByDescending(x => x.Raster).ThenBy(x => x.Caption, StringComparer.CurrentCultureIgnoreCase))
            {
                // These types get a caption label in column 0 and the editor in column 1; all
                // others span both columns.
                bool labelled = e.Type == ControlType.EditLineType || e.Type == ControlType.MultiTextType || e.Type == ControlType.ComboBoxType || e.Type == ControlType.ListBoxType;
                if (labelled)
                {
                    m_table.Controls.Add(new Label { Text = e.Caption, AutoSize = true, Anchor = AnchorStyles.Left, Margin = new Padding(0, 6, 8, 0) }, 0, row);
                    m_table.Controls.Add(e.Editor, 1, row);
                }
                else
                {
                    m_table.Controls.Add(e.Editor, 0, row);
                    m_table.SetColumnSpan(e.Editor, 2);
                }
                row++;
            }
            m_table.RowCount = row;
            m_table.ResumeLayout();
        }

        private static object valueOf(Entry e)
        {
            switch (e.Type)
            {
                case ControlType.EditLineType:
                case ControlType.MultiTextType:
                    return e.Editor.Text;
                case ControlType.ComboBoxType:
                case ControlType.ListBoxType:
                    int index = ((ListControl)e.Editor).SelectedIndex;
                    // An index of -1 or out of range returns an empty string instead of failing.
                    return index >= 0 && index < e.Keys.Count ? e.Keys[index] : string.Empty;
                case ControlType.ButtonType:
                    return ((CheckEdit)e.Editor).Checked ? 1 : 0;
                case ControlType.GroupBoxType:
                    // A group box has no input, so it returns its boolean default as 1 or 0.
                    return e.Default is bool && (bool)e.Default ? 1 : 0;
                default:
                    // Plain labels return their caption.
                    return e.Caption;
            }
        }
    }
}
