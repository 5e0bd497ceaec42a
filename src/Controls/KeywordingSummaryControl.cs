/*
 * Shows an entry's keywording as a two-column list of field and value, rebuilt each time RepNode
 * is set. fill clears the list and stops on null; otherwise it adds fixed rows for short name,
 * mask, dates, ID and lock, then one row per filled index line, and the memo last. Index-line
 * captions come from the mask that the app engine's wrapper holds in its mask cache, with
 * fallbacks when no mask is found.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using DevExpress.XtraEditors;
using ECMCommander.Interfaces;

namespace ECMCommander.Controls
{
    /// <summary>
    /// Short overview of an entry's keywording: short name, mask, dates, lock and the
    /// filled index lines with their captions from the mask.
    /// </summary>
    public class KeywordingSummaryControl : XtraUserControl
    {
        private readonly ListView m_list;
        private ELORepositoryNode m_repNode;

        public KeywordingSummaryControl()
        {
            m_list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HeaderStyle = ColumnHeaderStyle.None, BorderStyle = BorderStyle.None };
            m_list.Columns.Add("Feld", 110);
            m_list.Columns.Add("Wert", 200);
            // Keeps the value column filling the rest of the width after the fixed field column
            // and a 4-pixel margin, but never below 60; a client width of 400 gives 400 - 110 - 4
            // = 286.
            m_list.Resize += (s, e) => m_list.Columns[1].Width = Math.Max(60, m_list.ClientSize.Width - m_list.Columns[0].Width - 4);
            Controls.Add(m_list);
        }

        /// <summary>The entry shown; null clears the display.</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ELORepositoryNode RepNode
        {
            get { return m_repNode; }
            set
            {
                m_repNode = value;
                // Every assignment rebuilds the list, even when the same node is set again.
                fill();
            }
        }

        private void fill()
        {
            // BeginUpdate and EndUpdate sit in try/finally, so painting resumes even after the
            // early return for a null node.
            m_list.BeginUpdate();
            try
            {
                m_list.Items.Clear();
                ELORepositoryNode n = m_repNode;
                if (n == null)
                    return;
                add("Kurzname", n.ShortName);
                add("Maske", n.MaskName);
                // DateTime.MinValue stands for an unset date, so that row is left out.
                if (n.ExternalDate != DateTime.MinValue)
                    add("Dokumentdatum", n.ExternalDate.ToString("dd.MM.yyyy"));
                if (n.InsertDate != DateTime.MinValue)
                    add("Ablagedatum", n.InsertDate.ToString("dd.MM.yyyy HH:mm"));
                add("ID", n.ID.ToString());
                if (n.IsLocked)
                    add("Gesperrt von", n.LockName);
                ELODocMask mask = null;
                try
                {
                    // A missing wrapper, a negative mask ID or a failing cache lookup all leave
                    // mask null, so captions then come from the key itself.
                    mask = AppEngine.IXWrapperInterface != null && n.MaskID >= 0 ? AppEngine.IXWrapperInterface.MaskCache[n.MaskID.ToString()] : null;
                }
                catch (Exception)
                {
                    mask = null;
                }
                if (n.Keys != null)
                {
                    // Only keys whose Value is non-empty get a row.
                    foreach (ELOObjectKey key in n.Keys.Where(k => !string.IsNullOrEmpty(k.Value)))
                    {
                        ELODocMaskLine line = mask != null ? mask.Lines.FirstOrDefault(l => string.Equals(l.Name, key.Name, StringComparison.OrdinalIgnoreCase)) : null;
                        // Caption order: caption of the mask line whose name matches the key name
                        // ignoring case, then the key's own caption, then the key name.
                        string caption = line != null && !string.IsNullOrEmpty(line.Caption) ? line.Caption : !string.IsNullOrEmpty(key.Caption) ? key.Caption : key.Name;
                        // Several values are joined with "; "; without Values the single Value is
                        // shown. The caption is passed to TranslateText as both the text and its
                        // fallback.
                        add(AppEngine.TranslateText(caption, caption), string.Join("; ", key.Values ?? new[] { key.Value }));
                    }
                }
                if (!string.IsNullOrEmpty(n.Memo))
                    add("Zusatztext", n.Memo.Replace("\r", " ").Replace("\n", " "));
            }
            finally
            {
                m_list.EndUpdate();
            }
        }

        private void add(string field, string value)
        {
            // A null value is shown as an empty cell.
            m_list.Items.Add(new ListViewItem(new[] { field, value ?? string.Empty }));
        }
    }
}
