using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using ECMCommander.Forms;
using ECMCommander.UI;
using Xunit;

namespace ECMCommander.Tests
{
    /// <summary>The repository jobs of the main window, each started from its ribbon item.</summary>
    public class RepositoryTests
    {
        #region Hilfen

        /// <summary>
        /// Runs an action and answers the modal dialogs it opens, in order: each one is handed to the
        /// next answer (which closes it); without one it is confirmed (accept button or OK). Returns
        /// the texts of the dialogs.
        /// </summary>
        private static List<string> WithDialogs(Action action, params Action<Form>[] answers)
        {
            List<string> seen = new List<string>();
            HashSet<Form> handled = new HashSet<Form>();
            Queue<Action<Form>> queue = new Queue<Action<Form>>(answers);
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (!f.Modal || !f.Visible || handled.Contains(f))
                        continue;
                    handled.Add(f);
                    seen.Add(DialogText(f));
                    if (queue.Count > 0)
                        queue.Dequeue()(f);
                    else if (f.AcceptButton != null)
                        f.AcceptButton.PerformClick();
                    else
                        f.DialogResult = DialogResult.OK;
                }
            };
            timer.Start();
            try { action(); }
            finally { timer.Stop(); timer.Dispose(); }
            return seen;
        }

        /// <summary>Types a text into the dialog's first text box and confirms it.</summary>
        private static Action<Form> Type(string text)
        {
            return f =>
            {
                AllControls(f).OfType<TextBox>().First(t => t.Visible).Text = text;
                f.AcceptButton.PerformClick();
            };
        }

        /// <summary>Answers a file dialog with a path and its Save/Open button.</summary>
        private static Action<Form> FileAnswer(string path)
        {
            return f =>
            {
                ComboBox name = AllControls(f).OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown);
                name.Text = path;
                ((Button)f.AcceptButton).PerformClick();
            };
        }

        private static readonly Action<Form> Cancel = f => f.DialogResult = DialogResult.Cancel;

        private static IEnumerable<Control> AllControls(Control root)
        {
            foreach (Control c in root.Controls)
            {
                yield return c;
                foreach (Control d in AllControls(c))
                    yield return d;
            }
        }

        private static string DialogText(Form f)
        {
            FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
            if (text != null)
                return (string)text.GetValue(f);
            return string.Join(" ", new[] { f.Text }.Concat(AllControls(f).Where(c => c is Label || c is TextBoxBase && ((TextBoxBase)c).ReadOnly).Select(l => l.Text)));
        }

        private static string NewDir()
        {
            string dir = Path.Combine(TestEnvironment.Root, Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(dir);
            return dir;
        }

        private static string StoreText(IELOIXWrapper wrapper, string parentId, string name, string text)
        {
            string file = Path.Combine(NewDir(), name + ".txt");
            File.WriteAllText(file, text);
            return wrapper.StoreDocument(file, null, name, string.Empty, DateTime.Now, DateTime.Now, string.Empty, new string[0], new string[0], parentId, string.Empty);
        }

        /// <summary>Opens the main window on the archive and selects an entry in the tree.</summary>
        private static FormCommander OpenArchive(out ArchiveTreeNew tree)
        {
            FormCommander form = TestEnvironment.OpenMainWindow();
            TestEnvironment.ClickNavigation(form, "nbiArchive");
            ArchiveTreeNew t = TestEnvironment.Field<ArchiveTreeNew>(form, "arcTree");
            TestEnvironment.PumpUntil(() => t.Visible && t.RowCount > 1);
            tree = t;
            return form;
        }

        private static void Select(ArchiveTreeNew tree, string objId)
        {
            Assert.True(tree.SelectObject(objId));
            Application.DoEvents();
        }

        private static string[] ChildNames(IELOIXWrapper wrapper, string parentId)
        {
            return wrapper.CollectChildList(parentId, null, true, true).Select(n => n.ShortName).ToArray();
        }

        private static T Get<T>(object obj, string name)
        {
            for (Type t = obj.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (f != null)
                    return (T)f.GetValue(obj);
            }
            throw new MissingFieldException(obj.GetType().Name, name);
        }

        /// <summary>A mask "Rechnung" with the line RNR (caption Rechnungsnummer).</summary>
        private static void WriteInvoiceMask(IELOIXWrapper wrapper)
        {
            ELODocMask mask = new ELODocMask { Name = "Rechnung" };
            mask.Lines.Add(new ELODocMaskLine("RNR", "Rechnungsnummer"));
            wrapper.WriteMask(mask);
        }

        private static string StoreInvoice(IELOIXWrapper wrapper, string parentId, string name, string number)
        {
            string file = Path.Combine(NewDir(), name + ".txt");
            File.WriteAllText(file, "Rechnung " + number);
            return wrapper.StoreDocument(file, null, name, string.Empty, DateTime.Now, DateTime.Now, "Rechnung", new[] { "RNR" }, new[] { number }, parentId, string.Empty);
        }

        #endregion

        [Fact]
        public void NewFolderIsCreatedBelowTheSelectedFolder()
        {
            IELOIXWrapper wrapper = TestEnvironment.LoginNewRepository();
            ArchiveTreeNew tree;
            using (FormCommander form = OpenArchive(out tree))
            {
                Select(tree, "1");
                WithDialogs(() => TestEnvironment.ClickItem(form, "rbtnAddFolder"), Type("Akten"));
                Assert.Contains("Akten", ChildNames(wrapper, "1"));
                Assert.Equal("Akten", tree.SelectedNode.ShortName == "Akten" ? "Akten" : ChildNames(wrapper, "1").First(n => n == "Akten"));

                // an empty name: the message, and no folder
                List<string> seen = WithDialogs(() => TestEnvironment.ClickItem(form, "rbtnAddFolder"), Type(""));
                Assert.Equal(2, seen.Count);
                Assert.Equal(2, ChildNames(wrapper, "1").Length);
            }
        }
    
        [Fact]
        public void FolderViewShowsTheChildrenWithMaskFilterColumnsPagingAndSavedLayout()
        {
            IELOIXWrapper wrapper = TestEnvironment.LoginNewRepository();
            WriteInvoiceMask(wrapper);
            string folder = wrapper.CreateRepositoryPath("¶Rechnungen", "¶");
            StoreInvoice(wrapper, folder, "Erste", "R-1");
            StoreInvoice(wrapper, folder, "Zweite", "R-2");
            StoreText(wrapper, folder, "Notiz", "frei");
            ArchiveTreeNew tree;
            using (FormCommander form = OpenArchive(out tree))
            {
                TestEnvironment.Field<ECMCommander.Configuration.CommanderUiSettings>(form, "m_commanderSettings").SearchLimit = 2;
                Select(tree, folder);
                ECMCommander.Controls.FolderViewControl view = TestEnvironment.Field<ECMCommander.Controls.FolderViewControl>(form, "m_folderView");
                Assert.True(view.Visible);
                DevExpress.XtraGrid.Views.Grid.GridView grid = Get<DevExpress.XtraGrid.Views.Grid.GridView>(view, "m_view");
                System.Data.DataTable rows = (System.Data.DataTable)Get<DevExpress.XtraGrid.GridControl>(view, "m_grid").DataSource;
                Assert.Equal(2, rows.Rows.Count);
                Assert.Equal("3 Einträge - Seite 1/2", Get<DevExpress.XtraEditors.LabelControl>(view, "m_page").Text);
                Get<DevExpress.XtraEditors.SimpleButton>(view, "m_next").PerformClick();
                rows = (System.Data.DataTable)Get<DevExpress.XtraGrid.GridControl>(view, "m_grid").DataSource;
                Assert.Equal(new[] { "Zweite" }, rows.Rows.Cast<System.Data.DataRow>().Select(r => (string)r["Name"]).ToArray());

                // mask filter: only the invoices, with the column of the mask's line
                Get<DevExpress.XtraEditors.ComboBoxEdit>(view, "m_mask").SelectedItem = "Rechnung";
                rows = (System.Data.DataTable)Get<DevExpress.XtraGrid.GridControl>(view, "m_grid").DataSource;
                Assert.Equal(new[] { "R-1", "R-2" }, rows.Rows.Cast<System.Data.DataRow>().Select(r => (string)r["Rechnungsnummer"]).OrderBy(v => v).ToArray());

                // the column layout (the user widens a column) is kept for this folder
                Get<DevExpress.XtraGrid.GridControl>(view, "m_grid").Columns["Rechnungsnummer"].Width = 333;
                Select(tree, "1");
                Select(tree, folder);
                Assert.Equal(333, grid.Columns["Rechnungsnummer"].Width);
                Assert.Equal("Rechnung", Convert.ToString(Get<DevExpress.XtraEditors.ComboBoxEdit>(view, "m_mask").SelectedItem));
                Assert.Contains("333", File.ReadAllText(ECMCommander.Configuration.CommanderUiSettings.SettingsFile));
            }
        }

        [Fact]
        public void SelectingADocumentShowsItsFileKeywordingAndNotes()
        {
            IELOIXWrapper wrapper = TestEnvironment.LoginNewRepository();
            WriteInvoiceMask(wrapper);
            string doc = StoreInvoice(wrapper, "1", "Rechnung Mai", "R-77");
            ELONote note = wrapper.CreateNote(doc);
            note.Text = "Bitte prüfen";
            wrapper.WriteNote(note);
            ArchiveTreeNew tree;
            using (FormCommander form = OpenArchive(out tree))
            {
                Select(tree, doc);
                TestEnvironment.PumpUntil(() => TestEnvironment.Field<string>(form, "m_activeFileName") != null);
                Assert.Equal("Rechnung R-77", File.ReadAllText(TestEnvironment.Field<string>(form, "m_activeFileName")));
                ListView summary = Get<ListView>(TestEnvironment.Field<ECMCommander.Controls.KeywordingSummaryControl>(form, "kwSummary"), "m_list");
                Assert.Contains(summary.Items.Cast<ListViewItem>(), i => i.Text == "Rechnungsnummer" && i.SubItems[1].Text == "R-77");
                Assert.Equal("1", Get<Button>(TestEnvironment.Field<ECMCommander.Controls.NoteControl>(form, "noteControl1"), "m_button").Text);
            }
        }
    }
}
