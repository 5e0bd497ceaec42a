/*
 * Shows a repository tree that fills itself lazily, either as one repository (single profile) or
 * as one root node per connection profile, where ELO profiles show their repository and NGX
 * profiles show their document types, tags and documents. Each expandable node gets a child tagged
 * LoadMarker, and LoadSpecialChildren fills profile nodes, NGX groups and NGX documents according
 * to the type of the node's Tag. GetWrapper and OnNodeSelected climb to the top node, so every
 * branch uses the connection of its own profile. Each ProfileNodeInfo caches its ELO connection
 * and its NGX client, so a profile is connected or logged in once and then reused.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Belveza.ECM.PaperlessNGX;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using DevExpress.XtraEditors;
using ECMCommander.Configuration;
using ECMCommander.Interfaces;

namespace ECMCommander.UI
{
    /// <summary>
    /// The repository tree of the navigation bar. With one profile it shows the root
    /// (RootObjectID) of the logged-in repository; with several profiles (MultiProfiles) one
    /// node per profile: ELO profiles connect on expand through
    /// ConnectProfileCallback and show their repository, NGX profiles their document types and tags
    /// with the documents below them.
    /// </summary>
    public class ArchiveTreeNew : RepositoryTreeControl
    {
        /// <summary>An NGX document type or tag was selected: the folder view shows its documents.</summary>
        public class NgxGroupSelectedEventArgs : EventArgs
        {
            public ConnectionProfile Profile { get; set; }
            public PaperlessClient Client { get; set; }
            /// <summary>Id of the document type; null for a tag.</summary>
            public string DocumentTypeId { get; set; }
            /// <summary>Name of the tag; null for a document type.</summary>
            public string TagName { get; set; }
            public string Caption { get; set; }
        }

        /// <summary>An NGX document is to be shown in the preview.</summary>
        public class NgxDocumentEventArgs : EventArgs
        {
            public ConnectionProfile Profile { get; set; }
            public PaperlessClient Client { get; set; }
            public PaperlessDocument Document { get; set; }
        }

        /// <summary>A profile node was selected: the main window should activate this repository.</summary>
        public class RepositoryActivationEventArgs : EventArgs
        {
            public ConnectionProfile Profile { get; set; }
            /// <summary>The profile's connection; null for NGX profiles or when none was established.</summary>
            public IELOIXWrapper Wrapper { get; set; }
        }

        /// <summary>Node of a profile (root in multi-profile mode).</summary>
        private class ProfileNodeInfo
        {
            public ConnectionProfile Profile;
            /// <summary>
            /// Set by connect on first expand or selection; stays null for NGX profiles and while
            /// the callback returns null, so GetWrapper then yields null for nodes of this branch.
            /// </summary>
            public IELOIXWrapper Wrapper;
            /// <summary>
            /// Created once by ngxClient and then reused for the group lists, queries and event
            /// args of this profile.
            /// </summary>
            public PaperlessClient Client;
        }

        /// <summary>Node "Dokumenttypen"/"Tags" or a single type/tag of an NGX profile.</summary>
        private class NgxGroupInfo
        {
            public ProfileNodeInfo Owner;
            public bool IsTagList;
            public string DocumentTypeId;
            public string TagName;
            /// <summary>
            /// True only for the two group nodes "Dokumenttypen" and "Tags"; for a single type or
            /// tag it is false, and exactly one of DocumentTypeId or TagName is set.
            /// </summary>
            public bool IsContainer;
        }

        /// <summary>
        /// The value "1" is also what the RootObjectID setter uses for null or empty input.
        /// </summary>
        private string m_rootObjectID = "1";
        private List<ConnectionProfile> m_multiProfiles;

        public event EventHandler<RepositoryActivationEventArgs> RepositoryActivationRequested;
        public event EventHandler<NgxDocumentEventArgs> NgxDocumentPreviewRequested;
        public event EventHandler<NgxGroupSelectedEventArgs> NgxGroupSelected;

        public ArchiveTreeNew()
        {
            ContextMenuStrip menu = new ContextMenuStrip();
            // The Opening handler addresses items by index (1 = new folder, 2 = delete), so the
            // order of these Add calls must stay as it is.
            menu.Items.Add("Aktualisieren", null, (s, e) => RefreshCurrentBranch());
            menu.Items.Add("Neuer Ordner", null, (s, e) => NewFolder());
            menu.Items.Add("Löschen", null, (s, e) => Delete());
            menu.Opening += (s, e) =>
            {
                // Enabled is re-evaluated each time the menu opens, so it follows the currently
                // selected node; refresh (item 0) always stays enabled.
                menu.Items[1].Enabled = SupportsAction(ExplorerActions.AddFolderAction);
                menu.Items[2].Enabled = SupportsAction(ExplorerActions.DeleteAction);
            };
            m_tree.ContextMenuStrip = menu;
        }

        /// <summary>Object (ID or GUID) whose content the tree shows.</summary>
        [DefaultValue("1")]
        public string RootObjectID
        {
            get { return m_rootObjectID; }
            set
            {
                // For example, null or "" becomes "1", and "4711" stays "4711".
                string root = string.IsNullOrEmpty(value) ? "1" : value;
                // a tree already built for another root is rebuilt on the next Expand
                if (root != m_rootObjectID && (m_multiProfiles == null || m_multiProfiles.Count == 0))
                    m_tree.Nodes.Clear();
                // Assigned only after the comparison above, which needs the old root.
                m_rootObjectID = root;
            }
        }

        /// <summary>Folder mask (name or ID) for new folders; null = default.</summary>
        [DefaultValue(null)]
        public string FolderMaskID { get; set; }

        /// <summary>Connects a profile and returns its repository connection (null if none).</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Func<ConnectionProfile, IELOIXWrapper> ConnectProfileCallback { get; set; }

        /// <summary>The profiles of multi-profile mode; each one becomes a root node.</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<ConnectionProfile> MultiProfiles
        {
            get { return m_multiProfiles; }
            set
            {
                m_multiProfiles = value;
                // Rebuilds at once only if the tree is already populated or has a handle;
                // otherwise OnHandleCreated or Expand builds the roots later.
                if (m_tree.Nodes.Count > 0 || IsHandleCreated)
                    buildRoots();
            }
        }

        /// <summary>Shows the tree from another object.</summary>
        public void NavigateToRoot(string rootObjectId)
        {
            RootObjectID = rootObjectId;
            // Rebuilds even when the root did not change, which also covers multi-profile mode,
            // where the setter does not clear the tree.
            buildRoots();
        }

        /// <summary>
        /// Builds the tree on the first call and expands the root; after that the
        /// selected branch is read again and expanded.
        /// </summary>
        public void Expand()
        {
            // An empty tree means nothing was built yet, for example because there was no
            // connection when the handle was created.
            if (m_tree.Nodes.Count == 0)
            {
                buildRoots();
                return;
            }
            TreeNode node = m_tree.SelectedNode;
            if (node == null)
            {
                m_tree.Nodes[0].Expand();
                return;
            }
            // Any Tag other than an ELORepositoryNode (profile nodes, NGX groups, NGX documents)
            // counts as a folder; only ELO documents are neither refreshed nor expanded.
            bool isFolder = node.Tag is ELORepositoryNode ? ((ELORepositoryNode)node.Tag).IsFolder : true;
            if (isFolder)
            {
                RefreshCurrentBranch();
                node.Expand();
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // Builds only when there is something to show: a profile list (even an empty one) or a
            // logged-in connection; the designer is skipped.
            if (m_tree.Nodes.Count == 0 && !DesignMode && (m_multiProfiles != null || AppEngine.IXWrapperInterface != null))
            {
                try
                {
                    buildRoots();
                }
                catch (Exception)
                {
                    // without a connection the tree stays empty; Expand builds it later
                    m_tree.Nodes.Clear();
                }
            }
        }

        private void buildRoots()
        {
            // EndUpdate sits in finally, so the tree is redrawn even if reading the root throws.
            m_tree.BeginUpdate();
            try
            {
                m_tree.Nodes.Clear();
                if (m_multiProfiles != null && m_multiProfiles.Count > 0)
                {
                    foreach (ConnectionProfile profile in m_multiProfiles)
                    {
                        // The profile node carries no connection yet; the child tagged LoadMarker
                        // makes it expandable, so nothing is connected until it is expanded.
                        TreeNode node = new TreeNode(OpenConnectionRegistry.GetDisplayName(profile)) { Tag = new ProfileNodeInfo { Profile = profile }, NodeFont = new Font(m_tree.Font, FontStyle.Bold) };
                        node.Nodes.Add(new TreeNode("...") { Tag = LoadMarker });
                        m_tree.Nodes.Add(node);
                    }
                    // the active profile shows its repository right away
                    ConnectionProfile active = Program.ConnectionRegistry != null ? Program.ConnectionRegistry.ActiveProfile : null;
                    // The cast holds because every root node built just above has a
                    // ProfileNodeInfo Tag; without a registry, active is null and normally no node
                    // is expanded.
                    TreeNode activeNode = m_tree.Nodes.Cast<TreeNode>().FirstOrDefault(n => ((ProfileNodeInfo)n.Tag).Profile == active);
                    if (activeNode != null)
                        activeNode.Expand();
                    return;
                }

                IELOIXWrapper wrapper = AppEngine.IXWrapperInterface;
                if (wrapper == null)
                    return;
                // Single-profile mode reads the configured root from the global connection; a
                // failure propagates to the caller (OnHandleCreated catches it).
                ELORepositoryNode root = wrapper.ReadNode(m_rootObjectID);
                TreeNode rootNode = CreateNode(root);
                // The root is relabelled only when it has no short name or is object 1, for
                // example ID 1 named "Archiv" keeps "Archiv", and an empty name shows the
                // repository name.
                if (string.IsNullOrEmpty(root.ShortName) || root.ID == 1)
                    rootNode.Text = string.IsNullOrEmpty(root.ShortName) ? wrapper.GetArcName() : root.ShortName;
                m_tree.Nodes.Add(rootNode);
                rootNode.Expand();
            }
            finally
            {
                m_tree.EndUpdate();
            }
        }

        protected override IELOIXWrapper GetWrapper(TreeNode node)
        {
            // In multi-profile mode the top node holds a ProfileNodeInfo whose wrapper may still
            // be null; in single mode the top Tag is not one, so the global connection is used.
            TreeNode top = node;
            while (top.Parent != null)
                top = top.Parent;
            ProfileNodeInfo info = top.Tag as ProfileNodeInfo;
            return info != null ? info.Wrapper : AppEngine.IXWrapperInterface;
        }

        protected override void ApplyFolderMask(IELOIXWrapper wrapper, ELORepositoryNode folder)
        {
            if (string.IsNullOrEmpty(FolderMaskID))
                return;
            int maskId;
            // A numeric text is taken as the mask ID, for example "12" gives 12; any other text is
            // looked up as a mask name.
            if (!int.TryParse(FolderMaskID, out maskId))
                maskId = wrapper.LookupMaskName(FolderMaskID);
            // A negative ID leaves the folder's mask as it is.
            if (maskId >= 0)
            {
                folder.MaskID = maskId;
                folder.MaskName = wrapper.LookupMaskNumber(maskId);
            }
        }

        #region Profiles and NGX

        private IELOIXWrapper connect(ProfileNodeInfo info)
        {
            // The callback runs only while no wrapper is cached, so a null result is tried again
            // on the next expand or selection.
            if (info.Wrapper == null && ConnectProfileCallback != null)
                info.Wrapper = ConnectProfileCallback(info.Profile);
            return info.Wrapper;
        }

        private static bool isNgx(ConnectionProfile profile)
        {
            return string.Equals(profile.Type, "NGX", StringComparison.OrdinalIgnoreCase);
        }

        protected override void LoadSpecialChildren(TreeNode node)
        {
            ProfileNodeInfo profile = node.Tag as ProfileNodeInfo;
            NgxGroupInfo group = node.Tag as NgxGroupInfo;
            // The branch is chosen by the Tag type: NGX profile, ELO profile, group node, then
            // single type or tag; any other Tag adds no children here.
            if (profile != null && isNgx(profile.Profile))
            {
                PaperlessClient client = ngxClient(profile);
                // Waits synchronously for the NGX data to load; exceptions from loading surface
                // here.
                client.EnsureLoadedAsync().GetAwaiter().GetResult();
                node.Nodes.Add(containerNode("Dokumenttypen", new NgxGroupInfo { Owner = profile, IsContainer = true }));
                node.Nodes.Add(containerNode("Tags", new NgxGroupInfo { Owner = profile, IsContainer = true, IsTagList = true }));
            }
            else if (profile != null)
            {
                IELOIXWrapper wrapper = connect(profile);
                // Without a connection the profile node is left without children.
                if (wrapper == null)
                    return;
                // The same RootObjectID is used for the repository of every ELO profile.
                ELORepositoryNode root = wrapper.ReadNode(RootObjectID);
                foreach (ELORepositoryNode child in ReadChildren(wrapper, root))
                    node.Nodes.Add(CreateNode(child));
            }
            else if (group != null && group.IsContainer)
            {
                PaperlessClient client = ngxClient(group.Owner);
                if (group.IsTagList)
                {
                    // Tags are sorted by name and identified by name; document types further down
                    // are identified by their Id converted to text.
                    foreach (PaperlessTagDefinition tag in client.Tags.Results.OrderBy(t => t.Name))
                        node.Nodes.Add(containerNode(tag.Name, new NgxGroupInfo { Owner = group.Owner, TagName = tag.Name }));
                }
                else
                {
                    foreach (PaperlessDocumentType type in client.DocumentTypes.Results.OrderBy(t => t.Name))
                        node.Nodes.Add(containerNode(type.Name, new NgxGroupInfo { Owner = group.Owner, DocumentTypeId = Convert.ToString(type.Id) }));
                }
            }
            else if (group != null)
            {
                // the documents of a type/tag (first page of the hit list)
                PaperlessQuery query = new PaperlessQuery { PageSize = 100 };
                // A PageSize of 100 caps the document nodes per type or tag at 100.
                if (group.DocumentTypeId != null)
                    query.DocumentType.Add(group.DocumentTypeId);
                if (group.TagName != null)
                    query.Tags.Add(group.TagName);
                PaperlessDocumentResults result = ngxClient(group.Owner).Query(query).GetAwaiter().GetResult();
                foreach (PaperlessDocument doc in result.Results)
                    node.Nodes.Add(new TreeNode(doc.Title ?? doc.OriginalFileName ?? Convert.ToString(doc.Id)) { Tag = doc });
            }
        }

        private static TreeNode containerNode(string text, NgxGroupInfo info)
        {
            TreeNode node = new TreeNode(text) { Tag = info };
            // This child makes the node expandable until LoadSpecialChildren replaces its content.
            node.Nodes.Add(new TreeNode("...") { Tag = LoadMarker });
            return node;
        }

        private static PaperlessClient ngxClient(ProfileNodeInfo info)
        {
            if (info.Client == null)
            {
                ConnectionProfile p = info.Profile;
                // A token takes precedence; without one, the user name and decrypted password of
                // the profile are used.
                info.Client = !string.IsNullOrEmpty(p.Token) ? new PaperlessClient(p.IndexServerURL, p.Token) : new PaperlessClient(p.IndexServerURL, p.UserName, p.PasswordDecrypted);
            }
            return info.Client;
        }

        protected override void OnNodeSelected(TreeNode node)
        {
            TreeNode top = node;
            while (top.Parent != null)
                top = top.Parent;
            ProfileNodeInfo profile = top.Tag as ProfileNodeInfo;
            // In single-profile mode the top node has no ProfileNodeInfo, so selection raises none
            // of these events.
            if (profile == null)
                return;

            if (node == top)
            {
                // Selecting a profile node connects an ELO profile if needed; NGX profiles are
                // announced with a null wrapper.
                IELOIXWrapper wrapper = isNgx(profile.Profile) ? null : connect(profile);
                RepositoryActivationRequested?.Invoke(this, new RepositoryActivationEventArgs { Profile = profile.Profile, Wrapper = wrapper });
                return;
            }
            // a node of another repository makes its profile the active one
            if (!isNgx(profile.Profile) && ConnectProfileCallback != null)
                profile.Wrapper = ConnectProfileCallback(profile.Profile) ?? profile.Wrapper;

            NgxGroupInfo group = node.Tag as NgxGroupInfo;
            // Single types and tags raise NgxGroupSelected, documents raise
            // NgxDocumentPreviewRequested; container nodes and ELO nodes raise nothing here.
            if (group != null && !group.IsContainer)
                NgxGroupSelected?.Invoke(this, new NgxGroupSelectedEventArgs { Profile = profile.Profile, Client = ngxClient(profile), DocumentTypeId = group.DocumentTypeId, TagName = group.TagName, Caption = node.Text });
            else if (node.Tag is PaperlessDocument)
                NgxDocumentPreviewRequested?.Invoke(this, new NgxDocumentEventArgs { Profile = profile.Profile, Client = ngxClient(profile), Document = (PaperlessDocument)node.Tag });
        }

        #endregion
    }
}
