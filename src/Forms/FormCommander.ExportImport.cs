/*
 * Handles part of the main form's commands: custom-field value conversion for a PaperlessClient,
 * bulk password reset, lock removal, COM server registration, and copying a repository subtree to
 * disk and back. Export and import start from arcTree's selected node and ask a wizard for a
 * format and a zip flag. They then branch into a "modern" path, which hands the transfer to
 * AppEngine.IXWrapperInterface, or a "legacy" path, which walks the tree itself and writes or
 * reads one .ESW metadata file per node plus an ExpInfo.ini index. Where a zip has to be produced
 * or unpacked, the data is staged in a uniquely named temp directory that a finally block removes.
 * The modern import finds its API by reflection at run time and shows a notice when no matching
 * method exists.
 */
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using ECMCommander.ComServer;
using ECMCommander.Interfaces;
using ECMCommander.UI;
using ECMCommander.UI.Preview;
using Belveza.ECM.PaperlessNGX;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

namespace ECMCommander.Forms;

public partial class FormCommander : RibbonForm, IActivator, IViewerSite, IExplorerSite, IMainForm, ISynchronizeInvoke
{
    /// <summary>
    /// Builds a field-name-to-value map from the bag's properties, converting each value against
    /// the client's custom-field definitions. A null bag gives an empty map. Names starting with
    /// "__" are skipped, and so are null or empty names.
    /// </summary>
    private static Dictionary<string, object> BuildNgxCustomFields(KeywordingPropertyBag bag, PaperlessClient client)
    {
        // The map ignores case, so "Amount" and "amount" share one key and the later property
        // overwrites the earlier one.
        var fields = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        if (bag == null)
            return fields;

        foreach (KeywordingProperty prop in bag.Properties)
        {
            // A null name becomes empty here and is then dropped by the check below.
            string fieldName = prop.Name ?? string.Empty;
            if (fieldName.StartsWith("__", StringComparison.Ordinal))
                continue;
            if (!string.IsNullOrEmpty(fieldName))
                fields[fieldName] = ConvertNgxCustomFieldValue(client, fieldName, prop.Value);
        }

        return fields;
    }

    /// <summary>
    /// Null, DBNull and blank text all become an empty string. Otherwise the definition is looked
    /// up by name, ignoring case, and its data type picks the conversion. If the client, its field
    /// list or a matching definition is missing, or the type has no special case, the original
    /// value object is returned unchanged, not its text.
    /// </summary>
    private static object ConvertNgxCustomFieldValue(PaperlessClient client, string fieldName, object value)
    {
        if (value == null || value == DBNull.Value)
            return string.Empty;

        string text = Convert.ToString(value) ?? string.Empty;
        if (string.IsNullOrWhiteSpace(text))
            return string.Empty;

        // The null-conditional chain means a client without loaded CustomFields simply finds no
        // definition, instead of throwing.
        PaperlessCustomFieldDefinition fieldDefinition = client?.CustomFields?.Results?.FirstOrDefault(f =>
            string.Compare(f.Name, fieldName, StringComparison.OrdinalIgnoreCase) == 0);

