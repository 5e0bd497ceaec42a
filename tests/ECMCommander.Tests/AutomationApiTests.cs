/*
 * Exercises the automation server through HTTP requests to a REST listener on a loopback port and
 * through JavaScript documents stored in the repository and run with RunEloScript. Scripts report
 * their values by pushing them into an array that is joined into a cookie, which the tests split
 * and compare. The constructor signs in to a fresh repository and marks the static
 * ELOComServerStack ready with no main window. Dispose resets that shared static state for the
 * next test. Tests that need the user interface clear IsReady, open the main window, pump its
 * messages until a condition holds, and answer any dialog through NgxTests.AnswerDialogs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Belveza.Runtime.Scripting;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using ECMCommander.ComServer;
using ECMCommander.Forms;
using System.Windows.Forms;
using EloixClient.IndexServer;
using Xunit;
using static ECMCommander.Tests.TestEnvironment;

namespace ECMCommander.Tests
{
    /// <summary>
    /// The automation API (ELOComServer): over the REST route and through repository scripts,
    /// signed in to a stand-in repository.
    /// </summary>
    public class AutomationApiTests : IDisposable
    {
        /// <summary>
        /// Parent argument that StoreScript passes to StoreDocument for every script it files.
        /// </summary>
        private const string AdministrationGuid = "(E10E1000-E100-E100-E100-E10E10E10E00)";
        /// <summary>
        /// Repository session of this test instance, used to build data before a script runs and to
        /// read back what the script wrote.
        /// </summary>
        private readonly ELOIXWrapper m_wrapper;

        public AutomationApiTests()
        {
            // xUnit builds a new instance for each test, so each test gets its own repository and
            // ids do not carry over between tests. The cast is needed for the ELOIXWrapper members
            // used below, such as StoreDocument and CreateRepositoryPath.
            m_wrapper = (ELOIXWrapper)TestEnvironment.LoginNewRepository();
            // Ready with no window: /status answers Ready and scripts run without the user
            // interface. Tests that open the main window clear IsReady first.
            ELOComServerStack.MainForm = null;
            ELOComServerStack.IsReady = true;
        }

        public void Dispose()
        {
            // The stack is static and outlives this instance, so selections, cookies, postbox
            // entries and settings left by one test would otherwise be seen by the next.
            ELOComServerStack.MainForm = null;
            ELOComServerStack.IsReady = false;
            ELOComServerStack.Cookies.Clear();
            ELOComServerStack.VirtualPostboxEntries.Clear();
            ELOComServerStack.SelectedObjectId = null;
            ELOComServerStack.SelectedFlowId = null;
            ELOComServerStack.SelectedNodeId = null;
            ELOComServerStack.SelectedViewIndex = null;
            ELOComServerStack.CallbackPort = null;
            ELOComServerStack.ActivePostFile = string.Empty;
            ELOComServerStack.RepNode = null;
            ELOComServerStack.UserInfo = null;
            ELOComServerStack.Reminder = null;
            ELOComServerStack.Note = null;
            ELOComServerStack.WorkflowNode = null;
            ELOComServerStack.GlobalSettings.Clear();
        }

        private static string NewFile(string name, string text)
        {
            // Each file gets its own GUID-named folder, so two tests or two calls can use the same
            // file name without overwriting each other. The name itself stays unchanged, which
            // matters because scripts read it back, for example through SplitFileName.
            string dir = Path.Combine(TestEnvironment.Root, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, name);
            File.WriteAllText(file, text);
            return file;
        }

        /// <summary>Stores a .js script in Administration, as a user files one, and returns its name.</summary>
        private string StoreScript(string source)
        {
            // "Skript" plus six hexadecimal characters of a new GUID, so several scripts stored in
            // one test have distinct names.
            string name = "Skript" + Guid.NewGuid().ToString("N").Substring(0, 6);
            // The returned id is not needed: RunEloScript and the REST route find the script by
            // the short name returned below.
            m_wrapper.StoreDocument(NewFile(name + ".js", source), null, name, null, DateTime.Now, DateTime.Now, null, null, null, AdministrationGuid, null);
            return name;
        }

        /// <summary>Runs a repository script as the program does (RunEloScript); the script's results are its cookies.</summary>
        private string RunScript(string source)
        {
            // Wraps the body so it only has to push values into r. The join turns each pushed
            // value into one line: r.push(1, true) followed by r.push('a') yields "1\ntrue\na" in
            // cookie r.
            string name = StoreScript("var r = [];\n" + source + "\nElo.SetCookie('r', r.join('\\n'));");
            var errors = new List<string>();
            // Script errors are raised as events rather than returned, so they are collected here
            // together with the failing line.
            ScriptErrorOccuredEventHandler handler = (s, e) => errors.Add(e.Message + " (Zeile " + e.LineIndex + ")");
            ScriptErrorManager.GetInstance().ScriptErrorOccured += handler;
            try
            {
                // A completed run returns 0. The REST route reports the same value as "200 0" when
                // called with sync=1.
                Assert.Equal(0, new ELOComServer().RunEloScript(name));
            }
            finally
            {
                // Unsubscribing in finally keeps a failed assertion from leaving this handler on
                // the shared singleton for later tests.
                ScriptErrorManager.GetInstance().ScriptErrorOccured -= handler;
            }
            // Checked after the run, so a script that raised an error fails the test even though
            // RunEloScript returned 0.
            Assert.Empty(errors);
            return ELOComServerStack.Cookies["r"];
        }

        private static int FreePort()
        {
            // Binding port 0 lets the operating system pick an unused port. It is read and
            // released so the REST server can bind it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// Sends GET when body is null and POST with the UTF-8 body otherwise. Returns the numeric
        /// status and the body joined by a space, for example "200 Ready" or "400 Parameter script
        /// name must not be empty".
        /// </summary>
        private static string Call(string prefix, string pathAndQuery, string body = null)
        {
            var request = (HttpWebRequest)WebRequest.Create(prefix.TrimEnd('/') + pathAndQuery);
            request.Method = body == null ? "GET" : "POST";
            if (body != null)
            {
                byte[] data = Encoding.UTF8.GetBytes(body);
                request.ContentLength = data.Length;
                using (Stream s = request.GetRequestStream())
                    s.Write(data, 0, data.Length);
            }
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex) when (ex.Response != null)
            {
                response = (HttpWebResponse)ex.Response;
            }
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                return (int)response.StatusCode + " " + reader.ReadToEnd();
        }

        /// <summary>
        /// Walks the REST routes one by one: status, user, cookie, runscript in both modes,
        /// selection with and without a body, and shutdown. The last two calls check that /shutdown
        /// and /status fail once no window exists or the stack is no longer ready.
        /// </summary>
        [Fact]
        public void RestRoutesAnswerAsTheRouteSays()
        {
            // Each run appends "x" to cookie lauf, so the cookie counts runs. Reading the active
            // user is what later makes /user return that user's data.
            string script = StoreScript("Elo.SetCookie('lauf', Elo.GetCookie('lauf') + 'x'); Elo.ReadUser(Elo.ActiveUserId);");
            int port = FreePort();
            using (var server = new ELOComServerREST(port.ToString()))
            {
                string prefix = server.ListenerPrefix;
                Assert.Equal("http://127.0.0.1:" + port + "/", prefix);

                Assert.Equal("200 Ready", Call(prefix, "/status"));
                // Before any script has read a user, /user answers with an empty JSON object.
                Assert.Equal("200 {}", Call(prefix, "/user"));
                Assert.Equal("200 Cookie lauf has been set", Call(prefix, "/cookie?name=lauf&value=a"));
                Assert.StartsWith("400 ", Call(prefix, "/cookie?value=a"));

                // The /cookie call above set lauf to "a", so one synchronous run leaves "ax".
                Assert.Equal("200 0", Call(prefix, "/runscript?scriptname=" + script + "&sync=1"));
                Assert.Equal("ax", ELOComServerStack.Cookies["lauf"]);
                Assert.Contains("\"Administrator\"", Call(prefix, "/user"));
                // Without sync the route answers 1 at once and the script runs later. The second
                // run is awaited by pumping until the cookie reads "axx".
                Assert.Equal("200 1", Call(prefix, "/runscript?scriptname=" + script));
                TestEnvironment.PumpUntil(() => ELOComServerStack.Cookies["lauf"] == "axx");
                Assert.Equal("400 Parameter script name must not be empty", Call(prefix, "/runscript"));

                // The query sets the object and flow ids, and the answer lists each setting on its
                // own CRLF-separated line. Each body line is name|file|flag, where flag 1 becomes
                // Selected true and 0 becomes false.
                Assert.Equal("200 Setting object id to 12\r\nSetting flow id to 7",
                    Call(prefix, "/selection?objectid=12&flowid=7", "Brief|/tmp/brief.pdf|1\nRechnung|/tmp/rechnung.pdf|0\n"));
                Assert.Equal(12, ELOComServerStack.SelectedObjectId);
                Assert.Equal(new[] { "Brief:/tmp/brief.pdf:True", "Rechnung:/tmp/rechnung.pdf:False" },
                    ELOComServerStack.VirtualPostboxEntries.Select(e => e.Name + ":" + e.FileName + ":" + e.Selected));
                // With neither query nor body the route clears the selected ids and the postbox
                // entries.
                Assert.Equal("200 Selection variables have been cleared", Call(prefix, "/selection"));
                Assert.Null(ELOComServerStack.SelectedObjectId);
                Assert.Empty(ELOComServerStack.VirtualPostboxEntries);

                // Without a main window there is nothing to shut down.
                Assert.StartsWith("500 ", Call(prefix, "/shutdown"));
                // Once the stack is no longer ready, /status answers 500 instead of Ready.
                ELOComServerStack.IsReady = false;
                Assert.StartsWith("500 ", Call(prefix, "/status"));
            }
        }

        /// <summary>
        /// Builds a new object, reads it back, changes it, and uses SaveObject and a later
        /// SaveObject call to keep the current object across work on a second object.
        /// </summary>
        [Fact]
        public void ScriptBuildsAndChangesObjectsOnTheStack()
        {
            string result = RunScript(@"
r.push(Elo.PrepareObject(0, 3, 0));
Elo.ObjShort = 'Akte Meier';
Elo.ObjMemo = 'Kunde seit 2019';
Elo.ObjXDate = '24.12.2020';
Elo.SetKey('KDNR', '4711');
Elo.ObjAcl = 'RWDEL0';
r.push(Elo.UpdateObject());
var id = Elo.GetObjFromGuid(Elo.ObjGuid);
r.push(Elo.PrepareObject(id, 0, 0), Elo.ObjShort, Elo.GetKey('KDNR'), Elo.GetObjAttribKey(0), Elo.ObjXDate, Elo.ObjMName, Elo.ObjAcl, Elo.ObjType);
Elo.ObjShort = 'Akte Meier GmbH';
r.push(Elo.UpdateObject());
Elo.SaveObject(1);
Elo.PrepareObject(0, 4, 0);
Elo.ObjShort = 'Entwurf';
r.push(Elo.UpdateObject(), Elo.ObjType);
var draft = Elo.GetObjFromGuid(Elo.ObjGuid);
r.push(Elo.DeleteObj(draft));
Elo.SaveObject(2);
r.push(Elo.ObjShort, id, draft);");
            // Trace: PrepareObject on a new object gives 1 and on an existing one gives 2.
            // UpdateObject gives 1 when it creates and 3 when it changes. DeleteObj gives 1. After
            // work on the draft, the second SaveObject call brings back the saved object, so
            // ObjShort reads "Akte Meier GmbH" again, not "Entwurf". The last two lines are the
            // folder id and the draft id.
            string[] r = result.Split('\n');
            Assert.Equal(new[] { "1", "1", "2", "Akte Meier", "4711", "KDNR", "24.12.2020", "Freie Eingabe", "RWDEL0", "3", "3", "1", "4", "1", "Akte Meier GmbH" }, r.Take(15));
            ELORepositoryNode folder = m_wrapper.ReadNode(r[15]);
            Assert.Equal("Akte Meier GmbH", folder.ShortName);
            Assert.Equal("Kunde seit 2019", folder.Memo);
            Assert.Equal("4711", folder.Keys.GetValue("KDNR"));
            // The deleted draft can still be read; it is flagged as deleted rather than removed.
            Assert.True(m_wrapper.ReadNode(r[16]).IsDeleted);
        }

        [Fact]
        public void ScriptFilesDocumentsAndTheirVersions()
        {
            m_wrapper.CreateRepositoryPath("Verträge", ELOIXWrapper.ELODelimiter);
            // ActivePostFile is the file that MoveToArchiveEx files. TextParam carries the second
            // file's path into the script as a string.
            ELOComServerStack.ActivePostFile = NewFile("vertrag.txt", "erste Fassung");
            ELOComServerStack.TextParam = NewFile("vertrag2.txt", "zweite, längere Fassung");
            string result = RunScript(@"
Elo.PrepareObject(0, 4, 0);
Elo.ObjShort = 'Mietvertrag';
r.push(Elo.MoveToArchiveEx('¶Verträge', '1.0', 'Original'));
var id = Elo.GetObjFromGuid(Elo.ObjGuid);
var first = Elo.GetDocFromObj(id, 0);
r.push(Elo.UpdateDocumentEx(id, 0, Elo.TextParam, '2.0', 'Nachtrag'));
var second = Elo.GetDocFromObj(id, 0);
r.push(second > first, Elo.GetDocRefComment(id, -1), Elo.GetDocRefComment(id, first), Elo.GetDocExt(first, 0), Elo.GetDocumentSize(first));
r.push(Elo.GetDocumentPath(id, 0));
r.push(Elo.LookupHistMD5(Elo.GetMD5Hash(Elo.TextParam)), Elo.GetHistObj(0) == id, Elo.GetHistDoc(0) == second);
r.push(Elo.GetLastDocId() == second, Elo.InsertDocAttachmentEx(id, Elo.TextParam, 'Anlage', '1'));
r.push(Elo.GetArcPath(id), id);");
            string[] r = result.Split('\n');
            // The first seven lines are MoveToArchiveEx 1, UpdateDocumentEx 1, a newer document id
            // than the first version, comments of the current version (-1) and of the first
            // version, its extension, and its size. "erste Fassung" is 13 bytes.
            Assert.Equal(new[] { "1", "1", "true", "2.0|Nachtrag", "1.0|Original", ".txt", "13" }, r.Take(7));
            Assert.Equal("zweite, längere Fassung", File.ReadAllText(r[7]));
            // Lines eight through thirteen: the MD5 lookup finds the second version's content and
            // sets the history object and document, the last document id is the second version,
            // the attachment is inserted, and GetArcPath gives the folder the document was filed
            // in.
            Assert.Equal(new[] { "1", "true", "true", "true", "1", "¶Verträge" }, r.Skip(8).Take(6));
            ELORepositoryNode doc = m_wrapper.ReadNode(r[14]);
            Assert.Equal("Mietvertrag", doc.ShortName);
            Assert.True(doc.HasAttachment);
            // The update kept the first document as an older version, so the entry has two.
            Assert.Equal(2, m_wrapper.GetDocumentVersions(r[14]).Length);
        }

        /// <summary>
        /// Creates a nested path and checks lookups by path and by "#" plus id. It then adds a link
        /// and a reference to a new folder and moves that reference to another parent.
        /// </summary>
        [Fact]
        public void ScriptNavigatesLinksAndReferences()
        {
            string result = RunScript(@"
var path = Elo.CreateStructure('¶Kunden¶Meier¶Rechnungen', 0);
r.push(path);
var ids = path.split('¶');
var kunden = Elo.LookupIndex('¶Kunden'), rechnungen = Elo.LookupIndex('¶Kunden¶Meier¶Rechnungen');
r.push(kunden == ids[0], rechnungen == ids[2], Elo.LookupIndex('#' + ids[1]) == ids[1]);
r.push(Elo.CollectChildList(ids[0]) == ids[1] + ':', Elo.GetEntryName(ids[2]), Elo.GetArcPath(ids[2]));
Elo.PrepareObject(0, 3, 0);
Elo.ObjShort = 'Lieferanten';
Elo.UpdateObject();
var lief = Elo.GetObjFromGuid(Elo.ObjGuid);
r.push(Elo.AddLink(lief, ids[1]), Elo.CollectLinks(lief, 0) == ids[1]);
r.push(Elo.InsertRef(ids[2], -1, lief, 0), Elo.CollectChildList(lief) == ids[2] + ':');
r.push(Elo.InsertRef(ids[2], lief, kunden, 0), Elo.CollectChildList(lief));");
            // The first line is the three new ids joined by ¶. CollectChildList ends each child id
            // with a colon. GetArcPath of the deepest entry is the path of its parents only. The
            // last InsertRef moves the reference from the new folder to the top folder, so the new
            // folder's child list is then empty, which gives the final empty line.
            Assert.Matches(@"^\d+¶\d+¶\d+\ntrue\ntrue\ntrue\ntrue\nRechnungen\n¶Kunden¶Meier\n1\ntrue\n1\ntrue\n1\n$", result);
        }

        /// <summary>
        /// Walks the postbox line by line: a selected entry is filed into a folder, and an
        /// unselected one is moved to the user's repository postbox.
        /// </summary>
        [Fact]
        public void ScriptFilesSelectedPostboxLinesAndPassesOthersOn()
        {
            m_wrapper.CreateRepositoryPath("Eingang", ELOIXWrapper.ELODelimiter);
            string brief = NewFile("Brief.txt", "Sehr geehrte Damen und Herren");
            string rechnung = NewFile("Rechnung.txt", "Betrag: 100 EUR");
            ELOComServerStack.VirtualPostboxEntries.Add(new VirtualPostboxEntry { Name = "Brief", FileName = brief, Selected = true });
            ELOComServerStack.VirtualPostboxEntries.Add(new VirtualPostboxEntry { Name = "Rechnung", FileName = rechnung, Selected = false });
            string result = RunScript(@"
for (var line = 0; ; line++) {
  var state = Elo.PrepareObject(-1, line, 0);
  r.push(state);
  if (state == 3) {
    var file = Elo.ActivePostFile;
    Elo.PrepareObject(0, 4, 0);
    Elo.ObjShort = Elo.SplitFileName(file, 2);
    r.push(Elo.MoveToArchive('¶Eingang'));
  } else if (state == 4) {
    r.push(Elo.MovePostboxFile(Elo.ActivePostFile, Elo.ActiveUserId, 1));
  } else break;
}");
            Assert.Equal("3\n1\n4\n1\n-6", result);
            // Single fails unless the selected file is the only entry in the folder. Its short
            // name keeps the extension that SplitFileName(file, 2) returned.
            ELORepositoryNode filed = m_wrapper.CollectChildList(m_wrapper.LookupRepositoryPath("¶Eingang", "¶"), null, true, true).Single();
            Assert.Equal("Brief.txt", filed.ShortName);
            string copy = Path.Combine(TestEnvironment.Root, "kopie.txt");
            m_wrapper.DownloadDocument(m_wrapper.LookupRepositoryPath("¶Administration¶Postbox¶Administrator¶Rechnung", "¶"), ref copy);
            Assert.Equal("Betrag: 100 EUR", File.ReadAllText(copy));
            // Moving to the repository postbox copies the content and leaves the local file in
            // place.
            Assert.True(File.Exists(rechnung));
        }

        /// <summary>
        /// Starts a workflow from a script, selects its task in the task list, reads that task from
        /// a script, and opens the workflow dialogs through StartFlow.
        /// </summary>
        [Fact]
        public void ScriptStartsAWorkflowAndReadsTheTaskSelectedInTheTaskList()
        {
            string doc = m_wrapper.StoreDocument(NewFile("Antrag.txt", "Urlaub"), null, "Urlaubsantrag", null, DateTime.Now, DateTime.Now, null, null, null, "1", null);
            // Three-node template: a begin node 0 leads to a person node 1 for Administrator,
            // which leads to an end node 2.
            var template = new WFDiagram { name = "Freigabe", template = true };
            template.nodes.Add(new WFNode { id = 0, name = "Start", type = WFNodeC.TYPE_BEGINNODE });
            template.nodes.Add(new WFNode { id = 1, name = "Prüfen", type = WFNodeC.TYPE_PERSONNODE, userName = "Administrator", comment = "Bitte prüfen" });
            template.nodes.Add(new WFNode { id = 2, name = "Ende", type = WFNodeC.TYPE_ENDNODE });
            template.matrix.Add(new WFNodeAssoc { nodeFrom = 0, nodeTo = 1 });
            template.matrix.Add(new WFNodeAssoc { nodeFrom = 1, nodeTo = 2 });
            m_wrapper.IndexServer.checkinWorkFlow(template);
            ELOComServerStack.TextParam = doc;
            // The template is found with a positive id, ActivateFlow starts a flow on the
            // document, and an unknown template name gives -3.
            Assert.Equal("true\ntrue\n-3", RunScript(@"
var tpl = Elo.FindFlowTemplate('Freigabe');
r.push(tpl > 0, Elo.ActivateFlow(tpl, Elo.TextParam, -1, 'Urlaub Meier') > 0, Elo.FindFlowTemplate('Unbekannt'));"));

            // The main window is opened with the stack not ready, as in every test here that opens
            // it.
            ELOComServerStack.IsReady = false;
            using (FormCommander form = TestEnvironment.OpenMainWindow())
            {
                TestEnvironment.ClickNavigation(form, "nbiTasks");
                var tasks = TestEnvironment.Field<ECMCommander.UI.TaskListControl>(form, "taskListControl1");
                // The started flow gives exactly one task to the signed-in user. Selecting it must
                // be awaited before a script can read it.
                TestEnvironment.PumpUntil(() => tasks.Visible && tasks.RowCount == 1);
                TestEnvironment.Field<ListView>(tasks, "m_list").Items[0].Selected = true;
                TestEnvironment.PumpUntil(() => tasks.SelectedNode != null);
                // -2: the task selected in the task list
                string result = RunScript(@"
r.push(Elo.IsWFLine, Elo.ReadWFNode(-2, 0, 0, 0), Elo.NodeName, Elo.NodeComment, Elo.NodeFlowName, Elo.NodeUser == Elo.ActiveUserId, Elo.NodeObjectId == Elo.TextParam, Elo.GetNodeList(0));
r.push(Elo.SelectNode(2), Elo.NodeName, Elo.NodeType);");
                // The flow name comes from the ActivateFlow call above. GetNodeList(0) counts the
                // template's three nodes. SelectNode(2) moves to the end node, whose type reads 2.
                Assert.Equal("1\n1\nPrüfen\nBitte prüfen\nUrlaub Meier\ntrue\ntrue\n3\n1\nEnde\n2", result);

                // StartFlow: 3 shows the entry's workflow, 5 the started workflows, 4 goes to the entry, 0 offers the templates
                List<string> dialogs = NgxTests.AnswerDialogs(() => RunScript("var id = parseInt(Elo.TextParam); Elo.StartFlow(3, id); Elo.StartFlow(5, 0); Elo.StartFlow(4, id); Elo.StartFlow(0, id);"));
                // Only three titles are collected because mode 4 opens no dialog; it navigates the
                // window to the entry, which is checked on the next line.
                Assert.Equal(new[] { "Workflow-Verlauf: Urlaub Meier", "Laufende Workflows", "Workflow starten: Urlaubsantrag" }, dialogs);
                Assert.Equal(doc, form.GetCurrentObject().ID.ToString());
            }
        }

        /// <summary>
        /// Creates a reminder on a new folder, reads it back, changes it, and checks the stored
        /// short name and date.
        /// </summary>
        [Fact]
        public void ScriptWritesAndReadsReminders()
        {
            ELOComServerStack.TextParam = m_wrapper.CreateRepositoryPath("Projekte", ELOIXWrapper.ELODelimiter);
            string result = RunScript(@"
r.push(Elo.ReadWv(0));
Elo.WvShort = 'Angebot nachfassen';
Elo.WvDesc = 'Kunde anrufen';
Elo.WvParent = Elo.TextParam;
Elo.WvDate = '01.03.2030';
Elo.WvPrio = 2;
Elo.WvActionCode = 3;
r.push(Elo.WriteWv(0), Elo.WvNew);
var id = Elo.WvIdent;
r.push(Elo.ReadWv(id), Elo.WvShort, Elo.WvDate, Elo.WvPrio, Elo.WvActionCode, Elo.WvParent == Elo.TextParam, Elo.WvUserOwner == Elo.ActiveUserId);
Elo.WvShort = 'Angebot nachgefasst';
r.push(Elo.WriteWv(id), Elo.WvNew, Elo.ReadWv(id + 100), id);");
            string[] r = result.Split('\n');
            // Trace: ReadWv(0) prepares an empty reminder and gives 1. WriteWv(0) creates it and
            // WvNew is 1. The read-back gives 1 and the fields. Rewriting the same id gives 1 with
            // WvNew 0. An unknown id gives -2. The fourteenth line is the new id.
            Assert.Equal(new[] { "1", "1", "1", "1", "Angebot nachfassen", "01.03.2030", "2", "3", "true", "true", "1", "0", "-2" }, r.Take(13));
            ELOReminder stored = m_wrapper.ReadReminder(int.Parse(r[13]), false);
            Assert.Equal("Angebot nachgefasst", stored.ShortName);
            // "01.03.2030" is day.month.year, so the prompt date is 1 March 2030. Only the date
            // part is compared.
            Assert.Equal(new DateTime(2030, 3, 1), stored.PromptDate.Date);
        }

        /// <summary>
        /// Adds two notes to a folder, walks them with FindFirstNote and FindNextNote, and checks
        /// the extra fields stored through AddNoteEx2.
        /// </summary>
        [Fact]
        public void ScriptAddsAndWalksNotes()
        {
            ELOComServerStack.TextParam = m_wrapper.CreateRepositoryPath("Notizen", ELOIXWrapper.ELODelimiter);
            string result = RunScript(@"
var obj = Elo.TextParam;
r.push(Elo.AddNote(obj, 1, 'Erste Notiz') > 0, Elo.AddNoteEx2(obj, 2, 'Zweite Notiz', 1, 10, 20, 255) > 0);
r.push(Elo.PrepareObject(obj, 0, 0), Elo.FindFirstNote(), Elo.NoteText, Elo.NoteType, Elo.NoteOwner == Elo.ActiveUserId);
r.push(Elo.FindNextNote(), Elo.NoteText, Elo.NoteType, Elo.FindNextNote());");
            // PrepareObject on the existing folder gives 2. Each find gives 1 while a note exists
            // and 0 after the last one. Notes come back in the order they were added.
            Assert.Equal("true\ntrue\n2\n1\nErste Notiz\n1\ntrue\n1\nZweite Notiz\n2\n0", result);
            // Index 1 is the note added by AddNoteEx2, whose arguments set page 1 and colour 255.
            ELONote second = m_wrapper.ReadNotes(ELOComServerStack.TextParam)[1];
            Assert.Equal(255, second.Color);
            Assert.Equal(1, second.PageIndex);
        }

        /// <summary>
        /// Creates a user, reads it by id and by name, writes one property, and switches back to
        /// the active user.
        /// </summary>
        [Fact]
        public void ScriptCreatesAndChangesUsers()
        {
            string result = RunScript(@"
r.push(Elo.ReadUser(-1));
Elo.UserName = 'Meier';
r.push(Elo.WriteUser());
var id = Elo.LookupUserName('Meier');
r.push(id > 0, Elo.ReadUser(id), Elo.UserName, Elo.UserGroup, Elo.LoadUserName(id), Elo.FindUser('Niemand'));
r.push(Elo.WriteUserProperty(1005, 'Hans Meier'), Elo.ReadUserProperty(5), Elo.WriteUserProperty(1001, 'x'));
r.push(Elo.ReadUser(Elo.ActiveUserId), Elo.UserName);");
            // ReadUser(-1) prepares a new user and gives 1, while reading an existing user gives
            // 2. FindUser on an unknown name gives -1. Writing property 1005 and reading 5 reach
            // the same value, and writing 1001 gives -3.
            Assert.Equal("1\n1\ntrue\n2\nMeier\n0\nMeier\n-1\n1\nHans Meier\n-3\n2\nAdministrator", result);
            // The property written as 1005 is held at zero-based index 4 of the stored user.
            Assert.Equal("Hans Meier", m_wrapper.GetUserInfo("Meier").Properties[4]);
        }

        [Fact]
        public void ScriptReadsSettingsAndCounters()
        {
            // Stores a JSON setting whose password is encrypted with Belveza.Security.Utils, and a
            // configuration file under the folder that DownloadConfigFile reads.
            string folder = m_wrapper.CreateRepositoryPath("¶Administration¶GlobalSettings", ELOIXWrapper.ELODelimiter);
            string json = "{\"Pfad\":\"/scan\",\"Passwort\":\"" + Belveza.Security.Utils.EncryptPassword("geheim") + "\"}";
            m_wrapper.StoreDocument(NewFile("Scanner.json", json), null, "Scanner", null, DateTime.Now, DateTime.Now, null, null, null, folder, null);
            string config = m_wrapper.CreateRepositoryPath("¶Administration¶Config¶CONFIG_USER_APPLICATION", ELOIXWrapper.ELODelimiter);
            m_wrapper.StoreDocument(NewFile("client.ini", "[Ansicht]\nVorschau=1"), null, "client.ini", null, DateTime.Now, DateTime.Now, null, null, null, config, null);
            // The folder named here is never created, so the download has to write into a path
            // that does not exist yet.
            ELOComServerStack.TextParam = Path.Combine(TestEnvironment.Root, Guid.NewGuid().ToString("N"), "client.ini");
            string result = RunScript(@"
r.push(Elo.GetSetting('Scanner', 'Pfad¶Passwort¶Fehlt'), Elo.GetSetting('Unbekannt', 'Pfad'), Elo.DownloadConfigFile('client.ini', Elo.TextParam));
r.push(Elo.GetCounter('Rechnung', 1), Elo.GetCounter('Rechnung', 1), Elo.GetCounter('Rechnung', 0), Elo.GetCounterList());
r.push(Elo.SetScriptEvent('sEafterSearch', 'NachSuche', 0), Elo.SetScriptEvent('sEafterSearch', 'Anders', 0), Elo.GetScriptEvent('sEafterSearch', 0), Elo.GetScriptEvent('sEonTimer', 0));
r.push(Elo.SetCookie('Lauf', '7'), Elo.GetCookie('Lauf'));");
            // GetSetting returns the requested keys joined by ¶, with the password decrypted and
            // an empty value for a missing key. An unknown setting gives an empty line.
            // GetCounter(name, 1) counts up (1, then 2), and GetCounter(name, 0) reads 2 without
            // counting. The second SetScriptEvent for the same event gives -3 and keeps the first
            // script name, and an unset event reads 0.
            Assert.Equal("/scan¶geheim¶\n\ntrue\n1\n2\n2\n¶Rechnung¶\n8\n-3\nNachSuche\n0\n1\n7", result);
            Assert.Equal("[Ansicht]\nVorschau=1", File.ReadAllText(ELOComServerStack.TextParam));
            // The script event is stored in the active user's profile, so it is checked there
            // rather than through the script.
            Assert.Equal("NachSuche", m_wrapper.IndexServer.checkoutUserProfile(m_wrapper.ActiveUserId)["Client.1169.1.9.Options.EventScript."]);
        }

        /// <summary>Calls the REST route from another thread, as an outside program does, while the window's messages are pumped.</summary>
        private static string CallWhilePumping(string prefix, string pathAndQuery)
        {
            // Task.Run keeps the blocking request off this thread, so PumpUntil can go on
            // processing window messages until the answer arrives. Result rethrows any failure of
            // Call wrapped in an AggregateException.
            var call = System.Threading.Tasks.Task.Run(() => Call(prefix, pathAndQuery));
            TestEnvironment.PumpUntil(() => call.IsCompleted);
            return call.Result;
        }

        /// <summary>
        /// Runs a script through the REST route while the main window is open, checks that it
        /// navigated, searched and set the status, then shuts the window down through the route.
        /// </summary>
        [Fact]
        public void RestScriptDrivesTheMainWindowAndShutsItDown()
        {
            string meier = m_wrapper.CreateRepositoryPath("¶Kunden¶Meier", ELOIXWrapper.ELODelimiter);
            // StoreScript is used here instead of RunScript because this script runs through the
            // REST route, so it declares r and sets its own cookie.
            string script = StoreScript(@"
var r = [], kunden = Elo.LookupIndex('¶Kunden');
r.push(Elo.GotoPath('¶Kunden¶Meier'), Elo.GetEntryId(-1));
r.push(Elo.GotoId(kunden), Elo.GetEntryId(-1) == kunden);
// entries made below the opened root after it was read
var made = [];
for (var i = 0; i < 2; i++) { Elo.PrepareObject(0, 3, 0); Elo.ObjShort = 'Neu' + i; Elo.UpdateObject(); made.push(Elo.GetObjFromGuid(Elo.ObjGuid)); }
r.push(Elo.GotoId(made[0]), Elo.GetEntryId(-1) == made[0], Elo.StartFlow(4, made[1]), Elo.GetEntryId(-1) == made[1]);
Elo.PrepareObject(0, 3, 0);
Elo.ObjShort = 'Meier';
r.push(Elo.DoInvisibleSearch(), Elo.GetEntryId(268435456), Elo.GetEntryId(-2));
r.push(Elo.SelectView(4), Elo.SelectView(0), Elo.Status('Skript fertig'), Elo.GetPostDir() != '');
Elo.SetCookie('r', r.join('\n'));");
            ELOComServerStack.IsReady = false;
            using (FormCommander form = TestEnvironment.OpenMainWindow())
            using (var server = new ELOComServerREST(FreePort().ToString()))
            {
                Assert.Equal("200 0", CallWhilePumping(server.ListenerPrefix, "/runscript?sync=1&scriptname=" + script));
                // Trace: GotoPath and GotoId each give 1 and change the current entry read through
                // GetEntryId(-1). StartFlow(4, id) gives 1 and moves to that entry. The invisible
                // search gives 1 and its hit is the folder. GetEntryId(-2) gives -1. The two
                // SelectView calls give 1 and 4.
                Assert.Equal("1\n" + meier + "\n1\ntrue\n1\ntrue\n1\ntrue\n1\n" + meier + "\n-1\n1\n4\n1\ntrue", ELOComServerStack.Cookies["r"]);
                // The last navigation target was the second new folder, so it is the current
                // object once the script ends.
                Assert.Equal("Neu1", form.GetCurrentObject().ShortName);
                Assert.Equal("Skript fertig", form.Status);

                Assert.Equal("200 Shutdown", CallWhilePumping(server.ListenerPrefix, "/shutdown"));
                // The shutdown answer comes before the window closes, so the window's hiding is
                // awaited by pumping.
                TestEnvironment.PumpUntil(() => !form.Visible);
            }
        }

        [Fact]
        public void ScriptAsksTheUserThroughAutoDlg()
        {
            ELOComServerStack.IsReady = false;
            using (FormCommander form = TestEnvironment.OpenMainWindow())
            {
                // Both variables are assigned inside the callbacks and read after AnswerDialogs
                // returns.
                string result = null, title = null;
                NgxTests.AnswerDialogs(() => result = RunScript(@"
r.push(Elo.CreateAutoDlg('Angaben'), Elo.AddAutoDlgControl(20, 30, 'Name:', 'Meier'), Elo.AddAutoDlgControl(60, 20, 'Eilig', '0'));
r.push(Elo.ShowAutoDlg(), Elo.GetAutoDlgValue(1), Elo.GetAutoDlgValue(2));"),
                    f =>
                    {
                        // The callback fills the dialog as a user would: the first text box gets a
                        // name, the check box is ticked, and the accept button closes the dialog.
                        title = f.Text;
                        AllControls(f).OfType<TextBox>().First().Text = "Schulze";
                        AllControls(f).OfType<CheckBox>().First().Checked = true;
                        f.AcceptButton.PerformClick();
                        return true;
                    });
                Assert.Equal("Angaben", title);
                // Each call gives 1. The values are read by the order in which the controls were
                // added, starting at 1, and a ticked check box reads 1.
                Assert.Equal("1\n1\n1\n1\nSchulze\n1", result);
            }
        }

        [Fact]
        public void ScriptAsksForAFileThroughTheOpenSaveDialog()
        {
            string dir = Path.Combine(TestEnvironment.Root, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, "Export.txt");
            ELOComServerStack.IsReady = false;
            using (FormCommander form = TestEnvironment.OpenMainWindow())
            {
                string result = null, title = null;
                // Index 9 sets the dialog title and index 7 the starting folder. After
                // OpenSaveDialog(2) gives 1, index 3 holds the chosen path. Backslashes are
                // doubled so a Windows path survives inside the script's string literal.
                NgxTests.AnswerDialogs(() => result = RunScript("Elo.OpenSave[9] = 'Ziel wählen'; Elo.OpenSave[7] = '" + dir.Replace("\\", "\\\\") + "'; r.push(Elo.OpenSaveDialog(2), Elo.OpenSave[3]);"),
                    f =>
                    {
                        title = f.Text;
                        // The exact ComboBox type with DropDown style picks the editable file name
                        // box and skips other combo boxes and subclasses.
                        AllControls(f).OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = file;
                        // the dialog lists its folder in a thread of its own: it is answered when that is done
                        for (DateTime end = DateTime.Now.AddMilliseconds(500); DateTime.Now < end; )
                            Application.DoEvents();
                        ((Button)f.AcceptButton).PerformClick();
                        return true;
                    });
                Assert.Equal("Ziel wählen", title);
                Assert.Equal("1\n" + file, result);
            }
        }

        /// <summary>
        /// Adds a tab, a group and a button from a script, then clicks the button and waits for the
        /// script it names to set its cookie.
        /// </summary>
        [Fact]
        public void ScriptAddsARibbonButtonThatRunsAScript()
        {
            string target = StoreScript("Elo.SetCookie('geklickt', 'ja');");
            ELOComServerStack.IsReady = false;
            using (FormCommander form = TestEnvironment.OpenMainWindow())
            {
                Assert.Equal("1\n1\n1\n0", RunScript("r.push(Elo.AddRibbonTab('tabSkripte', 'Skripte', 0), Elo.AddRibbonGroup('tabSkripte', 'grpMeine', 'Meine Skripte', 0), " +
                    "Elo.AddRibbonButton('tabSkripte', 'grpMeine', '" + target + "', 'Startet das Skript', 0), Elo.AddRibbonGroup('tabFehlt', 'x', 'x', 0));"));
                DevExpress.XtraBars.Ribbon.RibbonPageGroup group = form.Ribbon.Pages.Single(p => p.Text == "Skripte").Groups.Single();
                Assert.Equal("Meine Skripte", group.Text);
                TestEnvironment.ClickItem(group.ItemLinks.Single().Item);
                // The click runs the target script later, so the cookie is awaited by pumping.
                TestEnvironment.PumpUntil(() => ELOComServerStack.Cookies["geklickt"] == "ja");
            }
        }

        /// <summary>
        /// DoExecute ends in a script error. RunScript would fail on that error, so the run and the
        /// error handler are set up here directly.
        /// </summary>
        [Fact]
        public void DoExecuteEndsAtTheWindowsShell()
        {
            // The script opens a newly written file through DoExecute.
            string name = StoreScript("Elo.DoExecute('" + NewFile("Notiz.txt", "x") + "');");
            var errors = new List<string>();
            ScriptErrorOccuredEventHandler handler = (s, e) => errors.Add(e.Message);
            ScriptErrorManager.GetInstance().ScriptErrorOccured += handler;
            try
            {
                // a main window still listening shows the error too
                NgxTests.AnswerDialogs(() => new ELOComServer().RunEloScript(name));
            }
            finally
            {
                ScriptErrorManager.GetInstance().ScriptErrorOccured -= handler;
            }
            // ShellExecute of Windows' shell32, which this machine lacks
            Assert.Contains("shell32", errors.Single());
        }

        /// <summary>
        /// The client application singleton shares the test's repository session, navigates the
        /// main window, and adds ribbon items whose clicks reach the handler hooked through its
        /// interface.
        /// </summary>
        [Fact]
        public void ClientApplicationAndItsRibbonForwardToTheMainWindow()
        {
            string meier = m_wrapper.CreateRepositoryPath("¶Kunden¶Meier", ELOIXWrapper.ELODelimiter);
            ELOComServerStack.IsReady = false;
            using (FormCommander form = TestEnvironment.OpenMainWindow())
            {
                ELOClientApplication app = ELOClientApplication.GetInstance();
                // Same instance, not an equal copy: the application uses the session opened by the
                // constructor.
                Assert.Same(m_wrapper, app.IXWrapper);
                app.GotoPath("¶Kunden¶Meier");
                Assert.Equal(meier, app.GetCurrentObject().ID.ToString());

                // The new tab is the last ribbon page, which is how it is found below.
                ECMCommander.Interfaces.IRibbonTab tab = app.Ribbon.AddTab();
                tab.Caption = "Plugin";
                ECMCommander.Interfaces.IRibbonGroup group = tab.AddGroup();
                group.Caption = "Werkzeuge";
                ECMCommander.Interfaces.IRibbonButton button = group.AddButton();
                button.Caption = "Prüfen";
                object clicked = null;
                button.HookButtonClicked((s, e) => clicked = s);
                DevExpress.XtraBars.Ribbon.RibbonPage page = form.Ribbon.Pages.Last();
                Assert.Equal("Plugin|Werkzeuge|Prüfen", page.Text + "|" + page.Groups[0].Text + "|" + page.Groups[0].ItemLinks[0].Item.Caption);
                TestEnvironment.ClickItem(page.Groups[0].ItemLinks[0].Item);
                // The click handler receives the interface button itself as sender, not the
                // underlying ribbon item.
                Assert.Same(button, clicked);
            }
        }
    }
}
