using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;

namespace ECMCommander.Interfaces
{
    /// <summary>
    /// Meldet das Element, das ein Explorer gerade ausgewaehlt hat oder entlaedt
    /// (Datei-Pfad, Repository-Knoten, Aufgabe ...).
    /// </summary>
    public delegate void ItemEventHandler(object sender, object selectedItem);

    /// <summary>
    /// Aktionen, die ein Explorer fuer seine Auswahl anbieten kann; das Hauptfenster
    /// schaltet danach die Ribbon-Schaltflaechen frei.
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
    /// Eine Ansicht im Hauptfenster, deren Auswahl Vorschau und Ribbon steuert
    /// (Archiv, Postbox, Aufgaben, Suche, NGX, SharePoint ...).
    /// </summary>
    public interface IExplorer
    {
        event ItemEventHandler QueryUnloadItem;
        event ItemEventHandler SelectedItemChanged;

        /// <summary>Datei des ausgewaehlten Elements, null wenn es keine gibt.</summary>
        string FileName { get; }
        void Delete();
        void NewFolder();
        bool SupportsAction(ExplorerActions action);
        ExplorerActions SupportedActions { get; }
        int RowCount { get; }
    }

    /// <summary>
    /// Explorer, dessen Auswahl ein Knoten des Repositorys ist.
    /// </summary>
    public interface IRepositoryExplorer : IExplorer
    {
        ELORepositoryNode SelectedNode { get; }
    }

    /// <summary>
    /// Gastgeber von Explorern (das Hauptfenster).
    /// </summary>
    public interface IExplorerSite
    {
    }
}
