/*
 * Dialog that runs a PowerShell flows report script once for each checked package. On construction
 * it prefills the profile from the connection registry and loads packages: a generated script runs
 * from a temp file, prints JSON, and the parsed PackageEntry list fills the checklist on the UI
 * thread. The run button validates the input, then a thread-pool worker starts RunFlowsReport.ps1
 * for the packages one after another and streams all output to the log through AppendLog.
 * m_running and the disabled run button block a second run until the UI-thread completion callback
 * clears them and offers to open HTML reports written since m_runStartTime.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Newtonsoft.Json.Linq;

namespace ECMCommander.Forms
{
    public class FormFlowsReport : XtraForm
    {
        #region UI controls

        private TextEdit m_txtProfile;
        private CheckedListBoxControl m_clbPackages;
        private SimpleButton m_btnLoadPackages;
        private TextEdit m_txtExportDir;
        private SimpleButton m_btnBrowseExportDir;
        private CheckEdit m_chkShowDetails;
        private SimpleButton m_btnRun;
        private SimpleButton m_btnOpenFolder;
        private MemoEdit m_log;

        #endregion

        /// <summary>
        /// LoadPackagesAsync expects ELOFlowsReport.psm1 in the same folder as this script.
        /// </summary>
        private readonly string m_scriptPath;
        /// <summary>
        /// Set on the UI thread when a run starts. OfferToOpenNewReports compares report write
        /// times against it.
        /// </summary>
        private DateTime m_runStartTime;
        /// <summary>
        /// True from the start of a run until the completion callback, and read and written only on
        /// the UI thread.
        /// </summary>
        private bool m_running;

        public FormFlowsReport()
        {
            m_scriptPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Scripts", "FlowsReport", "RunFlowsReport.ps1");

            InitializeComponent();
            Localization.Translator.Translate(this);

            // Vorausfüllen vom aktiven Profil (falls vorhanden)
            string active = ResolveActiveProfileName();
            if (!string.IsNullOrEmpty(active)) m_txtProfile.Text = active;

            // Loads with the prefilled profile. An empty profile makes the query call
            // Open-ELOConnection without -Profile.
            LoadPackagesAsync();
        }

        private static string ResolveActiveProfileName()
        {
            // Yields null when the registry or active profile is missing or any exception occurs,
            // so the profile box keeps its default.
            try { return Program.ConnectionRegistry?.ActiveProfile?.ProfileName; }
            catch { return null; }
        }

        #region designer

        /// <summary>
        /// m_log is added first so its Fill docking is laid out after both panels and takes only
        /// the space between them.
        /// </summary>
        private void InitializeComponent()
        {
            this.Text = "ELO Flows-Bericht";
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new Size(720, 560);
            this.MinimizeBox = false;

            Panel panelTop = new Panel() { Dock = DockStyle.Top, Height = 230, Padding = new Padding(12) };

            LabelControl lbProfile = new LabelControl() { Text = "Profil:", Left = 0, Top = 4, Width = 90 };
            m_txtProfile = new TextEdit() { Left = 96, Top = 0, Width = 250 };

            LabelControl lbPackages = new LabelControl() { Text = "Pakete:", Left = 0, Top = 32, Width = 90 };
            m_clbPackages = new CheckedListBoxControl() { Left = 96, Top = 28, Width = 470, Height = 130, CheckOnClick = true };
            m_btnLoadPackages = new SimpleButton() { Text = "Pakete laden", Left = 572, Top = 28, Width = 120, Height = 22 };
            m_btnLoadPackages.Click += (s, e) => LoadPackagesAsync();

            LabelControl lbExport = new LabelControl() { Text = "Exportverzeichnis:", Left = 0, Top = 168, Width = 90 };
            m_txtExportDir = new TextEdit() { Left = 96, Top = 164, Width = 470, Text = @"C:\temp\FlowsDocu" };
            m_btnBrowseExportDir = new SimpleButton() { Text = "...", Left = 572, Top = 164, Width = 40, Height = 20 };
            m_btnBrowseExportDir.Click += new EventHandler(BtnBrowseExportDir_Click);
            m_chkShowDetails = new CheckEdit() { Text = "Details anzeigen (Konsolenausgabe)", Left = 96, Top = 192, Width = 320 };

            panelTop.Controls.Add(lbProfile);
            panelTop.Controls.Add(m_txtProfile);
            panelTop.Controls.Add(lbPackages);
            panelTop.Controls.Add(m_clbPackages);
            panelTop.Controls.Add(m_btnLoadPackages);
            panelTop.Controls.Add(lbExport);
            panelTop.Controls.Add(m_txtExportDir);
            panelTop.Controls.Add(m_btnBrowseExportDir);
            panelTop.Controls.Add(m_chkShowDetails);

            Panel panelBottom = new Panel() { Dock = DockStyle.Bottom, Height = 40, Padding = new Padding(12, 6, 12, 6) };
            m_btnRun = new SimpleButton() { Text = "Bericht erstellen", Left = 0, Top = 4, Width = 150, Height = 26 };
            m_btnRun.Click += BtnRun_Click;
            m_btnOpenFolder = new SimpleButton() { Text = "Exportordner öffnen", Left = 158, Top = 4, Width = 160, Height = 26 };
            m_btnOpenFolder.Click += (s, e) => OpenExportFolder();

            panelBottom.Controls.Add(m_btnRun);
            panelBottom.Controls.Add(m_btnOpenFolder);

            m_log = new MemoEdit() { Dock = DockStyle.Fill };
            m_log.Properties.ReadOnly = true;
            m_log.Properties.ScrollBars = ScrollBars.Vertical;
            m_log.Font = new Font(FontFamily.GenericMonospace, 8.5f);

            this.Controls.Add(m_log);
            this.Controls.Add(panelBottom);
            this.Controls.Add(panelTop);
        }

        #endregion

        #region export directory

        private void BtnBrowseExportDir_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dlg = new FolderBrowserDialog())
            {
                // The browser starts at the current path only if that folder exists. Cancel keeps
                // the text.
                if (!string.IsNullOrEmpty(m_txtExportDir.Text) && Directory.Exists(m_txtExportDir.Text))
                    dlg.SelectedPath = m_txtExportDir.Text;

                if (dlg.ShowDialog(this) == DialogResult.OK)
                    m_txtExportDir.Text = dlg.SelectedPath;
            }
        }

        private void OpenExportFolder()
        {
            string dir = m_txtExportDir.Text.Trim();
            // A failed create is ignored. The second Exists check then decides between opening
            // Explorer and showing a message.
            if (!Directory.Exists(dir))
            {
                try { Directory.CreateDirectory(dir); } catch { }
            }
            if (Directory.Exists(dir))
                Process.Start(new ProcessStartInfo("explorer.exe", "\"" + dir + "\"") { UseShellExecute = true });
            else
                XtraMessageBox.Show(this, "Verzeichnis nicht gefunden:\r\n" + dir);
        }

        private void AppendLog(string text)
        {
            // Called from worker threads and process output events. BeginInvoke reposts the call
            // to the UI thread without blocking the caller, and the reposted call takes the path
            // below.
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => AppendLog(text)));
                return;
            }

            // The whole Text is rebuilt, then the caret moves to the end so the newest line
            // scrolls into view.
            m_log.Text += text + Environment.NewLine;
            m_log.SelectionStart = m_log.Text.Length;
            m_log.ScrollToCaret();
        }

        #endregion

        #region Pakete laden

        private class PackageEntry
        {
            public string Name;
            public string Guid;

            /// <summary>
            /// The checklist displays each entry through ToString, so it shows package names.
            /// </summary>
            public override string ToString() { return Name; }
        }

        private void LoadPackagesAsync()
        {
            // If the module is missing, only a warning is logged and the existing list items stay.
            if (string.IsNullOrEmpty(m_scriptPath) || !File.Exists(Path.Combine(Path.GetDirectoryName(m_scriptPath), "ELOFlowsReport.psm1")))
            {
                AppendLog("WARNUNG: ELOFlowsReport.psm1 wurde nicht gefunden unter " + Path.GetDirectoryName(m_scriptPath));
                return;
            }

            // Stays disabled until the worker posts its result, which prevents overlapping loads
            // from the button.
            m_btnLoadPackages.Enabled = false;
            m_clbPackages.Items.Clear();
            AppendLog("Lade Paketliste ...");

            // The profile is read here on the UI thread because the worker must not touch
            // controls.
            string profile = m_txtProfile.Text.Trim();
            ThreadPool.QueueUserWorkItem(_ =>
            {
                List<PackageEntry> packages = null;
                string error = null;
                // Any failure, such as a nonzero exit or invalid JSON, is kept as a message and
                // reported on the UI thread.
                try { packages = QueryPackages(profile); }
                catch (Exception ex) { error = ex.Message; }

                this.BeginInvoke(new Action(() =>
                {
                    m_btnLoadPackages.Enabled = true;
                    if (error != null) { AppendLog("Fehler beim Laden der Pakete: " + error); return; }

                    foreach (PackageEntry p in packages)
                        m_clbPackages.Items.Add(p, false);
                    AppendLog(packages.Count + " Paket(e) geladen.");
                }));
            });
        }

        /// <summary>
        /// Holt die Paketliste direkt über SwxPS4ELO (Get-ELOPackage).
        /// </summary>
        private List<PackageEntry> QueryPackages(string profile)
        {
            StringBuilder sb = new StringBuilder();
            // 'Stop' turns non-terminating cmdlet errors into terminating ones; the error then
            // lands on stderr and RunPowerShellScript reports it through the exit code.
            sb.AppendLine("$ErrorActionPreference = 'Stop'");
            // -Force re-imports the module even if it is already loaded in this session.
            sb.AppendLine("Import-Module SwxPS4ELO -Force -WarningAction SilentlyContinue");
            if (!string.IsNullOrEmpty(profile))
                sb.AppendLine("$conn = Open-ELOConnection -Profile '" + profile.Replace("'", "''") + "'");
            else
                sb.AppendLine("$conn = Open-ELOConnection");
            // finally runs Close-ELOConnection even when Get-ELOPackage throws.
            sb.AppendLine("try {");
            // The lowercase name and guid are renamed to Name and Guid, the keys parsed below.
            // -Compress keeps the JSON on one line.
            sb.AppendLine("  Get-ELOPackage -Connection $conn | Select-Object @{N='Name';E={$_.name}}, @{N='Guid';E={$_.guid}} | ConvertTo-Json -Compress");
            sb.AppendLine("} finally {");
            sb.AppendLine("  Close-ELOConnection");
            sb.AppendLine("}");

            // No callback is passed, so output is only collected, not streamed.
            string output = RunPowerShellScript(sb.ToString(), null);
            List<PackageEntry> result = new List<PackageEntry>();
            // Output with no text yields an empty list, and the UI then reports 0 packages.
            if (string.IsNullOrWhiteSpace(output)) return result;

            string json = output.Trim();
            // ConvertTo-Json emits a bare object for a single package. Wrapping it, as
            // {"Name":"A"} becomes [{"Name":"A"}], lets JArray.Parse handle both shapes.
            if (!json.StartsWith("[")) json = "[" + json + "]";

            JArray arr = JArray.Parse(json);
            foreach (JToken item in arr)
                result.Add(new PackageEntry { Name = item.Value<string>("Name"), Guid = item.Value<string>("Guid") });

            // Sorting ignores case, so "beta" and "Alpha" come out as Alpha, beta.
            return result.OrderBy(p => p.Name, StringComparer.OrdinalIgnoreCase).ToList();
        }

        /// <summary>
        /// Führt einen PowerShell-Skripttext über eine temporäre .ps1-Datei aus.
        /// Die stdout-Zeilen werden optional live an onOutputLine gemeldet.
        /// </summary>
        private static string RunPowerShellScript(string scriptBody, Action<string> onOutputLine)
        {
            // The "N" GUID format gives 32 hex digits with no hyphens, so parallel calls never
            // share a file.
            string tempFile = Path.Combine(Path.GetTempPath(), "ECMCommanderFlowsQuery_" + Guid.NewGuid().ToString("N") + ".ps1");
            // Encoding.UTF8 writes a byte order mark, which makes Windows PowerShell read
            // non-ASCII characters such as umlauts correctly.
            File.WriteAllText(tempFile, scriptBody, Encoding.UTF8);

            try
            {
                ProcessStartInfo psi = new ProcessStartInfo("powershell.exe", "-NoProfile -ExecutionPolicy Bypass -File \"" + tempFile + "\"")
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true
                };

                StringBuilder stdout = new StringBuilder();
                StringBuilder stderr = new StringBuilder();
                using (Process p = Process.Start(psi))
                {
                    // The events fire on pool threads. Null Data marks the end of a stream and is
                    // skipped.
                    p.OutputDataReceived += (s, e) =>
                    {
                        if (e.Data == null) return;
                        stdout.AppendLine(e.Data);
                        if (onOutputLine != null) onOutputLine(e.Data);
                    };
                    p.ErrorDataReceived += (s, e) =>
                    {
                        if (e.Data == null) return;
                        stderr.AppendLine(e.Data);
                        if (onOutputLine != null) onOutputLine("[stderr] " + e.Data);
                    };
                    p.BeginOutputReadLine();
                    p.BeginErrorReadLine();
                    // The parameterless WaitForExit also waits for the asynchronous readers to
                    // drain, so stdout is complete afterwards.
                    p.WaitForExit();
                    // The caller receives the stderr text inside the exception message.
                    if (p.ExitCode != 0)
                        throw new InvalidOperationException("PowerShell beendet mit Exit Code " + p.ExitCode + ". " + stderr.ToString().Trim());
                }
                return stdout.ToString();
            }
            finally
            {
                // The temp script is removed on success and on failure. A failed delete is
                // ignored.
                try { File.Delete(tempFile); } catch { }
            }
        }

        #endregion

        #region Bericht erstellen

        private void BtnRun_Click(object sender, EventArgs e)
        {
            // A second click during a run does nothing.
            if (m_running) return;

            List<string> selectedPackages = new List<string>();
            for (int i = 0; i < m_clbPackages.ItemCount; i++)
            {
                if (!m_clbPackages.GetItemChecked(i)) continue;
                // Only package names reach the script.
                PackageEntry p = m_clbPackages.GetItemValue(i) as PackageEntry;
                if (p != null) selectedPackages.Add(p.Name);
            }

            if (selectedPackages.Count == 0)
            {
                XtraMessageBox.Show(this, "Bitte mindestens ein Paket auswählen.");
                return;
            }

            string exportDir = m_txtExportDir.Text.Trim();
            if (string.IsNullOrEmpty(exportDir))
            {
                XtraMessageBox.Show(this, "Bitte ein Exportverzeichnis angeben.");
                return;
            }

            // Only the report script is checked here, while LoadPackagesAsync checks for the
            // module.
            if (!File.Exists(m_scriptPath))
            {
                XtraMessageBox.Show(this, "RunFlowsReport.ps1 wurde nicht gefunden:\r\n" + m_scriptPath);
                return;
            }

            Directory.CreateDirectory(exportDir);

            string profile = m_txtProfile.Text.Trim();
            bool showDetails = m_chkShowDetails.Checked;

            m_running = true;
            m_btnRun.Enabled = false;
            // Captured before the worker starts, so every report written during the run is newer
            // than this time.
            m_runStartTime = DateTime.Now;

            m_log.Text = string.Empty;

            // Values read from controls above are passed in, because the worker must not touch
            // controls.
            ThreadPool.QueueUserWorkItem(_ => RunReportsForPackages(selectedPackages, profile, exportDir, showDetails));
        }

        private void RunReportsForPackages(List<string> packages, string profile, string exportDir, bool showDetails)
        {
            // Packages run strictly one after another. An exception for one package is logged and
            // the loop continues.
            foreach (string pkg in packages)
            {
                AppendLog("");
                AppendLog("=== Paket: " + pkg + " ===");

                try { RunFlowsReportScript(pkg, profile, exportDir, showDetails); }
                catch (Exception ex) { AppendLog("Fehler: " + ex.Message); }
            }

            try
            {
                // BeginInvoke throws InvalidOperationException once the form's handle is gone.
                this.BeginInvoke(new Action(() =>
                {
                    m_running = false;
                    m_btnRun.Enabled = true;
                    OfferToOpenNewReports(exportDir);
                }));
            }
            catch (InvalidOperationException)
            {
                // The form has already been closed; there is nothing left to update.
            }
        }

        private void RunFlowsReportScript(string package, string profile, string exportDir, bool showDetails)
        {
            StringBuilder args = new StringBuilder();
            args.Append("-NoProfile -ExecutionPolicy Bypass -File \"").Append(m_scriptPath).Append("\"");
            // Double quotes are removed rather than escaped so the value cannot end the quoted
            // argument early: My "Pkg" becomes My Pkg.
            args.Append(" -PackageName \"").Append(package.Replace("\"", "")).Append("\"");
            if (!string.IsNullOrEmpty(profile))
                args.Append(" -ProfileName \"").Append(profile.Replace("\"", "")).Append("\"");
            string exportArg = exportDir.Replace("\"", "");
            // Trailing backslashes are doubled because a backslash before a closing quote would
            // escape it. C:\out\ has one, so the argument becomes "C:\out\\", which parses back to
            // C:\out\.
            exportArg += new string('\\', exportArg.Length - exportArg.TrimEnd('\\').Length);
            args.Append(" -ExportPath \"").Append(exportArg).Append("\"");
            if (showDetails) args.Append(" -ShowDetails");

            ProcessStartInfo psi = new ProcessStartInfo("powershell.exe", args.ToString())
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                CreateNoWindow = true
            };

            AppendLog("> powershell.exe " + args);

            using (Process proc = Process.Start(psi))
            {
                proc.OutputDataReceived += (s, e) => { if (e.Data != null) AppendLog(e.Data); };
                proc.ErrorDataReceived += (s, e) => { if (e.Data != null) AppendLog("[stderr] " + e.Data); };
                proc.BeginOutputReadLine();
                proc.BeginErrorReadLine();
                proc.WaitForExit();

                // A nonzero exit is only logged and does not stop the remaining packages.
                AppendLog(proc.ExitCode == 0 ? "Fertig (Exit Code 0)." : "Beendet mit Exit Code " + proc.ExitCode + ".");
            }
        }

        /// <summary>
        /// Findet im Exportverzeichnis alle HTML-Berichte, die seit Start des Laufs geschrieben
        /// wurden, und bietet - falls mindestens einer gefunden wurde - an, den neuesten im
        /// Standardbrowser zu öffnen.
        /// </summary>
        private void OfferToOpenNewReports(string exportDir)
        {
            if (!Directory.Exists(exportDir)) return;

            // Files written up to 2 seconds before the start also count. The newest comes first,
            // so newFiles[0] is the one offered.
            List<string> newFiles = Directory.GetFiles(exportDir, "*.html")
                .Where(f => File.GetLastWriteTime(f) >= m_runStartTime.AddSeconds(-2))
                .OrderByDescending(f => File.GetLastWriteTime(f))
                .ToList();

            if (newFiles.Count == 0) return;

            string msg = newFiles.Count == 1
                ? "Neuer Bericht erstellt:\r\n" + Path.GetFileName(newFiles[0]) + "\r\n\r\nJetzt öffnen?"
                : newFiles.Count + " neue Berichte erstellt. Den neuesten jetzt öffnen?";

            if (XtraMessageBox.Show(this, msg, "Flows-Bericht", MessageBoxButtons.YesNo) != DialogResult.Yes) return;

            try
            {
                // The report opens through its shell file association, and any failure is ignored.
                Process.Start(new ProcessStartInfo(newFiles[0]) { UseShellExecute = true });
            }
            catch { }
        }

        #endregion
    }
}
