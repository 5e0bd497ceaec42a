/*
 * Lists the files of a postbox folder, each wrapped in a PostboxEntryWrapper, and keeps an entry's
 * keywording in a sibling file named after the full file name plus ".kwpb". Setting Path creates
 * the folder and calls Refresh, which rebuilds m_entries and the list items together, oldest file
 * first, and restores the selection by file name. Entries call back into the control for
 * selection, navigation, unloading and removal, and QueryUnloadItem is raised before a file is
 * deleted or split. Files arrive by drag and drop or the InsertRepNode methods, which write
 * keywording taken from a repository node; script-interface methods select rows by index and copy
 * the entries to ELOComServerStack.VirtualPostboxEntries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using DevExpress.XtraEditors;
using ECMCommander.UI;
using ECMCommander.ComServer;
using ECMCommander.Interfaces;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace ECMCommander.Controls
{
    /// <summary>
    /// The postbox: the files of the postbox folder as entries. The keywording of an
    /// entry lies next to the file in "&lt;file&gt;.kwpb" (KeywordingPropertyBag). Selection,
    /// page splitting, inserting documents from the repository and the row commands of the
    /// script interface (called by name).
    /// </summary>
    public class PostboxControl : XtraUserControl, IExplorer, IPostboxControl, IAutoStorageSite
    {
        /// <summary>
        /// Appended to the whole file name, so "a.pdf" is keyworded in "a.pdf.kwpb"; Refresh skips
        /// such files.
        /// </summary>
        public const string KEYWORDING_EXTENSION = ".kwpb";

        /// <summary>An entry of the postbox: file and keywording.</summary>
        public class PostboxEntryWrapper : IPostboxEntry, IAutoStorageSource
        {
            private readonly PostboxControl m_owner;

            internal PostboxEntryWrapper(PostboxControl owner, string fileName)
            {
                m_owner = owner;
                FileName = fileName;
            }

            public string FileName { get; private set; }

            public string KeywordingFileName
            {
                get { return FileName + KEYWORDING_EXTENSION; }
            }

            /// <summary>Short name from the keywording, else the file name; setting it saves it there.</summary>
            public string Caption
            {
                get
                {
                    // Reads the keywording file from disk on every get.
                    KeywordingPropertyBag bag = GetKeywordingPropertyBag();
                    return bag != null && !string.IsNullOrEmpty(bag.ShortName) ? bag.ShortName : System.IO.Path.GetFileNameWithoutExtension(FileName);
                }
                set
                {
                    // With no keywording yet a new bag is made, so renaming an entry creates its
                    // .kwpb file.
                    KeywordingPropertyBag bag = GetKeywordingPropertyBag() ?? new KeywordingPropertyBag();
                    bag.ShortName = value;
                    bag.Save(KeywordingFileName);
                }
            }

            public bool Selected
            {
                // Looks up the entry's list item; an entry whose item is gone counts as not
                // selected.
                get { return m_owner.isSelected(this); }
            }

            public bool HasKeywording
            {
                get { return File.Exists(KeywordingFileName); }
            }

            /// <summary>The keywording; null if the entry has none yet.</summary>
            public KeywordingPropertyBag GetKeywordingPropertyBag()
            {
                return File.Exists(KeywordingFileName) ? KeywordingPropertyBag.FromFile(KeywordingFileName) : null;
            }

            /// <summary>Deletes only the file.</summary>
            public void Delete()
            {
                // Raises QueryUnloadItem and forgets the entry as last focused file before the
                // file is removed, then drops it from both the list and m_entries.
                m_owner.unload(this);
                if (File.Exists(FileName))
                    File.Delete(FileName);
                m_owner.removeEntry(this);
            }

            /// <summary>Deletes the file and its keywording.</summary>
            public void DeleteWithMetadata()
            {
                // Removes the file first, then its keywording if present.
                Delete();
                if (File.Exists(KeywordingFileName))
                    File.Delete(KeywordingFileName);
            }

            /// <summary>The entry after this one in the list (null at the end); with select it gets selected.</summary>
            public IPostboxEntry SelectNext(bool select)
            {
                return m_owner.next(this, select);
            }

            public override string ToString()
            {
                return Caption;
            }
        }

        private readonly ListView m_list;
        /// <summary>
        /// Holds the entries in list order; Refresh fills both together and removeEntry removes
        /// from both, and next walks this list.
        /// </summary>
        private readonly List<PostboxEntryWrapper> m_entries = new List<PostboxEntryWrapper>();
        private string m_path;
        /// <summary>
        /// File last announced by SelectedItemChanged; QueryUnloadItem is raised for it when focus
        /// moves to another file.
        /// </summary>
        private string m_lastFile;
        private ImageList m_imageList;

        public event ItemEventHandler QueryUnloadItem;
        public event ItemEventHandler SelectedItemChanged;

        public PostboxControl()
        {
            m_list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = true, BorderStyle = BorderStyle.None, LabelEdit = true, AllowDrop = true };
            m_list.Columns.Add("Kurzname", 160);
            m_list.Columns.Add("Datei", 140);
            m_list.Columns.Add("Größe", 70, HorizontalAlignment.Right);
            m_list.Columns.Add("Geändert", 110);
            m_list.Columns.Add("Verschlagwortet", 60);
            m_list.SelectedIndexChanged += list_SelectedIndexChanged;
            m_list.ItemDrag += list_ItemDrag;
            // Accepts dropped files and tree nodes, both as copy.
            m_list.DragOver += (s, e) => e.Effect = e.Data.GetDataPresent(DataFormats.FileDrop) || e.Data.GetDataPresent(typeof(TreeNode)) ? DragDropEffects.Copy : DragDropEffects.None;
            m_list.DragDrop += list_DragDrop;
            m_list.AfterLabelEdit += list_AfterLabelEdit;
            m_list.DoubleClick += (s, e) => { if (FocusedEntry != null) UI.Preview.PreviewControlBase.OpenExternal(FocusedEntry.FileName); };
            // Delete asks for confirmation before removing the selected entries; F5 rereads the
            // folder.
            m_list.KeyDown += (s, e) => { if (e.KeyCode == Keys.Delete) Delete(); else if (e.KeyCode == Keys.F5) Refresh(); };

            ContextMenuStrip menu = new ContextMenuStrip();
            menu.Items.Add("Öffnen", null, (s, e) => { if (FocusedEntry != null) UI.Preview.PreviewControlBase.OpenExternal(FocusedEntry.FileName); });
            menu.Items.Add("Verschlagworten ...", null, (s, e) => editKeywording());
            menu.Items.Add("Verschlagworten (NGX) ...", null, (s, e) => ngxKeywording());
            menu.Items.Add("Umbenennen", null, (s, e) => { if (m_list.FocusedItem != null) m_list.FocusedItem.BeginEdit(); });
            menu.Items.Add("Seiten trennen", null, (s, e) => UnclipPages());
            menu.Items.Add(new ToolStripSeparator());
            menu.Items.Add("Löschen", null, (s, e) => Delete());
            menu.Items.Add("Aktualisieren", null, (s, e) => Refresh());
            m_list.ContextMenuStrip = menu;
            Controls.Add(m_list);
        }

        #region Properties

        /// <summary>The postbox folder; created when needed.</summary>
        [DefaultValue(null)]
        public string Path
        {
            get { return m_path; }
            set
            {
                m_path = value;
                // Creating an existing folder does nothing, so setting the path again is harmless.
                if (!string.IsNullOrEmpty(value))
                    Directory.CreateDirectory(value);
                Refresh();
            }
        }

        /// <summary>Icons: the document icon ("Type254_0") stands before each entry.</summary>
        [DefaultValue(null)]
        public ImageList ImageList
        {
            get { return m_imageList; }
            set
            {
                m_imageList = value;
                m_list.SmallImageList = value;
                // Items added later get the same key in createItem.
                foreach (ListViewItem item in m_list.Items)
                    item.ImageKey = "Type254_0";
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IPostboxEntry[] SelectedEntries
        {
            get { return m_list.Selection().Select(i => (IPostboxEntry)i.Tag).ToArray(); }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IPostboxEntry FocusedEntry
        {
            get
            {
                // The focused item counts only if it is also selected; otherwise the first
                // selected row, or null with no selection.
                ListViewItem item = m_list.FocusedItem != null && m_list.FocusedItem.Selected ? m_list.FocusedItem : m_list.Selection().FirstOrDefault();
                return item != null ? (IPostboxEntry)item.Tag : null;
            }
        }

        #endregion

        #region Loading

        /// <summary>Reads the postbox folder again; the selection stays as far as the files still exist.</summary>
        public new void Refresh()
        {
            // The selection is remembered by file name, ignoring case, because Refresh creates new
            // wrapper objects.
            HashSet<string> selected = new HashSet<string>(SelectedEntries.Select(e => e.FileName), StringComparer.OrdinalIgnoreCase);
            m_list.BeginUpdate();
            try
            {
                m_list.Items.Clear();
                m_entries.Clear();
                if (string.IsNullOrEmpty(m_path) || !Directory.Exists(m_path))
                    return;
                // Ordered by last write time ascending, so the oldest file comes first; row
                // indices of the script interface follow this order.
                foreach (string file in Directory.GetFiles(m_path).OrderBy(f => File.GetLastWriteTime(f)))
                {
                    if (file.EndsWith(KEYWORDING_EXTENSION, StringComparison.OrdinalIgnoreCase))
                        continue;
                    PostboxEntryWrapper entry = new PostboxEntryWrapper(this, file);
                    m_entries.Add(entry);
                    ListViewItem item = createItem(entry);
                    m_list.Items.Add(item);
                    item.Selected = selected.Contains(file);
                }
            }
            finally
            {
                m_list.EndUpdate();
            }
            base.Refresh();
        }

        private ListViewItem createItem(PostboxEntryWrapper entry)
        {
            FileInfo fi = new FileInfo(entry.FileName);
            ListViewItem item = new ListViewItem(entry.Caption) { Tag = entry, ImageKey = "Type254_0" };
            item.SubItems.Add(fi.Name);
            // Size in whole kilobytes, truncated but at least 1: 500 bytes shows 1 KB, 3000 bytes
            // shows 2 KB.
            item.SubItems.Add(Math.Max(1, fi.Length / 1024) + " KB");
            item.SubItems.Add(fi.LastWriteTime.ToString("dd.MM.yyyy HH:mm"));
            item.SubItems.Add(entry.HasKeywording ? "Ja" : "Nein");
            return item;
        }

        private ListViewItem itemOf(PostboxEntryWrapper entry)
        {
            // Linear search matching the Tag by reference.
            return m_list.Items.Cast<ListViewItem>().FirstOrDefault(i => i.Tag == entry);
        }

        #endregion

        #region Selection

        private void list_SelectedIndexChanged(object sender, EventArgs e)
        {
            IPostboxEntry focused = FocusedEntry;
            string file = focused != null ? focused.FileName : null;
            // Nothing is raised when the focused file stays the same, e.g. when rows are added to
            // the selection without moving focus.
            if (file == m_lastFile)
                return;
            // The previous file is unloaded first, then the new one is announced and an open NGX
            // keywording form is pointed at it.
            if (m_lastFile != null)
                QueryUnloadItem?.Invoke(this, m_lastFile);
            m_lastFile = file;
            if (file != null)
            {
                SelectedItemChanged?.Invoke(this, file);
                Forms.FormNGXKeywording.RefreshOpen(focused);
            }
        }

        private bool isSelected(PostboxEntryWrapper entry)
        {
            ListViewItem item = itemOf(entry);
            return item != null && item.Selected;
        }

        private IPostboxEntry next(PostboxEntryWrapper entry, bool select)
        {
            int index = m_entries.IndexOf(entry);
            // null when the entry is no longer listed or is the last one.
            if (index < 0 || index + 1 >= m_entries.Count)
                return null;
            PostboxEntryWrapper result = m_entries[index + 1];
            if (select)
            {
                // With select, the next entry replaces the whole selection and gets focus.
                m_list.ClearSelection();
                ListViewItem item = itemOf(result);
                item.Selected = true;
                item.Focused = true;
                item.EnsureVisible();
            }
            return result;
        }

        private void unload(PostboxEntryWrapper entry)
        {
            QueryUnloadItem?.Invoke(this, entry.FileName);
            // Cleared so a later focus change raises no second unload for this file, and focusing
            // the same name again raises SelectedItemChanged anew.
            if (string.Equals(m_lastFile, entry.FileName, StringComparison.OrdinalIgnoreCase))
                m_lastFile = null;
        }

        private void removeEntry(PostboxEntryWrapper entry)
        {
            ListViewItem item = itemOf(entry);
            if (item != null)
                m_list.Items.Remove(item);
            m_entries.Remove(entry);
        }

        /// <summary>Script interface: selects all rows.</summary>
        public void SelectAll()
        {
            foreach (ListViewItem item in m_list.Items)
                item.Selected = true;
        }

        /// <summary>Script interface: selects no row.</summary>
        public void UnselectAll()
        {
            m_list.ClearSelection();
        }

        /// <summary>Script interface: selects a row (from 0); additive keeps the rest of the selection. 1 or -1 (no such row).</summary>
        public int SelectLine(int lineNo, bool additive)
        {
            // lineNo is a zero-based index into the rows as Refresh ordered them.
            if (lineNo < 0 || lineNo >= m_list.Items.Count)
                return -1;
            if (!additive)
                m_list.ClearSelection();
            m_list.Items[lineNo].Selected = true;
            m_list.Items[lineNo].Focused = true;
            m_list.Items[lineNo].EnsureVisible();
            return 1;
        }

        /// <summary>Script interface: removes a row from the selection. 1 or -1.</summary>
        public int UnselectLine(int lineNo)
        {
            if (lineNo < 0 || lineNo >= m_list.Items.Count)
                return -1;
            m_list.Items[lineNo].Selected = false;
            return 1;
        }

        /// <summary>Script interface: 1 = row selected, 0 = not, -1 = no such row.</summary>
        public int IsLineSelected(int lineNo)
        {
            if (lineNo < 0 || lineNo >= m_list.Items.Count)
                return -1;
            return m_list.Items[lineNo].Selected ? 1 : 0;
        }

        /// <summary>Script interface: transfers the entries to the virtual postbox of the scripts.</summary>
        public void SyncPostboxEntries()
        {
            // A snapshot of all rows with their selection state; later changes reach the scripts
            // only on the next call.
            VirtualPostboxEntryCollection entries = new VirtualPostboxEntryCollection();
            foreach (ListViewItem item in m_list.Items)
            {
                PostboxEntryWrapper entry = (PostboxEntryWrapper)item.Tag;
                entries.Add(new VirtualPostboxEntry { FileName = entry.FileName, Name = entry.Caption, Selected = item.Selected });
            }
            ELOComServerStack.VirtualPostboxEntries = entries;
        }

        /// <summary>
        /// Script interface: reads the postbox again; mode 1 then selects the row line.
        /// Returns the number of entries.
        /// </summary>
        public int UpdatePostbox(int mode, int line)
        {
            // Any mode other than 1 only rereads the folder; the return value is the count after
            // the reread.
            Refresh();
            if (mode == 1)
                SelectLine(line, false);
            SyncPostboxEntries();
            return m_entries.Count;
        }

        #endregion

        #region Inserting

        /// <summary>Loads the document of a repository node with its keywording into the postbox.</summary>
        public void InsertRepNode1(ELORepositoryNode repNode)
        {
            // The target name is the escaped short name plus the document's extension, made unique
            // in the postbox folder.
            string target = uniqueFile(Utils.EscapeFileName(repNode.ShortName) + repNode.GetExtension());
            string fileName = target;
            // The download may change fileName; if it landed elsewhere, the file is moved to the
            // chosen target.
            AppEngine.IXWrapperInterface.DownloadDocument(repNode.GUID, ref fileName);
            if (!string.Equals(fileName, target, StringComparison.OrdinalIgnoreCase) && File.Exists(fileName))
                File.Move(fileName, target);
            // Callers refresh the list afterwards, as list_DragDrop does.
            writeKeywording(target, repNode);
        }

        /// <summary>
        /// Takes a file into the postbox (a file from outside is copied in, and renamed when the
        /// name is taken) and saves the node's keywording with it.
        /// Returns the path of the file in the postbox.
        /// </summary>
        public string InsertRepNode2(ELORepositoryNode repNode, string fileName)
        {
            if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
                throw new FileNotFoundException("Datei nicht gefunden", fileName);
            string target = fileName;
            // Compares the file's folder with the postbox path, ignoring case and trailing
            // separators; a file already in the postbox is used in place.
            if (!string.Equals(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(fileName)).TrimEnd('\\', '/'), System.IO.Path.GetFullPath(m_path).TrimEnd('\\', '/'), StringComparison.OrdinalIgnoreCase))
            {
                target = uniqueFile(System.IO.Path.GetFileName(fileName));
                // uniqueFile picks a free name, so the copy does not meet an existing file.
                File.Copy(fileName, target);
            }
            // Without a node the file is taken in without keywording.
            if (repNode != null)
                writeKeywording(target, repNode);
            Refresh();
            return target;
        }

        /// <summary>
        /// Adds " (n)" before the extension until the name is free: with "report.pdf" taken the
        /// result is "report (1).pdf", then "report (2).pdf".
        /// </summary>
        private string uniqueFile(string name)
        {
            string baseName = System.IO.Path.GetFileNameWithoutExtension(name), ext = System.IO.Path.GetExtension(name);
            string file = System.IO.Path.Combine(m_path, name);
            for (int i = 1; File.Exists(file); i++)
                file = System.IO.Path.Combine(m_path, baseName + " (" + i + ")" + ext);
            return file;
        }

        private static void writeKeywording(string fileName, ELORepositoryNode repNode)
        {
            // The bag is built fresh from the node, so properties of an earlier .kwpb that the
            // node lacks are not part of it; keys with an empty name or value are skipped.
            KeywordingPropertyBag bag = new KeywordingPropertyBag { ShortName = repNode.ShortName };
            if (!string.IsNullOrEmpty(repNode.MaskName))
                bag.Properties.SetPropertyValue("MaskName", repNode.MaskName);
            if (repNode.Keys != null)
                foreach (ELOObjectKey key in repNode.Keys)
                    if (!string.IsNullOrEmpty(key.Name) && !string.IsNullOrEmpty(key.Value))
                        bag.Properties.SetPropertyValue(key.Name, key.Value);
            bag.Save(fileName + KEYWORDING_EXTENSION);
        }

        private void list_DragDrop(object sender, DragEventArgs e)
        {
            try
            {
                if (e.Data.GetDataPresent(typeof(TreeNode)))
                {
                    // Only a tree node whose Tag is a repository document is taken; other nodes
                    // are ignored.
                    ELORepositoryNode repNode = ((TreeNode)e.Data.GetData(typeof(TreeNode))).Tag as ELORepositoryNode;
                    if (repNode != null && repNode.IsDocument)
                        InsertRepNode1(repNode);
                }
                else if (e.Data.GetDataPresent(DataFormats.FileDrop))
                {
                    // Dropped paths that are not files, such as folders, are skipped; each file is
                    // copied under a free name.
                    foreach (string file in (string[])e.Data.GetData(DataFormats.FileDrop))
                        if (File.Exists(file))
                            File.Copy(file, uniqueFile(System.IO.Path.GetFileName(file)));
                }
            }
            catch (Exception ex)
            {
                // Refresh still runs after an error, so files copied before it appear.
                XtraMessageBox.Show("Fehler beim Einfügen in die Postbox: " + ex.Message, "PROBLEM", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            Refresh();
        }

        private void list_ItemDrag(object sender, ItemDragEventArgs e)
        {
            IPostboxEntry[] entries = SelectedEntries;
            if (entries.Length == 0)
                return;
            DataObject data = new DataObject();
            // The entries go along for targets in this program, the paths as FileDrop for others.
            data.SetData(typeof(IPostboxEntry[]), entries);
            data.SetData(DataFormats.FileDrop, entries.Select(en => en.FileName).ToArray());
            m_list.DoDragDrop(data, DragDropEffects.Copy);
        }

        #endregion

        #region Editing

        /// <summary>
        /// Splits multi-page entries (PDF, TIFF) into one entry per page; the
        /// keywording is copied for each page, the original entry is removed.
        /// </summary>
        public void UnclipPages()
        {
            // The cast holds because every row's Tag is a PostboxEntryWrapper.
            PostboxEntryWrapper[] entries = SelectedEntries.Cast<PostboxEntryWrapper>().ToArray();
            if (entries.Length == 0)
            {
                XtraMessageBox.Show("Bitte wählen Sie einen Eintrag der Postbox aus.", "Seiten trennen", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            List<string> errors = new List<string>();
            foreach (PostboxEntryWrapper entry in entries)
            {
                try
                {
                    // QueryUnloadItem is raised before the file is read and later deleted.
                    unload(entry);
                    List<string> pages = splitPages(entry.FileName);
                    // Fewer than two pages, including types other than PDF, TIFF and GIF that
                    // yield none, leave the entry as it is and remove any page file written.
                    if (pages.Count < 2)
                    {
                        // single-page or unsplittable files stay unchanged
                        foreach (string p in pages)
                            File.Delete(p);
                        continue;
                    }
                    // Read once; each page gets its own copy with a page suffix: short name
                    // "Rechnung" gives "Rechnung - Seite 2" for the second page, and with no short
                    // name the file name stands in.
                    KeywordingPropertyBag bag = entry.GetKeywordingPropertyBag();
                    for (int i = 0; i < pages.Count; i++)
                    {
                        // Without keywording the page files are created without a .kwpb.
                        if (bag == null)
                            continue;
                        string shortName = bag.ShortName;
                        bag.ShortName = (string.IsNullOrEmpty(shortName) ? System.IO.Path.GetFileNameWithoutExtension(entry.FileName) : shortName) + " - Seite " + (i + 1);
                        bag.Save(pages[i] + KEYWORDING_EXTENSION);
                        // Restores the short name so the next page's name is built from the
                        // original.
                        bag.ShortName = shortName;
                    }
                    // The original and its keywording are deleted only after every page is
                    // written; an exception before that keeps the original and records the error.
                    entry.DeleteWithMetadata();
                }
                catch (Exception ex)
                {
                    errors.Add(System.IO.Path.GetFileName(entry.FileName) + ": " + ex.Message);
                }
            }
            // One reread after all entries shows the page files.
            Refresh();
            if (errors.Count > 0)
                XtraMessageBox.Show("Fehler beim Trennen:\r\n" + string.Join("\r\n", errors), "Seiten trennen", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>Writes each page as its own file next to the source; returns the new files.</summary>
        private List<string> splitPages(string fileName)
        {
            List<string> result = new List<string>();
            string ext = System.IO.Path.GetExtension(fileName).ToLowerInvariant();
            string baseName = System.IO.Path.GetFileNameWithoutExtension(fileName);
            if (ext == ".pdf")
            {
                // Import mode lets pages be copied into new documents.
                using (PdfDocument input = PdfReader.Open(fileName, PdfDocumentOpenMode.Import))
                {
                    for (int i = 0; i < input.PageCount; i++)
                    {
                        // Page files are named like "base_001.pdf" in the postbox folder, with a
                        // free name chosen if taken.
                        string target = uniqueFile(baseName + "_" + (i + 1).ToString("000") + ext);
                        using (PdfDocument page = new PdfDocument())
                        {
                            page.AddPage(input.Pages[i]);
                            page.Save(target);
                        }
                        result.Add(target);
                    }
                }
            }
            else if (ext == ".tif" || ext == ".tiff" || ext == ".gif")
            {
                // Loading from an in-memory copy leaves the source file closed so it can be
                // deleted later; the stream stays open as long as the image is used.
                using (MemoryStream ms = new MemoryStream(File.ReadAllBytes(fileName)))
                using (Image image = Image.FromStream(ms))
                {
                    int count = image.GetFrameCount(FrameDimension.Page);
                    for (int i = 0; i < count; i++)
                    {
                        image.SelectActiveFrame(FrameDimension.Page, i);
                        string target = uniqueFile(baseName + "_" + (i + 1).ToString("000") + ext);
                        // Copies the active frame into a bitmap and saves it as GIF or TIFF by
                        // extension.
                        using (Bitmap page = new Bitmap(image))
                            page.Save(target, ext == ".gif" ? ImageFormat.Gif : ImageFormat.Tiff);
                        result.Add(target);
                    }
                }
            }
            return result;
        }

        private void list_AfterLabelEdit(object sender, LabelEditEventArgs e)
        {
            // A null label means the edit was cancelled and nothing changes.
            if (e.Label == null)
                return;
            if (string.IsNullOrWhiteSpace(e.Label))
            {
                // Blank names are rejected and the old label stays.
                e.CancelEdit = true;
                return;
            }
            ((PostboxEntryWrapper)m_list.Items[e.Item].Tag).Caption = e.Label.Trim();
            // Column 4 is the keywording column; setting Caption wrote a .kwpb, so the entry now
            // has one.
            m_list.Items[e.Item].SubItems[4].Text = "Ja";
        }

        /// <summary>Keywords the entry with the mask (FormMask); the result is written to the .kwpb file.</summary>
        private void editKeywording()
        {
            PostboxEntryWrapper entry = FocusedEntry as PostboxEntryWrapper;
            if (entry == null || AppEngine.IXWrapperInterface == null)
                return;
            // The stored mask name is turned back into a mask ID; properties starting with "__"
            // and MaskName itself are not taken as keys.
            KeywordingPropertyBag bag = entry.GetKeywordingPropertyBag() ?? new KeywordingPropertyBag();
            ELORepositoryNode node = new ELORepositoryNode { ShortName = entry.Caption, Type = 254 };
            string maskName = Convert.ToString(bag.Properties.GetPropertyValue("MaskName", string.Empty));
            if (!string.IsNullOrEmpty(maskName))
            {
                node.MaskName = maskName;
                node.MaskID = AppEngine.IXWrapperInterface.LookupMaskName(maskName);
            }
            foreach (KeywordingProperty p in bag.Properties)
                if (!string.IsNullOrEmpty(p.Name) && !p.Name.StartsWith("__") && !string.Equals(p.Name, "MaskName", StringComparison.OrdinalIgnoreCase))
                    node.Keys.SetValue(p.Name, Convert.ToString(p.Value));
            using (Forms.FormMask frm = new Forms.FormMask())
            {
                frm.DataSource = node;
                // Cancelling the mask writes nothing.
                if (frm.ShowDialog(this) != DialogResult.OK)
                    return;
            }
            // Saves the node as edited in the mask; the new bag holds no "__" properties from the
            // old file.
            writeKeywording(entry.FileName, node);
            Refresh();
        }

        private void ngxKeywording()
        {
            IPostboxEntry entry = FocusedEntry;
            if (entry == null)
                return;
            // A single shared form is shown without blocking and loaded with the focused entry.
            Forms.FormNGXKeywording frm = Forms.FormNGXKeywording.GetInstance();
            frm.LoadEntry(entry);
            frm.Show();
            frm.BringToFront();
        }

        #endregion

        #region IExplorer, IAutoStorageSite

        /// <summary>Path of the selected file.</summary>
        public string FileName
        {
            get { return FocusedEntry != null ? FocusedEntry.FileName : null; }
        }

        /// <summary>Deletes the selected entries with their keywording (after confirmation).</summary>
        public void Delete()
        {
            PostboxEntryWrapper[] entries = SelectedEntries.Cast<PostboxEntryWrapper>().ToArray();
            if (entries.Length == 0)
                return;
            // Asks once for all selected entries, showing their count.
            if (XtraMessageBox.Show(entries.Length + " Eintrag/Einträge aus der Postbox löschen?", "Löschen", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;
            foreach (PostboxEntryWrapper entry in entries)
                entry.DeleteWithMetadata();
        }

        /// <summary>Creates a subfolder of the postbox (asks for the name).</summary>
        public void NewFolder()
        {
            string name = Utils.PromptText("Name des neuen Ordners:", "Neuer Ordner", string.Empty);
            if (!string.IsNullOrWhiteSpace(name) && !string.IsNullOrEmpty(m_path))
                Directory.CreateDirectory(System.IO.Path.Combine(m_path, Utils.EscapeFileName(name.Trim())));
        }

        public ExplorerActions SupportedActions
        {
            get
            {
                // Without a selection no action is offered.
                if (m_list.Selection().Length == 0)
                    return ExplorerActions.None;
                return ExplorerActions.DeleteAction | ExplorerActions.PrintAction | ExplorerActions.SendToMarkedInPostbox;
            }
        }

        public bool SupportsAction(ExplorerActions action)
        {
            // True only when every flag in action is supported; None always gives false.
            return action != ExplorerActions.None && (SupportedActions & action) == action;
        }

        public int RowCount
        {
            get { return m_list.Items.Count; }
        }

        public IAutoStorageSource[] GetSourceList()
        {
            // Returns every entry, not only the selected ones.
            return m_entries.Cast<IAutoStorageSource>().ToArray();
        }

        #endregion
    }
}
