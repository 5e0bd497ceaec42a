/*
 * Builds a two-pane schema editor: a tree of connection profiles and their schema objects on the
 * left, and a grid on the right showing whatever node has focus. The tree loads lazily. Each
 * expandable node gets a single placeholder child, and BeforeExpand swaps that placeholder for
 * real children chosen by the node's SchemaNodeKind. Focusing a document type or aspect checks the
 * object out from the index server and binds it through row wrappers that write straight into it.
 * The object and its wrapper are held in the m_current fields, which the save button reads to
 * check it back in. Paperless data loads asynchronously through one cached client per profile key.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Svg;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using ECMCommander.Configuration;
using EloixClient.IndexServer;
using Belveza.ECM.PaperlessNGX;
using Belveza.Forms;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;

namespace ECMCommander.Forms
{
    /// <summary>
    /// Lazy-loading tree editor for repository/profile schema objects.
    /// </summary>
    public class FormObjectEditor : XtraForm
    {
        /// <summary>
        /// Caption shown on placeholder child nodes. HasOnlyDummy recognises placeholders by their
        /// Dummy kind, not by this text, so changing the caption does not affect lazy loading.
        /// </summary>
        private const string DummyCaption = "...";

        private readonly TreeList m_tree;
        private readonly GridControl m_grid;
        private readonly GridView m_gridView;
        private readonly SimpleButton m_saveButton;
        private readonly LabelControl m_caption;
        private readonly SplitContainerControl m_splitter;
        private readonly PanelControl m_headerPanel;
        /// <summary>
        /// Maps an icon key to its index in m_svgImages. AddIcon fills it and Tree_GetSelectImage
        /// reads it; a key whose resource failed to load is simply absent.
        /// </summary>
        private readonly Dictionary<string, int> m_iconIndexes = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
              
        /// <summary>
        /// The mask or aspect open in the grid, plus the wrapper it came from. The loaders set
        /// these, and every focus change or load error clears all three first, so at most one of
        /// mask and aspect is set when SaveButton_Click reads them.
        /// </summary>
        private DocMask m_currentMask;
        private Aspect m_currentAspect;
        private ELOIXWrapper m_currentWrapper;
        /// <summary>
        /// Image list for the tree; an image's index equals its position in the order AddIcon added
        /// it.
        /// </summary>
        private readonly SvgImageCollection m_svgImages = new SvgImageCollection();
        /// <summary>
        /// Paperless clients keyed case-insensitively by profile key, so document types, fields and
        /// tags for the same profile all call EnsureLoadedAsync on one shared instance.
        /// </summary>
        private readonly Dictionary<string, PaperlessClient> m_paperlessClients = new Dictionary<string, PaperlessClient>(StringComparer.OrdinalIgnoreCase);

        public FormObjectEditor()
        {
            Text = "Object Editor";
            StartPosition = FormStartPosition.CenterParent;
            Size = new Size(1050, 720);
            MinimizeBox = false;

            m_caption = new LabelControl { Dock = DockStyle.Fill, Padding = new Padding(4, 8, 10, 8), Text = "Object Editor" };
            // Starts disabled and is only enabled after a mask or aspect has loaded successfully.
            m_saveButton = new SimpleButton { Text = "Speichern", Dock = DockStyle.Right, Width = 120, Enabled = false };
            m_saveButton.Click += SaveButton_Click;

            m_headerPanel = new PanelControl { Dock = DockStyle.Top, Height = 42, Padding = new Padding(8, 4, 8, 4) };
            // WinForms docks the control added last first, so the save button takes the right edge
            // before the caption fills the rest; likewise the header panel, added after the
            // splitter, takes the top before the splitter fills the remainder.
            m_headerPanel.Controls.Add(m_caption);
            m_headerPanel.Controls.Add(m_saveButton);

            m_tree = new TreeList { Dock = DockStyle.Fill };
            // The tree is read-only; all editing happens in the grid.
            m_tree.OptionsBehavior.Editable = false;
            m_tree.OptionsView.ShowColumns = false;
            m_tree.OptionsView.ShowIndicator = false;
            m_tree.OptionsSelection.EnableAppearanceFocusedCell = false;
            // GetSelectImage picks the image index for each node from its kind.
            m_tree.SelectImageList = m_svgImages;
            // BeforeExpand drives lazy loading by replacing placeholder children.
            m_tree.BeforeExpand += Tree_BeforeExpand;
            m_tree.FocusedNodeChanged += Tree_FocusedNodeChanged;
            m_tree.GetSelectImage += Tree_GetSelectImage;
            // The only column; AppendNode passes the caption as the first value, so it lands here.
            TreeListColumn nameColumn = m_tree.Columns.Add();
            nameColumn.Caption = "Name";
            nameColumn.FieldName = "Name";
            nameColumn.Visible = true;
            nameColumn.VisibleIndex = 0;

            m_grid = new GridControl { Dock = DockStyle.Fill };
            m_gridView = new GridView(m_grid);
            m_grid.MainView = m_gridView;
            m_grid.ViewCollection.Add(m_gridView);
            m_gridView.OptionsView.NewItemRowPosition = NewItemRowPosition.Bottom;
            m_gridView.OptionsView.ShowGroupPanel = false;

            // Gives the tree panel an initial width of 340 pixels.
            m_splitter = new SplitContainerControl { Dock = DockStyle.Fill, SplitterPosition = 340 };
            m_splitter.Panel1.Controls.Add(m_tree);
            m_splitter.Panel2.Controls.Add(m_grid);

            Controls.Add(m_splitter);
            Controls.Add(m_headerPanel);
            LoadIcons();
            LoadRoot();
        }

        /// <summary>
        /// Registers one image per icon key. Several keys share a file: packages uses the
        /// repository image, aspect the document-type image, and ngx the global image.
        /// </summary>
        private void LoadIcons()
        {
            AddIcon("repository", "ECMCommander.Resources.database-svgrepo-com.svg");
            AddIcon("global", "ECMCommander.Resources.cloud-computing-svgrepo-com.svg");
            AddIcon("documentTypes", "ECMCommander.Resources.type-svgrepo-com.svg");
            AddIcon("keywordLists", "ECMCommander.Resources.crown-svgrepo-com.svg");
            AddIcon("packages", "ECMCommander.Resources.database-svgrepo-com.svg");
            AddIcon("aspect", "ECMCommander.Resources.type-svgrepo-com.svg");
            AddIcon("ngx", "ECMCommander.Resources.cloud-computing-svgrepo-com.svg");
        }

        /// <summary>
        /// The key is registered only if the resource loads. The index is the collection count
        /// after the add minus one, so the first image gets 0, the second 1, and so on.
        /// </summary>
        private void AddIcon(string key, string resourceName)
        {
            SvgImage image = LoadSvgImage(resourceName);
            if (image == null) return;
            m_svgImages.Add(image);
            m_iconIndexes[key] = m_svgImages.Count - 1;
        }

        private static SvgImage LoadSvgImage(string resourceName)
        {
            // A resource name that matches nothing gives a null stream, hence a null image that
            // AddIcon skips. The using block disposes the stream once SvgImage.FromStream has read
            // it.
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName)) return stream == null ? null : SvgImage.FromStream(stream);
        }

        /// <summary>
        /// Profile sources are tried in order: registry profiles, then profile-manager profiles,
        /// then none. Null entries and duplicates are dropped. If nothing remains, the active
        /// Program.ConnectionProfile is used alone. If the tree is still empty but a global wrapper
        /// exists, one node with a null profile is added; IsElo treats that as ELO, and GetWrapper
        /// falls back to the global wrapper.
        /// </summary>
        private void LoadRoot()
        {
            m_tree.Nodes.Clear();

            IEnumerable<ConnectionProfile> profiles = Program.ConnectionRegistry != null
                ? Program.ConnectionRegistry.Profiles
                : Program.ProfileManager != null ? Program.ProfileManager.Profiles.Cast<ConnectionProfile>() : Enumerable.Empty<ConnectionProfile>();

            var loadedProfiles = profiles.Where(p => p != null).Distinct().ToList();
            if (loadedProfiles.Count == 0 && Program.ConnectionProfile != null) loadedProfiles.Add(Program.ConnectionProfile);

            foreach (var profile in loadedProfiles)
            {
                TreeListNode profileNode = AddNode(OpenConnectionRegistry.GetDisplayName(profile), null, new SchemaNode(SchemaNodeKind.Profile, profile));
                AddDummy(profileNode);
            }

            if (m_tree.Nodes.Count == 0 && Program.ELOIXWrapper != null)
            {
                TreeListNode fallback = AddNode(GetActiveRepositoryCaption(), null, new SchemaNode(SchemaNodeKind.Profile, null));
                AddDummy(fallback);
            }

            // The tree is initialised before the first node is expanded. The non-recursive Expand
            // raises BeforeExpand, so the first profile's children load right away.
            m_tree.ForceInitialize();
            if (m_tree.Nodes.Count > 0) m_tree.Nodes[0].Expand(false);
        }

        /// <summary>
        /// Every node carries a SchemaNode in its Tag; the handlers ignore nodes whose Tag is not
        /// one.
        /// </summary>
        private TreeListNode AddNode(string caption, TreeListNode parent, SchemaNode schemaNode)
        {
            TreeListNode node = m_tree.AppendNode(new object[] { caption }, parent);
            node.Tag = schemaNode;
            return node;
        }

        /// <summary>
        /// A placeholder child gives the parent an expand button without loading anything yet.
        /// </summary>
        private void AddDummy(TreeListNode parent) { AddNode(DummyCaption, parent, new SchemaNode(SchemaNodeKind.Dummy, null)); }

        /// <summary>
        /// Loads only while the node's sole child is a placeholder, so expanding again after a
        /// successful load does not reload. The placeholder is removed before loading. If a loader
        /// throws, any children added before the failure stay and the error is reported. Kinds not
        /// listed in the switch get no children.
        /// </summary>
        private void Tree_BeforeExpand(object sender, BeforeExpandEventArgs e)
        {
            SchemaNode schemaNode = e.Node.Tag as SchemaNode;
            if (schemaNode == null || !HasOnlyDummy(e.Node)) return;
            e.Node.Nodes.Clear();

            try
            {
                switch (schemaNode.Kind)
                {
                    case SchemaNodeKind.Profile:
                        LoadProfileChildren(e.Node, schemaNode.Profile);
                        break;
                    case SchemaNodeKind.GlobalObjects:
                        LoadGlobalChildren(e.Node, schemaNode.Profile);
                        break;
                    case SchemaNodeKind.DocumentTypes:
                        LoadDocumentTypes(e.Node, schemaNode.Profile);
                        break;
                    case SchemaNodeKind.KeywordLists:
                        LoadKeywordLists(e.Node, schemaNode.Profile);
                        break;
                    case SchemaNodeKind.Packages:
                        LoadPackages(e.Node, schemaNode.Profile);
                        break;
                }
            }
            catch (Exception ex)
            {
                DialogTools.ShowAlertBox("Fehler beim Laden der Schemaobjekte: " + ex.Message, "Object Editor", false);
            }
        }

        /// <summary>
        /// True only for exactly one child tagged with Dummy kind. The error node added by the
        /// async loader is also Dummy kind, so collapsing and re-expanding that parent retries the
        /// load.
        /// </summary>
        private static bool HasOnlyDummy(TreeListNode node)
        {
            return node.Nodes.Count == 1 && node.Nodes[0].Tag is SchemaNode child && child.Kind == SchemaNodeKind.Dummy;
        }

        /// <summary>
        /// A profile of type "ELO", or one with a null or empty type, gets Global Objects and
        /// Packages. Type "NGX" gets Global Objects, Fields and Tags. Any other type gets only
        /// Global Objects. Fields and Tags are leaves without placeholders, because their data
        /// loads into the grid on focus.
        /// </summary>
        private void LoadProfileChildren(TreeListNode parent, ConnectionProfile profile)
        {
            TreeListNode global = AddNode("Global Objects", parent, new SchemaNode(SchemaNodeKind.GlobalObjects, profile));
            AddDummy(global);

            if (IsElo(profile))
            {
                TreeListNode packages = AddNode("Packages", parent, new SchemaNode(SchemaNodeKind.Packages, profile));
                AddDummy(packages);
            }

            if (IsNgx(profile))
            {
                AddNode("Fields", parent, new SchemaNode(SchemaNodeKind.NgxFields, profile));
                AddNode("Tags", parent, new SchemaNode(SchemaNodeKind.NgxTags, profile));
            }
        }

        /// <summary>
        /// Document types appear for both ELO and NGX profiles; keyword lists appear for ELO only.
        /// </summary>
        private void LoadGlobalChildren(TreeListNode parent, ConnectionProfile profile)
        {
            if (IsElo(profile) || IsNgx(profile))
            {
                TreeListNode docTypes = AddNode("Document types", parent, new SchemaNode(SchemaNodeKind.DocumentTypes, profile));
                AddDummy(docTypes);
            }
            if (IsElo(profile))
            {
                TreeListNode keywordLists = AddNode("Keyword Lists", parent, new SchemaNode(SchemaNodeKind.KeywordLists, profile));
                AddDummy(keywordLists);
            }
        }

        private void LoadDocumentTypes(TreeListNode parent, ConnectionProfile profile)
        {
            // For NGX a new placeholder stays visible while the async load runs, and the method
            // returns at once. The async loader handles its own errors, because BeforeExpand's
            // try/catch cannot see them after the first await.
            if (IsNgx(profile))
            {
                AddNode(DummyCaption, parent, new SchemaNode(SchemaNodeKind.Dummy, profile));
                LoadNgxDocumentTypesAsync(parent, profile);
                return;
            }

            // Only the interface is needed here. Masks are kept if non-null, IsObjKeys,
            // DocumentMask and not a system mask, then sorted by name. The ID is stored as a
            // string for checkoutDocMask.
            IELOIXWrapper wrapper = GetWrapper(profile);
            foreach (ELODocMaskName item in wrapper.GetKeywordingFormNames2().Where(m => m != null && m.IsObjKeys && m.DocumentMask && !m.IsSystemMask).OrderBy(m => m.Name))
            {
                AddNode(item.Name, parent, new SchemaNode(SchemaNodeKind.DocumentType, profile) { MaskId = item.ID.ToString(), Caption = item.Name });
            }
        }

        /// <summary>
        /// Runs without being awaited by its caller. Because the await resumes on the WinForms UI
        /// context, the tree is changed on the UI thread. A null result list yields no children,
        /// and any failure replaces the placeholder with an error node.
        /// </summary>
        private async void LoadNgxDocumentTypesAsync(TreeListNode parent, ConnectionProfile profile)
        {
            try
            {
                PaperlessClient client = GetPaperlessClient(profile);
                await client.EnsureLoadedAsync();
                parent.Nodes.Clear();
                foreach (PaperlessDocumentType docType in (client.DocumentTypes?.Results ?? new List<PaperlessDocumentType>()).Where(d => d != null).OrderBy(d => d.Name))
                {
                    AddNode(docType.Name, parent, new SchemaNode(SchemaNodeKind.NgxDocumentType, profile) { Caption = docType.Name, NgxDocumentTypeId = docType.Id });
                }
            }
            catch (Exception ex)
            {
                parent.Nodes.Clear();
                AddNode("(Fehler: " + ex.Message + ")", parent, new SchemaNode(SchemaNodeKind.Dummy, profile));
            }
        }

        /// <summary>
        /// Needs the concrete wrapper, so a non-ELO connection throws NotSupportedException, which
        /// BeforeExpand reports. Keywords are sorted by text, falling back to id only when text is
        /// null. A keyword with text "" and id "A" sorts by "" but is captioned "A".
        /// </summary>
        private void LoadKeywordLists(TreeListNode parent, ConnectionProfile profile)
        {
            ELOIXWrapper wrapper = GetConcreteWrapper(profile);
            Keyword[] keywords = wrapper.IndexServer.checkoutKeywords(null, KeywordC.mbView, -1, LockC.NO);
            foreach (Keyword keyword in (keywords ?? new Keyword[0]).OrderBy(k => k.text ?? k.id))
            {
                TreeListNode child = AddNode(GetKeywordCaption(keyword), parent, new SchemaNode(SchemaNodeKind.KeywordList, profile) { Keyword = keyword });
                if (keyword.children != null && keyword.children.Length > 0) AddKeywordChildren(child, keyword.children);
            }
        }

        private void LoadPackages(TreeListNode parent, ConnectionProfile profile)
        {
            // The aspect list is fetched once and shared by every package and by the Unpackaged
            // group.
            ELOIXWrapper wrapper = GetConcreteWrapper(profile);
            List<ELOAspect> aspects = wrapper.GetAspects((string[])null);
            List<string> packageNames = wrapper.GetPackageNames().OrderBy(p => p).ToList();
            // Successfully read packages, keyed by Guid, used afterwards to decide which aspects
            // belong to no package.
            var packages = new Dictionary<string, ELOPackage>(StringComparer.OrdinalIgnoreCase);

            foreach (string packageName in packageNames)
            {
                try
                {
                    // A failed read adds a node with the error text in its caption and no
                    // children, then moves on to the next name. Because that package never enters
                    // the dictionary, its aspects end up under Unpackaged.
                    ELOPackage package = wrapper.ReadPackage(packageName, false);
                    if (package != null) packages[package.Guid] = package;
                    TreeListNode packageNode = AddNode(packageName, parent, new SchemaNode(SchemaNodeKind.Package, profile) { Package = package, Caption = packageName });
                    LoadPackageLevels(packageNode, profile, package, aspects);
                }
                catch (Exception ex)
                {
                    AddNode(packageName + " (" + ex.Message + ")", parent, new SchemaNode(SchemaNodeKind.Package, profile) { Caption = packageName });
                }
            }

            // Aspects that match no successfully read package by guid, name or level id are
            // grouped under Unpackaged; the group is added only when at least one exists.
            List<ELOAspect> unpackaged = aspects.Where(a => a != null && !IsAspectInKnownPackage(a, packages.Values)).OrderBy(a => a.Name).ToList();
            if (unpackaged.Count > 0)
            {
                TreeListNode unpackagedNode = AddNode("Unpackaged", parent, new SchemaNode(SchemaNodeKind.Package, profile) { Caption = "Unpackaged" });
                AddAspectGroup(unpackagedNode, profile, unpackaged);
            }
        }

        /// <summary>
        /// A null package, or one without levels, gets a single Aspects group matched by
        /// IsAspectInPackage; for a null package that group is empty. Otherwise each level, ordered
        /// by number, gets its own group of aspects whose PackageName equals the level guid. Level
        /// 2 named "Base" is captioned "2 - Base", and an unnamed level 2 just "2".
        /// </summary>
        private void LoadPackageLevels(TreeListNode packageNode, ConnectionProfile profile, ELOPackage package, IEnumerable<ELOAspect> aspects)
        {
            if (package == null || package.InnerPackage == null || package.InnerPackage.levels == null || package.InnerPackage.levels.Count == 0)
            {
                AddAspectGroup(packageNode, profile, aspects.Where(a => IsAspectInPackage(a, package)));
                return;
            }

            foreach (PackageLevelData level in package.InnerPackage.levels.OrderBy(l => l.level))
            {
                string caption = String.IsNullOrEmpty(level.name) ? level.level.ToString() : level.level.ToString() + " - " + level.name;
                TreeListNode levelNode = AddNode(caption, packageNode, new SchemaNode(SchemaNodeKind.PackageLevel, profile) { Package = package, PackageLevel = level, Caption = caption });
                AddAspectGroup(levelNode, profile, aspects.Where(a => String.Equals(a.PackageName, level.guid, StringComparison.OrdinalIgnoreCase)));
            }
        }

        /// <summary>
        /// Always adds an Aspects node, even for an empty list. Children show DisplayName, or Name
        /// when that is empty. The node's Caption keeps Name, and AspectId keeps the Guid that
        /// checkoutAspect later receives.
        /// </summary>
        private void AddAspectGroup(TreeListNode parent, ConnectionProfile profile, IEnumerable<ELOAspect> aspects)
        {
            List<ELOAspect> sortedAspects = aspects.Where(a => a != null).OrderBy(a => a.Name).ToList();
            TreeListNode aspectNode = AddNode("Aspects", parent, new SchemaNode(SchemaNodeKind.PackageAspects, profile));
            foreach (ELOAspect aspect in sortedAspects)
            {
                AddNode(String.IsNullOrEmpty(aspect.DisplayName) ? aspect.Name : aspect.DisplayName, aspectNode, new SchemaNode(SchemaNodeKind.Aspect, profile) { AspectId = aspect.Guid, Caption = aspect.Name });
            }
        }

        private static bool IsAspectInKnownPackage(ELOAspect aspect, IEnumerable<ELOPackage> packages) { return packages.Any(package => IsAspectInPackage(aspect, package)); }

        /// <summary>
        /// An aspect matches when its PackageName equals the package Guid or Name (ignoring case)
        /// or is a level id according to HasLevelId. A null aspect or package never matches.
        /// </summary>
        private static bool IsAspectInPackage(ELOAspect aspect, ELOPackage package)
        {
            if (aspect == null || package == null) return false;
            return String.Equals(aspect.PackageName, package.Guid, StringComparison.OrdinalIgnoreCase)
                || String.Equals(aspect.PackageName, package.Name, StringComparison.OrdinalIgnoreCase)
                || package.HasLevelId(aspect.PackageName);
        }

        /// <summary>
        /// Recurses once per nesting level. Nested nodes carry a null profile, which is harmless
        /// because showing a keyword never uses the profile.
        /// </summary>
        private void AddKeywordChildren(TreeListNode parent, IEnumerable<Keyword> keywords)
        {
            foreach (Keyword keyword in keywords.OrderBy(k => k.text ?? k.id))
            {
                TreeListNode child = AddNode(GetKeywordCaption(keyword), parent, new SchemaNode(SchemaNodeKind.KeywordList, null) { Keyword = keyword });
                if (keyword.children != null && keyword.children.Length > 0) AddKeywordChildren(child, keyword.children);
            }
        }

        /// <summary>
        /// A null keyword gives an empty caption; an empty text falls back to the id.
        /// </summary>
        private static string GetKeywordCaption(Keyword keyword) { return keyword == null ? String.Empty : String.IsNullOrEmpty(keyword.text) ? keyword.id : keyword.text; }

        private void Tree_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
        {
            // The shared state is cleared and save disabled before dispatching, so a failed or
            // read-only selection can never save the previously shown object. Editing is
            // re-enabled here, and the read-only views turn it off again.
            SchemaNode schemaNode = e.Node?.Tag as SchemaNode;
            m_currentMask = null;
            m_currentAspect = null;
            m_currentWrapper = null;
            m_saveButton.Enabled = false;
            m_gridView.OptionsBehavior.Editable = true;

            if (schemaNode != null && schemaNode.Kind == SchemaNodeKind.DocumentType)
            {
                // Load errors are handled inside the event handler through the reset instead of
                // propagating.
                try { LoadMaskEditor(schemaNode); }
                catch (Exception ex) { ResetEditorAfterLoadError(ex); }
            }
            else if (schemaNode != null && schemaNode.Kind == SchemaNodeKind.Aspect)
            {
                try { LoadAspectEditor(schemaNode); }
                catch (Exception ex) { ResetEditorAfterLoadError(ex); }
            }
            else if (schemaNode != null && schemaNode.Kind == SchemaNodeKind.KeywordList)
            {
                ShowKeyword(schemaNode.Keyword);
            }
            else if (schemaNode != null && schemaNode.Kind == SchemaNodeKind.NgxFields)
            {
                m_caption.Text = "NGX Fields";
                m_gridView.OptionsBehavior.Editable = false;
                // Not awaited: until the data arrives the grid keeps its previous contents.
                LoadNgxFieldsAsync(schemaNode.Profile);
            }
            else if (schemaNode != null && schemaNode.Kind == SchemaNodeKind.NgxTags)
            {
                m_caption.Text = "NGX Tags";
                m_gridView.OptionsBehavior.Editable = false;
                LoadNgxTagsAsync(schemaNode.Profile);
            }
            else if (schemaNode != null && schemaNode.Kind == SchemaNodeKind.NgxDocumentType)
            {
                ShowNgxDocumentType(schemaNode);
            }
            else
            {
                // Group, profile and placeholder nodes show their kind name (a Packages node shows
                // "Packages") and an empty grid.
                m_caption.Text = schemaNode == null ? "Object Editor" : schemaNode.Kind.ToString();
                m_grid.DataSource = null;
            }
        }

        /// <summary>
        /// Also clears the grid and state that may be half set, such as a wrapper assigned before a
        /// checkout failed.
        /// </summary>
        private void ResetEditorAfterLoadError(Exception ex)
        {
            m_currentMask = null;
            m_currentAspect = null;
            m_currentWrapper = null;
            m_saveButton.Enabled = false;
            m_grid.DataSource = null;
            DialogTools.ShowAlertBox("Schemaobjekt konnte nicht geladen werden: " + ex.Message, "Object Editor", false);
        }

        /// <summary>
        /// The columns are cleared and rebuilt from the table, because the previous data source may
        /// have had a different shape. Untyped DataTable columns are strings, so ids are stored as
        /// text.
        /// </summary>
        private async void LoadNgxFieldsAsync(ConnectionProfile profile)
        {
            try
            {
                PaperlessClient client = GetPaperlessClient(profile);
                await client.EnsureLoadedAsync();
                DataTable table = new DataTable();
                table.Columns.Add("Id");
                table.Columns.Add("Name");
                table.Columns.Add("DataType");
                foreach (PaperlessCustomFieldDefinition field in client.CustomFields?.Results ?? new List<PaperlessCustomFieldDefinition>()) table.Rows.Add(field.Id, field.Name, field.DataType);
                m_grid.DataSource = table;
                m_gridView.Columns.Clear();
                m_gridView.PopulateColumns();
                m_gridView.BestFitColumns();
            }
            catch (Exception ex)
            {
                DialogTools.ShowAlertBox("Fehler beim Laden der NGX-Felder: " + ex.Message, "Object Editor", false);
            }
        }

        private async void LoadNgxTagsAsync(ConnectionProfile profile)
        {
            try
            {
                PaperlessClient client = GetPaperlessClient(profile);
                await client.EnsureLoadedAsync();
                DataTable table = new DataTable();
                table.Columns.Add("Id");
                table.Columns.Add("Name");
                table.Columns.Add("Color");
                foreach (PaperlessTagDefinition tag in client.Tags?.Results ?? new List<PaperlessTagDefinition>()) table.Rows.Add(tag.Id, tag.Name, tag.Color);
                m_grid.DataSource = table;
                m_gridView.Columns.Clear();
                m_gridView.PopulateColumns();
                m_gridView.BestFitColumns();
            }
            catch (Exception ex)
            {
                DialogTools.ShowAlertBox("Fehler beim Laden der NGX-Tags: " + ex.Message, "Object Editor", false);
            }
        }

        /// <summary>
        /// Built only from values stored on the node; no server call is made.
        /// </summary>
        private void ShowNgxDocumentType(SchemaNode schemaNode)
        {
            DataTable table = new DataTable();
            table.Columns.Add("Id");
            table.Columns.Add("Name");
            table.Rows.Add(schemaNode.NgxDocumentTypeId, schemaNode.Caption);
            m_caption.Text = "NGX Document type: " + schemaNode.Caption;
            m_grid.DataSource = table;
            m_gridView.Columns.Clear();
            m_gridView.PopulateColumns();
            m_gridView.OptionsBehavior.Editable = false;
            m_gridView.BestFitColumns();
        }

        /// <summary>
        /// The row wrappers hold references to the mask's own line objects, so grid edits change
        /// m_currentMask directly, and that is what SaveButton_Click checks in. Lines are sorted by
        /// id, and a null lines array gives an empty grid.
        /// </summary>
        private void LoadMaskEditor(SchemaNode schemaNode)
        {
            m_currentWrapper = GetConcreteWrapper(schemaNode.Profile);
            m_currentMask = m_currentWrapper.IndexServer.checkoutDocMask(schemaNode.MaskId, DocMaskC.mbAll, LockC.NO);
            m_caption.Text = "Document type: " + (m_currentMask?.name ?? schemaNode.Caption);

            var rows = new BindingList<MaskLineRow>();
            foreach (DocMaskLine line in (m_currentMask.lines ?? new DocMaskLine[0]).OrderBy(l => l.id)) rows.Add(new MaskLineRow(line));
            m_grid.DataSource = rows;
            ConfigureMaskGrid();
            m_saveButton.Enabled = true;
        }

        /// <summary>
        /// Same binding scheme as masks: the lines dictionary's values, sorted by key, are wrapped
        /// so that edits write into m_currentAspect.
        /// </summary>
        private void LoadAspectEditor(SchemaNode schemaNode)
        {
            m_currentWrapper = GetConcreteWrapper(schemaNode.Profile);
            m_currentAspect = m_currentWrapper.IndexServer.checkoutAspect(schemaNode.AspectId, AspectC.mbAll, LockC.NO);
            m_caption.Text = "Aspect: " + (m_currentAspect?.displayName ?? m_currentAspect?.name ?? schemaNode.Caption);

            var rows = new BindingList<AspectLineRow>();
            foreach (AspectLine line in (m_currentAspect.lines ?? new Dictionary<string, AspectLine>()).Values.OrderBy(l => l.key)) rows.Add(new AspectLineRow(line));
            m_grid.DataSource = rows;
            ConfigureAspectGrid();
            m_saveButton.Enabled = true;
        }

        /// <summary>
        /// Hides the column for the wrapped line object if one appears, leaving only the projected
        /// properties visible.
        /// </summary>
        private void ConfigureMaskGrid()
        {
            m_gridView.Columns.Clear();
            m_gridView.PopulateColumns();
            if (m_gridView.Columns["Line"] != null) m_gridView.Columns["Line"].Visible = false;
            m_gridView.BestFitColumns();
        }

        private void ConfigureAspectGrid()
        {
            m_gridView.Columns.Clear();
            m_gridView.PopulateColumns();
            if (m_gridView.Columns["Line"] != null) m_gridView.Columns["Line"].Visible = false;
            m_gridView.BestFitColumns();
        }

        /// <summary>
        /// A one-row, read-only summary; Children counts direct children, with 0 when the array is
        /// null. For a null keyword the table has columns but no row.
        /// </summary>
        private void ShowKeyword(Keyword keyword)
        {
            var row = new DataTable();
            row.Columns.Add("Id");
            row.Columns.Add("Text");
            row.Columns.Add("Enabled", typeof(bool));
            row.Columns.Add("Children", typeof(int));
            if (keyword != null) row.Rows.Add(keyword.id, keyword.text, keyword.enabled, keyword.children == null ? 0 : keyword.children.Length);
            m_caption.Text = "Keyword List: " + GetKeywordCaption(keyword);
            m_grid.DataSource = row;
            m_gridView.Columns.Clear();
            m_gridView.PopulateColumns();
            m_gridView.OptionsBehavior.Editable = false;
            m_gridView.BestFitColumns();
        }

        /// <summary>
        /// Needs a wrapper and a loaded object. PostEditor and UpdateCurrentRow push a value still
        /// being edited into its row wrapper, and so into the object, before check-in; without them
        /// the last edited cell could be lost. The whole object is checked in with mbAll.
        /// </summary>
        private void SaveButton_Click(object sender, EventArgs e)
        {
            if (m_currentWrapper == null || (m_currentMask == null && m_currentAspect == null)) return;
            m_gridView.PostEditor();
            m_gridView.UpdateCurrentRow();
            try
            {
                if (m_currentMask != null)
                {
                    m_currentWrapper.IndexServer.checkinDocMask(m_currentMask, DocMaskC.mbAll, LockC.YES);
                    DialogTools.ShowAlertBox("Maske wurde gespeichert.", "Object Editor", false);
                }
                else if (m_currentAspect != null)
                {
                    m_currentWrapper.IndexServer.checkinAspect(m_currentAspect, AspectC.mbAll, LockC.YES);
                    DialogTools.ShowAlertBox("Aspect wurde gespeichert.", "Object Editor", false);
                }
            }
            catch (Exception ex) { DialogTools.ShowAlertBox("Schemaobjekt konnte nicht gespeichert werden: " + ex.Message, "Object Editor", false); }
        }

        /// <summary>
        /// The concrete type is required to reach IndexServer; wrappers that only implement the
        /// interface are rejected.
        /// </summary>
        private ELOIXWrapper GetConcreteWrapper(ConnectionProfile profile)
        {
            if (GetWrapper(profile) is ELOIXWrapper wrapper) return wrapper;

            throw new NotSupportedException("Object Editor unterstützt aktuell nur ELO-Verbindungen.");
        }

        /// <summary>
        /// The registry connection for the profile comes first. A null profile or null result falls
        /// back to the global wrapper, and with neither available an InvalidOperationException is
        /// thrown, which the callers' try/catch blocks report.
        /// </summary>
        private IELOIXWrapper GetWrapper(ConnectionProfile profile)
        {
            if (Program.ConnectionRegistry != null && profile != null)
            {
                IELOIXWrapper wrapper = Program.ConnectionRegistry.Connect(profile, true, null);
                if (wrapper != null) return wrapper;
            }
            if (Program.ELOIXWrapper != null) return Program.ELOIXWrapper;
            throw new InvalidOperationException("Keine Repository-Verbindung verfügbar.");
        }

        /// <summary>
        /// When a token is set it takes precedence over user name and password. IndexServerURL
        /// serves as the Paperless address. The new client is cached under the profile key for
        /// later calls.
        /// </summary>
        private PaperlessClient GetPaperlessClient(ConnectionProfile profile)
        {
            string key = OpenConnectionRegistry.GetProfileKey(profile);
            if (m_paperlessClients.TryGetValue(key, out PaperlessClient client)) return client;

            client = !String.IsNullOrEmpty(profile.Token)
                ? new PaperlessClient(profile.IndexServerURL, profile.Token)
                : new PaperlessClient(profile.IndexServerURL, profile.UserName, profile.PasswordDecrypted);
            m_paperlessClients[key] = client;
            return client;
        }

        /// <summary>
        /// Any exception while building the display name is swallowed and the fixed caption is
        /// used.
        /// </summary>
        private static string GetActiveRepositoryCaption()
        {
            try { if (Program.ConnectionProfile != null) return OpenConnectionRegistry.GetDisplayName(Program.ConnectionProfile); }
            catch { }
            return "Active Repository";
        }
        /// <summary>
        /// A null profile or empty type counts as ELO, and only an exact "NGX" (any case) counts as
        /// NGX, so no profile is ever both.
        /// </summary>
        private static bool IsElo(ConnectionProfile profile) { return profile == null || String.IsNullOrEmpty(profile.Type) || String.Equals(profile.Type, "ELO", StringComparison.OrdinalIgnoreCase); }
        private static bool IsNgx(ConnectionProfile profile) { return profile != null && String.Equals(profile.Type, "NGX", StringComparison.OrdinalIgnoreCase); }

        /// <summary>
        /// The kind selects the expansion loader, the focus view and the icon of a node.
        /// </summary>
        private enum SchemaNodeKind { Dummy, Profile, GlobalObjects, DocumentTypes, DocumentType, KeywordLists, KeywordList, Packages, Package, PackageLevel, PackageAspects, Aspect, NgxFields, NgxTags, NgxDocumentType }

        /// <summary>
        /// Kind and Profile are fixed at construction. The other properties are filled per kind by
        /// initializers: MaskId for DocumentType, AspectId for Aspect, Keyword for KeywordList,
        /// Package and PackageLevel for package nodes, NgxDocumentTypeId for NGX document types.
        /// </summary>
        private sealed class SchemaNode
        {
            public SchemaNode(SchemaNodeKind kind, ConnectionProfile profile) { Kind = kind; Profile = profile; }
            public SchemaNodeKind Kind { get; }
            public ConnectionProfile Profile { get; }
            public string MaskId { get; set; }
            public string AspectId { get; set; }
            public string Caption { get; set; }
            public Keyword Keyword { get; set; }
            public ELOPackage Package { get; set; }
            public PackageLevelData PackageLevel { get; set; }
            public int? NgxDocumentTypeId { get; set; }
        }

        /// <summary>
        /// Each property reads and writes the wrapped line directly rather than a copy, so grid
        /// edits change the checked-out mask. Type casts between the stored int and LineType in
        /// both directions.
        /// </summary>
        private sealed class MaskLineRow
        {
            public MaskLineRow(DocMaskLine line) { Line = line; }
            [Browsable(false)] public DocMaskLine Line { get; }
            public string Caption { get { return Line.name; } set { Line.name = value; } }
            public string Key { get { return Line.key; } set { Line.key = value; } }
            public int Min { get { return Line.min; } set { Line.min = value; } }
            public int Max { get { return Line.max; } set { Line.max = value; } }
            public LineType Type { get { return (LineType)Line.type; } set { Line.type = (int)value; } }
        }

        /// <summary>
        /// Writes through to the aspect line in the same way; Type stays a plain int.
        /// </summary>
        private sealed class AspectLineRow
        {
            public AspectLineRow(AspectLine line) { Line = line; }
            [Browsable(false)] public AspectLine Line { get; }
            public string DisplayName { get { return Line.displayName; } set { Line.displayName = value; } }
            public string Key { get { return Line.key; } set { Line.key = value; } }
            public int Type { get { return Line.type; } set { Line.type = value; } }
            public string SubType { get { return Line.subType; } set { Line.subType = value; } }
            public string KeywordListId { get { return Line.keywordListId; } set { Line.keywordListId = value; } }
            public string Comment { get { return Line.comment; } set { Line.comment = value; } }
        }

        /// <summary>
        /// Kinds not matched below, such as Profile and Dummy, keep the "repository" key;
        /// PackageLevel, for example, maps to "packages". If the key was never registered, the
        /// node's image index is left as it was.
        /// </summary>
        private void Tree_GetSelectImage(object sender, GetSelectImageEventArgs e)
        {
            SchemaNode schemaNode = e.Node?.Tag as SchemaNode;
            if (schemaNode == null) return;
            string key = "repository";
            if (schemaNode.Kind == SchemaNodeKind.GlobalObjects) key = "global";
            else if (schemaNode.Kind == SchemaNodeKind.DocumentTypes || schemaNode.Kind == SchemaNodeKind.DocumentType || schemaNode.Kind == SchemaNodeKind.NgxDocumentType) key = "documentTypes";
            else if (schemaNode.Kind == SchemaNodeKind.KeywordLists || schemaNode.Kind == SchemaNodeKind.KeywordList) key = "keywordLists";
            else if (schemaNode.Kind == SchemaNodeKind.Packages || schemaNode.Kind == SchemaNodeKind.Package || schemaNode.Kind == SchemaNodeKind.PackageLevel) key = "packages";
            else if (schemaNode.Kind == SchemaNodeKind.PackageAspects || schemaNode.Kind == SchemaNodeKind.Aspect) key = "aspect";
            else if (schemaNode.Kind == SchemaNodeKind.NgxFields || schemaNode.Kind == SchemaNodeKind.NgxTags) key = "ngx";
            if (m_iconIndexes.TryGetValue(key, out int index)) e.NodeImageIndex = index;
        }
    }
}
