using Sysworx.Runtime.Scripting;
using Sysworx.Runtime.Wrappers.ELOIndexServerBS.Objects;
using Sysworx.Runtime.Wrappers.ELOIndexServerBS;
using log4net;
using Sysworx.Forms;
using DevExpress.XtraEditors;

namespace ECMCommander.Scripting
{
  /// <summary>
  /// Status states for repository scripts.
  /// </summary>
  enum RepositoryScriptState
  {
    Disabled,
    Processing,
    Ready,
    Info,
    Problem
  }
}
