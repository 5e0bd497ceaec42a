/*
 * Handles the main window's ribbon and menu commands. Most of them forward to the active explorer
 * control, to AppEngine.IXWrapperInterface or to the helpers below. A scan reads the image files
 * of a configured folder and copies them into the postbox, or merges them into one PDF through
 * clipFiles; scanFinished then refreshes the postbox and fires the AfterScan script event. Saved
 * searches are stored as JSON in m_commanderSettings and shown again as a sorted list. The filter
 * commands choose values from the hits of the last search and narrow searchResultsControl1. The
 * handlers that change settings call Save and then rebuild the list or combo that shows them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using ECMCommander.ComServer;
using ECMCommander.Configuration;
using ECMCommander.Controls;
using ECMCommander.Interfaces;
using ECMCommander.UI;
using Belveza.Forms;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using Newtonsoft.Json;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace ECMCommander.Forms
{
    /// <summary>
    /// Main window: the ribbon and menu commands. The scanner here is a stand-in (no TWAIN):
    /// a scan returns the image files of the folder ScanSourceFolder (see README).
    /// </summary>
    public partial class FormCommander
    {
        #region Start: new, send, delete, print

        private void rbtnAddDocument_ItemClick(object sender, ItemClickEventArgs e)
        {
            addDocument();
        }

        private void rbtnAddFolder_ItemClick(object sender, ItemClickEventArgs e)
        {
            // ActiveExplorer is null when no explorer view is active, and the command then does
            // nothing.
            IExplorer explorer = ActiveExplorer;
            if (explorer == null)
                return;
            explorer.NewFolder();
            // Only the postbox view is refreshed explicitly after the change.
            if (explorer == postboxControl1)
                postboxControl1.Refresh();
        }

        /// <summary>Deletes the selection of the active explorer (archive, search, postbox, tasks ...).</summary>
        private void rbtnDelete_ItemClick(object sender, ItemClickEventArgs e)
        {
            IExplorer explorer = ActiveExplorer;
            if (explorer == null)
                return;
            explorer.Delete();
            if (explorer == postboxControl1)
                postboxControl1.Refresh();
            // The ribbon buttons are set again from whether selectedRepositoryNode is a document
            // after the delete.
            refreshButtons(selectedRepositoryNode != null && selectedRepositoryNode.IsDocument);
        }

        /// <summary>
        /// "Dokument versenden": the displayed file as an e-mail attachment; "Versenden als Link":
        /// a public download link of the selected document in the e-mail text; "Versenden als PDF":
        /// the file as PDF.
        /// </summary>
        private void rbtnEmail_ItemClick(object sender, ItemClickEventArgs e)
        {
            // The selection is read once, so every branch below uses the same node.
            ELORepositoryNode node = selectedRepositoryNode;
            try
            {
                // The link variant needs only the repository node and no local file. The server
                // creates a public download for the node's GUID with default options, and the mail
                // body carries the name, the URL and the expiry.
                if (e.Item == rbtnEmailLink)
                {
                    if (node == null)
                        return;
                    ELOPublicDownload download = AppEngine.IXWrapperInterface.CreatePublicDownload(node.GUID, new ELOPublicDownloadOptions());
                    string body = node.ShortName + "\r\n" + download.Url + "\r\n\r\nGültig bis " + download.Expiration;
                    MAPISendMail.SendMail(node.ShortName, body, new string[0], null);
                    return;
                }

                // The file to send, in this order: the file in the viewer if it exists on disk,
                // otherwise the postbox file when the postbox is the active explorer, otherwise
                // none and a message.
                string file = !string.IsNullOrEmpty(m_activeFileName) && File.Exists(m_activeFileName) ? m_activeFileName : ActiveExplorer is PostboxControl ? postboxControl1.FileName : null;
                if (string.IsNullOrEmpty(file))
                {
                    XtraMessageBox.Show("Es ist kein Dokument zum Versenden ausgewählt.", "E-Mail", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                // The subject is the repository short name when a document is selected, otherwise
                // the file name; "C:\Temp\Scan_001.tif" gives "Scan_001".
                string subject = node != null && node.IsDocument ? node.ShortName : Path.GetFileNameWithoutExtension(file);
                // Only "Versenden als PDF" with a file that is not a PDF converts anything; a PDF
                // is attached as it is.
                if (e.Item == rbtnEmailPDF && !string.Equals(Path.GetExtension(file), ".pdf", StringComparison.OrdinalIgnoreCase))
                {
                    // images are sent as PDF (one page per image)
                    string pdf = Path.Combine(Program.TempPath, Utils.EscapeFileName(subject) + ".pdf");
                    clipFiles(new[] { file }, pdf);
                    file = pdf;
                }
                // The attachment name is the subject plus the extension of the file actually sent,
                // so ".pdf" after a conversion.
                MAPISendMail.SendMail(subject, string.Empty, file, subject + Path.GetExtension(file));
            }
            catch (Exception ex)
            {
                // Errors from the server, the PDF conversion or the mail call all end up in this
                // one message.
                XtraMessageBox.Show("Fehler beim Versenden der E-Mail: " + ex.Message, "PROBLEM", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>Attaches a file to the selected document as a file attachment.</summary>
        private void miAddAttachment_ItemClick(object sender, ItemClickEventArgs e)
        {
            ELORepositoryNode node = selectedRepositoryNode;
            // Attachments can only be added to documents, so a folder or an empty selection ends
            // the command.
            if (node == null || !node.IsDocument)
                return;
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                if (dlg.ShowDialog(this) != DialogResult.OK)
                    return;
                AppEngine.IXWrapperInterface.AddAttachment(node.GUID, dlg.FileName, Path.GetFileName(dlg.FileName), null);
            }
            // The node is read again from the server so that the viewer shows it together with its
            // new attachment.
            refreshViewObject(AppEngine.IXWrapperInterface.ReadNode(node.GUID));
        }

        private void rbtnPrint_ItemClick(object sender, ItemClickEventArgs e)
        {
            m_commonCommands.PrintCurrentDocument();
        }

        #endregion

        #region Archive: report

        /// <summary>Report on the selected folder: its entries with mask, date, filing and index values, shown as an HTML page.</summary>
        private void rbtnReport_ItemClick(object sender, ItemClickEventArgs e)
        {
            // The report covers the selected folder, or the folder of the selected document.
            ELORepositoryNode folder = selectedRepositoryNode;
            if (folder == null)
            {
                DialogTools.ShowAlertBox("Kein Objekt selektiert!", "PROBLEM", false);
                return;
            }
            IELOIXWrapper ix = AppEngine.IXWrapperInterface;
            // A selected document is replaced by its parent folder, which ReadNode looks up by the
            // ParentID as a string.
            if (folder.IsDocument)
                folder = ix.ReadNode(folder.ParentID.ToString());
            ELORepositoryNode[] children = ix.CollectChildList(folder.GUID, null, true, true).ToArray();

            StringBuilder html = new StringBuilder("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>Report</title>");
            html.Append("<style>body{font-family:sans-serif}table{border-collapse:collapse}th,td{border:1px solid #aaa;padding:3px 6px}th{background:#e8e8e8}</style></head><body>");
            // The folder's description and every cell value below are HTML-encoded before they go
            // into the page.
            html.Append("<h2>" + WebUtility.HtmlEncode(ix.GetShortDescription(folder.GUID, true, true)) + "</h2>");
            html.Append("<p>" + children.Count(c => c.IsFolder) + " Ordner, " + children.Count(c => c.IsDocument) + " Dokumente, erstellt " + DateTime.Now.ToString("dd.MM.yyyy HH:mm") + "</p>");
            html.Append("<table><tr><th>Kurzbezeichnung</th><th>Typ</th><th>Maske</th><th>Dokumentdatum</th><th>Ablage</th><th>ID</th><th>Indexwerte</th></tr>");
            foreach (ELORepositoryNode child in children)
            {
                // The node is used as its Sord here to read ownerName for the filing column.
                EloixClient.IndexServer.Sord sord = child;
                // Only index fields that have a value are listed, as "Name=Value" joined by "; ",
                // for example "Nr=12; Typ=A".
                string keys = child.Keys == null ? string.Empty : string.Join("; ", child.Keys.Where(k => !string.IsNullOrEmpty(k.Value)).Select(k => k.Name + "=" + k.Value));
                // One cell per column in the header's order; a null value becomes an empty cell.
                // The filing cell combines the insert date with the owner name.
                html.Append("<tr>" + string.Concat(new[] { child.ShortName, child.IsFolder ? "Ordner" : "Dokument " + child.GetExtension(), child.MaskName,
                    child.ExternalDate.ToString("dd.MM.yyyy"), child.InsertDate.ToString("dd.MM.yyyy") + " " + sord.ownerName, child.ID.ToString(), keys }
                    .Select(v => "<td>" + WebUtility.HtmlEncode(v ?? string.Empty) + "</td>")) + "</tr>");
            }
            html.Append("</table></body></html>");
            // The file name depends only on the folder ID, so a new report on the same folder
            // replaces the earlier file. UTF-8 is written without a BOM, to match the page's meta
            // charset.
            string file = Path.Combine(Program.TempPath, "Report_" + folder.ID + ".html");
            File.WriteAllText(file, html.ToString(), new UTF8Encoding(false));
            refreshViewerFile(file);
        }

        #endregion

        #region Capture: scan, staple, send

        /// <summary>The image files the scanner returns: the files of the selected scanner folder, sorted by name.</summary>
        private string[] acquireScanPages()
        {
            // Without a usable folder the folder dialog opens first; if the user cancels it, the
            // check below fails and the result is an empty array.
            if (string.IsNullOrEmpty(Program.Config.ScanSourceFolder) || !Directory.Exists(Program.Config.ScanSourceFolder))
                rbtnSelectScanSource_ItemClick(rbtnSelectScanSource, null);
            string source = Program.Config.ScanSourceFolder;
            if (string.IsNullOrEmpty(source) || !Directory.Exists(source))
                return new string[0];
            // PDF files count as pages too; the extension is compared in lower case.
            string[] extensions = { ".tif", ".tiff", ".jpg", ".jpeg", ".png", ".bmp", ".gif", ".pdf" };
            // The page order is the ordinal, case-insensitive order of the paths: "p10.tif" comes
            // before "p2.tif".
            string[] pages = Directory.GetFiles(source).Where(f => extensions.Contains(Path.GetExtension(f).ToLowerInvariant())).OrderBy(f => f, StringComparer.OrdinalIgnoreCase).ToArray();
            // An empty folder shows a message and still returns the empty array, on which every
            // caller stops.
            if (pages.Length == 0)
                XtraMessageBox.Show("Der Scanner liefert keine Seiten: der Ordner " + source + " enthält keine Bilddateien.", "Scannen", MessageBoxButtons.OK, MessageBoxIcon.Information);
            return pages;
        }

        /// <summary>A new file name in the postbox (Scan_date_time_number).</summary>
        private string newPostboxFile(string extension, int index)
        {
            // The name has the format "Scan_yyyyMMdd_HHmmss_NNN", with the index padded to three
            // digits; 7 gives "007".
            string name = "Scan_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + "_" + index.ToString("000");
            string file = Path.Combine(postboxControl1.Path, name + extension);
            // When the name is already taken, for example by two scans in the same second, "_1",
            // "_2" and so on are added until a free name is found.
            for (int i = 1; File.Exists(file); i++)
                file = Path.Combine(postboxControl1.Path, name + "_" + i + extension);
            return file;
        }

        private void scanFinished()
        {
            // The script event fires only after the postbox has been refreshed and shown.
            postboxControl1.Refresh();
            nbMain.ActiveGroup = grpPostbox;
            ELOComServerStack.FireScriptEvent(ELOScriptEvents.AfterScan);
        }

        /// <summary>"Seiten scannen": each page becomes its own postbox entry.</summary>
        private void rbtnScanMultiple_ItemClick(object sender, ItemClickEventArgs e)
        {
            string[] pages = acquireScanPages();
            if (pages.Length == 0)
                return;
            // Each page is copied with its extension in lower case and numbered from 001; the
            // source files stay in the scanner folder.
            for (int i = 0; i < pages.Length; i++)
                File.Copy(pages[i], newPostboxFile(Path.GetExtension(pages[i]).ToLowerInvariant(), i + 1));
            scanFinished();
        }

        /// <summary>"Dokument scannen": all pages become one document (PDF) in the postbox.</summary>
        private void rbtnScanSingle_ItemClick(object sender, ItemClickEventArgs e)
        {
            string[] pages = acquireScanPages();
            if (pages.Length == 0)
                return;
            // A single page is copied as it is, even an image; only two or more pages are merged
            // into one PDF.
            if (pages.Length == 1)
                File.Copy(pages[0], newPostboxFile(Path.GetExtension(pages[0]).ToLowerInvariant(), 1));
            else
                clipFiles(pages, newPostboxFile(".pdf", 1));
            scanFinished();
        }

        /// <summary>Selects the scanner: here the folder whose image files a scan returns.</summary>
        private void rbtnSelectScanSource_ItemClick(object sender, ItemClickEventArgs e)
        {
            using (FolderBrowserDialog dlg = new FolderBrowserDialog())
            {
                dlg.Description = "Scanner (Ordner mit den Seiten) auswählen";
                // The dialog starts at the folder set so far.
                if (!string.IsNullOrEmpty(Program.Config.ScanSourceFolder))
                    dlg.SelectedPath = Program.Config.ScanSourceFolder;
                if (dlg.ShowDialog(this) != DialogResult.OK)
                    return;
                // The choice is saved to the configuration at once, so later scans use it without
                // asking again.
                Program.Config.ScanSourceFolder = dlg.SelectedPath;
                Program.Config.Save();
                Status = "Scanner: " + dlg.SelectedPath;
            }
        }

        /// <summary>Staples the selected postbox entries into one PDF document (keywording of the first).</summary>
        private void rbtnClip_ItemClick(object sender, ItemClickEventArgs e)
        {
            PostboxControl.PostboxEntryWrapper[] entries = postboxControl1.SelectedEntries.Cast<PostboxControl.PostboxEntryWrapper>().ToArray();
            // Stapling needs at least two entries; with fewer, nothing changes.
            if (entries.Length < 2)
            {
                XtraMessageBox.Show("Bitte wählen Sie mindestens zwei Einträge der Postbox aus.", "Heften", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            try
            {
                foreach (PostboxControl.PostboxEntryWrapper entry in entries)
                    unloadFilesFromViewers(entry.FileName);
                string target = newPostboxFile(".pdf", 1);
                // The order of the selection sets the order of the pages in the new PDF.
                clipFiles(entries.Select(en => en.FileName).ToArray(), target);
                // Only the keywording of the first entry is kept, stored next to the PDF under
                // KEYWORDING_EXTENSION; the other entries lose theirs when they are deleted.
                KeywordingPropertyBag bag = entries[0].GetKeywordingPropertyBag();
                if (bag != null)
                    bag.Save(target + PostboxControl.KEYWORDING_EXTENSION);
                // The sources are deleted only after the PDF and its keywording have been written;
                // an exception before that leaves them all in place.
                foreach (PostboxControl.PostboxEntryWrapper entry in entries)
                    entry.DeleteWithMetadata();
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show("Fehler beim Heften: " + ex.Message, "PROBLEM", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            // The postbox is refreshed after a failure as well, so that it shows what is now on
            // disk.
            postboxControl1.Refresh();
        }

        /// <summary>Writes the pages of the files (PDF pages, images as one page each) into a PDF.</summary>
        private static void clipFiles(IEnumerable<string> files, string target)
        {
            // The PDF is built in memory and written only by the Save at the end; an exception
            // before that writes no target file.
            using (PdfDocument output = new PdfDocument())
            {
                foreach (string file in files)
                {
                    if (string.Equals(Path.GetExtension(file), ".pdf", StringComparison.OrdinalIgnoreCase))
                    {
                        // Import mode lets the pages of this PDF be added to the output document,
                        // in their original order.
                        using (PdfDocument input = PdfReader.Open(file, PdfDocumentOpenMode.Import))
                            foreach (PdfPage page in input.Pages)
                                output.AddPage(page);
                        continue;
                    }
                    using (Image image = Image.FromFile(file))
                    {
                        // Each page frame, such as those of a multi-page TIFF, becomes its own PDF
                        // page.
                        int frames = image.GetFrameCount(System.Drawing.Imaging.FrameDimension.Page);
                        for (int i = 0; i < frames; i++)
                        {
                            image.SelectActiveFrame(System.Drawing.Imaging.FrameDimension.Page, i);
                            using (MemoryStream png = new MemoryStream())
                            {
                                // The active frame is copied into a Bitmap and re-encoded as PNG,
                                // so that XImage receives exactly that one frame.
                                new Bitmap(image).Save(png, System.Drawing.Imaging.ImageFormat.Png);
                                png.Position = 0;
                                PdfPage page = output.AddPage();
                                using (XImage ximage = XImage.FromStream(png))
                                using (XGraphics gfx = XGraphics.FromPdfPage(page))
                                {
                                    // The page takes the image's size in points, which comes from
                                    // its pixels and resolution: 2480 pixels at 300 dpi give 595.2
                                    // points.
                                    page.Width = XUnit.FromPoint(ximage.PointWidth);
                                    page.Height = XUnit.FromPoint(ximage.PointHeight);
                                    // The image fills the whole page, without margins.
                                    gfx.DrawImage(ximage, 0, 0, page.Width.Point, page.Height.Point);
                                }
                            }
                        }
                    }
                }
                output.Save(target);
            }
        }

        /// <summary>
        /// "Versand Postbox": the selected postbox entries are filed in the marked folder of the
        /// archive tree (moving removes them from the postbox, copying keeps them);
        /// a document from the archive or search is loaded into the postbox.
        /// </summary>
        private void mnuPostboxTransfer_ItemClick(object sender, ItemClickEventArgs e)
        {
            // The head of the menu only opens its items.
            if (e.Item == mnuPostboxTransfer)
                return;
            // Only "verschieben" deletes the entries after filing them; every other item copies.
            bool move = e.Item == miPostboxMove;
            // When the postbox is not the active explorer, the command goes the other way: the
            // selected document is loaded into the postbox, and moving or copying makes no
            // difference.
            if (!(ActiveExplorer is PostboxControl))
            {
                ELORepositoryNode node = selectedRepositoryNode;
                if (node == null || !node.IsDocument)
                    return;
                postboxControl1.InsertRepNode1(node);
                postboxControl1.Refresh();
                Status = node.ShortName + " in die Postbox geladen";
                return;
            }

            // The target is the folder marked in the archive tree, whatever explorer is active.
            ELORepositoryNode folder = arcTree.SelectedNode;
            if (folder == null || !folder.IsFolder)
            {
                XtraMessageBox.Show("Bitte markieren Sie im Archiv den Zielordner.", "Versand Postbox", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            List<string> errors = new List<string>();
            int stored = 0;
            // Each entry has its own try, so one failure does not stop the others; successes are
            // counted and failures collected as "file: message".
            foreach (PostboxControl.PostboxEntryWrapper entry in postboxControl1.SelectedEntries.Cast<PostboxControl.PostboxEntryWrapper>())
            {
                try
                {
                    storePostboxEntry(entry, folder);
                    stored++;
                    // An entry is deleted only after it has been stored, so a failed entry stays
                    // in the postbox.
                    if (move)
                        entry.DeleteWithMetadata();
                }
                catch (Exception ex)
                {
                    errors.Add(Path.GetFileName(entry.FileName) + ": " + ex.Message);
                }
            }
            // Both views are refreshed and the script event fires even when every entry failed.
            postboxControl1.Refresh();
            arcTree.RefreshCurrentBranch();
            ELOComServerStack.FireScriptEvent(ELOScriptEvents.AfterPostboxMove);
            // With any errors, the user gets a dialog with the count and the error list; otherwise
            // only the status line changes.
            if (errors.Count > 0)
                XtraMessageBox.Show(stored + " Eintrag/Einträge abgelegt.\r\n\r\nFehler:\r\n" + string.Join("\r\n", errors), "Versand Postbox", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            else
                Status = stored + " Eintrag/Einträge in " + folder.ShortName + " abgelegt";
        }

        /// <summary>Files the file of a postbox entry in the folder with the short name, mask and index values of its keywording.</summary>
        private static void storePostboxEntry(PostboxControl.PostboxEntryWrapper entry, ELORepositoryNode folder)
        {
            // The entry's caption becomes the short name; mask and index values come from its
            // keywording bag.
            RepositoryTreeControl.StoreWithKeywording(AppEngine.IXWrapperInterface, entry.FileName, entry.Caption, entry.GetKeywordingPropertyBag(), folder);
        }

        #endregion

        #region Tasks

        private void rbtnTasksForward_ItemClick(object sender, ItemClickEventArgs e)
        {
            taskListControl1.WorkflowForward();
        }

        private void rbtnTasksTakeover_ItemClick(object sender, ItemClickEventArgs e)
        {
            taskListControl1.WorkflowTakeover();
        }

        private void rchkTasksGroups_CheckedChanged(object sender, ItemClickEventArgs e)
        {
            // Each checkbox sets its flag on the task list and then reloads it so that the flag
            // takes effect.
            taskListControl1.IncludeGroupTasks = rchkTasksGroups.Checked;
            taskListControl1.RefreshView();
        }

        /// <summary>Substitute tasks: the tasks delegated to the user.</summary>
        private void rchkTasksSubs_CheckedChanged(object sender, ItemClickEventArgs e)
        {
            taskListControl1.IncludeSubstituteTasks = rchkTasksSubs.Checked;
            taskListControl1.RefreshView();
        }

        /// <summary>Escalations: the tasks past their deadline in the workflows the user started.</summary>
        private void rchkTasksEscalation_CheckedChanged(object sender, ItemClickEventArgs e)
        {
            taskListControl1.IncludeEscalations = rchkTasksEscalation.Checked;
            taskListControl1.RefreshView();
        }

        /// <summary>Starts a workflow (choose a template) on the entry and shows the tasks again.</summary>
        private void StartWorkflow(ELORepositoryNode repNode)
        {
            if (repNode == null)
                return;
            ELOWorkflowTable templates = AppEngine.IXWrapperInterface.GetWorkflowTemplates();
            // Template names come from the "Name" column of the template table; chooseValue
            // returns null on cancel.
            string template = chooseValue("Workflow starten: " + repNode.ShortName, templates.Rows.Cast<System.Data.DataRow>().Select(r => Convert.ToString(r["Name"])));
            if (template == null)
                return;
            // The new workflow is named after the entry's short name.
            AppEngine.IXWrapperInterface.StartWorkflow(repNode.GUID, template, repNode.ShortName);
            taskListControl1.RefreshView();
            Status = "Workflow " + template + " an " + repNode.ShortName + " gestartet";
        }

        #endregion

        #region Search: saved searches and filters

        /// <summary>A saved search: short name, mask and index values.</summary>
        private class SavedFindOptions
        {
            /// <summary>
            /// The JSON form of a search kept in the settings. Only the short name, the mask and
            /// the index criteria are stored.
            /// </summary>
            public string ShortName { get; set; }
            public string MaskID { get; set; }
            /// <summary>
            /// Starts as an empty list, so JSON without a Keys property still gives an empty list
            /// rather than null.
            /// </summary>
            public List<KeyValuePair<string, string>> Keys { get; set; } = new List<KeyValuePair<string, string>>();
        }

        private void runSearch(ELOFindOptions options)
        {
            // The search view is shown before the results are set, and the script event fires
            // after that.
            nbMain.ActiveGroup = grpSearch;
            searchResultsControl1.SetFindInfo(options);
            ELOComServerStack.FireScriptEvent(ELOScriptEvents.AfterSearch);
        }

        /// <summary>Asks for a search (search mask), saves it under a name and runs it.</summary>
        private void saveSearch()
        {
            ELOFindOptions options;
            using (FormMask frmMask = new FormMask())
            {
                frmMask.SearchMode = true;
                // An empty node serves as the data source of the mask in search mode, so that the
                // search form starts empty.
                frmMask.DataSource = new ELORepositoryNode();
                if (frmMask.ShowDialog(this) != DialogResult.OK)
                    return;
                options = frmMask.GetFindOptions();
            }
            // The short name is offered as the name. Cancelling or entering a blank name ends the
            // command without saving or running the search.
            string name = Utils.PromptText("Name der Suche:", "Suche speichern", options.ShortName ?? string.Empty);
            if (string.IsNullOrWhiteSpace(name))
                return;
            SavedFindOptions saved = new SavedFindOptions { ShortName = options.ShortName, MaskID = options.MaskID, Keys = options.KeyCriteria.ToList() };
            // Names are compared without case, so saving under "report" replaces a search called
            // "Report".
            m_commanderSettings.SavedSearches.RemoveAll(s => string.Equals(s.Name, name.Trim(), StringComparison.OrdinalIgnoreCase));
            m_commanderSettings.SavedSearches.Add(new SavedSearchSettings { Name = name.Trim(), FindOptionsJson = JsonConvert.SerializeObject(saved) });
            m_commanderSettings.Save();
            fillSavedSearchList();
            // The search just entered runs at once.
            runSearch(options);
        }

        private void runSavedSearch(SavedSearchSettings search)
        {
            if (search == null)
                return;
            // The saved criteria are turned back into ELOFindOptions, one SetKeyCriteria call per
            // stored pair.
            SavedFindOptions saved = JsonConvert.DeserializeObject<SavedFindOptions>(search.FindOptionsJson);
            ELOFindOptions options = new ELOFindOptions { ShortName = saved.ShortName, MaskID = saved.MaskID };
            foreach (KeyValuePair<string, string> key in saved.Keys)
                options.SetKeyCriteria(key.Key, key.Value);
            runSearch(options);
        }

        private void deleteSavedSearch(SavedSearchSettings search)
        {
            if (search == null || XtraMessageBox.Show("Gespeicherte Suche \"" + search.Name + "\" löschen?", "FRAGE", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;
            // The search is removed by reference, so it must be the instance from SavedSearches,
            // which is what the list holds.
            m_commanderSettings.SavedSearches.Remove(search);
            m_commanderSettings.Save();
            fillSavedSearchList();
        }

        private void fillSavedSearchList()
        {
            m_savedSearchList.Items.Clear();
            // The list shows the searches sorted by name, ignoring case.
            foreach (SavedSearchSettings search in m_commanderSettings.SavedSearches.OrderBy(s => s.Name, StringComparer.CurrentCultureIgnoreCase))
                m_savedSearchList.Items.Add(search);
        }

        private void fillSavedSearchesMenu()
        {
            // The old items are disposed first so that repeated calls add no duplicates; the loop
            // runs over a copy of the links.
            foreach (BarItemLink link in m_savedSearchesMenu.ItemLinks.ToArray())
                link.Item.Dispose();
            foreach (SavedSearchSettings search in m_commanderSettings.SavedSearches.OrderBy(s => s.Name, StringComparer.CurrentCultureIgnoreCase))
            {
                BarButtonItem item = new BarButtonItem(barManager1, search.Name) { Tag = search };
                // The handler takes the search from the clicked item's Tag and not from the loop
                // variable.
                item.ItemClick += (s, e) => runSavedSearch((SavedSearchSettings)e.Item.Tag);
                m_savedSearchesMenu.AddItem(item);
            }
        }

        /// <summary>
        /// Wraps each string in a Name property so that the grid column "Name" can bind to it.
        /// </summary>
        private class ChoiceItem
        {
            public string Name { get; set; }
        }

        /// <summary>Lets the user pick one of the values (list with search field); null on cancel.</summary>
        private string chooseValue(string caption, IEnumerable<string> values)
        {
            using (SearchListDialog dlg = new SearchListDialog())
            {
                dlg.Text = caption;
                dlg.TextGroupControl = caption;
                DevExpress.XtraGrid.Columns.GridColumn column = dlg.View.Columns.Add();
                column.FieldName = "Name";
                column.Caption = "Name";
                column.VisibleIndex = 0;
                // Empty values and duplicates are removed and the rest is sorted without case:
                // "B", "a", "B" and "" give "a", "B".
                dlg.DataSource = values.Where(v => !string.IsNullOrEmpty(v)).Distinct().OrderBy(v => v, StringComparer.CurrentCultureIgnoreCase).Select(v => new ChoiceItem { Name = v }).ToList();
                // OK without a focused row counts as a cancel.
                if (dlg.ShowDialog(this) != DialogResult.OK || dlg.FocusedRow == null)
                    return null;
                return ((ChoiceItem)dlg.FocusedRow).Name;
            }
        }

        /// <summary>The hits of the last search; without hits a message and null.</summary>
        private ELORepositoryNode[] searchHits()
        {
            // Every filter command starts from these hits; null tells the caller to stop, after
            // the message has been shown.
            ELORepositoryNode[] hits = searchResultsControl1.AllNodes.ToArray();
            if (hits.Length > 0)
                return hits;
            XtraMessageBox.Show("Es gibt keine Treffer zum Filtern. Bitte zuerst suchen.", "Filter", MessageBoxButtons.OK, MessageBoxIcon.Information);
            return null;
        }

        private void applySearchFilter(string caption, Func<ELORepositoryNode, bool> filter)
        {
            nbMain.ActiveGroup = grpSearch;
            searchResultsControl1.ApplyFilter(filter);
            Status = "Filter: " + caption;
        }

        private void rbtnFilterMask_ItemClick(object sender, ItemClickEventArgs e)
        {
            ELORepositoryNode[] hits = searchHits();
            // The choice offers the mask names of the hits; the filter compares them exactly.
            string mask = hits == null ? null : chooseValue("Filter: Maske", hits.Select(n => n.MaskName));
            if (mask != null)
                applySearchFilter("Maske " + mask, n => n.MaskName == mask);
        }

        private void rbtnFilterDate_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (searchHits() == null)
                return;
            using (Form dlg = new Form { Text = "Filter: Dokumentdatum", StartPosition = FormStartPosition.CenterParent, ClientSize = new Size(300, 120), FormBorderStyle = FormBorderStyle.FixedDialog, MinimizeBox = false, MaximizeBox = false, ShowInTaskbar = false })
            {
                // The range starts one month before today and ends today.
                DateTimePicker from = new DateTimePicker { Dock = DockStyle.Top, Value = DateTime.Today.AddMonths(-1) };
                DateTimePicker to = new DateTimePicker { Dock = DockStyle.Top, Value = DateTime.Today };
                // Top-docked controls stack in the reverse of the order they are added, so adding
                // them bottom-up shows "von", the from date, "bis" and the to date from the top.
                dlg.Controls.Add(to);
                dlg.Controls.Add(new Label { Text = "bis", Dock = DockStyle.Top, Height = 18 });
                dlg.Controls.Add(from);
                dlg.Controls.Add(new Label { Text = "von", Dock = DockStyle.Top, Height = 18 });
                dlg.Controls.Add(TaskListControl.dialogButtons(dlg));
                if (dlg.ShowDialog(this) != DialogResult.OK)
                    return;
                // Both dates are cut to whole days and both ends count; a start after the end
                // leaves no hits.
                DateTime start = from.Value.Date, end = to.Value.Date;
                applySearchFilter("Datum " + start.ToString("dd.MM.yyyy") + " - " + end.ToString("dd.MM.yyyy"), n => n.ExternalDate.Date >= start && n.ExternalDate.Date <= end);
            }
        }

        private void rbtnFilterIndex_ItemClick(object sender, ItemClickEventArgs e)
        {
            ELORepositoryNode[] hits = searchHits();
            // The field names offered are collected from the index values of every hit.
            string field = hits == null ? null : chooseValue("Filter: Indexfeld", hits.Where(n => n.Keys != null).SelectMany(n => n.Keys).Select(k => k.Name));
            if (field == null)
                return;
            // null means cancel. An empty value is allowed and matches every hit with index
            // values, because IndexOf("") is 0.
            string value = Utils.PromptText("Wert (oder Teil davon) im Feld " + field + ":", "Filter: Indexfeld", string.Empty);
            if (value == null)
                return;
            // A missing field compares as an empty string, and the comparison ignores case.
            applySearchFilter(field + " enthält \"" + value + "\"", n => n.Keys != null && (n.Keys.GetValue(field) ?? string.Empty).IndexOf(value, StringComparison.CurrentCultureIgnoreCase) >= 0);
        }

        private static string objectTypeCaption(ELORepositoryNode node)
        {
            return node.IsFolder ? "Ordner" : "Dokument " + node.GetExtension();
        }

        private void rbtnFilterType_ItemClick(object sender, ItemClickEventArgs e)
        {
            ELORepositoryNode[] hits = searchHits();
            // Choice and filter use the same caption function, so the chosen text matches the hits
            // it came from.
            string type = hits == null ? null : chooseValue("Filter: Objekt-Typ", hits.Select(objectTypeCaption));
            if (type != null)
                applySearchFilter(type, n => objectTypeCaption(n) == type);
        }

        private void rbtnFilterCreatedBy_ItemClick(object sender, ItemClickEventArgs e)
        {
            ELORepositoryNode[] hits = searchHits();
            // The owner names are read through the Sord view of each hit.
            string owner = hits == null ? null : chooseValue("Filter: Abgelegt von", hits.Select(n => ((EloixClient.IndexServer.Sord)n).ownerName));
            if (owner != null)
                applySearchFilter("abgelegt von " + owner, n => ((EloixClient.IndexServer.Sord)n).ownerName == owner);
        }

        #endregion

        #region List views (NGX)

        /// <summary>The saved NGX lists in the ribbon; the one of the displayed list is selected.</summary>
        public void RefreshListViewCombo()
        {
            // The combo is rebuilt from the settings, and its value is set to the active list's
            // name, or null when there is none.
            repositoryItemComboBox5.Items.Clear();
            foreach (NgxListDefinition definition in m_commanderSettings.NgxListDefinitions)
                repositoryItemComboBox5.Items.Add(definition.Name);
            barEditItem3.EditValue = m_ngxFolderView != null && m_ngxFolderView.ActiveListDefinition != null ? m_ngxFolderView.ActiveListDefinition.Name : null;
        }

        private NgxListDefinition selectedListDefinition
        {
            // Definitions are matched by name; with duplicate names the first one wins.
            get { return m_commanderSettings.NgxListDefinitions.FirstOrDefault(d => d.Name == Convert.ToString(barEditItem3.EditValue)); }
        }

        private async void listViewCombo_EditValueChanged(object sender, EventArgs e)
        {
            NgxListDefinition definition = selectedListDefinition;
            // Nothing happens when the chosen definition is already active, so setting the combo
            // to the active list does not apply it again.
            if (definition == null || m_ngxFolderView == null || definition == m_ngxFolderView.ActiveListDefinition)
                return;
            m_ngxFolderView.ActiveListDefinition = definition;
            await m_ngxFolderView.ApplyActiveListDefinitionAsync();
        }

        private async void editListDefinition()
        {
            NgxListDefinition definition = selectedListDefinition;
            if (definition == null)
                return;
            // The editor receives the definition itself; after OK the settings are saved and the
            // list is applied again only if it is the active one.
            using (FormNgxListColumnsEditor frm = new FormNgxListColumnsEditor(definition))
            {
                if (frm.ShowDialog(this) != DialogResult.OK)
                    return;
            }
            m_commanderSettings.Save();
            if (m_ngxFolderView != null && m_ngxFolderView.ActiveListDefinition == definition)
                await m_ngxFolderView.ApplyActiveListDefinitionAsync();
        }

        private void deleteListDefinition()
        {
            NgxListDefinition definition = selectedListDefinition;
            if (definition == null || XtraMessageBox.Show("Liste \"" + definition.Name + "\" löschen?", "FRAGE", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;
            m_commanderSettings.NgxListDefinitions.Remove(definition);
            m_commanderSettings.Save();
            // Deleting the active definition also clears it from the folder view before the combo
            // is rebuilt.
            if (m_ngxFolderView != null && m_ngxFolderView.ActiveListDefinition == definition)
                m_ngxFolderView.ActiveListDefinition = null;
            RefreshListViewCombo();
        }

        #endregion

        #region Open externally

        private List<ShellApplicationInfo> getShellApplications()
        {
            // An empty Command opens the file with its associated program, null opens the folder
            // that contains it, and any other value is a program to run; the editor entry is added
            // only on Windows NT platforms.
            List<ShellApplicationInfo> apps = new List<ShellApplicationInfo> { new ShellApplicationInfo { Caption = "Standardprogramm", Command = string.Empty } };
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                apps.Add(new ShellApplicationInfo { Caption = "Editor", Command = "notepad.exe" });
            apps.Add(new ShellApplicationInfo { Caption = "Enthaltenden Ordner öffnen", Command = null });
            return apps;
        }

        /// <summary>Opens the displayed file (else the one of the postbox) with the program, or its folder.</summary>
        private void openExternal(ShellApplicationInfo app)
        {
            // Same choice of file as for e-mail, except that the postbox file is used whatever
            // explorer is active.
            string file = !string.IsNullOrEmpty(m_activeFileName) && File.Exists(m_activeFileName) ? m_activeFileName : postboxControl1.FileName;
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
            {
                XtraMessageBox.Show("Es ist keine Datei ausgewählt.", "Extern öffnen", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            try
            {
                // The folder and the associated program are opened through the shell; a named
                // program gets the path in quotes, so paths with spaces work.
                if (app.Command == null)
                    Process.Start(new ProcessStartInfo(Path.GetDirectoryName(file)) { UseShellExecute = true });
                else if (app.Command.Length == 0)
                    Process.Start(new ProcessStartInfo(file) { UseShellExecute = true });
                else
                    Process.Start(app.Command, "\"" + file + "\"");
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show("Die Datei konnte nicht geöffnet werden: " + ex.Message, "PROBLEM", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        #endregion

        #region Administration and development

        private void rbtnScriptEditor_ItemClick(object sender, ItemClickEventArgs e)
        {
            // An editor that is already open is reused and brought to the front instead of a
            // second one being created.
            FormScriptEditor frm = FormScriptEditor.GetOpenEditor() ?? new FormScriptEditor();
            ELORepositoryNode node = selectedRepositoryNode;
            if (node != null)
                frm.SetInitialFolder(node);
            frm.Show();
            frm.BringToFront();
        }

        private void miAdministrationManager_ItemClick(object sender, ItemClickEventArgs e)
        {
            // The administration menu item opens the same script editor.
            rbtnScriptEditor_ItemClick(sender, e);
        }

        private void miFileExport_ItemClick(object sender, ItemClickEventArgs e)
        {
            export();
        }

        private void showConnectionList()
        {
            // IXWrapper is null when the connection does not go through an index server, and the
            // list is not available then.
            if (AppEngine.IXWrapper == null)
            {
                XtraMessageBox.Show("Die Verbindungsliste gibt es nur für Indexserver-Verbindungen.", "Verbindungen", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            new FormConnectionList(AppEngine.IXWrapper).Show(this);
        }

        private void showGitExportImport()
        {
            ELORepositoryNode node = selectedRepositoryNode;
            // The folder passed on is the selected folder's GUID or the selected document's parent
            // ID; null means nothing is selected.
            string folderId = node == null ? null : node.IsFolder ? node.GUID : node.ParentID.ToString();
            new FormGitExportImport(AppEngine.IXWrapperInterface, folderId).Show(this);
        }

        /// <summary>Shows the license key of the database (direct connection of the profile) and saves a new one.</summary>
        private void editLicenseKey()
        {
            try
            {
                // Both license keys are read first and, after OK, both are written back, even if
                // only one has changed.
                ELODirectConnection db = new ELODirectConnection();
                using (FormLicenseKey frm = new FormLicenseKey())
                {
                    frm.AMLicenseKey = db.GetAMLicenseKey();
                    frm.IXLicenseKey = db.GetIXLicenseKey();
                    if (frm.ShowDialog(this) != DialogResult.OK)
                        return;
                    db.SetAMLicenseKey(frm.AMLicenseKey);
                    db.SetIXLicenseKey(frm.IXLicenseKey);
                }
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show("Fehler beim Zugriff auf die Datenbank (ODBC-Datenquelle des Verbindungsprofils): " + ex.Message, "PROBLEM", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>Runs a task of the direct database connection with a progress display.</summary>
        private void runDirectConnectionTask(string task, string caption)
        {
            try
            {
                // The connection receives the single task name, and the modal progress dialog runs
                // it; errors while it is created or shown end up in the message below.
                using (ECMCommander.UI.ProgressDialog dlg = new ECMCommander.UI.ProgressDialog(new ELODirectConnection(new[] { task })))
                {
                    dlg.Text = caption;
                    dlg.ShowDialog(this);
                }
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show("Fehler beim Zugriff auf die Datenbank (ODBC-Datenquelle des Verbindungsprofils): " + ex.Message, "PROBLEM", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        #endregion
    }
}
