/*
 * For each user or group typed into the memo, shows which rights they effectively hold on one
 * index server object. On Check, the input is split into distinct names and the object's ACL is
 * checked out without a lock. Each name is resolved through the wrapper to its own ID plus group
 * IDs, and the access bits of matching ACL entries are OR-ed into one mask per name. Each mask is
 * then tested against a fixed list of rights, giving a yes/no table with one row per right and one
 * column per name. Only the three-argument constructor sets the interface; with the parameterless
 * one it stays null and the button does nothing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using log4net;
using ECMCommander.Localization;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;

namespace ECMCommander.Forms
{
    public partial class FormCheckPermissions : DevExpress.XtraEditors.XtraForm
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Display names paired with bit flags. Rows appear in this array's order, not in bit
        /// order. A right counts as granted only when all of its bits are set in the effective
        /// mask.
        /// </summary>
        private static readonly Tuple<string, int>[] Rights = new[]
        {
            Tuple.Create("Lesen", 0x01),
            Tuple.Create("Schreiben", 0x02),
            Tuple.Create("Liste", 0x10),
            Tuple.Create("Löschen", 0x04),
            Tuple.Create("Berechtigung", 0x20),
            Tuple.Create("Bereich", 0x40),
        };

        private readonly IELOHasIxInterface m_ixInterface;
        private readonly ELOIXWrapper m_wrapper;
        private readonly int m_objId;
        private readonly string m_objName;

        public FormCheckPermissions()
        {
            InitializeComponent();
        }

        public FormCheckPermissions(IELOHasIxInterface ixInterface, int objId, string objName) : this()
        {
            m_ixInterface = ixInterface;
            m_objId = objId;
            m_objName = objName;
            // If the engine's wrapper is not an ELOIXWrapper this is null, ResolveMembership then
            // returns empty sets, and every right shows as not granted.
            m_wrapper = ECMCommander.Interfaces.AppEngine.IXWrapperInterface as ELOIXWrapper;
            lblStatus.Text = string.Format("Ausgewählter Knoten: {0} (ID {1})", objName, objId);
            Translator.Translate(this);
        }

        private void cmdCheck_Click(object sender, EventArgs e)
        {
            if (m_ixInterface == null) return;
            // Splits on CR, LF, comma and semicolon, then trims and drops blanks and
            // case-insensitive duplicates, keeping the first spelling; for example "A, a\r\nB"
            // yields ["A", "B"].
            var members = memUsers.Text
                .Split(new[] { '\r', '\n', ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => s.Trim())
                .Where(s => s.Length > 0)
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToArray();
            if (members.Length == 0)
            {
                DevExpress.XtraEditors.XtraMessageBox.Show(Translator.T("Bitte mindestens einen Benutzer oder eine Gruppe eingeben."));
                return;
            }

            try
            {
                Cursor = Cursors.WaitCursor;
                EloixClient.IndexServer.AclItem[] aclItems = LoadAclItems();

                var tbl = new DataTable();
                var colRight = Translator.T("Recht");
                tbl.Columns.Add(colRight, typeof(string));
                var perUserColumns = new List<string>();
                // DataTable column names must be unique, so a name that collides with an existing
                // column, such as the translated right header, gets " (2)", " (3)" and so on.
                // perUserColumns stays index-aligned with members.
                for (int i = 0; i < members.Length; i++)
                {
                    var baseName = members[i];
                    var columnName = baseName;
                    int suffix = 2;
                    while (tbl.Columns.Contains(columnName))
                        columnName = baseName + " (" + (suffix++) + ")";
                    tbl.Columns.Add(columnName, typeof(string));
                    perUserColumns.Add(columnName);
                }

                // Keyed by column name rather than member name, so each column reads its own mask.
                var effectives = new Dictionary<string, int>();
                for (int i = 0; i < members.Length; i++)
                    effectives[perUserColumns[i]] = ComputeEffectiveAccess(members[i], aclItems);

                var yes = Translator.T("Ja");
                var no = Translator.T("Nein");

                foreach (var r in Rights)
                {
                    var row = tbl.NewRow();
                    row[colRight] = Translator.T(r.Item1);
                    foreach (var col in perUserColumns)
                    {
                        // Example: a mask of 0x13 grants Lesen (0x01), Schreiben (0x02) and Liste
                        // (0x10), but not Löschen (0x04).
                        var granted = (effectives[col] & r.Item2) == r.Item2;
                        row[col] = granted ? yes : no;
                    }
                    tbl.Rows.Add(row);
                }

                gridResults.DataSource = tbl;
                gvResults.PopulateColumns();
                // PopulateColumns rebuilds the columns from the table, so pinning the right column
                // to the left and disabling its sort has to be redone after each binding.
                if (gvResults.Columns[colRight] != null)
                {
                    gvResults.Columns[colRight].Fixed = DevExpress.XtraGrid.Columns.FixedStyle.Left;
                    gvResults.Columns[colRight].OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
                }
                gvResults.BestFitColumns();
            }
            catch (Exception ex)
            {
                // Any failure, including a failed checkout, is logged and shown to the user. An
                // error before the binding step leaves the grid showing its previous results.
                if (log.IsErrorEnabled)
                    log.Error("FormCheckPermissions check failed", ex);
                DevExpress.XtraEditors.XtraMessageBox.Show(Translator.T("Fehler beim Prüfen der Berechtigungen:") + " " + ex.Message);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        private EloixClient.IndexServer.AclItem[] LoadAclItems()
        {
            // Checks out with LockC.NO so that reading the ACL takes no lock. A null aclItems
            // becomes an empty array, which makes every mask 0.
            var editInfo = m_ixInterface.IndexServer.checkoutSord(
                m_objId.ToString(),
                EloixClient.IndexServer.EditInfoC.mbSord,
                EloixClient.IndexServer.LockC.NO);
            return editInfo.sord.aclItems ?? new EloixClient.IndexServer.AclItem[0];
        }

        /// <summary>
        /// An entry contributes its access bits when its id is in the member's ID set and every one
        /// of its andGroups is too. For example, an entry with id 5 and andGroups [7] grants only
        /// to someone whose set holds both 5 and 7. Bits from matching entries only accumulate;
        /// nothing removes a right.
        /// </summary>
        private int ComputeEffectiveAccess(string userOrGroup, EloixClient.IndexServer.AclItem[] aclItems)
        {
            var memberIds = ResolveMembership(userOrGroup);
            if (memberIds.Count == 0) return 0;

            int effective = 0;
            foreach (var ace in aclItems)
            {
                if (!memberIds.Contains(ace.id)) continue;
                bool andOk = true;
                if (ace.andGroups != null)
                {
                    foreach (var andid in ace.andGroups)
                    {
                        if (!memberIds.Contains(andid.id)) { andOk = false; break; }
                    }
                }
                if (andOk)
                    effective |= ace.access;
            }
            return effective;
        }

        /// <summary>
        /// Collects the name's own ID and the IDs returned by GetUserMemberGroups, skipping
        /// negative IDs. Each lookup that fails is only logged, so a partial or empty set can still
        /// be returned.
        /// </summary>
        private HashSet<int> ResolveMembership(string userOrGroup)
        {
            var set = new HashSet<int>();
            if (m_wrapper == null) return set;
            try
            {
                var userInfo = m_wrapper.GetUserInfo(userOrGroup);
                if (userInfo != null && userInfo.ID >= 0) set.Add(userInfo.ID);
            }
            catch (Exception ex)
            {
                if (log.IsWarnEnabled)
                    log.WarnFormat("GetUserInfo('{0}') failed: {1}", userOrGroup, ex.Message);
            }

            try
            {
                var memberships = m_wrapper.GetUserMemberGroups(userOrGroup, true);
                if (memberships != null)
                {
                    foreach (var g in memberships)
                    {
                        if (g != null && g.ID >= 0) set.Add(g.ID);
                    }
                }
            }
            catch (Exception ex)
            {
                if (log.IsWarnEnabled)
                    log.WarnFormat("GetUserMemberGroups('{0}') failed: {1}", userOrGroup, ex.Message);
            }

            return set;
        }
    }
}
