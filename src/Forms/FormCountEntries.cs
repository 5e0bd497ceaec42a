/*
 * Works on one selected repository node in one of four ways: it counts the node's contents, counts
 * documents on a chosen storage path, moves documents from one storage path to another, or writes
 * a paged HTML report of every object below the node. The three server-side variants start an
 * index server job and assign its JobState to the form. A thread started in the constructor then
 * re-queries that job about every 400 ms and hands each answer back through m_propSet, and the
 * JobState setter refreshes the grid and stops the progress bar once the job has ended. The
 * detailed report runs on a thread-pool worker instead. It pages through a find search, sends
 * progress, summary, completion or error through the same property-by-name route, and writes the
 * HTML files to disk. The grid is bound to m_entries, a list of CountResultEntry rows matched by
 * their category text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using EloixClient.IndexServer;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Belveza.Runtime.Wrappers.ELO;
using ECMCommander.Interfaces;

namespace ECMCommander.Forms
{
    public class FormCountEntries : XtraForm
    {
        /// <summary>
        /// Last job state received. It is set by the start methods and by the polling thread, and
        /// the polling thread reads it to get the GUID of the job to query.
        /// </summary>
        JobState m_jobState = null;
        /// <summary>
        /// Backing list of the grid. syncList and DetailedReportSummary add rows or update them in
        /// place; nothing here removes a row.
        /// </summary>
        List<CountResultEntry> m_entries = new List<CountResultEntry>();
        /// <summary>
        /// Background code assigns form properties through this helper by string name ("JobState",
        /// "DetailedReportSummary", "DetailedReportProgress", "DetailedReportCompleted",
        /// "DetailedReportError"), so those strings must keep matching the property names.
        /// </summary>
        ThreadSafePropertySetter m_propSet = null;
        Thread m_updateThread = null;
        /// <summary>
        /// Set in OnClosing and checked once per polling iteration, so the thread leaves its loop
        /// after its current query or 400 ms sleep.
        /// </summary>
        bool m_shutdownFlag = false;
        /// <summary>
        /// Stays null when only the parameterless constructor is used; startCounting then just
        /// closes the form.
        /// </summary>
        IELOHasIxInterface m_ixInterface = null;
        int m_parentId = 0;
        string m_parentName = null;
        private DevExpress.XtraLayout.LayoutControl layoutControl1;
        private DevExpress.XtraGrid.GridControl gridControl1;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
        private DevExpress.XtraEditors.MarqueeProgressBarControl marqueeProgressBarControl1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem3;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView1;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn1;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn2;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn3;
        private DevExpress.XtraEditors.LabelControl lblProcessedCount;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        private DevExpress.XtraEditors.SimpleButton cmdCancel;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem4;
        private Panel pnlOptions;
        private RadioGroup rgCountMode;
        private LabelControl lblStorage;
        private ComboBoxEdit cboStoragePath;
        private LabelControl lblStatus;
        private LabelControl lblTargetStorage;
        private ComboBoxEdit cboTargetStoragePath;
        /// <summary>
        /// Filled in the same order as both combo boxes, so either combo's SelectedIndex indexes
        /// this list directly.
        /// </summary>
        private List<StoreInfo> m_storages = new List<StoreInfo>();
        /// <summary>
        /// Becomes true once an operation has been started; from then on the button closes the form
        /// instead of starting anything.
        /// </summary>
        private bool m_started = false;
        private CheckEdit chkDetailedReport;
        private TextEdit txtReportDir;
        private SimpleButton btnBrowseReportDir;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Number of Sords requested per findFirstSords/findNextSords call while building the
        /// detailed report.
        /// </summary>
        private const int FindBatchSize = 500;
        /// <summary>
        /// Rows per HTML report page; also drives the page count and the running row numbers.
        /// </summary>
        private const int ReportPageSize = 500;

        // Mode: 0 = Standard count, 1 = Archive path count, 2 = Move documents
        public FormCountEntries()
        {
            InitializeComponent();
            ECMCommander.Localization.Translator.Translate(this);

            // Created before the thread starts because threadProc passes every query result
            // through it.
            m_propSet = new ThreadSafePropertySetter(this);
            // Polling starts at once, before any job exists. Until a job is assigned, reading
            // m_jobState.jobGuid fails, and the catch waits 400 ms and tries again.
            m_updateThread = new Thread(new ThreadStart(threadProc));
            m_updateThread.Start();
        }

        /// <summary>
        /// Opens the dialog in standard counting mode (index 0).
        /// </summary>
        public FormCountEntries(IELOHasIxInterface ixInterface, int parentId, string parentName) : this(ixInterface, parentId, parentName, 0) { }

        /// <summary>
        /// Chains to the parameterless constructor first, so the controls are built and polling has
        /// begun before the interface and node are stored.
        /// </summary>
        public FormCountEntries(IELOHasIxInterface ixInterface, int parentId, string parentName, int initialMode) : this()
        {
            m_ixInterface = ixInterface;
            m_parentId = parentId;
            m_parentName = parentName;
            lblStatus.Text = string.Format("Ausgewählter Knoten: {0} (ID {1})", parentName, parentId);
            // Needs m_ixInterface, so it has to run after that field is assigned.
            loadStorageList();

            // The enabled states are also set right below with the same rules as
            // rgCountMode_SelectedIndexChanged, so they are correct even if assigning the index
            // raises no change event.
            rgCountMode.SelectedIndex = initialMode;
            cboStoragePath.Enabled = (initialMode != 0);
            cboTargetStoragePath.Enabled = (initialMode == 2);

            // default report dir = system temp subfolder
            txtReportDir.Text = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ECMCommanderReports");

            // Only the move mode retitles the window; the other modes keep the title set in
            // InitializeComponent.
            if (initialMode == 2)
            {
                this.Text = "Dokumente verschieben";
            }
        }

        /// <summary>
        /// The directory box and browse button are usable only while a detailed report is
        /// requested.
        /// </summary>
        private void chkDetailedReport_CheckedChanged(object sender, EventArgs e)
        {
            txtReportDir.Enabled = chkDetailedReport.Checked;
            btnBrowseReportDir.Enabled = chkDetailedReport.Checked;
        }

        /// <summary>
        /// The dialog opens at the current directory only when that directory exists; cancelling
        /// leaves the text as it was.
        /// </summary>
        private void btnBrowseReportDir_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dlg = new FolderBrowserDialog())
            {
                if (!string.IsNullOrEmpty(txtReportDir.Text) && System.IO.Directory.Exists(txtReportDir.Text))
                    dlg.SelectedPath = txtReportDir.Text;
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    txtReportDir.Text = dlg.SelectedPath;
            }
        }

        /// <summary>
        /// Reads all storage paths from the index server without locking them and fills m_storages
        /// and both combo boxes in the same order, preselecting the first entry of each. Nothing
        /// happens when no interface is set. If the server call itself throws, the lists keep their
        /// old content, because they are cleared only after it returns. Any failure is shown in a
        /// message box.
        /// </summary>
        private void loadStorageList()
        {
            try
            {
                if (m_ixInterface != null)
                {
                    StoreInfo[] storeInfos = m_ixInterface.IndexServer.checkoutStorage(null, LockC.NO);
                    
                    m_storages.Clear();
                    cboStoragePath.Properties.Items.Clear();
                    cboTargetStoragePath.Properties.Items.Clear();

                    foreach (StoreInfo si in storeInfos)
                    {
                        m_storages.Add(si);
                        cboStoragePath.Properties.Items.Add(si.name);
                        cboTargetStoragePath.Properties.Items.Add(si.name);
                    }

                    if (cboStoragePath.Properties.Items.Count > 0)
                        cboStoragePath.SelectedIndex = 0;
                        
                    if (cboTargetStoragePath.Properties.Items.Count > 0)
                        cboTargetStoragePath.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show("Archivpfade konnten nicht geladen werden: " + ex.Message);
            }
        }

        /// <summary>
        /// Modes 1 and 2 need a source path; only mode 2 needs a target path.
        /// </summary>
        private void rgCountMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            cboStoragePath.Enabled = (rgCountMode.SelectedIndex == 1 || rgCountMode.SelectedIndex == 2);
            cboTargetStoragePath.Enabled = (rgCountMode.SelectedIndex == 2);
        }

        /// <summary>
        /// Merges one CountResult into m_entries. Five categories each map to a count and a byte
        /// size, and folders carry size 0. A row is created or updated only when either value is
        /// above zero. A zero category therefore never appears, and an existing row keeps its old
        /// numbers if its values later fall to zero. Rows are matched by exact type text. Example:
        /// docCount 10 with docBytesCount 2048 creates or updates the "Dokumente" row to 10 and
        /// 2048.
        /// </summary>
        private void syncList(CountResult countResult)
        {
            Dictionary<string, long[]> counts = new Dictionary<string, long[]>();
            counts.Add("Ordner", new long[] { countResult.structCount, 0 });

            counts.Add("Dokumente", new long[] { countResult.docCount, countResult.docBytesCount });
            counts.Add("Attachments", new long[] { countResult.docAttachCount, countResult.attBytesCount });
            counts.Add("Alte Dok. Versionen", new long[] { countResult.docVersionsCount, countResult.otherDocVersBytesCount });
            counts.Add("Alte Att. Versionen", new long[] { countResult.otherAttachVersionsCount, countResult.otherAttVersBytesCount });

            foreach (KeyValuePair<string, long[]> countAndSize in counts)
            {
                long[] cs = countAndSize.Value;

                if (cs[0] > 0 || cs[1] > 0)
                {
                    CountResultEntry result = null;

                    foreach (CountResultEntry entry in m_entries)
                    {
                        if (entry.Type.CompareTo(countAndSize.Key) == 0)
                        {
                            result = entry;
                            break;
                        }
                    }

                    if (result == null)
                    {
                        result = new CountResultEntry();
                        m_entries.Add(result);
                    }

                    result.Type = countAndSize.Key;
                    result.BytesCount = cs[1];
                    result.Count = cs[0];
                }
            }

            // A List<T> does not notify the grid when rows are added, so the view is refreshed
            // explicitly.
            gridView1.RefreshData();
        }


        /// <summary>
        /// Called directly on the UI thread by the start methods, and from threadProc through
        /// m_propSet. With a value, it updates the processed counter and merges the server counts
        /// into the grid when the state carries them. Once the job reports it is no longer running,
        /// it stops the marquee and disables the button. A null value only clears the field.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public JobState JobState
        {
            get { return m_jobState; }
            set
            {
                m_jobState = value;

                if (value != null)
                {
                    lblProcessedCount.Text = "Verarbeitete Elemente: " + JobState.countProcessed;

                    if (value.procInfo != null && value.procInfo.procCountElem != null && value.procInfo.procCountElem.countResult != null)
                    {
                        syncList(value.procInfo.procCountElem.countResult);

                        // The grid is bound on the first count result only; later calls just
                        // refresh the same list.
                        if (gridControl1.DataSource == null)
                        {
                            gridControl1.DataSource = m_entries;
                        }
                    }

                    if (!m_jobState.jobRunning)
                    {
                        marqueeProgressBarControl1.Properties.Stopped = true;
                        cmdCancel.Enabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Loops until m_shutdownFlag is set. Each pass asks the index server for the current state
        /// of m_jobState's job through the application-wide AppEngine wrapper, not through
        /// m_ixInterface, and hands the answer to the JobState setter. Any exception only leads to
        /// the same 400 ms pause before the next attempt.
        /// </summary>
        private void threadProc()
        {
            while (!m_shutdownFlag)
            {
                try
                {

                    JobState jobState = ((ELOIXWrapper)ECMCommander.Interfaces.AppEngine.IXWrapperInterface).IndexServer.queryJobState(m_jobState.jobGuid, true, true, true);

                    m_propSet.SetObjectProperty(this, "JobState", jobState);

                    Thread.Sleep(400);
                }
                catch (Exception e)
                {
                    Thread.Sleep(400);
                }
            }
        }

        /// <summary>
        /// One button serves both purposes: before a start it launches the selected operation, and
        /// afterwards it only closes the form, which lets OnClosing end polling.
        /// </summary>
        private void cmdCancel_Click(object sender, EventArgs e)
        {
            if (!m_started)
            {
                // Start the selected operation
                startCounting();
            }
            else
            {
                // Close the form
                Close();
            }
        }

        /// <summary>
        /// Checks the chosen mode first. Modes 1 and 2 need a source path, mode 2 also needs a
        /// target path, and the two must differ by storage id. A failed check shows a message and
        /// returns with nothing changed, so the user can correct the choice and press Start again.
        /// Once the checks pass, the options are locked, the button reads "Abbrechen", the marquee
        /// runs, and the mode's start method is called.
        /// </summary>
        private void startCounting()
        {
            if (m_ixInterface == null)
            {
                Close();
                return;
            }

            if ((rgCountMode.SelectedIndex == 1 || rgCountMode.SelectedIndex == 2) && cboStoragePath.SelectedIndex < 0)
            {
                XtraMessageBox.Show("Bitte einen Archivpfad auswählen.");
                return;
            }

            if (rgCountMode.SelectedIndex == 2 && cboTargetStoragePath.SelectedIndex < 0)
            {
                XtraMessageBox.Show("Bitte einen Ziel-Archivpfad auswählen.");
                return;
            }

            // Compares storage ids, not display names, using the index that the combos and
            // m_storages share.
            if (rgCountMode.SelectedIndex == 2 && m_storages[cboStoragePath.SelectedIndex].id == m_storages[cboTargetStoragePath.SelectedIndex].id)
            {
                XtraMessageBox.Show("Ziel-Archivpfad darf nicht mit dem Quell-Archivpfad übereinstimmen.");
                return;
            }

            // Set before dispatch, so a second click closes the form even when the start method
            // fails or returns early.
            m_started = true;
            rgCountMode.Enabled = false;
            cboStoragePath.Enabled = false;
            cboTargetStoragePath.Enabled = false;
            cmdCancel.Text = "Abbrechen";
            marqueeProgressBarControl1.Enabled = true;
            marqueeProgressBarControl1.Properties.Stopped = false;

            if (rgCountMode.SelectedIndex == 1)
            {
                startArchivePathCount();
            }
            else if (rgCountMode.SelectedIndex == 2)
            {
                startMoveDocuments();
            }
            else
            {
                startStandardCount();
            }
        }

        /// <summary>
        /// Mode 0. With the detailed-report box checked it builds the report locally instead.
        /// Otherwise it asks the server to run a count-elements process over the tree rooted at
        /// m_parentId, then tracks the returned job in the grid and registers it with
        /// ELOJobManager.
        /// </summary>
        private void startStandardCount()
        {
            if (chkDetailedReport.Checked)
            {
                startDetailedReport();
                return;
            }

            ProcessCountElements pce = new ProcessCountElements();
            pce.countResult = new CountResult();

            //NavigationInfo includes which elements should be processed
            NavigationInfo ni = new NavigationInfo();
            ProcessInfo processInfo = new ProcessInfo();
            processInfo.desc = "Count elements";

            processInfo.procCountElem = pce;
            // Documents are included in the tree walk, not only folders.
            ni.ignoreDocuments = false;
            ni.startIDs = new string[] { m_parentId.ToString() };

            try
            {
                JobState jobState = m_ixInterface.IndexServer.processTrees(ni, processInfo);

                // Assigning the property runs its setter, which also gives threadProc the job GUID
                // to poll.
                JobState = jobState;
                ELOJobManager.AddJob(new ELOJobStateHolder() { State = jobState });
            }
            catch (Exception ex)
            {
                // On failure the marquee stops and the button is disabled, so the window's close
                // box is left as the way out.
                marqueeProgressBarControl1.Properties.Stopped = true;
                cmdCancel.Enabled = false;
                XtraMessageBox.Show("Fehler beim Zählen: " + ex.Message);
            }
        }

        /// <summary>
        /// Requires a non-blank directory and resets the counter. It then runs the whole report on
        /// a thread-pool thread so the UI stays responsive. The directory text is read here on the
        /// UI thread and passed to the worker as a value.
        /// </summary>
        private void startDetailedReport()
        {
            string reportDir = txtReportDir.Text;
            if (string.IsNullOrWhiteSpace(reportDir))
            {
                XtraMessageBox.Show(this, "Bitte ein Berichtsverzeichnis angeben.");
                return;
            }

            lblProcessedCount.Text = "Verarbeitete Elemente: 0";

            System.Threading.ThreadPool.QueueUserWorkItem(_ => RunDetailedReportWorker(reportDir));
        }

        /// <summary>
        /// Runs on a pool thread. It collects every object below the node, derives the totals, and
        /// then sends the summary followed by the index file path, or only the error text, back
        /// through m_propSet. The average uses integer division: 3 documents totalling 1000 bytes
        /// give 333. With zero documents it is 0, so no division by zero occurs.
        /// </summary>
        private void RunDetailedReportWorker(string reportDir)
        {
            try
            {
                List<ReportRow> rows = EnumerateSordsViaFind();
                int docCount = rows.Count(r => !r.IsFolder);
                int folderCount = rows.Count(r => r.IsFolder);
                long totalBytes = rows.Where(r => !r.IsFolder).Sum(r => r.Size);
                long avgDocSize = docCount > 0 ? totalBytes / docCount : 0L;

                // The element order and boxed types (int, int, long, long) must match the casts in
                // DetailedReportSummary.
                m_propSet.SetObjectProperty(this, "DetailedReportSummary", new object[] { docCount, folderCount, totalBytes, avgDocSize });

                string indexPath = BuildDetailedHtmlReport(reportDir, rows, docCount, folderCount, totalBytes, avgDocSize);
                m_propSet.SetObjectProperty(this, "DetailedReportCompleted", indexPath);
            }
            catch (Exception ex)
            {
                m_propSet.SetObjectProperty(this, "DetailedReportError", ex.Message);
            }
        }

        /// <summary>
        /// Receives the worker's totals. It merges folders, documents and document bytes into the
        /// grid through syncList; attachment and version counts stay zero and are skipped. It also
        /// adds or updates one extra row for the average document size, with Count 0 and the
        /// average in BytesCount. Unboxing throws unless each element has exactly the type it is
        /// cast to.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object[] DetailedReportSummary
        {
            set
            {
                int docCount = (int)value[0];
                int folderCount = (int)value[1];
                long totalBytes = (long)value[2];
                long avgDocSize = (long)value[3];

                syncList(new CountResult() { structCount = folderCount, docCount = docCount, docBytesCount = totalBytes });
                if (gridControl1.DataSource == null)
                    gridControl1.DataSource = m_entries;

                CountResultEntry avgEntry = m_entries.FirstOrDefault(e => e.Type == "Ø Dokumentgröße");
                if (avgEntry == null)
                {
                    avgEntry = new CountResultEntry();
                    m_entries.Add(avgEntry);
                }

                avgEntry.Type = "Ø Dokumentgröße";
                avgEntry.Count = 0;
                avgEntry.BytesCount = avgDocSize;

                gridView1.RefreshData();
            }
        }

        /// <summary>
        /// Receives the index file path. It stops the marquee, disables the button and offers to
        /// open the file with the shell's default handler; a failed launch is ignored.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string DetailedReportCompleted
        {
            set
            {
                marqueeProgressBarControl1.Properties.Stopped = true;
                cmdCancel.Enabled = false;

                if (XtraMessageBox.Show(this, "Detaillierter Bericht erstellt:\r\n" + value + "\r\n\r\nJetzt öffnen?", "Einträge zählen", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    try { System.Diagnostics.Process.Start(value); } catch { }
                }
            }
        }

        /// <summary>
        /// Receives the message of any exception from enumeration or file writing. No new run can
        /// start afterwards, because m_started is still true.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string DetailedReportError
        {
            set
            {
                marqueeProgressBarControl1.Properties.Stopped = true;
                cmdCancel.Enabled = false;
                XtraMessageBox.Show(this, "Fehler beim Erstellen des Berichts: " + value);
            }
        }

        // -----------------------------------------------------------------------
        // Helper: enumerate all Sords below m_parentId using findFirstSords /
        // findNextSords
        // -----------------------------------------------------------------------
        private List<ReportRow> EnumerateSordsViaFind()
        {
            // All rows are held in memory until enumeration ends; no file is written before that.
            var allRows = new List<ReportRow>();

            FindInfo fi = new FindInfo();
            fi.findOptions = new FindOptions();
            fi.findChildren = new FindChildren();
            fi.findChildren.parentId = m_parentId.ToString();
            fi.findChildren.mainParent = true;
            // These child-search settings match those of startArchivePathCount and
            // startMoveDocuments, which add a storage path filter.
            fi.findChildren.endLevel = 15;

            SordZ sOutZ = new SordZ();
            // The same member selection is passed to every find call of this enumeration.
            sOutZ.bset = 594475150812905518L;

            // This first call is outside the try, so if it throws there is no search to close and
            // the exception goes up to RunDetailedReportWorker.
            FindResult fr = m_ixInterface.IndexServer.findFirstSords(fi, FindBatchSize, sOutZ);
            int processed = 0;

            try
            {
                while (true)
                {
                    if (fr.sords != null)
                    {
                        foreach (Sord sord in fr.sords)
                            allRows.Add(ToReportRow(sord));
                        // processed serves both as the progress value and as the start index of
                        // the next page: after two full batches it is 1000, so the third request
                        // starts at item 1000.
                        processed += fr.sords.Length;
                        m_propSet.SetObjectProperty(this, "DetailedReportProgress", processed);
                    }

                    // The loop ends only when the server says no further results exist.
                    if (!fr.moreResults)
                        break;
                    fr = m_ixInterface.IndexServer.findNextSords(fr.searchId, processed, FindBatchSize, sOutZ);
                }
            }
            finally
            {
                // Closing the search is attempted on every exit path; a failure there is ignored
                // so it cannot replace the result or an earlier exception.
                try { m_ixInterface.IndexServer.findClose(fr.searchId); } catch { }
            }

            return allRows;
        }

        /// <summary>
        /// Written after each batch; it only updates the counter label.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int DetailedReportProgress
        {
            set { lblProcessedCount.Text = "Verarbeitete Elemente: " + value; }
        }

        /// <summary>
        /// Any type below 254 counts as a folder, so folders get size 0 and no size column.
        /// The first reference path is preferred over the plain name when it is present.
        /// </summary>
        private static ReportRow ToReportRow(Sord sord)
        {
            bool isFolder = (sord.type < SordC.LBT_DOCUMENT);

            string path = sord.name;
            if (sord.refPaths != null && sord.refPaths.Length > 0 && !string.IsNullOrEmpty(sord.refPaths[0].pathAsString))
                path = sord.refPaths[0].pathAsString;

            // Documents returned without a docVersion also get size 0, so they still count as
            // documents but add nothing to the byte totals.
            return new ReportRow
            {
                Guid = sord.guid,
                Name = sord.name,
                Path = path,
                IsFolder = isFolder,
                Size = (!isFolder && sord.docVersion != null) ? sord.docVersion.size : 0L
            };
        }

        // -----------------------------------------------------------------------
        // Build HTML report (multi-page when > ReportPageSize rows)
        // Returns path of the HTML index file
        // -----------------------------------------------------------------------
        private string BuildDetailedHtmlReport(string reportDir, List<ReportRow> rows,
            int docCount, int folderCount, long totalBytes, long avgDocSize)
        {
            // Creates the directory if it is missing. Rows are then sorted by path with
            // case-insensitive ordinal comparison, so the pages list objects in path order.
            System.IO.Directory.CreateDirectory(reportDir);

            var sorted = rows.OrderBy(r => r.Path, StringComparer.OrdinalIgnoreCase).ToList();
            // Example: 1201 rows give ceil(2.402) = 3 pages, while zero rows still give one page
            // with an empty table.
            int totalPages = Math.Max(1, (int)Math.Ceiling((double)sorted.Count / ReportPageSize));
            // The second-precision timestamp and the node id in the base name keep reports from
            // overwriting each other, unless two are made for the same node within one second.
            string ts = DateTime.Now.ToString("yyyyMMdd_HHmmss");
            string baseName = "Einträge_" + m_parentId + "_" + ts;

            for (int page = 1; page <= totalPages; page++)
            {
                // For 1201 rows, page 3 skips 1000 rows and takes the last 201.
                var pageRows = sorted.Skip((page - 1) * ReportPageSize).Take(ReportPageSize);
                string html = BuildReportHtml(page, totalPages, docCount, folderCount, totalBytes, avgDocSize, pageRows, baseName);

                string fileName = baseName + "_p" + page + ".html";
                string fullPath = System.IO.Path.Combine(reportDir, fileName);
                System.IO.File.WriteAllText(fullPath, html, System.Text.Encoding.UTF8);

                // The unsuffixed index file is an identical copy of page 1. The pager links point
                // only to the _pN files, so the index serves purely as the entry point returned to
                // the caller.
                if (page == 1)
                {
                    // Index file = page 1
                    string indexPath = System.IO.Path.Combine(reportDir, baseName + ".html");
                    System.IO.File.WriteAllText(indexPath, html, System.Text.Encoding.UTF8);
                }
            }

            return System.IO.Path.Combine(reportDir, baseName + ".html");
        }

        /// <summary>
        /// Builds one standalone page. It has a header with node and page information, four summary
        /// cards repeated on every page, an overview tab with explanatory text, and an object tab
        /// holding this page's rows plus pager links. Styles and the tab-switch script are inline,
        /// so each file opens without other assets.
        /// </summary>
        private string BuildReportHtml(int page, int pageCount,
            int docCount, int folderCount, long totalBytes, long avgDocSize,
            IEnumerable<ReportRow> pageRows, string baseName)
        {
            var tbl = new System.Text.StringBuilder();
            // Numbering continues across pages, so page 2 starts at row 501.
            int rowNum = (page - 1) * ReportPageSize;
            foreach (var r in pageRows)
            {
                rowNum++;
                string typeLabel = r.IsFolder ? "Ordner" : "Dokument";
                string sizeStr = r.IsFolder ? "" : FormatBytes(r.Size);
                // A row without a GUID gets an empty link cell.
                string gotoLink = string.IsNullOrEmpty(r.Guid) ? "" :
                    string.Format("<a class='goto-link' href='eloguid://({0})'>Öffnen</a>", HtmlEnc(r.Guid));
                tbl.AppendLine(string.Format(
                    "<tr><td class='num-cell'>{0}</td><td>{1}</td><td>{2}</td><td class='size-cell'>{3}</td><td>{4}</td></tr>",
                    rowNum, HtmlEnc(r.Path ?? r.Name), typeLabel, sizeStr, gotoLink));
            }

            // Pagination footer
            var pager = new System.Text.StringBuilder();
            // With a single page, no pager is written at all.
            if (pageCount > 1)
            {
                pager.Append("<div class='pager'>");
                for (int p = 1; p <= pageCount; p++)
                {
                    if (p == page)
                        pager.AppendFormat("<span class='page-cur'>{0}</span>", p);
                    else
                        pager.AppendFormat("<a href='{0}_p{1}.html'>{1}</a>", baseName, p);
                }
                pager.Append("</div>");
            }

            string now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            // The node name is HTML-encoded, while the counts, formatted sizes and timestamp are
            // inserted as they are.
            return
"<!DOCTYPE html>\n" +
"<html lang=\"de\">\n" +
"<head>\n" +
"<meta charset=\"UTF-8\">\n" +
"<meta name=\"viewport\" content=\"width=device-width,initial-scale=1\">\n" +
"<title>Einträge zählen - Bericht</title>\n" +
"<style>\n" +
"*,*::before,*::after{box-sizing:border-box;margin:0;padding:0}\n" +
"body{font-family:'Segoe UI',Arial,sans-serif;background:#f0f2f5;color:#222;padding:24px;font-size:14px;line-height:1.5}\n" +
".report-header{background:#1a3a5c;color:#fff;padding:20px 28px;border-radius:10px;margin-bottom:20px}\n" +
".report-header h1{font-size:1.5em;font-weight:700;margin-bottom:4px}\n" +
".report-header .meta{opacity:.75;font-size:.85em}\n" +
".summary-bar{display:flex;gap:14px;margin-bottom:20px;flex-wrap:wrap}\n" +
".stat-card{flex:1 1 120px;background:#fff;border-radius:8px;padding:14px 20px;text-align:center;box-shadow:0 1px 4px rgba(0,0,0,.1);border-top:4px solid #ccc}\n" +
".stat-card.doc{border-color:#2980b9}.stat-card.folder{border-color:#27ae60}\n" +
".stat-card.avg{border-color:#e67e22}.stat-card.total{border-color:#8e44ad}\n" +
".stat-card .num{font-size:2.2em;font-weight:700;line-height:1.1}\n" +
".stat-card .lbl{font-size:.8em;color:#666;margin-top:2px}\n" +
".stat-card.doc .num{color:#2980b9}.stat-card.folder .num{color:#27ae60}\n" +
".stat-card.avg .num{color:#e67e22}.stat-card.total .num{color:#8e44ad}\n" +
".tabs{display:flex;gap:4px;margin-bottom:0}\n" +
".tab-btn{background:#e6e9ec;border:none;padding:10px 22px;font-size:.92em;font-weight:600;color:#555;cursor:pointer;border-radius:8px 8px 0 0}\n" +
".tab-btn.active{background:#fff;color:#1a3a5c}\n" +
".tab-panel{display:none;background:#fff;border-radius:0 10px 10px 10px;box-shadow:0 1px 5px rgba(0,0,0,.09);padding:18px 20px}\n" +
".tab-panel.active{display:block}\n" +
".obj-table{width:100%;border-collapse:collapse;font-size:.86em}\n" +
".obj-table th{background:#f0f2f5;border-bottom:2px solid #ddd;padding:6px 10px;text-align:left;font-weight:600;color:#444}\n" +
".obj-table td{padding:6px 10px;border-bottom:1px solid #eee;vertical-align:middle}\n" +
".num-cell{color:#aaa;width:50px;text-align:right}\n" +
".size-cell{text-align:right;white-space:nowrap}\n" +
".goto-link{color:#2980b9;text-decoration:none;font-weight:600}\n" +
".goto-link:hover{text-decoration:underline}\n" +
".pager{margin-top:14px;display:flex;gap:8px;flex-wrap:wrap}\n" +
".pager a,.pager .page-cur{padding:4px 10px;border-radius:6px;font-size:.85em;text-decoration:none;color:#2980b9;background:#eef2f6}\n" +
".pager .page-cur{background:#1a3a5c;color:#fff;font-weight:700}\n" +
"</style>\n" +
"</head>\n" +
"<body>\n" +
"<div class=\"report-header\">\n" +
"  <h1>Einträge zählen - Bericht</h1>\n" +
"  <div class=\"meta\">Knoten: <strong>" + HtmlEnc(m_parentName) + "</strong> (ID " + m_parentId + ")\n" +
"    &nbsp;|&nbsp; Generiert: " + now + " &nbsp;|&nbsp; Seite " + page + " / " + pageCount + "</div>\n" +
"</div>\n" +
"<div class=\"summary-bar\">\n" +
"  <div class=\"stat-card doc\"><div class=\"num\">" + docCount + "</div><div class=\"lbl\">Dokumente</div></div>\n" +
"  <div class=\"stat-card folder\"><div class=\"num\">" + folderCount + "</div><div class=\"lbl\">Ordner</div></div>\n" +
"  <div class=\"stat-card avg\"><div class=\"num\">" + FormatBytes(avgDocSize) + "</div><div class=\"lbl\">&Oslash; Dokumentgr&ouml;&szlig;e</div></div>\n" +
"  <div class=\"stat-card total\"><div class=\"num\">" + FormatBytes(totalBytes) + "</div><div class=\"lbl\">Gesamtgr&ouml;&szlig;e</div></div>\n" +
"</div>\n" +
"\n" +
"<div class=\"tabs\">\n" +
"  <button class=\"tab-btn active\" onclick=\"showTab('overview', this)\">&Uuml;bersicht</button>\n" +
"  <button class=\"tab-btn\" onclick=\"showTab('objects', this)\">Objektliste</button>\n" +
"</div>\n" +
"\n" +
"<div id=\"overview\" class=\"tab-panel active\">\n" +
"  <p>Dieser Bericht wurde direkt &uuml;ber ELOFind (findFirstSords / findNextSords) erstellt und listet\n" +
"  alle Objekte unterhalb des ausgew&auml;hlten Knotens auf. Wechseln Sie zum Tab <strong>Objektliste</strong>,\n" +
"  um den detaillierten Objektpfadbericht mit Direktlinks (eloguid://) zu sehen.</p>\n" +
"</div>\n" +
"\n" +
"<div id=\"objects\" class=\"tab-panel\">\n" +
"  <table class=\"obj-table\">\n" +
"    <thead><tr><th>#</th><th>Pfad</th><th>Typ</th><th>Gr&ouml;&szlig;e</th><th>Goto</th></tr></thead>\n" +
"    <tbody>\n" + tbl.ToString() + "\n    </tbody>\n" +
"  </table>\n" + pager.ToString() + "\n" +
"</div>\n" +
"\n" +
"<script>\n" +
"function showTab(id, btn) {\n" +
"  document.querySelectorAll('.tab-panel').forEach(function(p){ p.classList.remove('active'); });\n" +
"  document.querySelectorAll('.tab-btn').forEach(function(b){ b.classList.remove('active'); });\n" +
"  document.getElementById(id).classList.add('active');\n" +
"  btn.classList.add('active');\n" +
"}\n" +
"</script>\n" +
"</body>\n" +
"</html>";
        }

        /// <summary>
        /// Replaces &amp; first, so the entities produced by the later replacements are not escaped
        /// a second time. Null and empty input both return an empty string.
        /// </summary>
        private static string HtmlEnc(string s)
        {
            if (string.IsNullOrEmpty(s)) return string.Empty;
            return s.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");
        }

        /// <summary>
        /// Divides by 1024 until the value is below 1024 or the TB unit is reached, then prints up
        /// to two decimals using the current culture. For example, 1536 gives 1.5 KB, 0 gives 0 B
        /// and 2048 GB gives 2 TB. Negative values stay in bytes.
        /// </summary>
        private static string FormatBytes(long bytes)
        {
            string[] units = { "B", "KB", "MB", "GB", "TB" };
            double v = bytes;
            int u = 0;
            while (v >= 1024 && u < units.Length - 1) { v /= 1024; u++; }
            return string.Format("{0:0.##} {1}", v, units[u]);
        }

        /// <summary>
        /// Mode 1. Builds a find for descendants of m_parentId restricted to the chosen storage
        /// path id. It then hands the open search id, together with a count-elements process, to
        /// processFindResult, and tracks the returned job like the standard count.
        /// </summary>
        private void startArchivePathCount()
        {
            StoreInfo selectedStore = m_storages[cboStoragePath.SelectedIndex];

            try
            {
                FindInfo fi = new FindInfo();
                FindOptions fo = new FindOptions();
                fi.findOptions = fo;
                fi.findByIndex = new FindByIndex();
                fi.findByIndex.pathId = selectedStore.id.ToString(); // Search in specific storage path
                fi.findChildren = new FindChildren();
                fi.findChildren.parentId = m_parentId.ToString();
                fi.findChildren.mainParent = true;
                fi.findChildren.endLevel = 15;

                SordZ sordZ = new SordZ();
                sordZ.bset = 32L;

                // Batch size 1 is enough because only the search id is used here, not the returned
                // Sords.
                FindResult fr = m_ixInterface.IndexServer.findFirstSords(fi, 1, sordZ); // Standard find

                ProcessCountElements pce = new ProcessCountElements();
                pce.countResult = new CountResult();
                ProcessInfo processInfo = new ProcessInfo();
                processInfo.desc = "Count elements (Archivpfad)";
                processInfo.procCountElem = pce;

                JobState jobState = m_ixInterface.IndexServer.processFindResult(fr.searchId, processInfo);

                JobState = jobState;
                ELOJobManager.AddJob(new ELOJobStateHolder() { State = jobState });
            }
            catch (Exception ex)
            {
                marqueeProgressBarControl1.Properties.Stopped = true;
                cmdCancel.Enabled = false;
                XtraMessageBox.Show("Fehler beim Zählen: " + ex.Message);
            }
        }

        /// <summary>
        /// Mode 2. Runs the same search restricted to the source path, but the process passed to
        /// processFindResult moves documents to the target storage id. The job is tracked like the
        /// counts, and failures stop the marquee and disable the button.
        /// </summary>
        private void startMoveDocuments()
        {
            StoreInfo selectedSource = m_storages[cboStoragePath.SelectedIndex];
            StoreInfo selectedTarget = m_storages[cboTargetStoragePath.SelectedIndex];

            try
            {
                FindInfo fi = new FindInfo();
                FindOptions fo = new FindOptions();
                fi.findOptions = fo;
                fi.findByIndex = new FindByIndex();
                fi.findByIndex.pathId = selectedSource.id.ToString();
                fi.findChildren = new FindChildren();
                fi.findChildren.parentId = m_parentId.ToString();
                fi.findChildren.mainParent = true;
                fi.findChildren.endLevel = 15;

                SordZ sordZ = new SordZ();
                sordZ.bset = 32L;

                FindResult fr = m_ixInterface.IndexServer.findFirstSords(fi, 1, sordZ);

                ProcessMoveDocumentsToStoragePath pm = new ProcessMoveDocumentsToStoragePath(selectedTarget.id.ToString());
                ProcessInfo processInfo = new ProcessInfo();
                processInfo.desc = "Move documents to storage path";
                processInfo.procMoveDocumentsToStoragePath = pm;

                JobState jobState = m_ixInterface.IndexServer.processFindResult(fr.searchId, processInfo);

                JobState = jobState;
                ELOJobManager.AddJob(new ELOJobStateHolder() { State = jobState });
            }
            catch (Exception ex)
            {
                marqueeProgressBarControl1.Properties.Stopped = true;
                cmdCancel.Enabled = false;
                XtraMessageBox.Show("Fehler beim Verschieben: " + ex.Message);
            }
        }

        /// <summary>
        /// Only raises the flag; the polling thread may still be sleeping or mid-query while the
        /// form closes.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            m_shutdownFlag = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the control tree. The options panel is docked at the top and the status label at
        /// the bottom, and the layout control fills the rest with the marquee, the start button,
        /// the counter label and the grid. Grid columns bind to the CountResultEntry properties
        /// Type, Count and BytesCount, and the grid is read-only. The target path box, the report
        /// directory box and the browse button start disabled, and the button text starts as
        /// "Start".
        /// </summary>
        private void InitializeComponent()
        {
            this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
            this.lblProcessedCount = new DevExpress.XtraEditors.LabelControl();
            this.marqueeProgressBarControl1 = new DevExpress.XtraEditors.MarqueeProgressBarControl();
            this.gridControl1 = new DevExpress.XtraGrid.GridControl();
            this.gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.gridColumn1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn2 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn3 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem3 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            this.cmdCancel = new DevExpress.XtraEditors.SimpleButton();
            this.layoutControlItem4 = new DevExpress.XtraLayout.LayoutControlItem();
            this.pnlOptions = new System.Windows.Forms.Panel();
            this.rgCountMode = new DevExpress.XtraEditors.RadioGroup();
            this.lblStorage = new DevExpress.XtraEditors.LabelControl();
            this.cboStoragePath = new DevExpress.XtraEditors.ComboBoxEdit();
            this.lblStatus = new DevExpress.XtraEditors.LabelControl();
            this.lblTargetStorage = new DevExpress.XtraEditors.LabelControl();
            this.cboTargetStoragePath = new DevExpress.XtraEditors.ComboBoxEdit();
            this.chkDetailedReport = new DevExpress.XtraEditors.CheckEdit();
            this.txtReportDir = new DevExpress.XtraEditors.TextEdit();
            this.btnBrowseReportDir = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
            this.layoutControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.marqueeProgressBarControl1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).BeginInit();
            this.pnlOptions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.rgCountMode.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboStoragePath.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboTargetStoragePath.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkDetailedReport.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtReportDir.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // layoutControl1
            // 
            this.layoutControl1.Controls.Add(this.cmdCancel);
            this.layoutControl1.Controls.Add(this.lblProcessedCount);
            this.layoutControl1.Controls.Add(this.marqueeProgressBarControl1);
            this.layoutControl1.Controls.Add(this.gridControl1);
            this.layoutControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutControl1.Location = new System.Drawing.Point(0, 0);
            this.layoutControl1.Name = "layoutControl1";
            this.layoutControl1.Root = this.layoutControlGroup1;
            this.layoutControl1.Size = new System.Drawing.Size(565, 362);
            this.layoutControl1.TabIndex = 1;
            this.layoutControl1.Text = "layoutControl1";
            // 
            // lblProcessedCount
            // 
            this.lblProcessedCount.Location = new System.Drawing.Point(12, 50);
            this.lblProcessedCount.Name = "lblProcessedCount";
            this.lblProcessedCount.Size = new System.Drawing.Size(120, 13);
            this.lblProcessedCount.StyleController = this.layoutControl1;
            this.lblProcessedCount.TabIndex = 7;
            this.lblProcessedCount.Text = "Verarbeitete Elemente: 0";
            // 
            // marqueeProgressBarControl1
            // 
            this.marqueeProgressBarControl1.EditValue = 0;
            this.marqueeProgressBarControl1.Enabled = false;
            this.marqueeProgressBarControl1.Location = new System.Drawing.Point(12, 28);
            this.marqueeProgressBarControl1.Name = "marqueeProgressBarControl1";
            this.marqueeProgressBarControl1.Properties.Stopped = true;
            this.marqueeProgressBarControl1.Size = new System.Drawing.Size(424, 18);
            this.marqueeProgressBarControl1.StyleController = this.layoutControl1;
            this.marqueeProgressBarControl1.TabIndex = 6;
            // 
            // gridControl1
            // 
            this.gridControl1.Cursor = System.Windows.Forms.Cursors.Default;
            this.gridControl1.Location = new System.Drawing.Point(12, 83);
            this.gridControl1.MainView = this.gridView1;
            this.gridControl1.Name = "gridControl1";
            this.gridControl1.Size = new System.Drawing.Size(541, 267);
            this.gridControl1.TabIndex = 5;
            this.gridControl1.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView1});
            // 
            // gridView1
            // 
            this.gridView1.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.gridColumn1,
            this.gridColumn2,
            this.gridColumn3});
            this.gridView1.GridControl = this.gridControl1;
            this.gridView1.Name = "gridView1";
            this.gridView1.OptionsBehavior.Editable = false;
            this.gridView1.OptionsCustomization.AllowGroup = false;
            this.gridView1.OptionsView.ShowGroupPanel = false;
            // 
            // gridColumn1
            // 
            this.gridColumn1.Caption = "Typ";
            this.gridColumn1.FieldName = "Type";
            this.gridColumn1.Name = "gridColumn1";
            this.gridColumn1.Visible = true;
            this.gridColumn1.VisibleIndex = 0;
            this.gridColumn1.Width = 324;
            // 
            // gridColumn2
            // 
            this.gridColumn2.Caption = "Anzahl";
            this.gridColumn2.FieldName = "Count";
            this.gridColumn2.Name = "gridColumn2";
            this.gridColumn2.Visible = true;
            this.gridColumn2.VisibleIndex = 1;
            this.gridColumn2.Width = 99;
            // 
            // gridColumn3
            // 
            this.gridColumn3.Caption = "Größe";
            this.gridColumn3.FieldName = "BytesCount";
            this.gridColumn3.Name = "gridColumn3";
            this.gridColumn3.Visible = true;
            this.gridColumn3.VisibleIndex = 2;
            this.gridColumn3.Width = 100;
            // 
            // layoutControlGroup1
            // 
            this.layoutControlGroup1.CustomizationFormText = "layoutControlGroup1";
            this.layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroup1.GroupBordersVisible = false;
            this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem2,
            this.layoutControlItem3,
            this.layoutControlItem1,
            this.layoutControlItem4});
            this.layoutControlGroup1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroup1.Name = "layoutControlGroup1";
            this.layoutControlGroup1.Size = new System.Drawing.Size(565, 362);
            this.layoutControlGroup1.TextVisible = false;
            // 
            // layoutControlItem2
            // 
            this.layoutControlItem2.Control = this.gridControl1;
            this.layoutControlItem2.CustomizationFormText = "Übersicht des Zählvorgangs";
            this.layoutControlItem2.Location = new System.Drawing.Point(0, 55);
            this.layoutControlItem2.Name = "layoutControlItem2";
            this.layoutControlItem2.Size = new System.Drawing.Size(545, 287);
            this.layoutControlItem2.Text = "Übersicht des Zählvorgangs";
            this.layoutControlItem2.TextLocation = DevExpress.Utils.Locations.Top;
            this.layoutControlItem2.TextSize = new System.Drawing.Size(133, 13);
            // 
            // layoutControlItem3
            // 
            this.layoutControlItem3.Control = this.marqueeProgressBarControl1;
            this.layoutControlItem3.CustomizationFormText = "Fortschritt des Zählens";
            this.layoutControlItem3.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem3.MaxSize = new System.Drawing.Size(0, 38);
            this.layoutControlItem3.MinSize = new System.Drawing.Size(137, 38);
            this.layoutControlItem3.Name = "layoutControlItem3";
            this.layoutControlItem3.Size = new System.Drawing.Size(428, 38);
            this.layoutControlItem3.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem3.Text = "Fortschritt des Zählens";
            this.layoutControlItem3.TextLocation = DevExpress.Utils.Locations.Top;
            this.layoutControlItem3.TextSize = new System.Drawing.Size(133, 13);
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.lblProcessedCount;
            this.layoutControlItem1.CustomizationFormText = "layoutControlItem1";
            this.layoutControlItem1.Location = new System.Drawing.Point(0, 38);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.Size = new System.Drawing.Size(545, 17);
            this.layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem1.TextVisible = false;
            // 
            // cmdCancel
            // 
            this.cmdCancel.Location = new System.Drawing.Point(440, 12);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(113, 22);
            this.cmdCancel.StyleController = this.layoutControl1;
            this.cmdCancel.TabIndex = 8;
            this.cmdCancel.Text = "Start";
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // layoutControlItem4
            // 
            this.layoutControlItem4.Control = this.cmdCancel;
            this.layoutControlItem4.Location = new System.Drawing.Point(428, 0);
            this.layoutControlItem4.Name = "layoutControlItem4";
            this.layoutControlItem4.Size = new System.Drawing.Size(117, 38);
            this.layoutControlItem4.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem4.TextVisible = false;
            // 
            // pnlOptions
            // 
            this.pnlOptions.Controls.Add(this.rgCountMode);
            this.pnlOptions.Controls.Add(this.lblStorage);
            this.pnlOptions.Controls.Add(this.cboStoragePath);
            this.pnlOptions.Controls.Add(this.lblTargetStorage);
            this.pnlOptions.Controls.Add(this.cboTargetStoragePath);
            this.pnlOptions.Controls.Add(this.chkDetailedReport);
            this.pnlOptions.Controls.Add(this.txtReportDir);
            this.pnlOptions.Controls.Add(this.btnBrowseReportDir);
            this.pnlOptions.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlOptions.Location = new System.Drawing.Point(0, 0);
            this.pnlOptions.Name = "pnlOptions";
            this.pnlOptions.Size = new System.Drawing.Size(565, 222);
            this.pnlOptions.TabIndex = 9;
            // 
            // rgCountMode
            // 
            this.rgCountMode.Location = new System.Drawing.Point(12, 8);
            this.rgCountMode.Name = "rgCountMode";
            this.rgCountMode.Properties.Items.AddRange(new DevExpress.XtraEditors.Controls.RadioGroupItem[] {
            new DevExpress.XtraEditors.Controls.RadioGroupItem(0, "Standard Zählung"),
            new DevExpress.XtraEditors.Controls.RadioGroupItem(1, "Dokumente mit Archivpfad"),
            new DevExpress.XtraEditors.Controls.RadioGroupItem(2, "Dokumente verschieben")});
            this.rgCountMode.Size = new System.Drawing.Size(541, 64);
            this.rgCountMode.TabIndex = 0;
            this.rgCountMode.SelectedIndexChanged += new System.EventHandler(this.rgCountMode_SelectedIndexChanged);
            // 
            // lblStorage
            // 
            this.lblStorage.Location = new System.Drawing.Point(12, 82);
            this.lblStorage.Name = "lblStorage";
            this.lblStorage.Size = new System.Drawing.Size(96, 13);
            this.lblStorage.TabIndex = 1;
            this.lblStorage.Text = "Archivpfad (Quelle):";
            // 
            // cboStoragePath
            // 
            this.cboStoragePath.Location = new System.Drawing.Point(12, 101);
            this.cboStoragePath.Name = "cboStoragePath";
            this.cboStoragePath.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cboStoragePath.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            this.cboStoragePath.Size = new System.Drawing.Size(300, 20);
            this.cboStoragePath.TabIndex = 2;
            // 
            // lblTargetStorage
            // 
            this.lblTargetStorage.Location = new System.Drawing.Point(12, 125);
            this.lblTargetStorage.Name = "lblTargetStorage";
            this.lblTargetStorage.Size = new System.Drawing.Size(80, 13);
            this.lblTargetStorage.TabIndex = 3;
            this.lblTargetStorage.Text = "Archivpfad (Ziel):";
            // 
            // cboTargetStoragePath
            // 
            this.cboTargetStoragePath.Enabled = false;
            this.cboTargetStoragePath.Location = new System.Drawing.Point(12, 144);
            this.cboTargetStoragePath.Name = "cboTargetStoragePath";
            this.cboTargetStoragePath.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cboTargetStoragePath.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            this.cboTargetStoragePath.Size = new System.Drawing.Size(300, 20);
            this.cboTargetStoragePath.TabIndex = 4;
            // 
            // chkDetailedReport
            // 
            this.chkDetailedReport.Location = new System.Drawing.Point(12, 172);
            this.chkDetailedReport.Name = "chkDetailedReport";
            this.chkDetailedReport.Properties.Caption = "Detaillierten Bericht erstellen";
            this.chkDetailedReport.Size = new System.Drawing.Size(220, 20);
            this.chkDetailedReport.TabIndex = 11;
            this.chkDetailedReport.CheckedChanged += new System.EventHandler(this.chkDetailedReport_CheckedChanged);
            // 
            // txtReportDir
            // 
            this.txtReportDir.Enabled = false;
            this.txtReportDir.Location = new System.Drawing.Point(12, 196);
            this.txtReportDir.Name = "txtReportDir";
            this.txtReportDir.Size = new System.Drawing.Size(460, 20);
            this.txtReportDir.TabIndex = 12;
            // 
            // btnBrowseReportDir
            // 
            this.btnBrowseReportDir.Enabled = false;
            this.btnBrowseReportDir.Location = new System.Drawing.Point(478, 196);
            this.btnBrowseReportDir.Name = "btnBrowseReportDir";
            this.btnBrowseReportDir.Size = new System.Drawing.Size(75, 20);
            this.btnBrowseReportDir.TabIndex = 13;
            this.btnBrowseReportDir.Text = "...";
            this.btnBrowseReportDir.Click += new System.EventHandler(this.btnBrowseReportDir_Click);
            // 
            // lblStatus
            // 
            this.lblStatus.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lblStatus.Location = new System.Drawing.Point(0, 428);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Padding = new System.Windows.Forms.Padding(12, 6, 12, 6);
            this.lblStatus.Size = new System.Drawing.Size(565, 25);
            this.lblStatus.TabIndex = 10;
            this.lblStatus.Text = "Kein Knoten ausgewählt";
            // 
            // FormCountEntries
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(565, 531);
            this.Controls.Add(this.layoutControl1);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.pnlOptions);
            this.MaximizeBox = false;
            this.Name = "FormCountEntries";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Einträge zählen";
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
            this.layoutControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.marqueeProgressBarControl1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).EndInit();
            this.pnlOptions.ResumeLayout(false);
            this.pnlOptions.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.rgCountMode.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboStoragePath.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboTargetStoragePath.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkDetailedReport.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtReportDir.Properties)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// One grid row per category. Each setter raises PropertyChanged with its own property
        /// name, even when the value is unchanged, so a bound grid can refresh the edited cell.
        /// </summary>
        public class CountResultEntry : INotifyPropertyChanged
        {
            private string m_type;
            private long m_bytesCount;
            private long m_count;

            public CountResultEntry()
            {

            }

            public string Type
            {
                get
                {
                    return m_type;
                }
                set
                {
                    m_type = value;

                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("Type"));
                }
            }

            public long Count
            {
                get
                {
                    return m_count;
                }
                set
                {
                    m_count = value;

                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("Count"));
                }
            }

            public long BytesCount
            {
                get
                {
                    return m_bytesCount;
                }
                set
                {
                    m_bytesCount = value;

                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("BytesCount"));
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;
        }

        /// <summary>
        /// Plain data for one object in the detailed report, filled by ToReportRow and read by the
        /// summary and HTML builders.
        /// </summary>
        private class ReportRow
        {
            public string Guid;
            public string Name;
            public string Path;
            public bool IsFolder;
            public long Size;
        }
    }
}
