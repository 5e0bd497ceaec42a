using DevExpress.XtraBars.Ribbon;
using ECMCommander.Controls;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using System.ComponentModel;
using System.Windows.Forms;

namespace ECMCommander.ComServer
{
  /// <summary>
  /// Interface access to application's main form
  /// </summary>
  public interface IMainForm : ISynchronizeInvoke, Interfaces.IActivator
  {
    /// <summary>
    /// Brings up the about dialog
    /// </summary>
    void About();
    /// <summary>
    /// Closes the main form
    /// </summary>
    void Close();
    /// <summary>
    /// Goto a specific id in the explorer
    /// </summary>
    /// <param name="folderId"></param>
    void GotoId(string folderId);
    /// <summary>
    /// Goto a specific path
    /// </summary>
    /// <param name="arcPath"></param>
    void GotoPath(string arcPath);
    /// <summary>
    /// Returns the window handle of the main form
    /// </summary>
    /// <returns></returns>
    System.IntPtr Handle { get; }
    /// <summary>
    /// Returns the current repository object
    /// </summary>
    /// <returns></returns>
    ELORepositoryNode GetCurrentObject();
    /// <summary>
    /// Returns the postbox control
    /// </summary>
    PostboxControl PostboxControl { get; }
    /// <summary>
    /// Returns the task list
    /// </summary>
    UI.TaskListControl TaskListControl { get; }
    /// <summary>
    /// Returns (or creates) a ribbon button
    /// </summary>
    /// <param name="pageGroup"></param>
    /// <param name="btnLabel"></param>
    /// <param name="scriptName"></param>
    /// <param name="toolTip"></param>
    void GetRibbonButton(RibbonPageGroup pageGroup, string btnLabel, string scriptName, string toolTip);
    /// <summary>
    /// Returns (or creates) a ribbon group
    /// </summary>
    /// <param name="page"></param>
    /// <param name="groupId"></param>
    /// <param name="groupLabel"></param>
    /// <param name="add"></param>
    /// <returns></returns>
    RibbonPageGroup GetRibbonGroup(RibbonPage page, string groupId, string groupLabel, bool add);
    /// <summary>
    /// Returns or creates a ribbon tab; the add flag controls creation.
    /// </summary>
    RibbonPage GetRibbonTab(string tabId, string tabLabel, bool add);
    /// <summary>
    /// Returns the menu bar
    /// </summary>
    DevExpress.XtraNavBar.NavBarControl NavBar { get; }
    /// <summary>
    /// Gets/Sets status message in the application's status bar
    /// </summary>
    string Status { get; set; }

    /// <summary>
    /// Requests that the viewer refresh an object
    /// </summary>
    /// <param name="obj"></param>
    void RefreshViewerObject(object obj);

    /// <summary>
    /// Registers a new view
    /// </summary>
    /// <param name="view"></param>
    void RegisterView(Interfaces.ClientView view);

    /// <summary>
    /// Gets ELOIX access object
    /// </summary>
    IELOIXWrapper IXWrapper { get; }

    /// <summary>
    /// Returns the web browser control
    /// </summary>
    Control WebBrowser { get; }

    /// <summary>
    /// Gets/Sets window state of current form
    /// </summary>
    FormWindowState WindowState { get; set; }

    /// <summary>
    /// Raw DevExpress ribbon, for hosts needing more than the wrapper offers.
    /// </summary>
    RibbonControl Ribbon { get; }

    /// <summary>
    /// Wrapper that plug-ins and scripts use to add tabs, groups and buttons.
    /// </summary>
    RibbonWrapper RibbonWrapper { get; }

    /// <summary>
    /// Gets/Sets visibility state of the ribbon
    /// </summary>
    RibbonVisibility RibbonVisibility { get; set; }
  }
}
