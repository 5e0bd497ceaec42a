/*
 * Wires the commander window to connection profiles and decides which viewer fills the main panel.
 * Profile switches arrive from the tree callback, the status-bar combo box or the registry event.
 * ConnectProfile rebinds the window to a newly returned wrapper and rebuilds images, search-mask
 * buttons and scripts, while a guard flag keeps programmatic combo updates from reconnecting. For
 * documents, refreshViewerFile maps the cached file's extension to one preview control, creating
 * several of them lazily, and activateViewControl or activateFolderView shows that control in
 * panelMain and hides the rest. The last shown file and folder node are kept in fields, so the
 * markdown, localization and folder-view ribbon buttons can act on them later.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using ECMCommander.Configuration;
using DevExpress.XtraBars;
using DevExpress.Utils;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraGrid.Views;
using DevExpress.XtraTreeList;
using DevExpress.XtraEditors;
using ECMCommander.Controls;
using ECMCommander.FileTools;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using ECMCommander.UI;
using ECMCommander.UI.Preview;
using DevExpress.XtraBars.Helpers;
using System.Windows.Forms.VisualStyles;
using Newtonsoft.Json;
using DevExpress.XtraEditors.Repository;
using Belveza.Runtime.Wrappers.ELO;

using log4net;
using ECMCommander.ComServer;
using Belveza.Forms;
using Belveza.Imaging.DX;

using System.Linq;
using System.Xml.XPath;
using System.IO.Compression;

namespace ECMCommander.Forms
{
    public partial class FormCommander : DevExpress.XtraBars.Ribbon.RibbonForm,
                                          ECMCommander.Interfaces.IActivator,
                                          IViewerSite,
                                          ECMCommander.Interfaces.IExplorerSite,
                                          ECMCommander.ComServer.IMainForm,
                                          ISynchronizeInvoke
    {
        #region "Initialize"

        /// <summary>
        /// Registriert den FormCommander für die Mehrmandantenfähigkeit:
        /// Der ArchiveTree erhält die konfigurierten Profile und einen Callback zum Verbinden,
        /// eine ComboBox in der Statusleiste spiegelt das aktive Profil.
        /// </summary>
        private void InitializeMultiProfileUi()
        {
            // Without a registry no handler, callback or selector is set up here, so
            // updatePrimaryProfileSelector later finds no selector and returns at once.
            if (Program.ConnectionRegistry == null) return;

            // Profile switches made elsewhere reach the selector, the ribbon and the nav bar
            // through ConnectionRegistry_ActiveProfileChanged.
            Program.ConnectionRegistry.ActiveProfileChanged += ConnectionRegistry_ActiveProfileChanged;
            // Klick auf einen Profil-Repository-Knoten verbindet fehlende Profile on-demand
            arcTree.ConnectProfileCallback = ConnectProfile;

            // The tree receives a new list filled from the registry's profiles at this moment, not
            // the registry's own collection object.
            arcTree.MultiProfiles = new List<ConnectionProfile>(Program.ConnectionRegistry.Profiles);

            // Profil-Selektor am Anfang der Statusleiste ablegen
            m_primaryProfileRepository = new RepositoryItemComboBox();
            // HideTextEditor lets the user only pick an entry from the drop-down; no profile name
            // can be typed.
            m_primaryProfileRepository.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            // Items are display names, not profile objects;
            // PrimaryProfileSelector_EditValueChanged turns the chosen text back into a profile
            // through FindProfile.
            foreach (ECMCommander.Configuration.ConnectionProfile profile in Program.ConnectionRegistry.Profiles)
            {
                m_primaryProfileRepository.Items.Add(OpenConnectionRegistry.GetDisplayName(profile));
            }

            m_primaryProfileSelector = new BarEditItem(barManager1, m_primaryProfileRepository);
            m_primaryProfileSelector.Caption = "Profil";
            m_primaryProfileSelector.Width = 180;
            // The handler is attached before the first sync at the end of this method, so that
            // sync depends on m_updatingPrimaryProfileSelector to avoid starting a connect.
            m_primaryProfileSelector.EditValueChanged += PrimaryProfileSelector_EditValueChanged;
            // The item is registered in ribbon.Items and also linked into the status bar; index 0
            // places it before every existing status bar link.
            ribbon.Items.Add(m_primaryProfileSelector);
            ribbonStatusBar.ItemLinks.Insert(0, m_primaryProfileSelector);
            updatePrimaryProfileSelector();
        }

        /// <summary>
        /// Stellt die Verbindung zu einem Profil her. Liefert die Registry einen anderen Wrapper
        /// als zuletzt, wird dieses Fenster an ihn gebunden und Bildsystem, Suchmasken und
        /// Repository-Skripte werden für das Profil neu aufgebaut.
        /// </summary>
        private IELOIXWrapper ConnectProfile(ECMCommander.Configuration.ConnectionProfile profile)
        {
            // With no registry nothing is connected, and the wrapper AppEngine currently holds is
            // returned unchanged to the tree callback or selector.
            if (Program.ConnectionRegistry == null)
                return ECMCommander.Interfaces.AppEngine.IXWrapperInterface;

            // Connects with login; when the result is null, no window state is touched and null
            // goes back to the caller.
            IELOIXWrapper wrapper = Program.ConnectionRegistry.Connect(profile, true/*withLogin*/, null);
            if (wrapper != null)
            {
                // Plain reference comparison: choosing the profile whose wrapper is already bound
                // skips the rebuild. Because m_lastConnectedProfileWrapper is updated before the
                // branch, the rebuild runs once per actual switch.
                bool profileChanged = wrapper != m_lastConnectedProfileWrapper;
                m_lastConnectedProfileWrapper = wrapper;
                if (profileChanged)
                {
                    // dieses Fenster an den aktuell verbundenen Wrapper binden, damit dessen
                    // ECM-Ereignisse (Objekt geaendert, Entsperrt usw.) auch hier ankommen
                    IXWrapper = wrapper;

                    // Bildklassen-Cache mit dem neuen Wrapper neu aufbauen
                    if (!Program.ScanClientMode && arcTree.ImageList != null)
                    {
                        // Skipped in scan-client mode or when the tree has no image list;
                        // otherwise the tree's image list is reassigned from
                        // Program.TreeViewImages after the reset.
                        Interfaces.AppEngine.ResetImageSystem();
                        arcTree.ImageList = Program.TreeViewImages;
                    }
                    // Runs after IXWrapper has been assigned; RefreshSearchMaskButtons reads masks
                    // through Interfaces.AppEngine.IXWrapperInterface, not through the local
                    // wrapper variable.
                    RefreshSearchMaskButtons();
                    StartRepositoryScriptsFor(profile, wrapper);
                    // Keeps the combo in step when the switch came from the tree callback rather
                    // than from the combo itself.
                    updatePrimaryProfileSelector();
                }
            }
            return wrapper;
        }

        /// <summary>Aktualisiert Profil-Selektor, Ribbon und Navigationsleiste nach einem Profilwechsel.</summary>
        private void ConnectionRegistry_ActiveProfileChanged(object sender, EventArgs e)
        {
            // Only the UI is refreshed here; connecting and the wrapper-dependent rebuild are left
            // to ConnectProfile.
            updatePrimaryProfileSelector();
            adjustRibbon();
            adjustNavBarControl();
        }

        /// <summary>Synchronisiert den statusleisten-basierten Profil-Selektor mit dem aktiven Profil.</summary>
        private void updatePrimaryProfileSelector()
        {
            // Returns when the selector was never built, as happens when InitializeMultiProfileUi
            // ran without a registry.
            if (m_primaryProfileSelector == null || Program.ConnectionRegistry == null)
                return;

            // While EditValue is written the flag stays set, so
            // PrimaryProfileSelector_EditValueChanged ignores this programmatic change; the
            // finally block clears it even if GetDisplayName throws.
            m_updatingPrimaryProfileSelector = true;
            try
            {
                m_primaryProfileSelector.EditValue = OpenConnectionRegistry.GetDisplayName(Program.ConnectionRegistry.ActiveProfile);
            }
            finally
            {
                m_updatingPrimaryProfileSelector = false;
            }
        }

        /// <summary>
        /// Handles a user pick in the status-bar combo: the chosen display name is looked up with
        /// FindProfile and, if a profile matches, connected through ConnectProfile; an unmatched
        /// name does nothing.
        /// </summary>
        private void PrimaryProfileSelector_EditValueChanged(object sender, EventArgs e)
        {
            if (m_updatingPrimaryProfileSelector || Program.ConnectionRegistry == null)
                return;

            // A null EditValue becomes an empty string here, which is then handed to FindProfile.
            string displayName = Convert.ToString(m_primaryProfileSelector.EditValue);
            ECMCommander.Configuration.ConnectionProfile profile = Program.ConnectionRegistry.FindProfile(displayName);
            if (profile != null)
            {
                ConnectProfile(profile);
            }
        }


        /// <summary>
        /// Baut die Ribbon-Suchmasken-Buttons für das aktuelle Profil neu auf —
        /// bei einem Profilwechsel muessen sie entfernt und neu erzeugt werden,
        /// sonst zeigt das Ribbon weiterhin die Masken des alten Profils.
        /// </summary>
        private void RefreshSearchMaskButtons()
        {
            // alte Suchmasken-Buttons (mit int-Tag) entfernen, rbtnDoSearch bleibt erhalten
            for (int i = grpSearchMain.ItemLinks.Count - 1; i >= 0; i--)
            {
                // The loop walks from the end so removing a link does not shift the indexes still
                // to be visited. Only BarButtonItems with an int Tag are removed, which is how the
                // mask buttons created below are tagged; rbtnDoSearch is kept even if it carries
                // an int tag.
                BarItemLink link = grpSearchMain.ItemLinks[i];
                if (link.Item is BarButtonItem btn && btn.Tag is int && btn != rbtnDoSearch)
                {
                    grpSearchMain.ItemLinks.Remove(link);
                    ribbon.Items.Remove(btn);
                    // Each removed button leaves both the group links and ribbon.Items before it
                    // is disposed.
                    btn.Dispose();
                }
            }

            IELOIXWrapper iw = Interfaces.AppEngine.IXWrapperInterface;
            // With no wrapper, no user profile or no masks, the method stops after the removal and
            // the group is left without mask buttons.
            if (iw == null || iw.UserProfile == null) return;
            int[] masks = iw.UserProfile.GetSearchMasks();
            if (masks == null || masks.Length == 0) return;

            bool firstItem = true;
            foreach (int mask in masks)
            {
                BarButtonItem btnMask = new BarButtonItem();
                // Caption comes from LookupMaskNumber on the AppEngine wrapper; Tag keeps the raw
                // mask number, which is what the removal loop keys on at the next refresh.
                btnMask.Caption = Interfaces.AppEngine.IXWrapperInterface.LookupMaskNumber(mask);
                btnMask.Tag = mask;
                btnMask.ImageOptions.LargeImage = rbtnDoSearch.ImageOptions.LargeImage;
                btnMask.ImageOptions.Image = rbtnDoSearch.ImageOptions.Image;
                // Every mask button made here shares rbtnDoSearch's click handler and its icons.
                btnMask.ItemClick += new ItemClickEventHandler(rbtnDoSearch_ItemClick);
                ribbon.Items.Add(btnMask);
                // Only the first new link starts a group, giving one separator before the block:
                // for masks {3, 7}, the link for 3 gets BeginGroup true and the link for 7 false.
                grpSearchMain.ItemLinks.Add(btnMask).BeginGroup = firstItem;
                firstItem = false;
            }
        }

        /// <summary>
        /// Shows one preview control in panelMain and hides every other control from
        /// getPreviewControls, plus the form and folder views. Afterwards m_activePreviewControl is
        /// the requested control and ActiveViewerControlChanged fires. A request that is null or
        /// not in the list leaves every preview control hidden.
        /// </summary>
        private void activateViewControl(ECMCommander.UI.Preview.IPreviewControl requiredControl)
        {
            System.Windows.Forms.Control[] allViewControls = getPreviewControls();

            // Formular- und Ordneransichten im selben Container-Panel ausblenden
            if (m_formView != null) m_formView.Visible = false;
            if (m_folderView != null) m_folderView.Visible = false;
            if (m_ngxFolderView != null) m_ngxFolderView.Visible = false;
            // The folder view is hidden above, so the ribbon toggle is reset to the document
            // state.
            SetFolderToggle(false);
            foreach (System.Windows.Forms.Control control in allViewControls)
            {
                if (control == null)
                {
                    continue;
                }
                if (control.Equals(requiredControl))
                {
                    // Lazily created controls such as m_previewWord have no parent until their
                    // first activation, and they are added to panelMain at that point.
                    if (((System.Windows.Forms.Control)requiredControl).Parent == null)
                    {
                        panelMain.Controls.Add((System.Windows.Forms.Control)requiredControl);
                    }
                    control.Dock = DockStyle.Fill;
                    control.Visible = true;
                    // BringToFront puts the control above the other docked children of panelMain,
                    // including the hidden folder and form views.
                    control.BringToFront();
                }
                else
                {
                    control.Visible = false;
                }
            }
            m_activePreviewControl = requiredControl;

            // set the change handler if not done already
            if (!m_previewEventsHooked)
            {
                foreach (System.Windows.Forms.Control control in allViewControls)
                {
                    if (control is ECMCommander.UI.Preview.IPageablePreviewControl)
                    {
                    }
                }
                m_previewEventsHooked = true;
            }
            // new view control activation -> raise the event
            // the event can be unhooked in case some other logic is doing the job
            if (ActiveViewerControlChanged != null)
            {
                // Raised on every call, even when the same control is activated again.
                ActiveViewerControlChanged(this, new System.EventArgs());
            }
        }

        /// <summary>View-Toggle BarButtonItems (Document/Form): „Down“-Status passend setzen.</summary>
        private void SetFolderToggle(bool folderActive)
        {
            // Trace: true sets m_viewDocumentButton down, m_viewDocButton up and releases
            // m_viewFormButton; false sets m_viewDocButton down, m_viewDocumentButton up and
            // leaves m_viewFormButton as it is.
            if (m_viewDocumentButton != null) m_viewDocumentButton.Down = folderActive;
            if (m_viewDocButton != null) m_viewDocButton.Down = !folderActive;
            if (m_viewFormButton != null && folderActive) m_viewFormButton.Down = false;
        }

        /// <summary>Ribbon „Document“-Button: Ordneransicht zeigen (falls eine aktive Ordner-Ansicht existiert).</summary>
        private void ShowLastFolderView()
        {
            // Stored NGX folder arguments take precedence over a stored ELO node; when neither
            // exists, the click does nothing.
            if (m_lastNgxFolderArgs != null) ShowNgxFolderView(m_lastNgxFolderArgs);
            else if (m_lastEloFolderNode != null) activateFolderView(m_lastEloFolderNode);
        }

        /// <summary>
        /// Ordnerknoten: Ordneransicht im Viewer-Bereich anzeigen und den Ordner laden.
        /// </summary>
        private void activateFolderView(Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects.ELORepositoryNode repNode)
        {
            // Returns silently without a folder view or node. Otherwise the node is remembered for
            // ShowLastFolderView and the NGX arguments are dropped, so this ELO folder is what the
            // ribbon button restores.
            if (m_folderView == null || repNode == null) return;

            m_lastEloFolderNode = repNode;
            m_lastNgxFolderArgs = null;

            // andere Viewer-Panels verstecken (siehe activateViewControl)
            if (m_formView != null) m_formView.Visible = false;
            // Unlike activateViewControl, every preview control is hidden here, since none of them
            // is to be shown.
            foreach (System.Windows.Forms.Control control in getPreviewControls()) control.Visible = false;
            if (m_ngxFolderView != null) m_ngxFolderView.Visible = false;

            if (m_folderView.Parent == null)
                panelMain.Controls.Add(m_folderView);
            m_folderView.Dock = DockStyle.Fill;
            m_folderView.Visible = true;
            m_folderView.BringToFront();
            // LoadFolder runs only after the view is docked, visible and in front.
            m_folderView.LoadFolder(repNode);

            // The viewer toolbar dock is hidden and m_activePreviewControl cleared, so no preview
            // control counts as active while the folder view shows; the toggle then switches to
            // the folder state.
            viewerBarDockCtl.Visible = false;
            m_activePreviewControl = null;
            SetFolderToggle(true);

            // Listeners are notified here too, although no preview control became active.
            if (ActiveViewerControlChanged != null)
                ActiveViewerControlChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Doppelklick/Rückkehr aus der Ordneransicht: Viewer für das Dokument wieder einblenden.
        /// Die Ordneransicht bleibt erhalten (Ribbon „Document“-Button holt ihren Inhalt zurück).
        /// </summary>
        private void ShowDocumentFromFolderView(Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects.ELORepositoryNode repNode)
        {
            // Only the folder view is hidden; m_lastEloFolderNode is kept, so ShowLastFolderView
            // can bring the same folder back later.
            if (repNode == null) return;
            if (m_folderView != null) m_folderView.Visible = false;
            refreshViewObject(repNode);
        }

        /// <summary>
        /// Puts the version part of the status bar into its folder state: the versions menu is
        /// hidden and emptied, its Tag cleared, and the labels show fixed folder texts.
        /// </summary>
        private void DisableVersionStatusForFolder()
        {
            miVersions.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
            miVersions.ItemLinks.Clear();
            miVersions.Tag = null;
            lblVersionInfo.Caption = "Ordner";
            lblSize.Caption = "n.a.";
            lblVersionComment.Caption = string.Empty;
        }

        private void FormCommander_PageIndexChanged(object sender, ECMCommander.UI.Preview.PageIndexChangedEventArgs e)
        {
            // determine whether the active control is the sender, if not return immediatly...
            if (m_activePreviewControl.Equals(sender))
            {
                if (e.IsInternal)
                {
                }
            }
        }

        /// <summary>
        /// Only a MAPIMessage is routed, to pvcEmail; for any other object requiredControl stays
        /// null, and activateViewControl then hides every preview control.
        /// </summary>
        private void refreshViewerObject(object viewObject)
        {
            bool isExecutableDoc = false;
            System.Windows.Forms.Control[] allViewControls = getPreviewControls();
            ECMCommander.UI.Preview.IPreviewControl requiredControl = null;

            if (viewObject is Belveza.Runtime.InteropServices.MAPI.MAPIMessage)
            {
                pvcEmail.MAPIMessage = (Belveza.Runtime.InteropServices.MAPI.MAPIMessage)viewObject;
                requiredControl = pvcEmail;
            }

            activateViewControl(requiredControl);
        }

        /// <summary>
        /// Designer controls are always listed; the lazily created ones are skipped while still
        /// null, so they show up only after refreshViewerFile has created them.
        /// </summary>
        private System.Windows.Forms.Control[] getPreviewControls()
        {
            List<System.Windows.Forms.Control> controls = new List<System.Windows.Forms.Control>();
            controls.Add(pvcEmail);
            controls.Add(pvControl);
            controls.Add(pvcImage);
            controls.Add(pvcText);
            controls.Add(pvcWeb);
            if (m_previewAcrobat != null) controls.Add(m_previewAcrobat);
            if (m_previewPdf != null) controls.Add(m_previewPdf);
            if (m_previewMap != null) controls.Add(m_previewMap);
            if (m_previewAny != null) controls.Add(m_previewAny); 
            if (m_previewWord != null) controls.Add(m_previewWord);
            if (m_previewCode != null) controls.Add(m_previewCode);
            if (m_previewExcel != null) controls.Add(m_previewExcel);
            controls.Add(pvcVideo);

            return controls.ToArray();
        }

        private void refreshViewerFile(string cacheFileName)
        {
            // A missing cache file throws before any state changes, so m_activeFileName still
            // names the previously shown file.
            if (!System.IO.File.Exists(cacheFileName))
                throw new System.IO.FileNotFoundException("Cannot find file " + cacheFileName);
            // The markdown and localization buttons later read m_activeFileName, and
            // UpdatePropertiesEditorButtonVisibility relies on it being set here first.
            m_activeFileName = cacheFileName;
            bool isExecutableDoc = false;
            bool hasAnnotationEnabledPreview = true;
            bool hasButtonEditorEnabledPreview = true;
            System.Windows.Forms.Control[] allViewControls = this.getPreviewControls();
            ECMCommander.UI.Preview.IPreviewControl requiredControl = null;
            bool isPageable = false;

            // Mail files match case-insensitively, for example REPORT.MSG or mail.Eml, and go to
            // pvcEmail before the extension switch is reached.
            if(string.Compare(Path.GetExtension(cacheFileName), ".msg", true) == 0 || string.Compare(System.IO.Path.GetExtension(cacheFileName), ".eml", true) == 0)
            {
                bool hasButtons = false;
                pvcEmail.FileName = cacheFileName;
                requiredControl = pvcEmail;
            }

            else
            {
                // Handling different file extensions        
                bool hasIcons = false;
                bool hasAcrobat = false;
                bool hasPDFium = false;
                bool hasWeb = false;
                bool hasOtherAny = false;
                bool hasVideo = false;
                bool hasMap = false;
                bool hasWord = false;
                bool hasCodeEditor = false;
                bool hasExcel = false;
                // Lowercasing makes the switch case-insensitive. A name without an extension
                // yields an empty string, and a.tar.gz yields .gz; both fall to the default case
                // and end in PreviewAnyControl.
                string fileExtension = System.IO.Path.GetExtension(cacheFileName).ToLower();
                 switch (fileExtension)
                {
                    case ".docx":
                    case ".doc":
                    case ".rtf":
                    case ".docm":
                        {
                            hasWord = true;
                            break;
                        }

                    case ".xls":
                    case ".xlsx":
                    case ".xlsm":
                    case ".xlsxm":
                        {
                            hasExcel = true;
                            break;
                        }

                    case ".bmp":
                    case ".tif":
                    case ".tiff":
                    case ".jpg":
                    case ".jpeg":
                    case ".gif":
                    case ".png":
                    case ".pdf":
                    case ".ico":
                        {
                            // Within this group only .pdf is singled out: with m_useAcrobatPreview
                            // set it takes the hasPDFium branch (m_previewAcrobat), otherwise the
                            // hasAcrobat branch (m_previewPdf); every other extension here goes to
                            // pvcImage.
                            if (string.Compare(fileExtension, ".pdf", true) == 0)
                            {
                                if (m_useAcrobatPreview)
                                    hasPDFium = true;
                                else
                                    hasAcrobat = true;
                            }
                            else
                                hasIcons = true;

                            break;
                        }
                    case ".txt":
                    case ".log":
                    case ".vbs":
                    case ".ini":
                    case ".inf":
                    case ".js":
                    case ".cs":
                    case ".java":
                    case ".vb":
                    case ".php":
                    case ".php3":
                    case ".php4":
                    case ".php5":
                    case ".xml":
                    case ".bat":
                    case ".cmd":
                    case ".config":
                    case ".cpp":
                    case ".hpp":
                    case ".c":
                    case ".h":
                    case ".json":
                    case ".ps1":
                    case ".ts":
                    case ".py":
                    case ".md":
                    case ".markdown":
                    case ".properties":
                        {
                            hasCodeEditor = true;
                            break;
                        }
                    case ".html":
                    case ".htm":
                    case ".mht":
                        {
                            hasWeb = true;
                            break;
                        }
                    case ".avi":
                    case ".mp3":
                    case ".mp4":
                    case ".ogg":
                    case ".mov":
                    case ".qt":
                    case ".m4p":
                    case ".mpe":
                    case ".wmv":
                        {
                            hasVideo = true;
                            break;
                        }
                    case ".gpx":
                    case ".kml":
                        {
                            hasMap = true;
                            break;
                        }
                    // Any extension not listed above, including the empty one, ends here.
                    default:
                        {
                            hasOtherAny = true;
                            break;
                        }
                }

                // assaign to the associated control
                if (hasIcons)
                {
                    // Images are pageable and show the viewer toolbar; annotation commands are
                    // switched off while viewer commands stay enabled.
                    pvcImage.FileName = cacheFileName;
                    requiredControl = pvcImage;
                    isExecutableDoc = true;
                    isPageable = true;
                    hasAnnotationEnabledPreview = false;
                }
                else if (hasWord)
                {
                    // The Word, Excel, code, PDF, map and any-file controls are created on first
                    // need and reused afterwards; a later file only replaces their FileName.
                    if (m_previewWord == null)
                        m_previewWord = new ECMCommander.UI.Preview.PreviewEditWordControl();
                    requiredControl = m_previewWord;
                    m_previewWord.FileName = cacheFileName;
                }
                else if (hasExcel)
                {
                    if (m_previewExcel == null)
                        m_previewExcel = new ECMCommander.UI.Preview.PreviewEditExcelControl();
                    requiredControl = m_previewExcel;
                    m_previewExcel.FileName = cacheFileName;
                }
                else if (hasCodeEditor)
                {
                    if (m_previewCode == null)
                        m_previewCode = new ECMCommander.UI.Preview.PreviewCodeControl();
                    requiredControl = m_previewCode;
                    m_previewCode.FileName = cacheFileName;
                }
                else if (hasAcrobat)
                {
                    if (m_previewPdf == null)
                        m_previewPdf = new ECMCommander.UI.Preview.PreviewPDFControl();
                    m_previewPdf.FileName = cacheFileName;
                    requiredControl = m_previewPdf;
                    // The m_previewPdf path is pageable and shows the viewer toolbar, like images.
                    isExecutableDoc = true;
                    isPageable = true;
                    hasAnnotationEnabledPreview = false;
                }
                else if (hasWeb)
                {
                    pvcWeb.FileName = cacheFileName;
                    requiredControl = pvcWeb;
                }
                else if (hasVideo)
                {
                    // Video and map switch off both annotation and viewer commands.
                    hasAnnotationEnabledPreview = false;
                    hasButtonEditorEnabledPreview = false;
                    pvcVideo.FileName = cacheFileName;
                    requiredControl = pvcVideo;
                }
                else if (hasMap)
                {
                    if (m_previewMap == null)
                        m_previewMap = new ECMCommander.UI.Preview.PreviewMapControl();
                    hasAnnotationEnabledPreview = false;
                    hasButtonEditorEnabledPreview = false;
                    m_previewMap.FileName = cacheFileName;
                    requiredControl = m_previewMap;
                }
                else if (hasPDFium)
                {
                    if (m_previewAcrobat == null)
                        m_previewAcrobat = new ECMCommander.UI.Preview.PreviewAcrobatControl();
                    // Before the PDF goes to m_previewAcrobat, a file still loaded in pvcImage is
                    // unloaded.
                    if (!string.IsNullOrEmpty(pvcImage.FileName))
                        pvcImage.Unload();
                    requiredControl = m_previewAcrobat;
                    m_previewAcrobat.FileName = cacheFileName;
                    // Shows the viewer toolbar but, unlike m_previewPdf, is not marked pageable,
                    // so the page spin is not reset for it.
                    isExecutableDoc = true;
                    hasAnnotationEnabledPreview = false;
                    hasButtonEditorEnabledPreview = false;
                }
                else if (hasOtherAny)
                {
                    if(m_previewAny == null)
                        m_previewAny = new ECMCommander.UI.Preview.PreviewAnyControl();
                    m_previewAny.FileName = cacheFileName;
                    requiredControl = m_previewAny;
                }
                else
                {
                    pvControl.FileName = cacheFileName;
                    requiredControl = pvControl;
                }
            }

            // publish the active viewer file for the COM server
            ECMCommander.ComServer.ELOComServerStack.ActiveViewerFile = cacheFileName;

            // activate the control
            activateViewControl(requiredControl);

            // if the control is pageable, reset the currentPageEditor
            if (isPageable)
            {
                // Only the pvcImage and m_previewPdf branches set isPageable.
                m_viewerToolbarHandler.ResetPageSpin();
            }

            // control ribbon buttons depending on the availability of the function within the preview.
            if (m_viewerToolbarHandler != null)
            {
                // The branches above may have cleared these flags; mail, Word, Excel, code, web
                // and any-file previews keep both true.
                m_viewerToolbarHandler.EnableAnnotCommands(hasAnnotationEnabledPreview);
                m_viewerToolbarHandler.EnableViewerCommands(hasButtonEditorEnabledPreview);
            }

            // For images the viewer receives noteControl1's current note list and object GUID.
            if (requiredControl.Equals(pvcImage))
            {
                Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects.ELONoteCollection notes =
                    noteControl1.NoteItems;
                pvcImage.NoteItems = notes;
                pvcImage.ObjectGUID = noteControl1.ObjectGUID;
            }
            refreshButtons(true);

            // unloading newly created viewer cache files to avoid spontaneously jammed files in viewers cache
            this.unloadFilesFromViewers(cacheFileName, false);
            // The toolbar dock is visible only for pvcImage, m_previewPdf and m_previewAcrobat,
            // the branches that set isExecutableDoc.
            viewerBarDockCtl.Visible = isExecutableDoc;

            // schreibschutz bei immer aktiv wenn nicht im "checkout" ordner
            if (requiredControl is ECMCommander.UI.Preview.IEditControl)
            {
                ECMCommander.UI.Preview.IEditControl editControl = (ECMCommander.UI.Preview.IEditControl)requiredControl;
                // Only the immediate parent folder counts: ...\Checkout\a.docx is editable, while
                // ...\checkout\sub\a.docx is read-only because its folder name is sub.
                string folderName = System.IO.Path.GetFileName(System.IO.Path.GetDirectoryName(cacheFileName));
                bool isCheckoutFolder = String.Compare("checkout", folderName, true) == 0;
                if (isCheckoutFolder)
                {
                    editControl.ReadOnly = false;
                }
                else
                {
                    editControl.ReadOnly = true;
                }
            }

            // Ribbon-Button „Markdown → HTML“ nur bei .md/.markdown sichtbar
            UpdateMarkdownHtmlButtonVisibility(cacheFileName);

            // Ribbon-Button „Öffne die Sprachdatei im Editor“ nur wenn im Quellordner
            // mehrere *.properties-Dateien vorhanden sind
            UpdatePropertiesEditorButtonVisibility(cacheFileName);
        }

        /// <summary>
        /// Ribbon-Button „Markdown → HTML“ nur dann sichtbar, wenn die aktive Datei
        /// eine Markdown-Endung hat (.md / .markdown).
        /// </summary>
        private void UpdateMarkdownHtmlButtonVisibility(string cacheFileName)
        {
            // Nothing happens before the button exists; the extension test is case-insensitive, so
            // README.MD also shows it.
            if (m_btnMarkdownHtml == null) return;
            string ext = System.IO.Path.GetExtension(cacheFileName).ToLowerInvariant();
            bool isMarkdown = ext == ".md" || ext == ".markdown";
            m_btnMarkdownHtml.Visibility = isMarkdown
                ? DevExpress.XtraBars.BarItemVisibility.Always
                : DevExpress.XtraBars.BarItemVisibility.Never;
        }

        private void BtnMarkdownHtml_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // Works on the file last passed to refreshViewerFile and returns quietly when there is
            // none or it no longer exists.
            if (string.IsNullOrEmpty(m_activeFileName) || !System.IO.File.Exists(m_activeFileName)) return;
            try
            {
                string markdown = System.IO.File.ReadAllText(m_activeFileName);
                string htmlBody = ECMCommander.FileTools.MarkdownToHtmlConverter.ConvertToHtmlFragment(markdown);
                string fullHtml = ECMCommander.FileTools.MarkdownToHtmlConverter.WrapWithHelpStyle(
                    System.IO.Path.GetFileName(m_activeFileName), htmlBody);

                // Temp-Datei im Temp-Verzeichnis anlegen
                string tempHtml = System.IO.Path.Combine(System.IO.Path.GetTempPath(),
                    "ECMCommander_md_" + System.IO.Path.GetFileNameWithoutExtension(m_activeFileName) + ".html");
                // The temp name depends only on the source file name, so converting notes.md again
                // overwrites the same ECMCommander_md_notes.html; Encoding.UTF8 writes a byte
                // order mark.
                System.IO.File.WriteAllText(tempHtml, fullHtml, System.Text.Encoding.UTF8);

                // Im Web-Viewer laden
                pvcWeb.FileName = tempHtml;
                // The HTML is shown by calling activateViewControl directly instead of
                // refreshViewerFile, so m_activeFileName, ActiveViewerFile and the button
                // visibility still refer to the markdown file.
                activateViewControl(pvcWeb);
            }
            catch (Exception ex)
            {
                // Any failure while reading, converting, writing or showing is reported in a
                // message box instead of propagating.
                DevExpress.XtraEditors.XtraMessageBox.Show(this, "Fehler bei der Markdown-Konvertierung: " + ex.Message,
                    "FEHLER", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Shows the language-file button only for a .properties file whose folder holds more than
        /// one .properties file: messages.properties alone hides it, and adding
        /// messages_de.properties shows it. The folder comes from m_activeFileName rather than the
        /// parameter, which are equal when called from refreshViewerFile. Any exception, such as an
        /// unreadable folder, is swallowed and leaves the button hidden.
        /// </summary>
        private void UpdatePropertiesEditorButtonVisibility(string cacheFileName)
        {
            if (m_btnEditLanguageProperties == null) return;
            bool isMultiLanguageFolder = false;
            try
            {
                string ext = System.IO.Path.GetExtension(cacheFileName).ToLowerInvariant();
                if (ext == ".properties")
                {
                    string folder = GetSourceFolderForActiveFile();
                    if (!string.IsNullOrEmpty(folder) && System.IO.Directory.Exists(folder))
                    {
                        int propertiesCount = System.IO.Directory.GetFiles(folder, "*.properties").Length;
                        isMultiLanguageFolder = propertiesCount > 1;
                    }
                }
            }
            catch { }
            m_btnEditLanguageProperties.Visibility = isMultiLanguageFolder
                ? DevExpress.XtraBars.BarItemVisibility.Always
                : DevExpress.XtraBars.BarItemVisibility.Never;
        }

        /// <summary>Ermittelt den sichtbaren Quellordner für die aktive Datei.</summary>
        private string GetSourceFolderForActiveFile()
        {
            // Null when no file has been shown yet; callers check both for empty and for existence
            // on disk.
            if (string.IsNullOrEmpty(m_activeFileName)) return null;
            return System.IO.Path.GetDirectoryName(m_activeFileName);
        }

        private void BtnEditLanguageProperties_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            OpenLocalizationEditorWithSourcePrompt();
        }

        /// <summary>
        /// Liefert den zuletzt ausgewaehlten Ordnerknoten,
        /// als Vorbelegung fuer die Quelle im Lokalisierungs-Editor.
        /// </summary>
        private ELORepositoryNode GetSelectedEloFolderNode()
        {
            // Returns the field without checks; whatever it holds is handed to the source dialog.
            return m_lastSelectedEloFolderNode;
        }

        /// <summary>
        /// Oeffnet einen Source-Wahldialog (lokaler Ordner oder Repository-Knoten)
        /// und startet dann den Lokalisierungs-Editor mit dem ausgewaehlten Quellordner.
        /// Verwendet wird derzeit als Ribbon-Hook (m_btnEditLanguageProperties).
        /// </summary>
        private void OpenLocalizationEditorWithSourcePrompt()
        {
            // The dialog is seeded twice: with the remembered folder node through its constructor
            // and, when it exists on disk, with the active file's folder.
            ELORepositoryNode initialEloNode = GetSelectedEloFolderNode();
            using (ECMCommander.Forms.FormLocalizationSourceDialog srcDlg =
                new ECMCommander.Forms.FormLocalizationSourceDialog(initialEloNode))
            {
                // Vorbelegung mit dem aktuell im Viewer angezeigten Quellordner
                string currentSource = GetSourceFolderForActiveFile();
                if (!string.IsNullOrEmpty(currentSource) && System.IO.Directory.Exists(currentSource))
                    srcDlg.PrefillFolderPath(currentSource);

                // Any result other than OK ends here without opening an editor.
                if (srcDlg.ShowDialog(this) != DialogResult.OK) return;

                if (srcDlg.IsEloMode)
                {
                    // ELO-Knoeten in temporaeren Ordner herunterladen
                    string tempFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(),
                        "ECMCommander_Localization_" + System.Guid.NewGuid().ToString("N"));
                    // Each call gets a new folder named with a GUID in N format (32 hex digits, no
                    // dashes), so repeated downloads do not mix.
                    System.IO.Directory.CreateDirectory(tempFolder);
                    var downloadedPaths = new System.Collections.Generic.List<string>();
                    foreach (ELORepositoryNode n in srcDlg.SelectedEloNodes)
                    {
                        try
                        {
                            string dest = System.IO.Path.Combine(tempFolder, n.ShortName);
                            // DownloadDocument takes dest by ref, and the path it leaves there is
                            // the one that is recorded.
                            ECMCommander.Interfaces.AppEngine.IXWrapperInterface.DownloadDocument(n.GUID, ref dest);
                            downloadedPaths.Add(dest);
                        }
                        catch (Exception ex)
                        {
                            // A failed node is reported and skipped while the loop goes on, so the
                            // editor opens with whatever did download, even with an empty list.
                            DevExpress.XtraEditors.XtraMessageBox.Show(this,
                                "Fehler beim Herunterladen von " + n.ShortName + ": " + ex.Message,
                                "FEHLER", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                    // The editor receives the temp folder together with the downloaded file paths.
                    using (ECMCommander.Forms.FormLocalizationEditor eloEditor =
                        new ECMCommander.Forms.FormLocalizationEditor(tempFolder, downloadedPaths))
                    {
                        eloEditor.ShowDialog(this);
                    }
                }
                else
                {
                    // Lokal: alle markierten Dateien kumulativ einlesen, Schreibziel ist die erste
                    using (ECMCommander.Forms.FormLocalizationEditor diskEditor =
                        new ECMCommander.Forms.FormLocalizationEditor(
                            srcDlg.SelectedFolderPath, srcDlg.SelectedFolderPaths))
                    {
                        // Runs modally with the chosen folder and the full set of selected paths;
                        // the editor is disposed when the dialog closes.
                        diskEditor.ShowDialog(this);
                    }
                }
            }
        }

        #endregion
    }
}
