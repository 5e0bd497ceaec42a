using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Belveza.ECM.PaperlessNGX;
using DevExpress.XtraEditors;
using ECMCommander.Configuration;
using ECMCommander.Controls;
using ECMCommander.Forms;
using ECMCommander.Interfaces;
using Xunit;

namespace ECMCommander.Tests
{
    public class NgxTests
    {
        /// <summary>
        /// Runs action; each modal window that opens meanwhile is handed to answer (which may fill
        /// and close it), else closed. Gives the texts of the windows in order.
        /// </summary>
        internal static List<string> AnswerDialogs(Action action, Func<Form, bool> answer = null)
        {
            var seen = new List<string>();
            var handled = new HashSet<Form>();
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (!f.Modal || !f.Visible || !handled.Add(f)) continue;
                    FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                    seen.Add(text != null ? (string)text.GetValue(f) : f.Text);
                    if (answer == null || !answer(f))
                        f.DialogResult = text != null ? DialogResult.OK : DialogResult.Cancel;
                }
            };
            timer.Start();
            try { action(); }
            finally { timer.Stop(); timer.Dispose(); }
            return seen;
        }

        internal static T Get<T>(object owner, string field)
        {
            return (T)owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        private static ConnectionProfile NewNgxProfile()
        {
            return new ConnectionProfile { ProfileName = "Belege", Type = "NGX", IndexServerURL = "http://ngx-" + Guid.NewGuid().ToString("N").Substring(0, 8) + ":8000", Token = "t" };
        }

        private static string NewFile(string folder, string name, string text)
        {
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, name);
            File.WriteAllText(file, text);
            return file;
        }

        /// <summary>The postbox of the folder in host, its first entry opened with "Verschlagworten (NGX)".</summary>
        private static FormNGXKeywording OpenNgxKeywording(Form host, string postbox)
        {
            var pb = new PostboxControl { Dock = DockStyle.Fill };
            host.Controls.Add(pb);
            host.Show();
            pb.Path = postbox;
            pb.SelectLine(0, false);
            var list = pb.Controls.OfType<ListView>().Single();
            list.ContextMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == "Verschlagworten (NGX) ...").PerformClick();
            FormNGXKeywording form = FormNGXKeywording.GetInstance();
            Assert.True(form.Visible);
            return form;
        }

        [Fact]
        public void PostboxKeywordingSavesTheBagAndFilesToNgx()
        {
            ConnectionProfile profile = NewNgxProfile();
            var server = new PaperlessClient(profile.IndexServerURL, profile.Token);
            string seed = NewFile(Path.Combine(TestEnvironment.Root, "seed"), "alt.txt", "alt");
            server.StoreDocument(seed, null, "Alt", "Rechnung", new[] { "Eingang" }, new Dictionary<string, object> { { "Betrag", "1" } }).Wait();

            string postbox = Path.Combine(TestEnvironment.Root, "pb" + Guid.NewGuid().ToString("N"));
            string first = NewFile(postbox, "scan1.txt", "Rechnung 4711");
            File.SetLastWriteTime(first, DateTime.Now.AddMinutes(-1));
            string second = NewFile(postbox, "scan2.txt", "Lieferschein");
            Program.ConnectionRegistry = null;
            Program.ConnectionProfile = profile;
            using (Form host = new Form())
            try
            {
                FormNGXKeywording form = OpenNgxKeywording(host, postbox);
                var pb = host.Controls.OfType<PostboxControl>().Single();
                var type = Get<ComboBoxEdit>(form, "m_cmbDocType");
                TestEnvironment.PumpUntil(() => type.Properties.Items.Count == 2);
                Get<TextEdit>(form, "m_txtTitle").Text = "Rechnung 4711";
                type.EditValue = "Rechnung";
                Get<TokenEdit>(form, "m_tokenTags").SelectItem(server.Tags.LookupDefinition("Eingang", true).Id.Value.ToString());
                Get<System.Data.DataTable>(form, "m_customTable").Rows.Add("Betrag", "12,50");
                Get<SimpleButton>(form, "m_btnSave").PerformClick();

                KeywordingPropertyBag bag = KeywordingPropertyBag.FromFile(first + ".kwpb");
                Assert.Equal("Rechnung 4711", bag.ShortName);
                Assert.Equal(Convert.ToString(server.DocumentTypes.LookupDocType("Rechnung", true).Id), bag.Properties.GetPropertyValue("__doctype__", null));

                Get<SimpleButton>(form, "m_btnAutoStore").PerformClick();
                TestEnvironment.PumpUntil(() => !File.Exists(first));
                Assert.False(File.Exists(first + ".kwpb"));
                Assert.Equal(second, pb.FocusedEntry.FileName);
                Assert.Equal("scan2.txt", Get<LabelControl>(form, "m_lblFileName").Text);

                PaperlessDocument stored = server.Query(new PaperlessQuery { Fulltext = "4711" }).Result.Results.Single();
                Assert.Equal("Rechnung 4711", stored.Title);
                Assert.Equal(server.DocumentTypes.LookupDocType("Rechnung", true).Id, stored.DocumentType);
                Assert.Equal(new[] { server.Tags.LookupDefinition("Eingang", true).Id.Value }, stored.Tags);
                Assert.Equal("12,50", stored.CustomFields.Single().Value);

                // The second entry, filed with the document type left empty, gets no type; with no
                // entry left the window hides.
                Get<SimpleButton>(form, "m_btnAutoStore").PerformClick();
                TestEnvironment.PumpUntil(() => !form.Visible);
                Assert.Null(server.Query(new PaperlessQuery { Fulltext = "Lieferschein" }).Result.Results.Single().DocumentType);
                form.Close();
            }
            finally
            {
                Program.ConnectionProfile = null;
            }
        }

        [Fact]
        public void AIAssistFillsTheFieldsNamedInTheText()
        {
            ConnectionProfile profile = NewNgxProfile();
            var server = new PaperlessClient(profile.IndexServerURL, profile.Token);
            string seed = NewFile(Path.Combine(TestEnvironment.Root, "seed"), "alt.txt", "alt");
            server.StoreDocument(seed, null, "Alt", "Rechnung", null, new Dictionary<string, object> { { "Betrag", "1" }, { "Kunde", "X" } }).Wait();
            string file = NewFile(Path.Combine(TestEnvironment.Root, "pb" + Guid.NewGuid().ToString("N")), "scan.txt", "Rechnung\nKunde: Meier GmbH\nBetrag: 12,50 EUR");

            ECMCommanderConfig oldConfig = Program.Config;
            var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            probe.Start();
            int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            using (var ai = new AIInference.InferenceServer("http://localhost:" + port))
            using (Form host = new Form())
            {
                Program.Config = new ECMCommanderConfig { InferenceBaseUrl = ai.BaseUrl };
                Program.ConnectionRegistry = null;
                Program.ConnectionProfile = profile;
                FormNGXKeywording form = OpenNgxKeywording(host, Path.GetDirectoryName(file));
                try
                {
                    var type = Get<ComboBoxEdit>(form, "m_cmbDocType");
                    TestEnvironment.PumpUntil(() => type.Properties.Items.Count == 2);
                    Get<ComboBoxEdit>(form, "m_cmbAIMode").EditValue = "manual";
                    SimpleButton btnAI = Get<SimpleButton>(form, "m_btnAI");

                    // Without a document type the code asks for one first.
                    Assert.Equal(new[] { "Please select a document type first." }, AnswerDialogs(btnAI.PerformClick));

                    type.EditValue = "Rechnung";
                    btnAI.PerformClick();
                    var table = Get<System.Data.DataTable>(form, "m_customTable");
                    TestEnvironment.PumpUntil(() => table.Rows.Count == 2);
                    Assert.Equal(new[] { "Betrag=12,50 EUR", "Kunde=Meier GmbH" }, table.Rows.Cast<System.Data.DataRow>().Select(r => r["Name"] + "=" + r["Value"]));
                }
                finally
                {
                    form.Close();
                    Program.Config = oldConfig;
                    Program.ConnectionProfile = null;
                }
            }
        }

        [Fact]
        public void ObjectEditorShowsNgxDocumentTypesFieldsAndTags()
        {
            ConnectionProfile profile = NewNgxProfile();
            var server = new PaperlessClient(profile.IndexServerURL, profile.Token);
            string seed = NewFile(Path.Combine(TestEnvironment.Root, "seed"), "alt.txt", "alt");
            server.StoreDocument(seed, null, "Alt", "Vertrag", new[] { "Wichtig" }, new Dictionary<string, object> { { "Laufzeit", "12" } }).Wait();
            Program.ConnectionRegistry = new OpenConnectionRegistry(new[] { profile }, false);
            try
            {
                using (var editor = new FormObjectEditor())
                {
                    editor.Show();
                    var tree = Get<DevExpress.XtraTreeList.TreeList>(editor, "m_tree");
                    var grid = Get<DevExpress.XtraGrid.GridControl>(editor, "m_grid");
                    var view = (DevExpress.XtraGrid.Views.Grid.GridView)grid.MainView;
                    Func<string, DevExpress.XtraTreeList.Nodes.TreeListNode, DevExpress.XtraTreeList.Nodes.TreeListNode> child = (text, parent) => parent.Nodes.Single(n => n.Text == text);
                    var root = tree.Nodes.Single();
                    Assert.Equal(new[] { "Global Objects", "Fields", "Tags" }, root.Nodes.Select(n => n.Text));

                    tree.FocusedNode = child("Fields", root);
                    TestEnvironment.PumpUntil(() => view.RowCount == 1);
                    Assert.Equal("Laufzeit", view.GetRowCellValue(0, "Name"));
                    tree.FocusedNode = child("Tags", root);
                    TestEnvironment.PumpUntil(() => "Wichtig".Equals(view.GetRowCellValue(0, "Name")));

                    child("Global Objects", root).Expand();
                    var types = child("Document types", child("Global Objects", root));
                    types.Expand();
                    TestEnvironment.PumpUntil(() => types.Nodes.Count == 1 && types.Nodes[0].Text == "Vertrag");
                    tree.FocusedNode = types.Nodes[0];
                    Assert.Equal(Convert.ToString(server.DocumentTypes.LookupDocType("Vertrag", true).Id), view.GetRowCellValue(0, "Id"));
                    Assert.Equal("NGX Document type: Vertrag", Get<LabelControl>(editor, "m_caption").Text);
                }
            }
            finally
            {
                Program.ConnectionRegistry = null;
            }
        }
    }
}
