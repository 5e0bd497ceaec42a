/*
 * Builds the ribbon groups and buttons, status bar items and navigation bar groups that the
 * designer does not create, one Initialize method per feature, each called from PostInit. Every
 * new button goes through addRibbonButton, which registers the item with the ribbon and links it
 * into a group, and new groups are appended to their page with addRibbonGroup. Most created items
 * are kept in fields so other code can enable, press or show them later.
 * InitializeRibbonSearchAndAppearance loads m_commanderSettings, and InitializeNgxProfiles hands
 * that same object to every NGX view, so the search and appearance setup must run first for the
 * views to get the loaded settings.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Skins;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using DevExpress.XtraNavBar;
using ECMCommander.Configuration;
using ECMCommander.Controls;
using ECMCommander.Interfaces;
using ECMCommander.Localization;
using ECMCommander.UI;
using ECMCommander.UI.Preview;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;

namespace ECMCommander.Forms
{
    /// <summary>
    /// Main window: the ribbon items, status bar items and views that PostInit
    /// creates in addition to the designer.
    /// </summary>
    public partial class FormCommander
    {
        #region Helpers

        /// <summary>Creates a ribbon button in the group and connects it to its handler.</summary>
        private BarButtonItem addRibbonButton(RibbonPageGroup group, string caption, string hint, ItemClickEventHandler handler)
        {
            // The item is added to ribbon.Items so the ribbon manages it, and a link to it is
            // added to the group so it appears there; the returned item lets callers set style,
            // state or images afterwards.
            BarButtonItem item = new BarButtonItem { Caption = caption, Hint = hint };
            item.ItemClick += handler;
            ribbon.Items.Add(item);
            group.ItemLinks.Add(item);
            return item;
        }

        /// <summary>
        /// The group is appended after any groups already on the page, so groups created here
        /// appear in call order after the designer's groups.
        /// </summary>
        private RibbonPageGroup addRibbonGroup(RibbonPage page, string caption)
        {
            RibbonPageGroup group = new RibbonPageGroup(caption);
            page.Groups.Add(group);
            return group;
        }

        /// <summary>The repository entry selected in the active explorer; null if there is none.</summary>
        private ELORepositoryNode selectedRepositoryNode
        {
            get
            {
                // The active explorer need not be a repository explorer; the as cast then yields
                // null, so the property returns null both for that case and when no explorer is
                // active.
                IRepositoryExplorer explorer = ActiveExplorer as IRepositoryExplorer;
                return explorer != null ? explorer.SelectedNode : null;
            }
        }

        #endregion

        #region Initialize (from PostInit)

        /// <summary>Document ribbon: "Sperre entfernen" and adding a file attachment.</summary>
        private void InitializeRemoveLockButton()
        {
            miAddAttachment.ItemClick += miAddAttachment_ItemClick;
            // The remove-lock button goes into the designer's check-out/check-in group and calls
            // removeLock with no arguments.
            m_removeLockButton = addRibbonButton(grpCheckoutCheckin, "Sperre entfernen", "Entfernt die Sperre des gewählten Eintrags.", (s, e) => removeLock());
            // It starts disabled, and this method does not enable it.
            m_removeLockButton.Enabled = false;
        }

        /// <summary>Help button in the Start ribbon and license state in the status bar.</summary>
        private void InitializeHelpButton()
        {
            RibbonPageGroup grpHelp = addRibbonGroup(tabStart, "Hilfe");
            m_helpButton = addRibbonButton(grpHelp, "Hilfe", "Version, Lizenz und Kontakt", (s, e) => About());
            // Both the small and the large image are copied from miAboutApp, so the help button
            // looks like the existing About item.
            m_helpButton.ImageOptions.Image = miAboutApp.ImageOptions.Image;
            m_helpButton.ImageOptions.LargeImage = miAboutApp.ImageOptions.LargeImage;

            // Without a license file the program runs as a demo; the tooltip shows the demo message.
            m_licenseStatusItem = new BarStaticItem();
            // Caption and hint are decided once at startup by two separate checks, IsLicensed and
            // IsDemo; for example, a licensed copy shows "Lizenz: " plus the customer name, and a
            // copy that is not a demo shows that name as its hint.
            m_licenseStatusItem.Caption = LicenseManager.IsLicensed() ? "Lizenz: " + LicenseManager.GetCustomerDisplayName() : "Demo-Version";
            m_licenseStatusItem.Hint = LicenseManager.IsDemo() ? LicenseManager.DemoMessage : LicenseManager.GetCustomerDisplayName();
            m_licenseStatusItem.ItemClick += (s, e) => About();
            ribbon.Items.Add(m_licenseStatusItem);
            // The second argument starts a new group in the status bar, so the item is set off
            // from the items before it.
            ribbonStatusBar.ItemLinks.Add(m_licenseStatusItem, true);
        }

        /// <summary>
        /// Saved searches (ribbon "Recherche" and list above the hits), skin selection and
        /// folder view (ribbon "Ansicht"). Reads the UI settings for this.
        /// </summary>
        private void InitializeRibbonSearchAndAppearance()
        {
            // The settings are loaded once here; the folder view flag is copied out and, at the
            // end of this method, sets the toggle button's initial pressed state.
            m_commanderSettings = CommanderUiSettings.Load();
            m_folderViewEnabled = m_commanderSettings.FolderViewEnabled;

            m_saveSearchButton = addRibbonButton(grpSearchMain, "Suche speichern", "Eine Suche eingeben und unter einem Namen speichern", (s, e) => saveSearch());
            m_savedSearchesMenu = new BarSubItem { Caption = "Gespeicherte Suchen" };
            // The submenu is refilled on every popup, so it also lists searches saved after the
            // previous opening.
            m_savedSearchesMenu.Popup += (s, e) => fillSavedSearchesMenu();
            ribbon.Items.Add(m_savedSearchesMenu);
            grpSearchMain.ItemLinks.Add(m_savedSearchesMenu);

            // IntegralHeight false lets the list use the panel's full height instead of shrinking
            // to whole rows; DisplayMember shows each entry's Name.
            m_savedSearchList = new ListBoxControl { Dock = DockStyle.Fill, DisplayMember = "Name", IntegralHeight = false };
            // Double-click and Enter both run the selected entry, and Delete removes it; the
            // selection is cast to SavedSearchSettings with as.
            m_savedSearchList.DoubleClick += (s, e) => runSavedSearch(m_savedSearchList.SelectedItem as SavedSearchSettings);
            m_savedSearchList.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Enter)
                    runSavedSearch(m_savedSearchList.SelectedItem as SavedSearchSettings);
                else if (e.KeyCode == Keys.Delete)
                    deleteSavedSearch(m_savedSearchList.SelectedItem as SavedSearchSettings);
            };
            m_savedSearchPanel = new PanelControl { Dock = DockStyle.Top, Height = 96 };
            // The filling list is added before the top-docked label; WinForms docks the
            // later-added control first, so the label takes its strip at the top and the list
            // fills the rest.
            m_savedSearchPanel.Controls.Add(m_savedSearchList);
            m_savedSearchPanel.Controls.Add(new LabelControl { Text = "Gespeicherte Suchen (Doppelklick startet, Entf löscht)", Dock = DockStyle.Top });
            // Filled right away so saved searches are listed at startup, not only after the first
            // save.
            fillSavedSearchList();
            // Hits of a search (ribbon, search mask buttons, saved search) are shown in the group "Suche".
            searchResultsControl1.ResultShown += (s, e) => nbMain.ActiveGroup = grpSearch;

            m_skinDropDownButton = new SkinDropDownButtonItem { Caption = "Skin" };
            // One item per skin registered in SkinManager.Default; all of them share OnSkinClick,
            // and each caption is SKIN_MASK followed by the skin name.
            foreach (SkinContainer skin in SkinManager.Default.Skins)
            {
                // These items are created through barManager1 instead of being added to
                // ribbon.Items like the buttons from addRibbonButton.
                BarButtonItem item = new BarButtonItem(barManager1, SKIN_MASK + skin.SkinName);
                item.ItemClick += OnSkinClick;
                m_skinDropDownButton.AddItem(item);
            }
            ribbon.Items.Add(m_skinDropDownButton);
            grpViewSkins.ItemLinks.Add(m_skinDropDownButton);

            m_btnFolderViewToggle = addRibbonButton(grpDocView, "Ordneransicht", "Ordner im Anzeigebereich als Liste ihrer Einträge zeigen", btnFolderViewToggle_ItemClick);
            // Check style makes the button a toggle whose Down state starts from the stored folder
            // view setting.
            m_btnFolderViewToggle.ButtonStyle = BarButtonStyle.Check;
            m_btnFolderViewToggle.Down = m_folderViewEnabled;
        }

        private void InitializeSplitDocumentButton()
        {
            // The button is linked into the designer group ribbonPageGroup1.
            m_splitDocumentButton = addRibbonButton(ribbonPageGroup1, "Dokument aufteilen", "Das angezeigte PDF-Dokument in mehrere Dokumente aufteilen", rbtnSplitDocument_ItemClick);
        }

        /// <summary>
        /// Without multi-login each NGX profile gets its own group of the navigation bar with
        /// its document list (with multi-login the archive tree shows the NGX profiles). Also the
        /// list views (ribbon "Administration": lists).
        /// </summary>
        private void InitializeNgxProfiles()
        {
            // The list view handlers and the combo filling come before the early return below, so
            // they run with and without multi-login.
            barEditItem3.EditValueChanged += listViewCombo_EditValueChanged;
            barButtonItem3.ItemClick += (s, e) => editListDefinition();
            barButtonItem4.ItemClick += (s, e) => deleteListDefinition();
            RefreshListViewCombo();

            // A non-null ConnectionRegistry stands for multi-login here, in which case no NGX
            // groups are added; the method also stops when there is no profile manager or profile
            // list.
            if (Program.ConnectionRegistry != null || Program.ProfileManager == null || Program.ProfileManager.Profiles == null)
                return;
            foreach (ConnectionProfile profile in Program.ProfileManager.Profiles)
            {
                // The type comparison ignores case, so a profile typed "ngx" counts too.
                if (!string.Equals(profile.Type, "NGX", StringComparison.OrdinalIgnoreCase))
                    continue;
                NavBarGroupControlContainer cc = new NavBarGroupControlContainer();
                // Every view gets the same m_commanderSettings object, not a copy.
                NGXFolderViewControl view = new NGXFolderViewControl(profile) { Dock = DockStyle.Fill, Settings = m_commanderSettings };
                // The view's event is turned into NgxDocumentEventArgs and routed through the
                // archive tree's preview handler, so documents open the same way as from the tree;
                // profile and view are captured per loop pass, so each handler reports its own
                // profile.
                view.DocumentOpenRequested += (s, doc) => ArcTree_NgxDocumentPreviewRequested(s, new ArchiveTreeNew.NgxDocumentEventArgs { Profile = profile, Client = view.Client, Document = doc });
                cc.Controls.Add(view);
                NavBarGroup group = new NavBarGroup
                {
                    Caption = profile.ProfileName,
                    ControlContainer = cc,
                    GroupStyle = NavBarGroupStyle.ControlContainer,
                    Name = "grpNgx_" + profile.Id.ToString()
                };
                // The container is added to nbMain's controls as well as to the group, so the bar
                // can host the view.
                nbMain.Controls.Add(cc);
                nbMain.Groups.Add(group);
            }
        }

        /// <summary>
        /// Administration ribbon: repository tools, workflows and the database tasks of the
        /// direct connection (license key, child count, document types).
        /// </summary>
        private void InitializeAdministrationButtons()
        {
            RibbonPageGroup grpRepository = addRibbonGroup(tabAdministration, "Repository");
            m_checkPermissionsButton = addRibbonButton(grpRepository, "Berechtigungen prüfen", "Berechtigungen unterhalb des gewählten Eintrags prüfen", rbtnCheckPermissions_ItemClick);
            m_moveDocumentsButton = addRibbonButton(grpRepository, "Dokumente verschieben", "Dokumente unterhalb des gewählten Ordners verschieben", rbtnMoveDocuments_ItemClick);
            m_userManagerButton = addRibbonButton(grpRepository, "Benutzer-Passwörter", "Passwörter mehrerer Benutzer neu setzen", (s, e) => passwordBulkReset());
            // The connection list button is not kept in a field, so no other code can reach it
            // through one.
            addRibbonButton(grpRepository, "Verbindungen", "Die angemeldeten Sitzungen des Indexservers", (s, e) => showConnectionList());
            m_registerComServerButton = addRibbonButton(grpRepository, "COM-Server registrieren", "Das Programm als COM-Server eintragen", rbtnRegisterComServer_ItemClick);

            // Workflow buttons go into the designer group ribbonPageGroup2, not into a new group.
            m_workflowTemplatesButton = addRibbonButton(ribbonPageGroup2, "Workflow-Vorlagen", "Die Workflow-Vorlagen des Repositorys", rbtnWorkflowTemplates_ItemClick);
            m_flowsReportButton = addRibbonButton(ribbonPageGroup2, "Workflow-Bericht", "Bericht über die Workflows", rbtnFlowsReport_ItemClick);

            RibbonPageGroup grpDatabase = addRibbonGroup(tabAdministration, "Datenbank");
            addRibbonButton(grpDatabase, "Lizenzschlüssel", "Lizenzschlüssel in der Datenbank anzeigen und ändern", (s, e) => editLicenseKey());
            // Both database tasks run through runDirectConnectionTask with a task constant of
            // ELODirectConnection and the caption to show while the task runs.
            addRibbonButton(grpDatabase, "Kinderanzahl korrigieren", "Die gespeicherte Zahl der Einträge je Ordner richtigstellen", (s, e) => runDirectConnectionTask(ELODirectConnection.TASK_CORRECTCHILDCOUNT, "Kinderanzahl korrigieren ..."));
            addRibbonButton(grpDatabase, "Dokumenttypen zuordnen", "Dokumenttypen nach den Dateiendungen neu zuordnen", (s, e) => runDirectConnectionTask(ELODirectConnection.TASK_REMAPDOCUMENTTYPES, "Dokumenttypen zuordnen ..."));
        }

        /// <summary>Right navigation bar: group "Verschlagwortung" with the index values of the displayed entry.</summary>
        private void InitializeFeedKeywordingSummary()
        {
            m_keywordingSummaryContainer = new NavBarGroupControlContainer();
            // The summary control is not kept in a field; it is reachable only through
            // m_keywordingSummaryContainer.
            m_keywordingSummaryContainer.Controls.Add(new KeywordingSummaryControl { Dock = DockStyle.Fill });
            m_keywordingSummaryGroup = new NavBarGroup
            {
                Caption = "Verschlagwortung",
                ControlContainer = m_keywordingSummaryContainer,
                GroupStyle = NavBarGroupStyle.ControlContainer,
                Name = "grpKeywordingSummary"
            };
            nbRight.Controls.Add(m_keywordingSummaryContainer);
            nbRight.Groups.Add(m_keywordingSummaryGroup);
        }

        /// <summary>
        /// Switches of the display area (folder, form, document) and the buttons that only appear
        /// for certain files (Markdown, language files).
        /// </summary>
        private void InitializeViewerModeSwitch()
        {
            // The three buttons use check style to show the current display mode; here only the
            // initial state is set, with document mode pressed.
            RibbonPageGroup grpViewMode = addRibbonGroup(tabDocument, "Anzeige");
            m_viewDocumentButton = addRibbonButton(grpViewMode, "Ordner", "Die zuletzt gezeigte Ordneransicht", (s, e) => ShowLastFolderView());
            m_viewFormButton = addRibbonButton(grpViewMode, "Formular", "Die Verschlagwortung des Eintrags als Formular", (s, e) => showFormView());
            m_viewDocButton = addRibbonButton(grpViewMode, "Dokument", "Das Dokument des Eintrags", (s, e) => showDocumentView());
            foreach (BarButtonItem item in new[] { m_viewDocumentButton, m_viewFormButton, m_viewDocButton })
                item.ButtonStyle = BarButtonStyle.Check;
            m_viewDocButton.Down = true;

            m_btnMarkdownHtml = addRibbonButton(grpDocView, "Markdown → HTML", "Die Markdown-Datei als HTML-Seite zeigen", BtnMarkdownHtml_ItemClick);
            // The Markdown button starts hidden.
            m_btnMarkdownHtml.Visibility = BarItemVisibility.Never;
        }

        /// <summary>
        /// "Extern öffnen": the file with another program; the button offers the programs to
        /// choose from. Also "Versenden als PDF" in the same group.
        /// </summary>
        private void InitializeExternalOpenButton()
        {
            rbtnEmailPDF.ItemClick += rbtnEmail_ItemClick;
            // The lambda reads m_externalOpenMenu at click time, so assigning the menu on the
            // following lines is in time; the menu opens at the mouse position, and the button
            // starts disabled.
            m_externalOpenButton = addRibbonButton(grpStartSend, "Extern öffnen", "Die angezeigte Datei mit einem anderen Programm öffnen", (s, e) => m_externalOpenMenu.Show(Cursor.Position));
            m_externalOpenButton.Enabled = false;
            m_externalOpenMenu = new PopupMenu(components);
            // The application list is read once at startup; each item keeps its
            // ShellApplicationInfo in Tag, and the handler reads it back from the clicked item.
            foreach (ShellApplicationInfo app in getShellApplications())
            {
                BarButtonItem item = new BarButtonItem(barManager1, app.Caption) { Tag = app };
                item.ItemClick += (s, e) => openExternal((ShellApplicationInfo)e.Item.Tag);
                m_externalOpenMenu.ItemLinks.Add(item);
            }
        }

        /// <summary>
        /// Ribbon page "Entwicklung": Git transfer and scripts, object editor for masks and
        /// aspects, Business Solutions, language files.
        /// </summary>
        private void InitializeDevelopmentRibbonPage()
        {
            // The page is appended after the designer's pages, and its Name gives it a key to look
            // it up by.
            m_developmentPage = new RibbonPage("Entwicklung") { Name = "tabDevelopment" };
            ribbon.Pages.Add(m_developmentPage);
            m_developmentToolsGroup = addRibbonGroup(m_developmentPage, "Werkzeuge");
            m_developmentSchemaGroup = addRibbonGroup(m_developmentPage, "Schema");
            m_developmentBusinessSolutionsGroup = addRibbonGroup(m_developmentPage, "Business Solutions");
            m_developmentLocalizationGroup = addRibbonGroup(m_developmentPage, "Lokalisierung");

            m_gitExportImportButton = addRibbonButton(m_developmentToolsGroup, "Git Export/Import", "Einen Repository-Ordner mit einem Git-Arbeitsverzeichnis abgleichen", (s, e) => showGitExportImport());
            addRibbonButton(m_developmentToolsGroup, "Skript-Editor", "Die Skripte des Repositorys bearbeiten", rbtnScriptEditor_ItemClick);
            // Each click opens a new editor window owned by the main form, so several can be open
            // at once.
            m_objectEditorButton = addRibbonButton(m_developmentSchemaGroup, "Objekt-Editor", "Masken, Aspekte und NGX-Felder bearbeiten", (s, e) => new FormObjectEditor().Show(this));
            m_exportBusinessSolutionsButton = addRibbonButton(m_developmentBusinessSolutionsGroup, "Business Solutions exportieren", "Bericht über die Business Solutions des Repositorys", (s, e) => new FormExportBusinessSolutions().Show(this));
            m_editLocalizationButton = addRibbonButton(m_developmentLocalizationGroup, "Sprachdateien bearbeiten", "Sprachdateien (.properties) eines Ordners bearbeiten", (s, e) => OpenLocalizationEditorWithSourcePrompt());
            m_btnEditLanguageProperties = addRibbonButton(m_developmentLocalizationGroup, "Sprachdatei im Editor", "Öffnet die angezeigte Sprachdatei mit ihren Übersetzungen im Editor", BtnEditLanguageProperties_ItemClick);
            // Like the Markdown button, the language file button starts hidden.
            m_btnEditLanguageProperties.Visibility = BarItemVisibility.Never;
        }

        /// <summary>Script state of the repository in the status bar; a click shows the scripts and messages.</summary>
        private void InitializeRepositoryScripts()
        {
            // The form creates and keeps its own script runtime manager.
            m_scriptRuntimeManager = new ECMCommander.Scripting.RepositoryScriptRuntimeManager();
            // The caption is taken from the current status once; later changes reach the item
            // through StatusChanged and updateScriptStatusItem.
            m_scriptStatusItem = new BarStaticItem { Caption = m_scriptRuntimeManager.Status.Caption };
            m_scriptStatusItem.ItemClick += (s, e) => showRepositoryScriptStatus();
            m_scriptRuntimeManager.StatusChanged += (s, e) => updateScriptStatusItem();
            ribbon.Items.Add(m_scriptStatusItem);
            // The true argument starts a new group in the status bar, setting the script status
            // off from the item before it.
            ribbonStatusBar.ItemLinks.Add(m_scriptStatusItem, true);
        }

        #endregion
    }
}
