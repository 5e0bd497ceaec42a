using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;

namespace ECMCommander.Interfaces
{
    /// <summary>
    /// Reports the element that an explorer has just selected or unloads
    /// (file path, repository node, task ...).
    /// </summary>
    public delegate void ItemEventHandler(object sender, object selectedItem);

    /// <summary>
    /// Actions an explorer can offer for its selection; the main window
    /// enables the ribbon buttons accordingly.
    /// </summary>
    [System.Flags]
    public enum ExplorerActions
    {
        None = 0,
        AddFolderAction = 0x1,
        AddDocumentAction = 0x2,
        DeleteAction = 0x4,
        ColorSelectorAction = 0x8,
        SortModeAction = 0x10,
        CreateLinkAction = 0x20,
        CreatePDFAction = 0x40,
        SendToMarkedInPostbox = 0x80,
        ResubmitAction = 0x100,
        TakeoverResponsibleUserAction = 0x200,
        PrintAction = 0x400,
        WorkflowDelegateAction = 0x800,
        FinishAction = 0x1000,
        PostponeAction = 0x2000,
        WorkflowShowLog = 0x4000,
        DiscardUndoCheckoutAction = 0x8000,
        TaskDisplayForm = 0x10000
    }

    /// <summary>
    /// A view in the main window whose selection drives the preview and the ribbon
    /// (repository, postbox, tasks, search, NGX, SharePoint ...).
    /// </summary>
    public interface IExplorer
    {
        event ItemEventHandler QueryUnloadItem;
        event ItemEventHandler SelectedItemChanged;

        /// <summary>File of the selected element, null when there is none.</summary>
        string FileName { get; }
        void Delete();
        void NewFolder();
        bool SupportsAction(ExplorerActions action);
        ExplorerActions SupportedActions { get; }
        int RowCount { get; }
    }

    /// <summary>
    /// Explorer whose selection is a node of the repository.
    /// </summary>
    public interface IRepositoryExplorer : IExplorer
    {
        ELORepositoryNode SelectedNode { get; }
    }

    /// <summary>
    /// Host of explorers (the main window).
    /// </summary>
    public interface IExplorerSite
    {
    }
}
