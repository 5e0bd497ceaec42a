/*
 * Copies a chosen part of a repository tree to a local directory, copies such a directory back
 * into the repository, or does both as a two-way sync. The user checks nodes in a lazily loaded
 * tree. Start saves the settings and runs export, import or RunSync, and in preview mode it only
 * logs what would change. Export writes folders and downloaded documents below the directory, plus
 * a JSON metadata file holding the roots and a SHA-256 hash per document. In sync mode that
 * earlier metadata decides, per document, whether the disk copy or the repository copy wins, and
 * the import pass then uploads only the documents marked to keep their disk version.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList.Nodes;
using ECMCommander.GitTransfer;
using ECMCommander.Localization;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;

namespace ECMCommander.Forms
{
	public class FormGitExportImport : XtraForm
	{
		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Repository id tried as the default tree root when no root object was passed in or it
		/// could not be read.
		/// </summary>
		private const string AdministrationGuid = "(E10E1000-E100-E100-E100-E10E10E10E00)";
		/// <summary>
		/// GUID marker on placeholder child nodes that stand for children not loaded yet; every
		/// tree walk skips nodes carrying it.
		/// </summary>
		private const string DummyGuid = "dummy";
		/// <summary>
		/// Name of the JSON metadata file kept at the top of the target directory; import never
		/// uploads a file with this name.
		/// </summary>
		private const string MetadataFileName = ".elo";

		private readonly IELOIXWrapper m_wrapper;
		/// <summary>
		/// Same wrapper cast to the concrete class, or null if it is another implementation;
		/// creating folders during import needs it.
		/// </summary>
		private readonly ELOIXWrapper m_concreteWrapper;
		private GitTransferSettings m_settings;
		private readonly string m_rootObjectId;
		/// <summary>
		/// Set while a check cascade runs, so the check handler returns at once for nested calls.
		/// </summary>
		private bool m_updatingChecks;
		/// <summary>
		/// Entries collected by ExportNode during one export; WriteMetadata copies them into the
		/// Documents list.
		/// </summary>
		private readonly List<GitTransferDocumentMetadata> m_exportedDocuments = new List<GitTransferDocumentMetadata>();
		/// <summary>
		/// True only inside RunSync. It switches ExportNode to conflict resolution and
		/// ImportDirectory to uploading only marked documents.
		/// </summary>
		private bool m_syncMode;
		/// <summary>
		/// Metadata read before the sync's export pass, that is, the state of the previous run;
		/// null outside a sync or when none was readable.
		/// </summary>
		private GitTransferMetadata m_syncMetadata;
		/// <summary>
		/// Documents whose disk file wins in this sync and must be uploaded by the import pass.
		/// </summary>
		private readonly HashSet<string> m_syncUploadGuids = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		/// <summary>
		/// Documents the user chose to skip in a conflict; they are neither uploaded nor
		/// overwritten.
		/// </summary>
		private readonly HashSet<string> m_syncSkippedGuids = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

		private LabelControl lblExportDir;
		private ButtonEdit txtExportDir;
		private CheckEdit chkExport;
		private CheckEdit chkImport;
		private CheckEdit chkPreview;
		private DevExpress.XtraTreeList.TreeList treeList;
		private DevExpress.XtraTreeList.Columns.TreeListColumn colName;
		private SimpleButton cmdStart;
		private MemoEdit memoLog;
		private LabelControl lblStatus;
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Shape of the JSON metadata file; ReadMetadata accepts it only with Version 1 and a
		/// non-null Roots list.
		/// </summary>
		private sealed class GitTransferMetadata
		{
			public int Version { get; set; }
			public DateTime ExportedAtUtc { get; set; }
			public List<GitTransferRootMetadata> Roots { get; set; }
			public List<GitTransferDocumentMetadata> Documents { get; set; }
		}

		/// <summary>
		/// One exported document: its repository GUID, its path relative to the export directory
		/// with forward slashes, and the SHA-256 hex of the file content.
		/// </summary>
		private sealed class GitTransferDocumentMetadata
		{
			public string Guid { get; set; }
			public string RelativePath { get; set; }
			public string ContentHash { get; set; }
		}

		/// <summary>
		/// One topmost checked export root, with the GUID of its repository parent so an import can
		/// find the original target folder.
		/// </summary>
		private sealed class GitTransferRootMetadata
		{
			public string Guid { get; set; }
			public string ParentGuid { get; set; }
			public string Name { get; set; }
			public string RelativePath { get; set; }
			public bool IsFolder { get; set; }
		}

		/// <summary>
		/// Only builds the controls, with no wrapper, settings or tree.
		/// </summary>
		public FormGitExportImport()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Loads the saved settings into the controls, then fills the tree; the check handler is
		/// attached last, after the tree is built.
		/// </summary>
		public FormGitExportImport(IELOIXWrapper wrapper, string rootObjectId = null)
			: this()
		{
			m_wrapper = wrapper;
			m_concreteWrapper = wrapper as ELOIXWrapper;
			m_rootObjectId = rootObjectId;
			m_settings = GitTransferSettings.Load();
			txtExportDir.Text = m_settings.ExportDirectory;
			chkExport.Checked = m_settings.DoExport;
			chkImport.Checked = m_settings.DoImport;
			chkPreview.Checked = m_settings.PreviewChanges;
			LoadTreeRoot();
			Translator.Translate(this);
			treeList.AfterCheckNode += treeList_AfterCheckNode;
		}

		// ---------------------------------------------------------------
		// Admin tree
		// ---------------------------------------------------------------

		private void LoadTreeRoot()
		{
			// Rebuilds the tree with one top-level node, the resolved start folder, plus a
			// placeholder child so it can be expanded; errors only go to the log.
			try
			{
				treeList.Nodes.Clear();
				ELORepositoryNode admin = ResolveAdministrationNode();
				if (admin == null)
				{
					Log("Administrations-Ordner konnte nicht gefunden werden.");
					return;
				}
				TreeListNode adminNode = treeList.AppendNode(new object[] { admin.ShortName }, null);
				adminNode.Tag = admin;
				// Platzhalter für Lazy-Loading anlegen
				AddLazyChildren(adminNode, admin);
				adminNode.Expand(false);
			}
			catch (Exception ex)
			{
				Log("Fehler beim Laden des Baums: " + ex.Message);
			}
		}

		/// <summary>
		/// Picks the start folder in three steps: the object passed to the constructor (its parent
		/// folder if it is a document), else the fixed administration id, else node "1". Any read
		/// failure moves on to the next step, and null means all three failed.
		/// </summary>
		private ELORepositoryNode ResolveAdministrationNode()
		{
			if (!string.IsNullOrEmpty(m_rootObjectId))
			{
				try
				{
					ELORepositoryNode selected = m_wrapper.ReadNode(m_rootObjectId);
					if (selected != null)
						return selected.IsFolder ? selected : m_wrapper.ReadNode(selected.ParentID.ToString());
				}
				catch { }
			}

			try
			{
				ELORepositoryNode admin = m_wrapper.ReadNode(AdministrationGuid);
				if (admin != null)
					return admin;
			}
			catch { }

			try
			{
				return m_wrapper.ReadNode("1"); // ELO DCN ("Archiv")
			}
			catch { return null; }
		}

		/// <summary>
		/// Adds a single placeholder child to folders that report children (node ID 1 always gets
		/// one), so the tree shows an expand button without reading the repository yet.
		/// </summary>
		private void AddLazyChildren(TreeListNode parent, ELORepositoryNode repNode)
		{
			if (repNode.IsFolder && (repNode.ChildCount > 0 || repNode.ID == 1))
			{
				TreeListNode placeholder = treeList.AppendNode(new object[] { "..." }, parent);
				placeholder.Tag = new ELORepositoryNode { ShortName = "...", GUID = DummyGuid };
			}
		}

		/// <summary>
		/// On first expand, replaces the placeholder with the real children, each given its own
		/// placeholder if needed. A node whose only child is not a placeholder is already loaded
		/// and is left alone.
		/// </summary>
		private void treeList_BeforeExpand(object sender, DevExpress.XtraTreeList.BeforeExpandEventArgs e)
		{
			ELORepositoryNode repNode = e.Node.Tag as ELORepositoryNode;
			if (repNode == null || repNode.GUID == DummyGuid)
				return;

			bool hasDummy = e.Node.Nodes.Count == 1 && (e.Node.Nodes[0].Tag as ELORepositoryNode)?.GUID == DummyGuid;
			if (!hasDummy)
				return;

			// The placeholder is removed before the read, so a failed read leaves the node without
			// children.
			e.Node.Nodes.Clear();
			try
			{
				Cursor.Current = Cursors.WaitCursor;
				ELORepositoryNodeCollection children = m_wrapper.CollectChildList(repNode.GUID, null, true, true);
				foreach (ELORepositoryNode child in children)
				{
					TreeListNode childNode = treeList.AppendNode(new object[] { child.ShortName }, e.Node);
					childNode.Tag = child;
					AddLazyChildren(childNode, child);
				}
			}
			catch (Exception ex)
			{
				Log("Fehler beim Laden der Unterelemente: " + ex.Message);
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}

		/// <summary>
		/// Checking or unchecking a folder loads its whole subtree from the repository and gives
		/// every descendant the same state; document nodes and nested calls are ignored.
		/// </summary>
		private void treeList_AfterCheckNode(object sender, DevExpress.XtraTreeList.NodeEventArgs e)
		{
			if (m_updatingChecks || e.Node == null)
				return;
			ELORepositoryNode repNode = e.Node.Tag as ELORepositoryNode;
			if (repNode == null || !repNode.IsFolder)
				return;

			try
			{
				m_updatingChecks = true;
				EnsureChildrenLoaded(e.Node, repNode);
				SetDescendantCheckState(e.Node, e.Node.CheckState);
			}
			catch (Exception ex)
			{
				Log("Fehler beim Laden der Unterelemente: " + ex.Message);
			}
			finally
			{
				m_updatingChecks = false;
			}
		}

		/// <summary>
		/// Same loading as in treeList_BeforeExpand, but the children are read before the
		/// placeholder is cleared, so an exception leaves the placeholder in place and propagates
		/// to the caller.
		/// </summary>
		private void EnsureChildrenLoaded(TreeListNode node, ELORepositoryNode repNode)
		{
			bool hasDummy = node.Nodes.Count == 1 && (node.Nodes[0].Tag as ELORepositoryNode)?.GUID == DummyGuid;
			if (!hasDummy)
				return;

			ELORepositoryNodeCollection children = m_wrapper.CollectChildList(repNode.GUID, null, true, true);
			node.Nodes.Clear();
			foreach (ELORepositoryNode child in children)
			{
				TreeListNode childNode = treeList.AppendNode(new object[] { child.ShortName }, node);
				childNode.Tag = child;
				AddLazyChildren(childNode, child);
			}
		}

		/// <summary>
		/// Recursive: each real descendant gets the state, and folders are loaded first, so
		/// checking a large folder reads its full subtree.
		/// </summary>
		private void SetDescendantCheckState(TreeListNode parent, System.Windows.Forms.CheckState state)
		{
			foreach (TreeListNode child in parent.Nodes)
			{
				ELORepositoryNode childRepNode = child.Tag as ELORepositoryNode;
				if (childRepNode == null || childRepNode.GUID == DummyGuid)
					continue;
				child.CheckState = state;
				if (childRepNode.IsFolder)
				{
					EnsureChildrenLoaded(child, childRepNode);
					SetDescendantCheckState(child, state);
				}
			}
		}

		// ---------------------------------------------------------------
		// Directory browse + start
		// ---------------------------------------------------------------

		private void txtExportDir_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
		{
			// Starts the browser at the current text only if that directory exists.
			using (FolderBrowserDialog dlg = new FolderBrowserDialog())
			{
				if (Directory.Exists(txtExportDir.Text))
					dlg.SelectedPath = txtExportDir.Text;
				if (dlg.ShowDialog(this) == DialogResult.OK)
					txtExportDir.Text = dlg.SelectedPath;
			}
		}

		/// <summary>
		/// Validates the input, saves the settings (also in preview), then runs export only, import
		/// only, or RunSync when both are checked. Any exception ends the run with a log entry. The
		/// button stays disabled meanwhile, because Log pumps window messages.
		/// </summary>
		private void cmdStart_Click(object sender, EventArgs e)
		{
			string targetDir = txtExportDir.Text.Trim();
			if (string.IsNullOrEmpty(targetDir))
			{
				XtraMessageBox.Show("Bitte ein Verzeichnis angeben.");
				return;
			}
			if (!chkExport.Checked && !chkImport.Checked)
			{
				XtraMessageBox.Show("Bitte Export, Import oder beides auswählen.");
				return;
			}

			m_settings.ExportDirectory = targetDir;
			m_settings.DoExport = chkExport.Checked;
			m_settings.DoImport = chkImport.Checked;
			m_settings.PreviewChanges = chkPreview.Checked;
			m_settings.Save();

			bool preview = chkPreview.Checked;
			cmdStart.Enabled = false;
			memoLog.Text = string.Empty;
			Log(preview ? "=== VORSCHAU (es werden keine Änderungen durchgeführt) ===" : "=== AUSFÜHRUNG ===");

			try
			{
				Cursor.Current = Cursors.WaitCursor;
				if (chkExport.Checked && chkImport.Checked)
				{
					RunSync(targetDir, preview);
				}
				else
				{
					if (chkExport.Checked)
					{
						// Export creates the directory itself; in preview nothing is created and
						// missing folders are only logged.
						if (!Directory.Exists(targetDir) && !preview)
							Directory.CreateDirectory(targetDir);
						RunExport(targetDir, preview);
					}
					if (chkImport.Checked && !chkExport.Checked)
					{
						if (!Directory.Exists(targetDir))
							Log("Import übersprungen: Verzeichnis existiert nicht.");
						else
							RunImport(targetDir, preview);
					}
				}
				Log(preview ? "=== VORSCHAU ABGESCHLOSSEN ===" : "=== FERTIG ===");
				lblStatus.Text = preview ? "Vorschau abgeschlossen" : "Abgeschlossen";
			}
			catch (Exception ex)
			{
				log.Error("Git transfer failed", ex);
				Log("FEHLER: " + ex.Message);
			}
			finally
			{
				cmdStart.Enabled = true;
				Cursor.Current = Cursors.Default;
			}
		}

		/// <summary>
		/// Two-way sync. The old metadata is read first, then export pulls repository content to
		/// disk while resolving conflicts, and import pushes the marked documents. Metadata is
		/// written once at the end, so entries of failed uploads can first be put back to their old
		/// state.
		/// </summary>
		private void RunSync(string targetDir, bool preview)
		{
			if (!Directory.Exists(targetDir) && !preview)
				Directory.CreateDirectory(targetDir);

			m_syncMode = true;
			m_syncMetadata = ReadMetadata(targetDir);
			m_exportedDocuments.Clear();
			m_syncUploadGuids.Clear();
			m_syncSkippedGuids.Clear();
			try
			{
				RunExport(targetDir, preview, writeMetadata: false);
				// In preview the directory is not created, so without an existing directory there
				// is nothing to import.
				if (!Directory.Exists(targetDir))
					return;
				RunImport(targetDir, preview);
				if (!preview)
					WriteMetadata(targetDir, GetExportRootNodes());
			}
			finally
			{
				// Reset in finally, so a later plain export or import does not run in sync mode
				// after an exception.
				m_syncMode = false;
				m_syncMetadata = null;
			}
		}

		/// <summary>
		/// Exports each topmost checked node below the directory, recreating the folders between
		/// the tree's top node and that root so the paths match the repository layout.
		/// </summary>
		private void RunExport(string targetDir, bool preview, bool writeMetadata = true)
		{
			m_exportedDocuments.Clear();
			List<TreeListNode> roots = GetExportRootNodes();
			if (roots.Count == 0)
			{
				Log("Export: keine Elemente ausgewählt.");
				return;
			}

			foreach (TreeListNode root in roots)
			{
				ELORepositoryNode repNode = root.Tag as ELORepositoryNode;
				if (repNode == null)
					continue;

				string parentDir = targetDir;
				// For example, a checked folder Lib under Top > Scripts > Lib lands in
				// targetDir\Scripts\Lib; the top node itself is never a directory level.
				foreach (string dirPart in GetAncestorDirParts(root))
				{
					parentDir = Path.Combine(parentDir, dirPart);
					if (!preview && !Directory.Exists(parentDir))
						Directory.CreateDirectory(parentDir);
				}

				ExportNode(repNode, parentDir, preview);
			}
			// RunSync passes writeMetadata false and writes the metadata after its import pass.
			if (!preview && writeMetadata)
				WriteMetadata(targetDir, roots);
		}

		/// <summary>
		/// Serializes the collected document entries plus one entry per root, holding its parent's
		/// GUID and its path relative to the directory, as indented UTF-8 JSON without a byte order
		/// mark; a parent that cannot be read is stored as null.
		/// </summary>
		private void WriteMetadata(string targetDir, IEnumerable<TreeListNode> roots)
		{
			GitTransferMetadata metadata = new GitTransferMetadata
			{
				Version = 1,
				ExportedAtUtc = DateTime.UtcNow,
				Roots = new List<GitTransferRootMetadata>(),
				Documents = new List<GitTransferDocumentMetadata>(m_exportedDocuments)
			};
			foreach (TreeListNode root in roots)
			{
				ELORepositoryNode repNode = root.Tag as ELORepositoryNode;
				if (repNode == null)
					continue;
				string parentGuid = null;
				try
				{
					ELORepositoryNode parentNode = m_wrapper.ReadNode(repNode.ParentID.ToString());
					parentGuid = parentNode != null ? parentNode.GUID : null;
				}
				catch { }

				// RelativePath ends with the root's own disk name: the sanitized folder name, or
				// the file name built as in ExportNode.
				List<string> pathParts = GetAncestorDirParts(root).ToList();
				pathParts.Add(repNode.IsFolder
					? NameSanitizer.Sanitize(repNode.ShortName)
					: NameSanitizer.DocumentFileName(repNode.ShortName, repNode.DocVersion != null ? repNode.DocVersion.Extension : null));
				metadata.Roots.Add(new GitTransferRootMetadata
				{
					Guid = repNode.GUID,
					ParentGuid = parentGuid,
					Name = repNode.ShortName,
					RelativePath = string.Join("/", pathParts),
					IsFolder = repNode.IsFolder
				});
			}
			string path = Path.Combine(targetDir, MetadataFileName);
			File.WriteAllText(path, Newtonsoft.Json.JsonConvert.SerializeObject(metadata, Newtonsoft.Json.Formatting.Indented), new System.Text.UTF8Encoding(false));
			Log("EXPORT Metadaten: .elo");
		}

		/// <summary>
		/// Recursive export: folders become sanitized directories and documents are downloaded. A
		/// failed child read or download is logged and the rest continues.
		/// </summary>
		private void ExportNode(ELORepositoryNode repNode, string parentDir, bool preview)
		{
			if (repNode.IsFolder)
			{
				string folderDir = Path.Combine(parentDir, NameSanitizer.Sanitize(repNode.ShortName));
				Log((preview ? "[Vorschau] " : "") + "EXPORT Ordner: " + RelativeTo(folderDir));
				if (!preview && !Directory.Exists(folderDir))
					Directory.CreateDirectory(folderDir);

				try
				{
					ELORepositoryNodeCollection children = m_wrapper.CollectChildList(repNode.GUID, null, true, true);
					foreach (ELORepositoryNode child in children)
						ExportNode(child, folderDir, preview);
				}
				catch (Exception ex)
				{
					Log("  Fehler beim Lesen der Unterelemente von '" + repNode.ShortName + "': " + ex.Message);
				}
			}
			else
			{
				string ext = repNode.DocVersion != null ? repNode.DocVersion.Extension : null;
				string fileName = NameSanitizer.DocumentFileName(repNode.ShortName, ext);
				string targetFile = Path.Combine(parentDir, fileName);
				Log((preview ? "[Vorschau] " : "") + "EXPORT Dokument: " + RelativeTo(targetFile));
				if (!preview)
				{
					try
					{
						// Downloads to a random name in the target folder first, so an existing
						// file is replaced only once a download has produced a file.
						string tmpTarget = Path.Combine(parentDir, Path.GetRandomFileName());
						m_wrapper.DownloadDocument(repNode.GUID, ref tmpTarget);
						if (File.Exists(tmpTarget))
						{
							string repositoryHash = ComputeFileHash(tmpTarget);
							bool keepExistingFile = false;
							// Outside sync mode, or when no file exists yet, the repository
							// version always wins.
							if (m_syncMode && File.Exists(targetFile))
								keepExistingFile = ResolveSyncConflict(repNode, targetFile, repositoryHash);
							// The disk copy wins: queue it for upload unless the user skipped it,
							// and drop the download.
							if (keepExistingFile)
							{
								if (!m_syncSkippedGuids.Contains(repNode.GUID))
									m_syncUploadGuids.Add(repNode.GUID);
								File.Delete(tmpTarget);
							}
							else
							{
								if (File.Exists(targetFile)) File.Delete(targetFile);
								File.Move(tmpTarget, targetFile);
							}
							// Records the new file's hash or, for a skipped document, its hash
							// from the last sync, so a skipped conflict is still a conflict next
							// time; a skipped document with no previous entry is left out.
							GitTransferDocumentMetadata knownDocument = FindLastSyncedDocument(repNode.GUID);
							if (!m_syncSkippedGuids.Contains(repNode.GUID) || knownDocument != null)
							{
								m_exportedDocuments.Add(new GitTransferDocumentMetadata
								{
									Guid = repNode.GUID,
									RelativePath = RelativeTo(targetFile).Replace('\\', '/'),
									ContentHash = m_syncSkippedGuids.Contains(repNode.GUID)
										? knownDocument.ContentHash
										: ComputeFileHash(targetFile)
								});
							}
						}
						else
						{
							// Thrown inside the try, so it is logged like any other download
							// failure.
							throw new FileNotFoundException("Der Download hat keine Datei erzeugt.", tmpTarget);
						}
					}
					catch (Exception ex)
					{
						Log("  Fehler beim Download von '" + repNode.ShortName + "': " + ex.Message);
					}
				}
			}
		}

		/// <summary>
		/// Returns true to keep the disk file. Equal hashes mean there is no conflict. Otherwise
		/// each side is compared with the hash from the last sync. With last H0, disk H1 and
		/// repository H0, only the disk changed and it wins. With disk H0 and repository H2, the
		/// repository wins. If both differ from H0, or there is no earlier entry, the user decides.
		/// </summary>
		private bool ResolveSyncConflict(ELORepositoryNode repositoryNode, string filePath, string repositoryHash)
		{
			string fileHash = ComputeFileHash(filePath);
			if (string.Equals(fileHash, repositoryHash, StringComparison.OrdinalIgnoreCase))
				return false;

			GitTransferDocumentMetadata knownDocument = FindLastSyncedDocument(repositoryNode.GUID);
			bool fileChangedSinceLastSync = knownDocument == null || !string.Equals(fileHash, knownDocument.ContentHash, StringComparison.OrdinalIgnoreCase);
			bool repositoryChangedSinceLastSync = knownDocument == null || !string.Equals(repositoryHash, knownDocument.ContentHash, StringComparison.OrdinalIgnoreCase);
			if (fileChangedSinceLastSync && !repositoryChangedSinceLastSync)
				return true;
			if (!fileChangedSinceLastSync && repositoryChangedSinceLastSync)
				return false;

			DialogResult result = XtraMessageBox.Show(this,
				"Die Datei wurde sowohl im Dateisystem als auch in ELO geändert:\n\n"
					+ RelativeTo(filePath)
					+ "\n\nJa: Dateisystem-Version behalten\nNein: ELO-Version behalten\nAbbrechen: Datei überspringen",
				"Git Sync – Konflikt",
				MessageBoxButtons.YesNoCancel,
				MessageBoxIcon.Warning);
			// Cancel returns true so the disk file is not overwritten, but the GUID in the skipped
			// set keeps it from being uploaded.
			if (result == DialogResult.Cancel)
			{
				m_syncSkippedGuids.Add(repositoryNode.GUID);
				Log("KONFLIKT " + RelativeTo(filePath) + ": übersprungen");
				return true;
			}
			Log("KONFLIKT " + RelativeTo(filePath) + ": " + (result == DialogResult.Yes ? "Dateisystem-Version gewählt" : "ELO-Version gewählt"));
			return result == DialogResult.Yes;
		}

		/// <summary>The document's entry in the metadata of the last sync, or null.</summary>
		private GitTransferDocumentMetadata FindLastSyncedDocument(string guid)
		{
			return m_syncMetadata == null || m_syncMetadata.Documents == null
				? null
				: m_syncMetadata.Documents.FirstOrDefault(document => string.Equals(document.Guid, guid, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>
		/// SHA-256 of the file content as 64 lowercase hex characters without dashes, the form
		/// stored in the metadata.
		/// </summary>
		private static string ComputeFileHash(string path)
		{
			using (System.Security.Cryptography.SHA256 sha = System.Security.Cryptography.SHA256.Create())
			using (FileStream stream = File.OpenRead(path))
			{
				return BitConverter.ToString(sha.ComputeHash(stream)).Replace("-", string.Empty).ToLowerInvariant();
			}
		}

		/// <summary>
		/// Returns the checked nodes that have no fully checked ancestor, so a checked folder and
		/// its checked descendants are exported once. For example, with Scripts and Scripts &gt;
		/// Lib both checked, only Scripts is returned. An ancestor in the indeterminate state does
		/// not count.
		/// </summary>
		private List<TreeListNode> GetExportRootNodes()
		{
			List<TreeListNode> result = new List<TreeListNode>();
			IList<TreeListNode> checkedNodes = treeList.GetAllCheckedNodes();
			foreach (TreeListNode node in checkedNodes)
			{
				ELORepositoryNode repNode = node.Tag as ELORepositoryNode;
				if (repNode == null || repNode.GUID == DummyGuid)
					continue;

				bool hasCheckedAncestor = false;
				TreeListNode parent = node.ParentNode;
				while (parent != null)
				{
					if (parent.CheckState == System.Windows.Forms.CheckState.Checked)
					{
						hasCheckedAncestor = true;
						break;
					}
					parent = parent.ParentNode;
				}

				if (!hasCheckedAncestor)
					result.Add(node);
			}
			return result;
		}

		/// <summary>
		/// Sanitized names of the node's ancestors from the top down, stopping below the first
		/// top-level tree node, which is never part of the path; a top-level node gives an empty
		/// list.
		/// </summary>
		private IEnumerable<string> GetAncestorDirParts(TreeListNode node)
		{
			List<string> result = new List<string>();
			TreeListNode rootSentinel = treeList.Nodes.Count > 0 ? treeList.Nodes[0] : null;
			TreeListNode parent = node.ParentNode;
			while (parent != null && parent != rootSentinel)
			{
				ELORepositoryNode parentRepNode = parent.Tag as ELORepositoryNode;
				if (parentRepNode != null)
					result.Insert(0, NameSanitizer.Sanitize(parentRepNode.ShortName));
				parent = parent.ParentNode;
			}
			return result;
		}

		/// <summary>
		/// The import target comes from the start folder, adjusted by ResolveImportParent, not from
		/// the checked nodes.
		/// </summary>
		private void RunImport(string sourceDir, bool preview)
		{
			ELORepositoryNode selectedNode = ResolveAdministrationNode();
			if (selectedNode == null)
			{
				Log("Import: Administrations-Ordner nicht gefunden.");
				return;
			}
			GitTransferMetadata metadata = ReadMetadata(sourceDir);
			ELORepositoryNode adminNode = ResolveImportParent(sourceDir, selectedNode, metadata);
			ImportDirectory(sourceDir, adminNode, preview);
		}

		/// <summary>
		/// Returns null when the file is missing, unreadable, of another version or without roots;
		/// every case except a missing file is logged.
		/// </summary>
		private GitTransferMetadata ReadMetadata(string sourceDir)
		{
			string path = Path.Combine(sourceDir, MetadataFileName);
			if (!File.Exists(path))
				return null;
			try
			{
				GitTransferMetadata metadata = Newtonsoft.Json.JsonConvert.DeserializeObject<GitTransferMetadata>(File.ReadAllText(path));
				if (metadata != null && metadata.Version == 1 && metadata.Roots != null)
				{
					Log("IMPORT Metadaten: .elo");
					return metadata;
				}
				Log("IMPORT Metadaten sind ungültig oder haben eine unbekannte Version.");
			}
			catch (Exception ex)
			{
				Log("IMPORT Metadaten konnten nicht gelesen werden: " + ex.Message);
			}
			return null;
		}

		/// <summary>
		/// Chooses the repository folder that corresponds to the directory itself. If the start
		/// folder is a recorded export root, its recorded parent is used, because the directory
		/// holds that root as a subfolder. Without metadata, a subdirectory with the start folder's
		/// sanitized name leads to the start folder's parent, for the same reason. Otherwise the
		/// start folder is used.
		/// </summary>
		private ELORepositoryNode ResolveImportParent(string sourceDir, ELORepositoryNode selectedNode, GitTransferMetadata metadata)
		{
			if (selectedNode == null)
				return null;
			IEnumerable<GitTransferRootMetadata> metadataRoots = metadata != null && metadata.Roots != null
				? metadata.Roots
				: Enumerable.Empty<GitTransferRootMetadata>();
			GitTransferRootMetadata selectedRoot = metadataRoots.FirstOrDefault(r => string.Equals(r.Guid, selectedNode.GUID, StringComparison.OrdinalIgnoreCase));
			if (selectedRoot != null && !string.IsNullOrEmpty(selectedRoot.ParentGuid))
			{
				try
				{
					ELORepositoryNode parent = m_wrapper.ReadNode(selectedRoot.ParentGuid);
					if (parent != null)
					{
						Log("IMPORT Zielordner: " + parent.ShortName + " (über .elo; ausgewählt war der Export-Stammordner " + selectedNode.ShortName + ")");
						return parent;
					}
				}
				catch (Exception ex)
				{
					Log("IMPORT Ursprungsordner aus .elo nicht verfügbar: " + ex.Message);
				}
			}

			string selectedDiskName = NameSanitizer.Sanitize(selectedNode.ShortName);
			bool selectedMatchesExportRoot = Directory.GetDirectories(sourceDir)
				.Any(directory => string.Equals(Path.GetFileName(directory), selectedDiskName, StringComparison.OrdinalIgnoreCase));
			if (metadata == null && selectedMatchesExportRoot && selectedNode.ParentID > 0)
			{
				try
				{
					ELORepositoryNode parent = m_wrapper.ReadNode(selectedNode.ParentID.ToString());
					if (parent != null)
					{
						Log("IMPORT Zielordner: " + parent.ShortName + " (Kompatibilitätsmodus: ausgewählter Ordner entspricht dem Export-Stammordner)");
						return parent;
					}
				}
				catch { }
			}

			Log("IMPORT Zielordner: " + selectedNode.ShortName);
			return selectedNode;
		}

		/// <summary>
		/// Mirrors one directory into parentNode recursively. Subdirectories are matched to
		/// existing child folders by name, and files to existing documents by name and extension;
		/// matches are updated and the rest created. A null parentNode, in preview or after a
		/// failed folder creation, still walks the subtree so its contents are logged, but nothing
		/// is created.
		/// </summary>
		private void ImportDirectory(string diskDir, ELORepositoryNode parentNode, bool preview)
		{
			List<ELORepositoryNode> targetFolders = new List<ELORepositoryNode>();
			List<ELORepositoryNode> targetDocuments = new List<ELORepositoryNode>();
			if (parentNode != null)
			{
				try
				{
					foreach (ELORepositoryNode child in m_wrapper.CollectChildList(parentNode.GUID, null, true, true))
					{
						if (child.IsFolder) targetFolders.Add(child); else targetDocuments.Add(child);
					}
				}
				catch (Exception ex)
				{
					Log("  Fehler beim Lesen der Zielelemente: " + ex.Message);
				}
			}

			foreach (string subDir in Directory.GetDirectories(diskDir))
			{
				string diskName = Path.GetFileName(subDir);
				// Folders carry no extension, so both sides pass an empty one; the result reports
				// no match, one match or several.
				NameSanitizer.ReverseMatch<ELORepositoryNode> resolved = NameSanitizer.ResolveExisting(
					diskName, string.Empty, targetFolders,
					node => node.ShortName, node => string.Empty);

				if (resolved.IsAmbiguous)
				{
					Log("KONFLIKT Ordner '" + diskName + "': mehrere passende Zielordner, übersprungen.");
					continue;
				}
				if (resolved.HasMatch)
				{
					Log("Ordner vorhanden: " + diskName + " -> " + resolved.Match.ShortName);
					ImportDirectory(subDir, resolved.Match, preview);
				}
				else
				{
					Log((preview ? "[Vorschau] " : "") + "ANLEGEN Ordner: " + diskName);
					ELORepositoryNode createdNode = null;
					if (!preview && parentNode != null)
					{
						if (m_concreteWrapper == null)
						{
							Log("  Ordner anlegen wird von diesem ELO-Client nicht unterstützt.");
						}
						else
						{
							try
							{
								string nodeId = m_concreteWrapper.CreateFolder(parentNode.GUID, diskName, null);
								createdNode = m_wrapper.ReadNode(nodeId);
							}
							catch (Exception ex)
							{
								Log("  Fehler beim Anlegen des Ordners '" + diskName + "': " + ex.Message);
							}
						}
					}
					ImportDirectory(subDir, createdNode, preview);
				}
			}

			foreach (string diskFile in Directory.GetFiles(diskDir))
			{
				string diskFileName = Path.GetFileName(diskFile);
				// Skips the metadata file in every directory, not only at the top.
				if (string.Equals(diskFileName, MetadataFileName, StringComparison.OrdinalIgnoreCase))
					continue;
				// Only the last dot splits the name: report.v2.docx gives base report.v2 and
				// extension docx.
				string baseName = Path.GetFileNameWithoutExtension(diskFileName);
				string ext = Path.GetExtension(diskFileName).TrimStart('.');

				NameSanitizer.ReverseMatch<ELORepositoryNode> resolved = NameSanitizer.ResolveExisting(
					baseName, ext, targetDocuments,
					node => node.ShortName,
					node => node.DocVersion != null ? node.DocVersion.Extension : string.Empty);

				if (resolved.IsAmbiguous)
				{
					Log("KONFLIKT Dokument '" + diskFileName + "': mehrere passende Zieldokumente, übersprungen.");
					continue;
				}
				if (resolved.HasMatch)
				{
					// In sync mode, a matched document not queued by ExportNode either already
					// holds the downloaded repository content or was skipped, so it is not
					// uploaded.
					if (m_syncMode && !m_syncUploadGuids.Contains(resolved.Match.GUID))
					{
						Log("UNVERÄNDERT Dokument: " + diskFileName);
						continue;
					}
					Log((preview ? "[Vorschau] " : "") + "AKTUALISIEREN Dokument: " + diskFileName + " -> " + resolved.Match.ShortName);
					if (!preview)
					{
						try
						{
							m_wrapper.StoreDocumentVersion(resolved.Match.GUID, diskFile, null);
						}
						catch (Exception ex)
						{
							Log("  Fehler beim Aktualisieren von '" + diskFileName + "': " + ex.Message);
							// The upload did not happen, so the metadata keeps the state of the last sync.
							if (m_syncMode)
							{
								string failedGuid = resolved.Match.GUID;
								GitTransferDocumentMetadata previousDocument = FindLastSyncedDocument(failedGuid);
								m_exportedDocuments.RemoveAll(document => string.Equals(document.Guid, failedGuid, StringComparison.OrdinalIgnoreCase));
								if (previousDocument != null)
									m_exportedDocuments.Add(previousDocument);
							}
						}
					}
				}
				else
				{
					Log((preview ? "[Vorschau] " : "") + "ANLEGEN Dokument: " + diskFileName);
					if (!preview && parentNode != null)
					{
						try
						{
							// New documents use the base name as their short name and the current
							// time for both dates.
							m_wrapper.StoreDocument(diskFile, null, baseName, string.Empty, DateTime.Now, DateTime.Now, string.Empty,
								new string[0], new string[0], parentNode.GUID, string.Empty);
						}
						catch (Exception ex)
						{
							Log("  Fehler beim Anlegen des Dokuments '" + diskFileName + "': " + ex.Message);
						}
					}
				}
			}
		}

		/// <summary>
		/// Strips the directory, as read from the text box at call time. With root C:\exp,
		/// C:\exp\A\b.txt gives A\b.txt, the root itself gives a dot, and other paths stay
		/// unchanged.
		/// </summary>
		private string RelativeTo(string fullPath)
		{
			string root = txtExportDir.Text.Trim();
			if (!string.IsNullOrEmpty(root) && fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase))
			{
				string rel = fullPath.Substring(root.Length).TrimStart('\\', '/');
				return string.IsNullOrEmpty(rel) ? "." : rel;
			}
			return fullPath;
		}

		/// <summary>
		/// Appends a line, scrolls to the end and pumps window messages, so the log updates during
		/// the long synchronous run.
		/// </summary>
		private void Log(string message)
		{
			memoLog.Text += message + Environment.NewLine;
			memoLog.SelectionStart = memoLog.Text.Length;
			memoLog.ScrollToCaret();
			Application.DoEvents();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the layout; the BeforeExpand, Start and browse handlers are wired here, and
		/// AfterCheckNode is wired in the constructor.
		/// </summary>
		private void InitializeComponent()
		{
			lblExportDir = new LabelControl();
			txtExportDir = new ButtonEdit();
			chkExport = new CheckEdit();
			chkImport = new CheckEdit();
			chkPreview = new CheckEdit();
			treeList = new DevExpress.XtraTreeList.TreeList();
			colName = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			cmdStart = new SimpleButton();
			memoLog = new MemoEdit();
			lblStatus = new LabelControl();
			((System.ComponentModel.ISupportInitialize)txtExportDir.Properties).BeginInit();
			((System.ComponentModel.ISupportInitialize)chkExport.Properties).BeginInit();
			((System.ComponentModel.ISupportInitialize)chkImport.Properties).BeginInit();
			((System.ComponentModel.ISupportInitialize)chkPreview.Properties).BeginInit();
			((System.ComponentModel.ISupportInitialize)treeList).BeginInit();
			((System.ComponentModel.ISupportInitialize)memoLog.Properties).BeginInit();
			SuspendLayout();
			// 
			// lblExportDir
			// 
			lblExportDir.Location = new System.Drawing.Point(12, 15);
			lblExportDir.Name = "lblExportDir";
			lblExportDir.Size = new System.Drawing.Size(140, 13);
			lblExportDir.TabIndex = 0;
			lblExportDir.Text = "Export-/Import-Verzeichnis:";
			// 
			// txtExportDir
			// 
			txtExportDir.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			txtExportDir.Location = new System.Drawing.Point(170, 12);
			txtExportDir.Name = "txtExportDir";
			txtExportDir.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
				new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Ellipsis)});
			txtExportDir.Size = new System.Drawing.Size(530, 20);
			txtExportDir.TabIndex = 1;
			txtExportDir.ButtonClick += txtExportDir_ButtonClick;
			// 
			// chkExport
			// 
			chkExport.Location = new System.Drawing.Point(12, 42);
			chkExport.Name = "chkExport";
			chkExport.Properties.Caption = "Export";
			chkExport.Size = new System.Drawing.Size(90, 20);
			chkExport.TabIndex = 2;
			// 
			// chkImport
			// 
			chkImport.Location = new System.Drawing.Point(108, 42);
			chkImport.Name = "chkImport";
			chkImport.Properties.Caption = "Import";
			chkImport.Size = new System.Drawing.Size(90, 20);
			chkImport.TabIndex = 3;
			// 
			// chkPreview
			// 
			chkPreview.Location = new System.Drawing.Point(204, 42);
			chkPreview.Name = "chkPreview";
			chkPreview.Properties.Caption = "Änderungen vorab anzeigen";
			chkPreview.Size = new System.Drawing.Size(200, 20);
			chkPreview.TabIndex = 4;
			// 
			// treeList
			// 
			treeList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			treeList.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] { colName });
			treeList.Location = new System.Drawing.Point(12, 72);
			treeList.Name = "treeList";
			treeList.OptionsBehavior.PopulateServiceColumns = false;
			treeList.OptionsView.ShowCheckBoxes = true;
			treeList.OptionsView.ShowIndicator = false;
			treeList.Size = new System.Drawing.Size(688, 300);
			treeList.TabIndex = 5;
			treeList.BeforeExpand += treeList_BeforeExpand;
			// 
			// colName
			// 
			colName.Caption = "Name";
			colName.FieldName = "Name";
			colName.Name = "colName";
			colName.UnboundType = DevExpress.XtraTreeList.Data.UnboundColumnType.String;
			colName.Visible = true;
			colName.VisibleIndex = 0;
			// 
			// cmdStart
			// 
			cmdStart.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			cmdStart.Location = new System.Drawing.Point(12, 378);
			cmdStart.Name = "cmdStart";
			cmdStart.Size = new System.Drawing.Size(120, 26);
			cmdStart.TabIndex = 6;
			cmdStart.Text = "Start";
			cmdStart.Click += cmdStart_Click;
			// 
			// memoLog
			// 
			memoLog.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			memoLog.Location = new System.Drawing.Point(12, 410);
			memoLog.Name = "memoLog";
			memoLog.Properties.ReadOnly = true;
			memoLog.Size = new System.Drawing.Size(688, 140);
			memoLog.TabIndex = 7;
			// 
			// lblStatus
			// 
			lblStatus.Dock = DockStyle.Bottom;
			lblStatus.Location = new System.Drawing.Point(0, 561);
			lblStatus.Name = "lblStatus";
			lblStatus.Padding = new Padding(12, 6, 12, 6);
			lblStatus.Size = new System.Drawing.Size(712, 25);
			lblStatus.TabIndex = 8;
			lblStatus.Text = "Bereit";
			// 
			// FormGitExportImport
			// 
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			ClientSize = new System.Drawing.Size(712, 586);
			Controls.Add(treeList);
			Controls.Add(memoLog);
			Controls.Add(cmdStart);
			Controls.Add(chkPreview);
			Controls.Add(chkImport);
			Controls.Add(chkExport);
			Controls.Add(txtExportDir);
			Controls.Add(lblExportDir);
			Controls.Add(lblStatus);
			MinimizeBox = false;
			Name = "FormGitExportImport";
			StartPosition = FormStartPosition.CenterParent;
			Text = "Git Export/Import";
			((System.ComponentModel.ISupportInitialize)txtExportDir.Properties).EndInit();
			((System.ComponentModel.ISupportInitialize)chkExport.Properties).EndInit();
			((System.ComponentModel.ISupportInitialize)chkImport.Properties).EndInit();
			((System.ComponentModel.ISupportInitialize)chkPreview.Properties).EndInit();
			((System.ComponentModel.ISupportInitialize)treeList).EndInit();
			((System.ComponentModel.ISupportInitialize)memoLog.Properties).EndInit();
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
