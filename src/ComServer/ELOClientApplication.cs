/*
 * Provides one shared client-application object whose members mostly forward to the main form held
 * in ELOComServerStack.MainForm. Those members cover navigation, view registration, viewer
 * refresh, the About box and UI-part state. The static m_syncObject guards both creation of the
 * stored instance and the forwarded calls, and most forwarders return without effect when no main
 * form is set. The Postbox, IXWrapper and Ribbon getters read MainForm without the lock and yield
 * null when it is missing. RaiseCurrentObjectChanged lets the host notify subscribers of
 * CurrentObjectChanged.
 */
using ECMCommander.Configuration;
using ECMCommander.Interfaces;
using System;
using System.Windows.Forms;

#nullable disable
namespace ECMCommander.ComServer
{
  public class ELOClientApplication : IClientApplication
  {
    /// <summary>
    /// Shared lock object that also guards calls into the main form, so a forwarded call cannot run
    /// alongside instance creation or another forwarded call.
    /// </summary>
    private static object m_syncObject = new object();
    private static ELOClientApplication m_singleton = null;

    public static ELOClientApplication GetInstance()
    {
      // The stored instance is read before locking so later calls return it without taking the
      // lock; creation happens inside the lock only when nothing was stored.
      ELOClientApplication instance = ELOClientApplication.m_singleton;
      if (instance == null)
      {
        lock (ELOClientApplication.m_syncObject)
        {
          ELOClientApplication.m_singleton = new ELOClientApplication();
          instance = ELOClientApplication.m_singleton;
        }
      }
      return instance;
    }

    public event EventHandler CurrentObjectChanged;

    public void RaiseCurrentObjectChanged()
    {
      if (this.CurrentObjectChanged == null)
        return;
      this.CurrentObjectChanged(this, new EventArgs());
    }

    public void About()
    {
      lock (ELOClientApplication.m_syncObject)
      {
        if (ELOComServerStack.MainForm == null)
          return;
        ELOComServerStack.MainForm.About();
      }
    }

    /// <summary>
    /// Each read creates a new ELOComServer, so two reads never return the same object.
    /// </summary>
    public object AutomationObject => new ELOComServer();

    public Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects.ELORepositoryNode GetCurrentObject()
    {
      lock (ELOClientApplication.m_syncObject)
      {
        if (ELOComServerStack.MainForm != null)
          return ELOComServerStack.MainForm.GetCurrentObject();
      }
      // Reached when no main form exists, so callers must handle a null result.
      return null;
    }

    public void GotoId(string idObject)
    {
      lock (ELOClientApplication.m_syncObject)
      {
        if (ELOComServerStack.MainForm == null)
          return;
        ELOComServerStack.MainForm.GotoId(idObject);
      }
    }

    public void GotoPath(string arcPath)
    {
      lock (ELOClientApplication.m_syncObject)
      {
        if (ELOComServerStack.MainForm == null)
          return;
        ELOComServerStack.MainForm.GotoPath(arcPath);
      }
    }

    public IPostboxControl Postbox
    {
      get
      {
        return ELOComServerStack.MainForm != null ? ELOComServerStack.MainForm.PostboxControl : null;
      }
    }

    public Belveza.Runtime.Wrappers.ELOIndexServerBS.IELOIXWrapper IXWrapper
    {
      get
      {
        return ELOComServerStack.MainForm != null ? ELOComServerStack.MainForm.IXWrapper : null;
      }
    }

    public ConnectionProfileManager ProfileManager => Program.ProfileManager;

    public void RegisterView(ClientView view)
    {
      lock (ELOClientApplication.m_syncObject)
      {
        if (ELOComServerStack.MainForm == null)
          return;
        ELOComServerStack.MainForm.RegisterView(view);
      }
    }

    public void RefreshViewerObject(object viewObject)
    {
      lock (ELOClientApplication.m_syncObject)
      {
        if (ELOComServerStack.MainForm == null)
          return;
        ELOComServerStack.MainForm.RefreshViewerObject(viewObject);
      }
    }

    public IRibbon Ribbon
    {
      get => ELOComServerStack.MainForm != null ? ELOComServerStack.MainForm.RibbonWrapper : null;
    }

    /// <summary>
    /// Ribbon maps to the navigation bar, CommandBar to the ribbon control and ViewerToolbar to the
    /// web browser. UIState is tested as flags, so Disabled and Hidden can be combined:
    /// Disabled|Hidden on CommandBar disables the ribbon control and sets RibbonVisibility to
    /// Hidden. It takes no lock and reads MainForm directly, so a main form must exist when it is
    /// called.
    /// </summary>
    public void SetUIState(UIPart uiPart, UIState uiState)
    {
      Control control = null;
      bool isCommandBar = false;
      switch (uiPart)
      {
        case UIPart.Ribbon:
          control = ELOComServerStack.MainForm.NavBar;
          break;
        case UIPart.CommandBar:
          isCommandBar = true;
          control = ELOComServerStack.MainForm.Ribbon;
          break;
        case UIPart.ViewerToolbar:
          control = ELOComServerStack.MainForm.WebBrowser;
          break;
      }
      control.Enabled = !uiState.HasFlag(UIState.Disabled);
      // The command bar is hidden through RibbonVisibility rather than Visible, while its Enabled
      // state still follows the Disabled flag.
      if (isCommandBar)
      {
        if (uiState.HasFlag(UIState.Hidden))
          ELOComServerStack.MainForm.RibbonVisibility = DevExpress.XtraBars.Ribbon.RibbonVisibility.Hidden;
        else
          ELOComServerStack.MainForm.RibbonVisibility = DevExpress.XtraBars.Ribbon.RibbonVisibility.Visible;
      }
      else
        control.Visible = !uiState.HasFlag(UIState.Hidden);
    }
  }
}