        if (fieldDefinition?.DataTypeEnum == PaperlessDataType.MonetaryString)
        {
            return FormatNgxDecimal(text, true);
        }
        if (fieldDefinition?.DataTypeEnum == PaperlessDataType.Float)
        {
            return FormatNgxDecimal(text, false);
        }
        if (fieldDefinition?.DataTypeEnum == PaperlessDataType.Date)
        {
            // A real DateTime skips parsing and is written as an invariant year-month-day string.
            if (value is DateTime dt)
                return dt.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

            // The current culture is tried first, so a day-first local string is read the way the
            // user typed it. The invariant culture is the fallback. If both parses fail, control
            // falls through and the raw value is returned.
            if (DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime parsedLocal) ||
                DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out parsedLocal))
                return parsedLocal.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        return value;
    }

    /// <summary>
    /// Turns free-form amount text into an invariant decimal string, keeping a leading three-letter
    /// currency code as an upper-case prefix. Example: "eur 1.234,5" gives currency "EUR" and
    /// digits "1.234,5". The comma comes last, so the dots are dropped and the comma becomes a dot,
    /// giving "1234.5". With twoDecimals the result is "EUR1234.50", with no space after the code.
    /// Text that still doesn't parse is returned exactly as passed in, untrimmed.
    /// </summary>
    private static string FormatNgxDecimal(string text, bool twoDecimals)
    {
        string normalized = (text ?? string.Empty).Trim();
        string optionalCurrency = string.Empty;

        // Only the first three characters are checked, and all three must be letters. "12 EUR"
        // therefore keeps its trailing letters and then fails to parse.
        if (normalized.Length >= 3 && normalized.Take(3).All(char.IsLetter))
        {
            optionalCurrency = normalized.Substring(0, 3).ToUpperInvariant();
            normalized = normalized.Substring(3).Trim();
        }

        // Spaces used as thousands separators are removed before the separator logic runs, so "1
        // 234,5" becomes "1234,5".
        normalized = normalized.Replace(" ", string.Empty);

        // When both separators appear, whichever comes last is taken as the decimal point.
        // "1,234.5" drops its commas to become "1234.5". "1.234,5" drops its dots and swaps the
        // comma to become "1234.5".
        if (normalized.Contains(",") && normalized.Contains("."))
            normalized = normalized.LastIndexOf(',') > normalized.LastIndexOf('.')
                ? normalized.Replace(".", string.Empty).Replace(',', '.')
                : normalized.Replace(",", string.Empty);
        else if (normalized.Contains(","))
            normalized = normalized.Replace(',', '.');

        // NumberStyles.Number with the invariant culture accepts a sign, a dot decimal point and
        // comma group separators, but not currency symbols such as "€".
        if (!decimal.TryParse(normalized, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal numericValue))
            return text;

        // The Float case keeps the scale the decimal parsed with, so "2.50" stays "2.50" and is
        // not rounded. The monetary case always forces two places.
        string formatted = twoDecimals
            ? numericValue.ToString("0.00", CultureInfo.InvariantCulture)
            : numericValue.ToString(CultureInfo.InvariantCulture);

        return optionalCurrency + formatted;
    }

    /// <summary>
    /// Runs the bulk password reset chosen in FormBulkReset under a modal ProgressDialog. When
    /// TrackPasswords is set, the thread gets a UserPasswords.txt path under Program.TempPath, and
    /// that file is opened through the shell once the progress dialog returns. An empty path means
    /// no tracking, and then nothing is opened.
    /// </summary>
    private void passwordBulkReset()
    {
        FormBulkReset frm = new FormBulkReset();
        if (frm.ShowDialog() == DialogResult.OK)
        {
            string path = string.Empty;
            if (frm.TrackPasswords)
            {
                path = Path.Combine(Program.TempPath, "UserPasswords.txt");
            }

            PasswordResetThread thr = new PasswordResetThread(frm.SelectionList, path, frm.StoreKeyFiles, "<default-password>");
            using (ProgressDialog dlgPrg = new ProgressDialog(thr))
            {
                dlgPrg.Text = "Benutzerpasswörter setzen ...";
                dlgPrg.ShowDialog(this);
                dlgPrg.Close();

                // The empty-path check is the only thing that tells the tracking case apart here.
                // The path is left empty unless TrackPasswords was set.
                if (path != string.Empty)
                {
                    Utils.ShellExecute(path);
                }
            }
        }
    }

    /// <summary>
    /// Unlocks the node selected in the active explorer. It does nothing when the active explorer
    /// is not an IRepositoryExplorer, when nothing is selected, or when LockID is negative, which
    /// this method itself uses as the "no lock" marker.
    /// </summary>
    private void removeLock()
    {
        Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects.ELORepositoryNode node =
            ActiveExplorer is IRepositoryExplorer repositoryExplorer
            && repositoryExplorer.SelectedNode != null
            ? repositoryExplorer.SelectedNode
            : null;

        if (node == null || node.LockID < 0)
            return;

        try
        {
            // Nodes are addressed by GUID when one is present, otherwise by the numeric ID as
            // text. The same fallback is used throughout this file.
            string lockedNodeId = !string.IsNullOrEmpty(node.GUID) ? node.GUID : node.ID.ToString();
            // The node is re-read from the server to get a GUID for the unlock call. The locally
            // held GUID is used only when the fresh read has none. Any failure, including the
            // throw below, ends in the message box.
            Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects.ELORepositoryNode lockedNode = AppEngine.IXWrapperInterface.ReadNode(lockedNodeId);
            string lockedNodeGuid = lockedNode != null && !string.IsNullOrEmpty(lockedNode.GUID) ? lockedNode.GUID : node.GUID;
            if (string.IsNullOrEmpty(lockedNodeGuid))
            {
                throw new InvalidOperationException("Die GUID des gesperrten Objekts konnte nicht ermittelt werden.");
            }

            AppEngine.IXWrapperInterface.UnlockSord(lockedNodeGuid, false);
            // The local object is cleared by hand so the explorer shows the node as unlocked
            // without another server read. The branch refresh and the change notification then
            // repaint it.
            node.LockID = -1;
            node.LockName = string.Empty;

            if (arcTree != null)
                arcTree.RefreshCurrentBranch();
            ExplorerItemChanged(ActiveExplorer, node);
        }
        catch (Exception ex)
        {
            DevExpress.XtraEditors.XtraMessageBox.Show(
                "Fehler beim Entfernen der Sperre: " + ex.Message,
                "PROBLEM",
                MessageBoxButtons.OK,
                MessageBoxIcon.Exclamation);
        }
    }

    /// <summary>
    /// Exports the node selected in arcTree, which can differ from the active explorer's selection.
    /// The wizard's format sends ELOLegacy to exportLegacy and every other format to exportModern,
    /// passing on the zip flag.
    /// </summary>
    private void export()
    {
        Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects.ELORepositoryNode selNode = arcTree.SelectedNode;
        if (selNode == null)
        {
            Belveza.Forms.DialogTools.ShowAlertBox("Kein Objekt selektiert!", "PROBLEM", false);
            return;
        }

        using (FormExportWizard frm = new FormExportWizard())
        {
            if (frm.ShowDialog(this) != DialogResult.OK)
                return;

            if (frm.SelectedFormat == ArchiveTransferFormat.ELOLegacy)
                exportLegacy(selNode, frm.ZipData);
            else
                exportModern(selNode, frm.ZipData);
        }
    }

    /// <summary>
    /// Imports into the node selected in arcTree, which must pass isFolderNode. The wizard's format
    /// then chooses the legacy or the modern importer, as in export.
    /// </summary>
    private void import()
    {
        Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects.ELORepositoryNode selNode = arcTree.SelectedNode;
        if (selNode == null || !isFolderNode(selNode))
        {
            Belveza.Forms.DialogTools.ShowAlertBox("Bitte wählen Sie einen Zielordner aus.", "PROBLEM", false);
            return;
        }

        using (FormFolderImport frm = new FormFolderImport())
        {
            if (frm.ShowDialog(this) != DialogResult.OK)
                return;

            if (frm.SelectedFormat == ArchiveTransferFormat.ELOLegacy)
                importLegacy(selNode, frm.ZipData);
            else
                importModern(selNode, frm.ZipData);
        }
    }

    /// <summary>
    /// With zipData the wrapper writes the archive straight to the chosen file. Otherwise it
    /// exports to a temp zip that is unpacked into the chosen folder.
    /// </summary>
    private void exportModern(Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects.ELORepositoryNode selNode, bool zipData)
    {
        if (zipData)
        {
            using (SaveFileDialog saveFileDlg = new SaveFileDialog())
            {
                // The suggested name carries a minute-resolution timestamp, so two exports in the
                // same minute suggest the same file name.
                saveFileDlg.FileName = "Export_" + DateTime.Now.ToString("yyyyMMddHHmm") + ".zip";
                saveFileDlg.Filter = "ZIP Files (*.zip)|*.zip";

                if (saveFileDlg.ShowDialog() != DialogResult.OK)
                    return;

                AppEngine.IXWrapperInterface.ExportToZip(new ELOFileSystemExportOptions
                {
                    RootObjectID = string.IsNullOrEmpty(selNode.GUID) ? selNode.ID.ToString() : selNode.GUID,
                    ExportFileName = saveFileDlg.FileName,
                    IncludeMetadata = true
                });
            }
            return;
        }

        using (FolderBrowserDialog folderFileDlg = new FolderBrowserDialog())
        {
            folderFileDlg.Description = "Zielordner für den Export auswählen";
            if (folderFileDlg.ShowDialog(this) != DialogResult.OK)
                return;

            string tempDirectory = createTempDirectory("ecm-modern-export");
            string tempZipFile = Path.Combine(tempDirectory, "export.zip");
            try
            {
                AppEngine.IXWrapperInterface.ExportToZip(new ELOFileSystemExportOptions
                {
                    RootObjectID = string.IsNullOrEmpty(selNode.GUID) ? selNode.ID.ToString() : selNode.GUID,
                    ExportFileName = tempZipFile,
                    IncludeMetadata = true
                });
                // The two-argument ExtractToDirectory does not overwrite files, so an existing
                // file of the same name in the target folder makes it throw. The finally block
                // still removes the temp directory.
                System.IO.Compression.ZipFile.ExtractToDirectory(tempZipFile, folderFileDlg.SelectedPath);
            }
            finally
            {
                safeDeleteDirectory(tempDirectory);
            }
        }
    }

    /// <summary>
    /// Writes the legacy layout into a directory: the chosen folder, or for zip output a temp
    /// directory that is compressed afterwards. The layout is the recursive node tree, ExpInfo.ini
    /// listing the root entries, and an empty ExpRefs.exr. Cancelling either dialog returns before
    /// anything is created.
    /// </summary>
    private void exportLegacy(Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects.ELORepositoryNode selNode, bool zipData)
    {
        string legacyTargetDirectory = null;
        string selectedZipFile = null;
        string tempDirectory = null;

        if (zipData)
        {
            using (SaveFileDialog saveFileDlg = new SaveFileDialog())
            {
                saveFileDlg.FileName = "ELOExport_" + DateTime.Now.ToString("yyyyMMddHHmm") + ".zip";
                saveFileDlg.Filter = "ZIP Files (*.zip)|*.zip";

                if (saveFileDlg.ShowDialog(this) != DialogResult.OK)
                    return;

                selectedZipFile = saveFileDlg.FileName;
            }

            tempDirectory = createTempDirectory("elo-legacy-export");
            legacyTargetDirectory = tempDirectory;
        }
        else
        {
            using (FolderBrowserDialog folderFileDlg = new FolderBrowserDialog())
            {
                folderFileDlg.Description = "Zielordner für den alten ELO-Export auswählen";
                if (folderFileDlg.ShowDialog(this) != DialogResult.OK)
                    return;

                legacyTargetDirectory = folderFileDlg.SelectedPath;
            }
        }

        try
        {
            // One serializer and one root list are shared by the whole recursion. Only the top
            // call adds to the list, so it ends with exactly one entry.
            ELOESWSerializer serializer = new ELOESWSerializer(AppEngine.IXWrapperInterface, ".ESW");
            List<string> rootEntries = new List<string>();
            exportLegacyNode(selNode, legacyTargetDirectory, serializer, rootEntries, true);
            writeLegacyExpInfo(legacyTargetDirectory, rootEntries);
            File.WriteAllText(Path.Combine(legacyTargetDirectory, "ExpRefs.exr"), string.Empty, Encoding.Default);

            if (!string.IsNullOrEmpty(selectedZipFile))
            {
                // ZipFile.CreateFromDirectory throws if the destination already exists, so a file
                // the user chose to overwrite is deleted first.
                if (File.Exists(selectedZipFile))
                    File.Delete(selectedZipFile);

                // includeBaseDirectory is false, so ExpInfo.ini sits at the archive root. That is
                // where importLegacy looks for it after extraction.
                System.IO.Compression.ZipFile.CreateFromDirectory(legacyTargetDirectory, selectedZipFile, System.IO.Compression.CompressionLevel.Optimal, false);
            }
        }
        finally
        {
            // Only a temp directory is removed. A folder the user picked keeps the exported data
            // even when the export throws partway.
            if (!string.IsNullOrEmpty(tempDirectory))
            {
                safeDeleteDirectory(tempDirectory);
            }
        }
    }

    /// <summary>
    /// Collects a zip file or a source folder and hands it to the reflective importer. A false
    /// result means the wrapper exposes no usable import method, and the user is told so instead of
    /// getting an error.
    /// </summary>
    private void importModern(Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects.ELORepositoryNode targetNode, bool zipData)
    {
        string sourcePath = null;

        if (zipData)
        {
            using (OpenFileDialog openFileDlg = new OpenFileDialog())
            {
                openFileDlg.Filter = "ZIP Files (*.zip)|*.zip";
                if (openFileDlg.ShowDialog(this) != DialogResult.OK)
                    return;

                sourcePath = openFileDlg.FileName;
            }
        }
        else
        {
            using (FolderBrowserDialog folderFileDlg = new FolderBrowserDialog())
            {
                folderFileDlg.Description = "Quellordner für den Import auswählen";
                if (folderFileDlg.ShowDialog(this) != DialogResult.OK)
                    return;

                sourcePath = folderFileDlg.SelectedPath;
            }
        }

        if (!tryInvokeModernImport(targetNode, sourcePath, zipData))
        {
            DevExpress.XtraEditors.XtraMessageBox.Show(
                "Für das aktuelle ECMCommander-Importformat wurde in diesem Build keine Import-API gefunden.",
                "Import nicht verfügbar",
                MessageBoxButtons.OK,
                MessageBoxIcon.Information);
        }
    }

    /// <summary>
    /// Unpacks a zip into a temp directory or uses the chosen folder directly. It then imports each
    /// root entry under targetNode and refreshes the view once at the end. The early returns inside
    /// the try still run the finally block, so an extracted temp directory is removed in every
    /// case.
    /// </summary>
    private void importLegacy(Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects.ELORepositoryNode targetNode, bool zipData)
    {
        string sourceDirectory = null;
        string tempDirectory = null;

        try
        {
            if (zipData)
            {
                using (OpenFileDialog openFileDlg = new OpenFileDialog())
                {
                    openFileDlg.Filter = "ZIP Files (*.zip)|*.zip";
                    if (openFileDlg.ShowDialog(this) != DialogResult.OK)
                        return;

                    tempDirectory = createTempDirectory("elo-legacy-import");
                    System.IO.Compression.ZipFile.ExtractToDirectory(openFileDlg.FileName, tempDirectory);
                    sourceDirectory = tempDirectory;
                }
            }
            else
            {
                using (FolderBrowserDialog folderFileDlg = new FolderBrowserDialog())
                {
                    folderFileDlg.Description = "Quellordner des alten ELO-Exports auswählen";
                    if (folderFileDlg.ShowDialog(this) != DialogResult.OK)
                        return;

                    sourceDirectory = folderFileDlg.SelectedPath;
                }
            }

            // A chosen folder that no longer exists ends the import silently.
            if (string.IsNullOrEmpty(sourceDirectory) || !Directory.Exists(sourceDirectory))
                return;

            ELOESWSerializer serializer = new ELOESWSerializer(AppEngine.IXWrapperInterface, ".ESW");
            // The entry names come from ExpInfo.ini or, failing that, from the .ESW files found in
            // the directory. An empty list means neither source gave any entries.
            List<string> rootEntries = readLegacyRootEntries(sourceDirectory);
            if (rootEntries.Count == 0)
            {
                DevExpress.XtraEditors.XtraMessageBox.Show(
                    "Im ausgewählten Verzeichnis wurde kein altes ELO-Exportformat gefunden.",
                    "Import nicht möglich",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return;
            }

            foreach (string rootEntry in rootEntries)
            {
                importLegacyNode(Path.Combine(sourceDirectory, rootEntry), targetNode, serializer);
            }

            // The refresh runs only after every root entry has been imported. If an entry throws,
            // the exception propagates after temp cleanup, and no refresh happens.
            rbtnRefresh_ItemClick(rbtnRefresh, null);
        }
        finally
        {
            if (!string.IsNullOrEmpty(tempDirectory))
            {
                safeDeleteDirectory(tempDirectory);
            }
        }
    }

    /// <summary>
    /// Depth-first legacy export of one node. The node is re-read with keys and path, and its entry
    /// name is the node's number as eight upper-case hex digits. A folder becomes a directory of
    /// that name, and its children recurse into it. A document gets the same base name plus its
    /// extension, used both for the metadata save and for the downloaded content.
    /// </summary>
    private void exportLegacyNode(
        Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects.ELORepositoryNode sourceNode,
        string targetDirectory,
        ELOESWSerializer serializer,
        IList<string> rootEntries,
        bool isRoot)
    {
        Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects.ELORepositoryNode currentNode = readNodeForTransfer(sourceNode);
        string entryName = getLegacyEntryName(currentNode);
        string entryTarget = Path.Combine(targetDirectory, entryName);

        // Only the top-level call records its entry. Descendants are found on disk through their
        // parent's directory, not through ExpInfo.ini.
        if (isRoot)
        {
            rootEntries.Add(entryName);
        }

        if (isFolderNode(currentNode))
        {
            Directory.CreateDirectory(entryTarget);
            // The folder's metadata is saved with the directory's own path as the base, next to
            // the directory created above.
            serializer.Save(entryTarget, currentNode);

            Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects.ELORepositoryNodeCollection children =
                AppEngine.IXWrapperInterface.CollectChildList(
                    string.IsNullOrEmpty(currentNode.GUID) ? currentNode.ID.ToString() : currentNode.GUID,
                    null,
                    true,
                    true);

            foreach (Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects.ELORepositoryNode child in children)
            {
                exportLegacyNode(child, entryTarget, serializer, rootEntries, false);
            }

            return;
        }

        string extension = normalizeExtension(currentNode.GetExtension());
        string documentTarget = entryTarget + extension;
        serializer.Save(documentTarget, currentNode);
        // The target path is passed by ref, so the wrapper can adjust it during the download.
        AppEngine.IXWrapperInterface.DownloadDocument(currentNode.GUID, ref documentTarget);
    }

    /// <summary>
    /// Depth-first legacy import of the entry whose extensionless path is entryBasePath. With no
    /// .ESW/.esw metadata file, the entry and everything under it is skipped. Otherwise a new node
    /// is created under targetParent, filled from the metadata and written. A sibling content file
    /// becomes its document version, and a directory of the same name supplies child entries, which
    /// are imported under the new node.
    /// </summary>
    private void importLegacyNode(
        string entryBasePath,
        Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects.ELORepositoryNode targetParent,
        ELOESWSerializer serializer)
    {
        string metadataFile = findLegacyMetadataFile(entryBasePath);

        if (string.IsNullOrEmpty(metadataFile) || !File.Exists(metadataFile))
            return;

        Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects.ELORepositoryNode legacyNode = serializer.Load(metadataFile);
        Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects.ELORepositoryNode newNode = AppEngine.IXWrapperInterface.CreateNode(
            string.IsNullOrEmpty(targetParent.GUID) ? targetParent.ID.ToString() : targetParent.GUID);

        copyNodeData(legacyNode, newNode, targetParent);
        // The node is written before the content and the children are processed, because both use
        // newNode as their anchor.
        AppEngine.IXWrapperInterface.WriteNode(newNode);

        string documentFile = findLegacyDocumentFile(entryBasePath);
        if (!string.IsNullOrEmpty(documentFile))
        {
            AppEngine.IXWrapperInterface.StoreDocumentVersion(newNode.GUID, documentFile, string.Empty);
        }

        // Only folder entries have a directory at the base path. A document entry has none, so the
        // recursion stops there.
        if (Directory.Exists(entryBasePath))
        {
            foreach (string childEntry in readLegacyChildEntries(entryBasePath))
            {
                importLegacyNode(Path.Combine(entryBasePath, childEntry), newNode, serializer);
            }
        }
    }

    /// <summary>
    /// Copies the descriptive fields and index keys from a deserialized node onto a new one, but
    /// places it under targetParent by numeric ID. The ACL is taken from the new parent when the
    /// parent has one; otherwise the new node keeps whatever ACL it was created with.
    /// </summary>
    private void copyNodeData(
        Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects.ELORepositoryNode sourceNode,
        Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects.ELORepositoryNode targetNode,
        Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects.ELORepositoryNode targetParent)
    {
        targetNode.ShortName = sourceNode.ShortName;
        targetNode.Type = sourceNode.Type;
        targetNode.MaskID = sourceNode.MaskID;
        targetNode.MaskName = sourceNode.MaskName;
        targetNode.Memo = sourceNode.Memo;
        // The parent always comes from the import target, never from sourceNode, so the imported
        // tree hangs under the chosen folder.
        targetNode.ParentID = targetParent.ID;
        targetNode.ExternalDate = sourceNode.ExternalDate;
        targetNode.InsertDate = sourceNode.InsertDate;

        if (!string.IsNullOrEmpty(targetParent.ACL))
        {
            targetNode.ACL = targetParent.ACL;
        }

        if (sourceNode.Keys != null)
        {
            foreach (Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects.ELOObjectKey key in sourceNode.Keys)
            {
                if (key == null || string.IsNullOrEmpty(key.Name))
                    continue;

                // A key with several values is written as an array, and one with only a single
                // value is written as that value. A key with neither is left unset.
                if (key.Values != null && key.Values.Length > 0)
                    targetNode.Keys.SetValue(key.Name, key.Values);
                else if (key.Value != null)
                    targetNode.Keys.SetValue(key.Name, key.Value);
            }
        }
    }

    /// <summary>
    /// Reads the node fresh from the server with object keys and path included, so the metadata
    /// written out is complete. If that flagged read throws for any reason, a plain read is tried
    /// instead. An exception from the plain read is not caught.
    /// </summary>
    private Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects.ELORepositoryNode readNodeForTransfer(
        Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects.ELORepositoryNode sourceNode)
    {
        string nodeId = string.IsNullOrEmpty(sourceNode.GUID) ? sourceNode.ID.ToString() : sourceNode.GUID;

        try
        {
            const ReadNodeFlags flags = ReadNodeFlags.IncludeObjKeys | ReadNodeFlags.IncludePath;
            return AppEngine.IXWrapperInterface.ReadNode(nodeId, flags);
        }
        catch
        {
            return AppEngine.IXWrapperInterface.ReadNode(nodeId);
        }
    }

    private static bool isFolderNode(Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects.ELORepositoryNode repNode)
    {
        if (repNode == null)
            return false;

        // Any type number below SordC.LBT_DOCUMENT counts as a folder, except 9999. A null node is
        // never a folder.
        return repNode.Type < EloixClient.IndexServer.SordC.LBT_DOCUMENT && repNode.Type != 9999;
    }

    /// <summary>
    /// Makes sure a non-empty extension starts with a dot: "pdf" becomes ".pdf" and ".pdf" stays as
    /// it is. An empty or null extension gives "", so the document path is the bare entry name.
    /// </summary>
    private static string normalizeExtension(string extension)
    {
        if (string.IsNullOrEmpty(extension))
            return string.Empty;

        return extension.StartsWith(".") ? extension : "." + extension;
    }

    private static string getLegacyEntryName(Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects.ELORepositoryNode repNode)
    {
        // DocumentID is preferred when positive, otherwise ID. "X8" pads to eight upper-case hex
        // digits, so ID 255 becomes "000000FF".
        return (repNode.DocumentID > 0 ? repNode.DocumentID : repNode.ID).ToString("X8");
    }

    private static string createTempDirectory(string prefix)
    {
        // The "N" GUID format adds 32 hex digits without hyphens, so parallel operations with the
        // same prefix get separate directories.
        string path = Path.Combine(Path.GetTempPath(), prefix + "_" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(path);
        return path;
    }

    /// <summary>
    /// Removes a directory tree and ignores every exception. Cleanup in a finally block then cannot
    /// replace an exception that is already propagating, nor fail an operation that has finished,
    /// but it can leave a directory behind.
    /// </summary>
    private static void safeDeleteDirectory(string directory)
    {
        try
        {
            if (!string.IsNullOrEmpty(directory) && Directory.Exists(directory))
            {
                Directory.Delete(directory, true);
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Writes ExpInfo.ini with three sections. [ENTRIES] lists each root as "name=2", [INFO] is a
    /// fixed block, and [SUBITEMS] lists the roots as zero-based "index=name" lines. The reader
    /// only looks at [SUBITEMS].
    /// </summary>
    private static void writeLegacyExpInfo(string targetDirectory, IList<string> rootEntries)
    {
        StringBuilder builder = new StringBuilder();
        builder.AppendLine("[ENTRIES]");
        foreach (string rootEntry in rootEntries)
        {
            builder.AppendLine(rootEntry + "=2");
        }

        builder.AppendLine("[INFO]");
        builder.AppendLine("VERSION=4");
        builder.AppendLine("ARCDEPTH=32");
        builder.AppendLine("DELIMCHAR=\\");
        builder.AppendLine("EXPSOURCE=Archive Entry");
        builder.AppendLine("EXPTYPE=1");
        builder.AppendLine("PATH=\\elo");
        builder.AppendLine("MERGE=0");
        builder.AppendLine("EXPDOCVERS=0");
        builder.AppendLine("EXPATTVERS=0");
        builder.AppendLine("CRYPTEDDOCS=1");

        builder.AppendLine("[SUBITEMS]");
        for (int index = 0; index < rootEntries.Count; index++)
        {
            builder.AppendLine(index + "=" + rootEntries[index]);
        }

        // Encoding.Default is used both here and in readLegacyRootEntries, so the file is written
        // and read with the same encoding on one machine.
        File.WriteAllText(Path.Combine(targetDirectory, "ExpInfo.ini"), builder.ToString(), Encoding.Default);
    }

    /// <summary>
    /// Reads the root entry names from the [SUBITEMS] section of ExpInfo.ini. Section headers are
    /// any trimmed line wrapped in brackets, matched ignoring case. Each entry is the text after
    /// the first "=", so "0=0000002A" yields "0000002A". If the file is missing or gives no names,
    /// the .ESW files in the directory are used instead. An empty result makes the caller warn the
    /// user.
    /// </summary>
    private static List<string> readLegacyRootEntries(string sourceDirectory)
    {
        string expInfoFile = Path.Combine(sourceDirectory, "ExpInfo.ini");
        List<string> rootEntries = new List<string>();

        if (File.Exists(expInfoFile))
        {
            string[] lines = File.ReadAllLines(expInfoFile, Encoding.Default);
            string currentSection = string.Empty;

            foreach (string rawLine in lines)
            {
                string line = rawLine.Trim();
                if (string.IsNullOrEmpty(line))
                    continue;

                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    currentSection = line;
                    continue;
                }

                if (currentSection.Equals("[SUBITEMS]", StringComparison.OrdinalIgnoreCase))
                {
                    int separatorIndex = line.IndexOf('=');
                    // A separator at position 0 means an empty key, so lines such as "=abc" are
                    // ignored.
                    if (separatorIndex > 0)
                    {
                        string entryName = line.Substring(separatorIndex + 1).Trim();
                        if (!string.IsNullOrEmpty(entryName))
                        {
                            rootEntries.Add(entryName);
                        }
                    }
                }
            }
        }

        if (rootEntries.Count == 0)
        {
            rootEntries.AddRange(readLegacyChildEntries(sourceDirectory));
        }

        return rootEntries;
    }

    /// <summary>
    /// Returns the extensionless names of the .ESW files in a directory, without duplicates and
    /// sorted ignoring case. Both spellings are searched for file systems that match
    /// case-sensitively. Where matching ignores case, both searches return the same files, and
    /// Distinct collapses them.
    /// </summary>
    private static IEnumerable<string> readLegacyChildEntries(string directory)
    {
        return Directory.GetFiles(directory, "*.ESW")
            .Concat(Directory.GetFiles(directory, "*.esw"))
            .Select(Path.GetFileNameWithoutExtension)
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .OrderBy(i => i, StringComparer.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Builds the metadata path from the extensionless entry path, trying ".ESW" before ".esw", and
    /// returns null when neither exists.
    /// </summary>
    private static string findLegacyMetadataFile(string entryBasePath)
    {
        string uppercaseCandidate = entryBasePath + ".ESW";
        if (File.Exists(uppercaseCandidate))
            return uppercaseCandidate;

        string lowercaseCandidate = entryBasePath + ".esw";
        if (File.Exists(lowercaseCandidate))
            return lowercaseCandidate;

        return null;
    }

    /// <summary>
    /// Picks the content file for an entry: any file in the same directory named baseName plus an
    /// extension, other than the .ESW metadata. GetFiles does not sort its results, so with several
    /// candidates the one returned depends on the file system's order. A missing directory gives
    /// null.
    /// </summary>
    private static string findLegacyDocumentFile(string entryBasePath)
    {
        string directory = Path.GetDirectoryName(entryBasePath);
        string baseName = Path.GetFileName(entryBasePath);

        if (string.IsNullOrEmpty(directory) || string.IsNullOrEmpty(baseName) || !Directory.Exists(directory))
            return null;

        return Directory.GetFiles(directory, baseName + ".*")
            .FirstOrDefault(i => !i.EndsWith(".ESW", StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Searches the wrapper's runtime type for a public instance method with one of the listed
    /// names, ignoring case, and binds each parameter by type. Methods are tried in the order
    /// GetMethods returns them, not the order of the list. The first call that runs returns true.
    /// If that method throws, the error is shown and true is still returned, so no other candidate
    /// is tried. Any other failure, such as an argument mismatch, moves on to the next candidate.
    /// False means nothing could be called.
    /// </summary>
    private bool tryInvokeModernImport(Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects.ELORepositoryNode targetNode, string sourcePath, bool zipData)
    {
        object wrapper = AppEngine.IXWrapperInterface;
        string[] methodNames = new string[]
        {
            "ImportFromZip",
            "ImportZip",
            "ImportFromFile",
            "ImportFile",
            "ImportFromDirectory",
            "ImportDirectory",
            "ImportFolder"
        };

        string targetIdentifier = string.IsNullOrEmpty(targetNode.GUID) ? targetNode.ID.ToString() : targetNode.GUID;

        foreach (MethodInfo method in wrapper.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
        {
            if (!methodNames.Contains(method.Name, StringComparer.OrdinalIgnoreCase))
                continue;

            ParameterInfo[] parameters = method.GetParameters();
            object[] args = new object[parameters.Length];
            bool unsupported = false;

            for (int i = 0; i < parameters.Length; i++)
            {
                string parameterName = parameters[i].Name ?? string.Empty;
                Type parameterType = parameters[i].ParameterType;

                if (parameterType == typeof(string))
                {
                    // String parameters whose names contain "target", "parent" or "obj" get the
                    // node identifier, and every other string gets the source path. So "parentId"
                    // receives the GUID or ID, while "fileName" receives the path.
                    args[i] = parameterName.IndexOf("target", StringComparison.OrdinalIgnoreCase) >= 0 ||
                              parameterName.IndexOf("parent", StringComparison.OrdinalIgnoreCase) >= 0 ||
                              parameterName.IndexOf("obj", StringComparison.OrdinalIgnoreCase) >= 0
                        ? targetIdentifier
                        : sourcePath;
                    continue;
                }
                if (parameterType == typeof(bool))
                {
                    // Every bool parameter receives zipData, whatever its name.
                    args[i] = zipData;
                    continue;
                }
                // This also matches parameters typed as object, since a node can be assigned to
                // object, so such a parameter receives targetNode.
                if (parameterType.IsAssignableFrom(typeof(Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects.ELORepositoryNode)))
                {
                    args[i] = targetNode;
                    continue;
                }

                // Any other parameter type cannot be filled, so the whole method is skipped.
                unsupported = true;
                break;
            }

            if (unsupported)
                continue;

            try
            {
                method.Invoke(wrapper, args);
                return true;
            }
            catch (TargetInvocationException ex)
            {
                DevExpress.XtraEditors.XtraMessageBox.Show(
                    "Fehler beim Import: " + (ex.InnerException ?? ex).Message,
                    "PROBLEM",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Exclamation);
                return true;
            }
            catch
            {
                continue;
            }
        }

        return false;
    }

    /// <summary>
    /// Registers the COM server under the ProgId entered in the dialog, which starts with the
    /// server's own default. A blank ProgId is rejected with a warning. The second argument
    /// receives the negation of RegisterForAllUsers. The success message is shown only if the
    /// registration call returns without throwing; exceptions are not caught here.
    /// </summary>
    private void rbtnRegisterComServer_ItemClick(object sender, ItemClickEventArgs e)
    {
        string defaultProgId = new ELOComServer().GetServerProgId();
        using (FormRegisterComServer frm = new FormRegisterComServer(defaultProgId))
        {
            if (frm.ShowDialog(this) == DialogResult.OK)
            {
                if (string.IsNullOrWhiteSpace(frm.ProgId))
                {
                    DevExpress.XtraEditors.XtraMessageBox.Show("Bitte eine ProgId angeben.", "PROBLEM",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                    return;
                }

                ELOComServer.RegisterCOMServer(frm.ProgId, !frm.RegisterForAllUsers, "");
                DevExpress.XtraEditors.XtraMessageBox.Show("Der COM-Server wurde erfolgreich registriert.", "Information",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
            }
        }
    }
}
