/*
 * Runs one storage step for a source. A plugin given to the constructor handles it alone;
 * otherwise each loaded client plugin that implements IAutoStoragePlugin is offered the action in
 * turn until one returns true. The action is marked finished on both paths, even when no plugin
 * handled it.
 */
using ECMCommander.Interfaces;
using Belveza.Forms;

namespace ECMCommander.Actions
{
  public class AutoStorageAction : ActionBase, IAutoStorageAction
  {
    private IAutoStorageSource m_source = null;
    private IAutoStoragePlugin m_plugin = null;

    public AutoStorageAction(IAutoStorageSource source, IAutoStoragePlugin plugin = null)
    {
      m_source = source;
      m_plugin = plugin;
    }

    public IAutoStorageSource Source
    {
      get { return m_source; }
    }

    public override void Execute()
    {
      if (m_plugin != null)
      {
        m_plugin.OnStorage(this);
      }
      else
      {
        foreach (var kvp in ClientPluginManager.Plugins)
        {
          IClientExtensibility plugin = kvp.Value;
          if (plugin is IAutoStoragePlugin)
          {
            IAutoStoragePlugin autoStoragePlugin = (IAutoStoragePlugin)plugin;
            bool bHandled = autoStoragePlugin.OnStorage(this);

            // The first plugin that returns true stops the search, so later plugins never see the
            // action.
            if (bHandled)
              break;
          }
        }
      }

      this.Finished = true;
    }

    /// <summary>
    /// Explicit implementations route the interface's progress members to the inherited ActionBase
    /// properties, so a plugin holding only IAutoStorageAction can still report progress.
    /// </summary>
    bool IAutoStorageAction.HasProgress { get => base.HasProgress; set => base.HasProgress = value; }
    string IAutoStorageAction.ProgressText { get => base.ProgressText; set => base.ProgressText = value; }
    int IAutoStorageAction.ProgressValue { get => base.ProgressValue; set => base.ProgressValue = value; }
    int IAutoStorageAction.ProgressMax { get => base.ProgressMax; set => base.ProgressMax = value; }
  }
}
