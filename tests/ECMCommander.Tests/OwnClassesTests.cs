/*
 * Each test sets up files or repository objects, drives a form through its private controls
 * reached with TestEnvironment.Field, and checks what the form then shows or writes. NewFolder,
 * Store and Read give each test its own folder under the test root and carry text files into and
 * out of the repository. RunGitTransfer sets the export, import and preview boxes, clicks start
 * and returns the log. Tests that change the selected language or Program.ProfileManager set
 * German or the earlier store back in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Configuration;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Grid;
using ECMCommander.Configuration;
using ECMCommander.Forms;
using ECMCommander.Localization;
using Xunit;
using static ECMCommander.Tests.TestEnvironment;

namespace ECMCommander.Tests
{
    /// <summary>
    /// The rules of the program's own helper classes (translation, profile store, file names of the
    /// Git transfer, .properties files, Markdown), each through the window that uses it.
    /// </summary>
    public class OwnClassesTests
    {
        private static string NewFolder()
        {
            // Names the folder with the first 8 of a new GUID's 32 hex digits (format "N" has no
            // dashes).
            string dir = Path.Combine(Root, Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(dir);
            return dir;
        }

        private static string Store(IELOIXWrapper wrapper, string parentId, string name, string fileName, string text)
        {
            // Each stored file gets a new folder, so two stores with the same file name (a.txt
            // twice below) do not clash on disk.
            string file = Path.Combine(NewFolder(), fileName);
            File.WriteAllText(file, text);
            // The returned string is what the tests use as the document's id, for Read and
            // GetDocumentVersions.
            return wrapper.StoreDocument(file, null, name, string.Empty, DateTime.Now, DateTime.Now, string.Empty, new string[0], new string[0], parentId, string.Empty);
        }

        private static string Read(IELOIXWrapper wrapper, string guid)
        {
            string copy = Path.Combine(NewFolder(), "copy");
            // The path is passed by ref, so the file is read from whatever path DownloadDocument
            // leaves in copy.
            wrapper.DownloadDocument(guid, ref copy);
            return File.ReadAllText(copy);
        }

        [Fact]
        public void LoginWindowTakesTheLanguageFileKeepsUntranslatedTextGermanAndSwitchesBack()
        {
            using (FormLogin form = new FormLogin())
            {
                form.Show();
                ComboBoxEdit language = Field<ComboBoxEdit>(form, "cmbLanguage");
                Control user = Field<Control>(form, "lblUserName");
                Control sso = Field<Control>(form, "lblSSOMessage");
                try
                {
                    // Picks the language by its index in Translator.SupportedLanguages, so the
                    // combo's items must follow that array's order.
                    language.SelectedIndex = Array.IndexOf(Translator.SupportedLanguages, "fr");
                    Assert.Equal("Nom d'utilisateur", user.Text);
                    // fr.txt has no line for it
                    Assert.Equal("Der Benutzer wird mittels SSO beglaubigt", sso.Text);

                    // each switch starts from the German text, not from the last language
                    language.SelectedIndex = Array.IndexOf(Translator.SupportedLanguages, "en");
                    // Under English the SSO label is translated too, though under French it stayed
                    // German.
                    Assert.Equal("User name", user.Text);
                    Assert.Equal("The user is authenticated by SSO", sso.Text);
                }
                finally
                {
                    // Done in finally, so a failing assertion does not leave later tests with a
                    // foreign language.
                    language.SelectedIndex = Array.IndexOf(Translator.SupportedLanguages, "de");
                }
                Assert.Equal("Benutzername", user.Text);
                Assert.Equal("Der Benutzer wird mittels SSO beglaubigt", sso.Text);
            }
        }

        [Fact]
        public void StoredProfileKeepsThePasswordEncryptedAndTheLoginWindowSignsInWithIt()
        {
            string url = NewRepositoryUrl();
            // Signs in once straight through a wrapper on the new repository, apart from the login
            // window.
            new ELOIXWrapper(new ELOIXConfig { IndexServerURL = url, UserName = "Administrator", Password = "geheim" }).Login();
            string file = Path.Combine(NewFolder(), "ConnectionProfiles.json");
            // LastServerURL equals the profile's url, which is what makes the login window
            // preselect this profile.
            ConnectionProfileManager store = new ConnectionProfileManager { FileName = file, LastServerURL = url };
            store.Profiles.Add(new ConnectionProfile { ProfileName = "Archiv", IndexServerURL = url, UserName = "Administrator", PasswordDecrypted = "geheim" });
            store.Save();
            // Only the absence of the clear text is checked; what the file holds instead is not
            // examined.
            Assert.DoesNotContain("geheim", File.ReadAllText(file));

            ConnectionProfileManager before = Program.ProfileManager;
            // The profile is loaded back from the file, so the login below depends on the saved
            // form of the password being read back.
            Program.ProfileManager = ConnectionProfileManager.Load(file);
            Program.ELOIXWrapper = null;
            try
            {
                using (FormLogin form = new FormLogin())
                {
                    form.Show();
                    // the last server's profile is preselected with its stored password
                    Assert.True(form.RememberPassword);
                    Assert.Equal("Administrator", form.ELOUserName);
                    AutoResetEvent done = new AutoResetEvent(false);
                    // User and password are null, so the credentials can only come from the
                    // preselected profile.
                    form.DoLogin(null, null, null, done);
                    PumpUntil(() => done.WaitOne(0));
                    Assert.True(form.LoginOk);
                    // The new wrapper's configuration carries the profile's url, so the login went
                    // to that server.
                    Assert.Equal(url, Program.ELOIXWrapper.Config.IndexServerURL);
                }
            }
            finally
            {
                Program.ProfileManager = before;
            }
        }

        /// <summary>
        /// Checks export or import (never both) and the preview box, then clicks start; the log is
        /// read right after PerformClick, so the transfer must be done when the click returns.
        /// </summary>
        private static string RunGitTransfer(FormGitExportImport form, bool export, bool preview)
        {
            Field<CheckEdit>(form, "chkExport").Checked = export;
            Field<CheckEdit>(form, "chkImport").Checked = !export;
            Field<CheckEdit>(form, "chkPreview").Checked = preview;
            Field<SimpleButton>(form, "cmdStart").PerformClick();
            return Field<MemoEdit>(form, "memoLog").Text;
        }

        [Fact]
        public void GitImportFindsDocumentsBackByTheirFileNames()
        {
            IELOIXWrapper wrapper = LoginNewRepository();
            // A folder name with a colon; as the expected log shows, ':' and '?' in names become
            // '_' in file names, so it is exported as "Skripte_ alt".
            string folder = wrapper.CreateRepositoryPath("¶Administration¶Skripte: alt", "¶");
            string report = Store(wrapper, folder, "Bericht: Mai", "b.txt", "eins");
            string version = Store(wrapper, folder, "Version 1.0", "ohne-endung", "eins");
            // "a:b" and "a?b" both map to a_b.txt, giving the conflict below; "c_d" and "c:d" both
            // map to c_d.txt, and the document whose name is already c_d is the one matched.
            Store(wrapper, folder, "a:b", "a.txt", "a");
            Store(wrapper, folder, "a?b", "a.txt", "a");
            string plain = Store(wrapper, folder, "c_d", "c.txt", "c");
            Store(wrapper, folder, "c:d", "c.txt", "c");
            string dir = NewFolder();

            using (FormGitExportImport form = new FormGitExportImport(wrapper, folder))
            {
                form.Show();
                Field<ButtonEdit>(form, "txtExportDir").Text = dir;
                // Checks the tree's first node, the folder the form was opened with, so the export
                // covers it.
                Field<DevExpress.XtraTreeList.TreeList>(form, "treeList").Nodes[0].CheckState = CheckState.Checked;
                RunGitTransfer(form, true, false);
                string exported = Path.Combine(dir, "Skripte_ alt");
                // New content in two exported files, one with and one without an extension, so the
                // import has changes to find.
                File.WriteAllText(Path.Combine(exported, "Bericht_ Mai.txt"), "zwei");
                File.WriteAllText(Path.Combine(exported, "Version 1.0"), "zwei");

                // Import with preview checked; its log is read to see how each file is matched
                // back to its document.
                string log = RunGitTransfer(form, false, true);
                Assert.Contains("Ordner vorhanden: Skripte_ alt -> Skripte: alt", log);
                Assert.Contains("AKTUALISIEREN Dokument: Bericht_ Mai.txt -> Bericht: Mai", log);
                Assert.Contains("AKTUALISIEREN Dokument: Version 1.0 -> Version 1.0", log);
                // two documents give this name: skipped; of two, the one so named wins
                Assert.Contains("KONFLIKT Dokument 'a_b.txt'", log);
                Assert.Contains("AKTUALISIEREN Dokument: c_d.txt -> c_d", log);
                // No file is new, so nothing is listed to be created.
                Assert.DoesNotContain("ANLEGEN", log);

                // The real import run, after which the changed files' content is in their
                // documents.
                RunGitTransfer(form, false, false);
                Assert.Equal("zwei", Read(wrapper, report));
                Assert.Equal("zwei", Read(wrapper, version));
                // c_d.txt was not changed on disk, yet its document has two versions after the
                // import.
                Assert.Equal(2, wrapper.GetDocumentVersions(plain).Length);
            }
        }

        [Fact]
        public void LocalizationEditorReadsAndWritesPropertiesWithEscapes()
        {
            string dir = NewFolder();
            File.WriteAllText(Path.Combine(dir, "texte_de.properties"),
                "# Kommentar\n! noch einer\ngruss = Hallo Welt\ntitel\\ seite\\ :Startseite\nmehrzeilig=erste \\\n    zweite\numlaut=Gr\\u00fc\\u00dfe\n");
            File.WriteAllText(Path.Combine(dir, "texte_cs.properties"), "gruss=Ahoj\n");
            // A value with a leading space, a colon, a tab, an equals sign, a newline and
            // non-ASCII letters, so that writing must escape it.
            string value = " Dobrý den:\tČ=1\nkonec";

            using (FormLocalizationEditor editor = new FormLocalizationEditor(dir))
            {
                editor.Show();
                GridView view = Field<GridView>(editor, "m_view");
                // columns in file order: texte_cs, texte_de
                Assert.Equal(new[] { "gruss|Hallo Welt", "titel seite |Startseite", "mehrzeilig|erste zweite", "umlaut|Grüße" },
                    Enumerable.Range(0, view.RowCount).Select(i => view.GetRowCellValue(i, "Key") + "|" + view.GetRowCellValue(i, "Lang_1")));
                // Writes the value into the texte_cs cell of the umlaut row, a key the cs file did
                // not have.
                view.SetRowCellValue(3, "Lang_0", value);
                ClickItem(Field<DevExpress.XtraBars.BarItem>(editor, "m_btnSave"));
            }

            // the files are written anew: comments dropped, every key in each file, escaped as Latin-1
            Assert.Equal("gruss=Hallo Welt\ntitel\\ seite\\ =Startseite\nmehrzeilig=erste zweite\numlaut=Gr\\u00fc\\u00dfe\n",
                File.ReadAllText(Path.Combine(dir, "texte_de.properties")));
            Assert.Contains("umlaut=\\ Dobr\\u00fd den:\\t\\u010c=1\\nkonec\n", File.ReadAllText(Path.Combine(dir, "texte_cs.properties")));
            // A second editor reads the files back: the value and the key's trailing escaped space
            // must come out exactly as before.
            using (FormLocalizationEditor editor = new FormLocalizationEditor(dir))
            {
                GridView view = Field<GridView>(editor, "m_view");
                Assert.Equal(value, view.GetRowCellValue(3, "Lang_0"));
                Assert.Equal("titel seite ", view.GetRowCellValue(1, "Key"));
            }
        }

        [Fact]
        public void MarkdownButtonShowsTheDocumentAsHtml()
        {
            IELOIXWrapper wrapper = LoginNewRepository();
            // Markdown with a heading, bold and italic text, inline code containing '<', a link
            // whose query has '&', a list, a table and a fenced code block, each checked below in
            // the HTML.
            string guid = Store(wrapper, "1", "Hilfe", "Hilfe.md",
                "# Hilfe zu C#\n\nText mit **fett**, *kursiv*, `a < b` und [Link](http://x.example/?a=1&b=2).\n\n- eins\n- zwei\n\n| Feld | Wert |\n|---|---|\n| A | 1 |\n\n```\nif (a < b) {}\n```\n");

            using (FormCommander form = OpenMainWindow())
            {
                ClickNavigation(form, "nbiArchive");
                UI.ArchiveTreeNew tree = Field<UI.ArchiveTreeNew>(form, "arcTree");
                PumpUntil(() => tree.Visible && tree.RowCount > 1);
                Assert.True(tree.SelectObject(guid));
                DevExpress.XtraBars.BarItem button = Field<DevExpress.XtraBars.BarItem>(form, "m_btnMarkdownHtml");
                // The Markdown button becomes visible only after the selection is handled, so the
                // test waits for it.
                PumpUntil(() => button.Visibility == DevExpress.XtraBars.BarItemVisibility.Always);
                ClickItem(button);

                UI.Preview.PreviewWebControl web = Field<UI.Preview.PreviewWebControl>(form, "pvcWeb");
                Assert.True(web.Visible);
                // The web preview shows a file, read here from FileName; '<' and '&' must come out
                // as entities both in code and in the link's href.
                string html = File.ReadAllText(web.FileName);
                Assert.Contains("<title>", html);
                Assert.Contains("<h1>Hilfe zu C#</h1>", html);
                Assert.Contains("<p>Text mit <strong>fett</strong>, <em>kursiv</em>, <code>a &lt; b</code> und <a href=\"http://x.example/?a=1&amp;b=2\">Link</a>.</p>", html);
                Assert.Contains("<ul>\n<li>eins</li>\n<li>zwei</li>\n</ul>", html);
                Assert.Contains("<tr><th>Feld</th><th>Wert</th></tr>\n<tr><td>A</td><td>1</td></tr>", html);
                Assert.Contains("<pre><code>if (a &lt; b) {}</code></pre>", html);
            }
        }
    }
}
