/*
 * Ribbon handlers of the main commander form for workflows, checkout and checkin, barcode
 * splitting and the AI chat. The barcode path builds split options from the active postbox folder
 * and its selected files. It then overlays the settings of the profile picked in barEditItem1
 * through ApplyBarcodeProfileOptions and hands the result to the barcode client dialog.
 * InitializeBarcodeProfileSelector wires the profile combo's buttons and fills its list.
 * RefreshCommanderBarcodeProfiles reloads that list after each profile edit and keeps a valid
 * selection. Checkout downloads the selected repository node into the checkout directory and then
 * takes the object lock.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using DevExpress.XtraTab;
using ECMCommander.Configuration;
using ECMCommander.Controls;
using ECMCommander.Interfaces;
using ECMCommander.Interfaces.Ribbon;
using ECMCommander.UI;
using ECMCommander.UI.Preview;
using log4net;
using log4net.Core;
using Belveza.Forms;
using Belveza.Runtime.Wrappers.ELO;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;

namespace ECMCommander.Forms {
    public partial class FormCommander : RibbonForm, IActivator, IViewerSite, IExplorerSite,
        ECMCommander.ComServer.IMainForm, ISynchronizeInvoke {

        /// <summary>
        /// Lists the workflow templates in a selection dialog. On OK it starts the chosen template
        /// on the current object, using the node's short name, and refreshes the task list even
        /// when no node or row was selected.
        /// </summary>
        private void rbtnStartWorkflow_ItemClick(object sender, ItemClickEventArgs e) {
            using (DataListDialog dlg = new DataListDialog()) {
                Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects.ELOWorkflowTable templates =
                    AppEngine.IXWrapperInterface.GetWorkflowTemplates();
                int x = templates.Rows.Count;
                dlg.SetColumnData(new string[] { "Name", "Hidden" }, new string[] { "Name", "Technisch" },
                    new int[] { 200, 50 });
                dlg.DataSource = templates;

                if (dlg.ShowDialog() == DialogResult.OK) {
                    var node = GetCurrentObject();
                    if (node != null && dlg.SelectedRow != null)
                        AppEngine.IXWrapperInterface.StartWorkflow(node.GUID, Convert.ToString(dlg.SelectedRow["Name"]), node.ShortName);
                    taskListControl1.RefreshView();
                }
            }
        }

        private void mnuBarcodeRecognition_ItemClick(object sender, ItemClickEventArgs e) {
            // Falls back to postboxControl1 when the active explorer is not a PostboxControl, so
            // the null check only fires if that field is null too.
            PostboxControl explorer = ActiveExplorer as PostboxControl ?? postboxControl1;
            if (explorer == null) {
                XtraMessageBox.Show("Keine Postbox verfügbar.", "Barcode", MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
                return;
            }

            string inputPath = explorer.Path;
            if (string.IsNullOrEmpty(inputPath) || !Directory.Exists(inputPath)) {
                XtraMessageBox.Show("Der aktuelle Postbox-Pfad ist nicht verfügbar.", "Barcode",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // Input and output share the postbox folder, so split results land next to the source
            // files. These values are only defaults that a loaded profile overwrites, except the
            // paths.
            var options = new Belveza.Imaging.Barcode.BarcodeSplitOptions {
                InputPath = inputPath,
                OutputPath = inputPath,
                OutputFormat = Belveza.Imaging.Barcode.OutputFormat.Pdf,
                EngineType = Belveza.Imaging.Barcode.BarcodeEngineType.ZXingNet,
                ProfileName = "Default",
                Multipage = true,
                ArchiveFiles = true,
                WriteMetaFiles = true
            };

            // A null or empty combo value falls back to the profile named Default.
            string profileName = Convert.ToString(barEditItem1.EditValue);
            if (string.IsNullOrEmpty(profileName)) profileName = "Default";

            // A profile that loads replaces every public read-write setting set above. ProfileName
            // and MetaFileFormat are forced afterwards, so they hold whatever the profile stored.
            ApplyBarcodeProfileOptions(profileName, options);
            options.ProfileName = profileName;
            options.MetaFileFormat = "es8";

            // Only selected entries whose file still exists on disk are added. With no selection,
            // nothing is added to InputFile.
            var selectedEntries = explorer.SelectedEntries ?? Array.Empty<IPostboxEntry>();
            foreach (IPostboxEntry entry in selectedEntries.Where(i => i != null && File.Exists(i.FileName))) {
                options.InputFile.Add(entry.FileName);
            }

            // The postbox is refreshed after the dialog closes, whatever its result, so new output
            // files show up. Any exception from the dialog is shown as a warning instead of
            // propagating.
            try {
                using (var dlg = new Belveza.Imaging.Barcode.UI.FormBarcodeClient()) {
                    dlg.BarcodeSplitOptions = options;
                    dlg.ShowDialog(this);
                }

                explorer.Refresh();
            } catch (Exception ex) {
                XtraMessageBox.Show("Fehler bei der Barcodeerkennung: " + ex.Message, "Barcode",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void rbtnWorkflowDesigner_ItemClick(object sender, ItemClickEventArgs e) {
            showWorkflowTemplateAdministration();
        }

        private void rbtnWorkflowTemplates_ItemClick(object sender, ItemClickEventArgs e) {
            showWorkflowTemplateAdministration();
        }

        /// <summary>
        /// Shared by the designer and the templates buttons, which therefore open the same modal
        /// overview, disposed when it closes.
        /// </summary>
        private void showWorkflowTemplateAdministration() {
            using (var dlg = new WorkflowOverviewDialog(true)) {
                dlg.Text = "Workflow Templates";

                dlg.ShowDialog(this);
            }
        }

        private void rbtnCheckout_ItemClick(object sender, ItemClickEventArgs e) {
            // The click does nothing unless the active explorer is a repository explorer with a
            // selected node.
            bool enabled = ActiveExplorer is IRepositoryExplorer && ((IRepositoryExplorer) ActiveExplorer).SelectedNode != null;

            if (enabled) {
                Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects.ELORepositoryNode node = enabled ? ((IRepositoryExplorer) ActiveExplorer).SelectedNode : null;

                string dir = AppEngine.Environment.CheckoutDir;
                // For example, short name Invoice, ID 4711 and a GetExtension result of .pdf give
                // Invoice_4711.pdf. The ID keeps documents that share a short name apart.
                string filename = Path.Combine(dir, node.ShortName + "_" + node.ID + node.GetExtension());

                bool do_download = false;

                if (!File.Exists(filename)) {
                    do_download = true;
                } else {
                    // An existing checkout copy is replaced only after the user confirms.
                    // Declining leaves both the file and the lock as they were.
                    if (DialogTools.ShowQuestionBox("Ausgecheckte Datei bereits vorhanden.\r\nSoll diese überschrieben werden?")) {
                        do_download = true;
                    }
                }

                if (do_download) {
                    // csState names the step in progress for the error message. It switches to the
                    // lock step once the download has finished.
                    string csState = "Download des Dokuments";

                    try {
                        // A lock held by another user fails the checkout before anything is
                        // downloaded, so no copy is left in the checkout folder.
                        if (node.IsLocked && node.LockID != AppEngine.IXWrapper.ActiveUserId) {
                            throw new InvalidOperationException("Das Dokument ist von einem anderen Benutzer gesperrt.");
                        }
                        // FileMode.Create truncates an existing copy before the download writes
                        // into it.
                        using (FileStream stream = new FileStream(filename, FileMode.Create, FileAccess.Write)) {
                            string version = "";
                            AppEngine.IXWrapper.DownloadDocument(node.GUID, stream, ref version, new ELOTransferStatus());
                            csState = "Erwerben der Objektsperre";

                            // A node still locked here is locked by the current user, because
                            // foreign locks were rejected above. So the lock is requested only
                            // when none exists, and LockID is then set locally without re-reading
                            // the node.
                            if (node.IsLocked) {
                            }
                            else {
                                AppEngine.IXWrapper.LockSord(node.GUID, false);
                                node.LockID = AppEngine.IXWrapper.ActiveUserId;
                            }

                            // The button is disabled only after download and locking both succeed;
                            // after an error it stays enabled for another attempt.
                            rbtnCheckout.Enabled = false;
                        }
                    } catch (Exception ex) {
                        DialogTools.ShowAlertBox("Fehler bei " + csState + "\r\n" + ex.Message, "PROBLEM");
                    }
                }
            }
        }

        private void rbtnCheckin_ItemClick(object sender, ItemClickEventArgs e) {
            checkinDocument();
        }

        /// <summary>
        /// Refuses on runtimes whose framework description contains 4.8. Otherwise the chat needs
        /// at least one valid AI endpoint in the configuration and a loaded AI extension object.
        /// </summary>
        private void btnAIChat_ItemClick(object sender, ItemClickEventArgs e) {
            string s = System.Runtime.InteropServices.RuntimeInformation.FrameworkDescription;
            if (s.Contains("4.8")) {
                DialogTools.ShowInfoBox("Wird erst unter .NET Framework 8.0+ unterstützt.\r\n\r\nAn einem Backport wird hier nicht gearbeitet.\r\n\r\nSie haben die falsche Version.\r\n<a href=\"https://docs.vendor.example/ecm_ai\">https://docs.vendor.example/ecm_ai</a>","INFO", true);
                return; 
            }

            if (Program.Config.ValidAIEndPointsCount() > 0) {
                if (AppEngine.AIExtensionObject == null) {
                    DialogTools.ShowInfoBox("AI seems to be disabled in application");
                } else {
                    AppEngine.AIExtensionObject.StartAIChat();
                }
            } else {
                DialogTools.ShowAlertBox("No config for AI has been made in commander config file [" + Program.Config.FileName + "]");
            }
        }

        /// <summary>
        /// Replaces the combo buttons with dropdown, Plus for a new profile and Glyph for editing
        /// the selected one. It hides the text editor so only listed names can be picked, then
        /// loads the list.
        /// </summary>
        private void InitializeBarcodeProfileSelector() {
            repositoryItemComboBox3.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            repositoryItemComboBox3.Buttons.Clear();
            repositoryItemComboBox3.Buttons.Add(new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo));
            repositoryItemComboBox3.Buttons.Add(new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Plus));
            repositoryItemComboBox3.Buttons.Add(new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph));
            repositoryItemComboBox3.ButtonClick += BarcodeProfileRepository_ButtonClick;

            RefreshCommanderBarcodeProfiles();
        }

        /// <summary>
        /// The current value is read before the list is cleared so it can be restored. The fallback
        /// order is the previous value if still listed, then Default, then the first name. An empty
        /// list leaves EditValue unchanged.
        /// </summary>
        private void RefreshCommanderBarcodeProfiles() {
            object currentValue = barEditItem1.EditValue;
            repositoryItemComboBox3.Items.Clear();

            try {
                // The reader is created only to list profile names and is disposed right after.
                using (var reader = new Belveza.Imaging.Barcode.BarcodeReader(null)) {
                    repositoryItemComboBox3.Items.AddRange(reader.GetProfileNames());
                }
            } catch {
                // Profil-Auflistung ist ein UX-Komfort; Barcode kann auch mit Default weiterlaufen.
            }

            if (currentValue != null && repositoryItemComboBox3.Items.Contains(currentValue)) {
                barEditItem1.EditValue = currentValue;
            } else if (repositoryItemComboBox3.Items.Contains("Default")) {
                barEditItem1.EditValue = "Default";
            } else if (repositoryItemComboBox3.Items.Count > 0) {
                barEditItem1.EditValue = repositoryItemComboBox3.Items[0];
            }
        }

        /// <summary>
        /// Plus starts a new profile from the settings of Default under the proposed name
        /// NewProfile; Glyph edits the selected profile. After OK the list is reloaded first and
        /// the saved name is selected afterwards, so the refresh's fallback choice does not replace
        /// it.
        /// </summary>
        private void BarcodeProfileRepository_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e) {
            if (e.Button.Kind == DevExpress.XtraEditors.Controls.ButtonPredefines.Plus) {
                using (var dlg = new Belveza.Imaging.Barcode.UI.FormBarcodeProfileEditor()) {
                    dlg.LoadProfile("Default");
                    dlg.ProfileName = "NewProfile";

                    if (dlg.ShowDialog(this) == System.Windows.Forms.DialogResult.OK) {
                        RefreshCommanderBarcodeProfiles();
                        barEditItem1.EditValue = dlg.ProfileName;
                    }
                }
            } else if (e.Button.Kind == DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph) {
                string profileName = Convert.ToString(barEditItem1.EditValue);
                if (string.IsNullOrEmpty(profileName)) profileName = "Default";

                using (var dlg = new Belveza.Imaging.Barcode.UI.FormBarcodeProfileEditor()) {
                    dlg.LoadProfile(profileName);

                    if (dlg.ShowDialog(this) == System.Windows.Forms.DialogResult.OK) {
                        RefreshCommanderBarcodeProfiles();
                        barEditItem1.EditValue = dlg.ProfileName;
                    }
                }
            }
        }

        /// <summary>
        /// Copies a stored profile onto the given options in place. If the profile cannot be
        /// loaded, the options are left exactly as passed.
        /// </summary>
        private static void ApplyBarcodeProfileOptions(string profileName, Belveza.Imaging.Barcode.BarcodeSplitOptions options) {
            Belveza.Imaging.Barcode.BarcodeSplitOptions profileOptions;
            if (!Belveza.Imaging.Barcode.UI.FormBarcodeProfileEditor.TryLoadSplitOptions(profileName, out profileOptions)) return;

            // Paths and the file list are saved before the copy and written back after it, so a
            // profile never redirects input or output. InputFile is refilled in place rather than
            // replaced.
            string inputPath = options.InputPath;
            string outputPath = options.OutputPath;
            string[] inputFiles = options.InputFile.ToArray();

            foreach (System.Reflection.PropertyInfo property in typeof(Belveza.Imaging.Barcode.BarcodeSplitOptions).GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public)) {
                // Properties that cannot be both read and written are skipped. OriginalArguments
                // is excluded along with the path fields. Reference-typed values end up shared
                // with profileOptions, not cloned.
                if (!property.CanRead || !property.CanWrite) continue;
                if (property.Name == "InputFile" || property.Name == "InputPath" || property.Name == "OutputPath" || property.Name == "OriginalArguments") continue;
                property.SetValue(options, property.GetValue(profileOptions, null), null);
            }

            options.InputPath = inputPath;
            options.OutputPath = outputPath;
            options.InputFile.Clear();
            options.InputFile.AddRange(inputFiles);
        }
		
        /// <summary>
        /// Disposes the designer's component container before the base form releases its own
        /// resources.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

    }
}
