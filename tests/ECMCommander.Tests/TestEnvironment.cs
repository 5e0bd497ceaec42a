using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Configuration;
using DevExpress.XtraBars;
using ECMCommander.ComServer;
using ECMCommander.Configuration;
using ECMCommander.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ECMCommander.Tests
{
    /// <summary>
    /// Test set-up: the stand-in repositories and the user's settings go to a fresh folder, and
    /// window code waits by pumping the message loop.
    /// </summary>
    internal static class TestEnvironment
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "ECMCommanderTests", Guid.NewGuid().ToString("N"));

        static TestEnvironment()
        {
            Environment.SetEnvironmentVariable("ECMCOMMANDER_STUB_DATA", Path.Combine(Root, "stub"));
            Environment.SetEnvironmentVariable("MONO_IOMAP", "all");
            // the user's settings (ApplicationData: profiles, postbox, UI settings) in the test folder
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "config"));
        }

        /// <summary>A repository URL of its own for each caller.</summary>
        public static string NewRepositoryUrl()
        {
            return "http://localhost:9090/ix-T" + Guid.NewGuid().ToString("N").Substring(0, 8) + "/ix";
        }

        /// <summary>
        /// Signs in to a new stand-in repository as its administrator, as the login window does
        /// (the first login creates the repository), and makes it the program's connection.
        /// </summary>
        public static IELOIXWrapper LoginNewRepository(string user = "Administrator", string password = "geheim")
        {
            ELOIXConfig config = new ELOIXConfig { IndexServerURL = NewRepositoryUrl(), UserName = user, Password = password };
            ELOIXWrapper wrapper = new ELOIXWrapper(config);
            wrapper.Login();
            Program.ELOIXWrapper = wrapper;
            return wrapper;
        }

        /// <summary>
        /// Opens the main window on Program.ELOIXWrapper as Program does after a good login
        /// (settings and profiles loaded first) and waits until it is ready.
        /// </summary>
        public static FormCommander OpenMainWindow()
        {
            if (Program.Config == null)
                Program.Config = ECMCommanderConfig.Load();
            if (Program.ProfileManager == null)
                Program.ProfileManager = ConnectionProfileManager.Load();
            FormCommander form = new FormCommander(Program.ELOIXWrapper);
            // the program has one main window; a test's closed window leaves the static job list,
            // the script errors and the automation stack, as the program's end does
            form.Disposed += (s, e) =>
            {
                ECMCommander.ELOJobManager.JobList.ListChanged -=
                    (System.ComponentModel.ListChangedEventHandler)Delegate.CreateDelegate(typeof(System.ComponentModel.ListChangedEventHandler), form, "JobList_ListChanged");
                Belveza.Runtime.Scripting.ScriptErrorManager.GetInstance().ScriptErrorOccured -=
                    (Belveza.Runtime.Scripting.ScriptErrorOccuredEventHandler)Delegate.CreateDelegate(typeof(Belveza.Runtime.Scripting.ScriptErrorOccuredEventHandler), form, "FormCommander_ScriptErrorOccured");
                ELOComServerStack.MainForm = null;
            };
            form.Show();
            PumpUntil(() => form.IsHandleCreated && ELOComServerStack.IsReady);
            Application.DoEvents();
            return form;
        }

        /// <summary>A field of the form (control, ribbon item ...) by its name.</summary>
        public static T Field<T>(object form, string fieldName)
        {
            return (T)form.GetType().GetField(fieldName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(form);
        }

        /// <summary>A field of the object or of one of its base classes, by its name.</summary>
        public static T Get<T>(object obj, string name)
        {
            for (Type t = obj.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (f != null)
                    return (T)f.GetValue(obj);
            }
            throw new MissingFieldException(obj.GetType().Name, name);
        }

        /// <summary>A page of a letter: lines of text only, no image (fonts from PDFsharp's Segoe WP resolver).</summary>
        public static void DrawLetter(PdfSharp.Pdf.PdfPage page)
        {
            if (PdfSharp.Fonts.GlobalFontSettings.FontResolver == null)
                PdfSharp.Fonts.GlobalFontSettings.FontResolver = new PdfSharp.Snippets.Font.SegoeWpFontResolver();
            using (var g = PdfSharp.Drawing.XGraphics.FromPdfPage(page))
                for (int i = 0; i < 30; i++)
                    g.DrawString("Sehr geehrte Damen und Herren, anbei unsere Rechnung Nr. 4711 vom 3. Mai.", new PdfSharp.Drawing.XFont("Segoe WP", 11), PdfSharp.Drawing.XBrushes.Black, 60, 80 + i * 22);
        }

        /// <summary>The number of dark pixels (such as text) of the image.</summary>
        public static int DarkPixels(System.Drawing.Image image)
        {
            var bitmap = (System.Drawing.Bitmap)image;
            int dark = 0;
            for (int y = 0; y < bitmap.Height; y++)
                for (int x = 0; x < bitmap.Width; x++)
                    if (bitmap.GetPixel(x, y).GetBrightness() < 0.5f)
                        dark++;
            return dark;
        }

        /// <summary>All controls below root, at every depth.</summary>
        public static IEnumerable<Control> AllControls(Control root)
        {
            return root.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(AllControls(c)));
        }

        /// <summary>
        /// Clicks the ribbon/bar item held in the form's field fieldName as a user does: the
        /// DevExpress stand-in's click (a check item toggles, then ItemClick is raised).
        /// </summary>
        public static void ClickItem(object form, string fieldName)
        {
            ClickItem(Field<BarItem>(form, fieldName));
        }

        public static void ClickItem(BarItem item)
        {
            BarItemLink link = ((List<BarItemLink>)typeof(BarItem).GetField("m_links", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(item)).FirstOrDefault();
            typeof(BarItem).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(item, new object[] { link });
            Application.DoEvents();
        }

        /// <summary>Clicks an item of the navigation bar at the bottom (nbiArchive, nbiPostbox, nbiSearch ...).</summary>
        public static void ClickNavigation(object form, string fieldName)
        {
            ToolStripItem item = Field<ToolStripItem>(form, fieldName);
            // as a mouse click does: the bar reports the clicked item
            typeof(ToolStrip).GetMethod("OnItemClicked", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(item.Owner, new object[] { new ToolStripItemClickedEventArgs(item) });
            Application.DoEvents();
        }

        public static void PumpUntil(Func<bool> condition, int timeoutMs = 20000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(timeoutMs);
            while (!condition())
            {
                if (DateTime.Now > end)
                    throw new TimeoutException("Bedingung nicht erreicht");
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }
    }
}
