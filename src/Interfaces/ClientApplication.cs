using System;
using System.Windows.Forms;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using ECMCommander.Configuration;

namespace ECMCommander.Interfaces
{
    /// <summary>
    /// Bereiche der Oberflaeche, die Plugins sperren oder ausblenden koennen.
    /// </summary>
    public enum UIPart
    {
        Ribbon,
        CommandBar,
        ViewerToolbar
    }

    [Flags]
    public enum UIState
    {
        Normal = 0,
        Disabled = 1,
        Hidden = 2
    }

    /// <summary>
    /// Eine von aussen registrierte Ansicht der Navigationsleiste.
    /// </summary>
    public class ClientView
    {
        public string Caption { get; set; }

        public Control ViewControl { get; set; }

        /// <summary>Die Gruppe der Ansicht wurde zugeklappt.</summary>
        public event EventHandler ViewCollapsed;

        public void RaiseViewCollapsed()
        {
            if (ViewCollapsed != null)
                ViewCollapsed(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Die Anwendung, wie Plugins und Automatisierung sie sehen.
    /// </summary>
    public interface IClientApplication
    {
        event EventHandler CurrentObjectChanged;
        void RaiseCurrentObjectChanged();
        void About();
        object AutomationObject { get; }
        ELORepositoryNode GetCurrentObject();
        void GotoId(string idObject);
        void GotoPath(string arcPath);
        IPostboxControl Postbox { get; }
        IELOIXWrapper IXWrapper { get; }
        ConnectionProfileManager ProfileManager { get; }
        void RegisterView(ClientView view);
        void RefreshViewerObject(object viewObject);
        IRibbon Ribbon { get; }
        void SetUIState(UIPart uiPart, UIState uiState);
    }
}
