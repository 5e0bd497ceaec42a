using System;
using System.Windows.Forms;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using ECMCommander.Configuration;

namespace ECMCommander.Interfaces
{
    /// <summary>
    /// Areas of the user interface that plugins can lock or hide.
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
    /// A view of the navigation bar registered from outside.
    /// </summary>
    public class ClientView
    {
        public string Caption { get; set; }

        public Control ViewControl { get; set; }

        /// <summary>The group of the view was collapsed.</summary>
        public event EventHandler ViewCollapsed;

        public void RaiseViewCollapsed()
        {
            if (ViewCollapsed != null)
                ViewCollapsed(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// The application as plugins and automation see it.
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
