/*
 * Internal enum with five states: Disabled, Processing, Ready, Info and Problem.
 */
using Belveza.Runtime.Scripting;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using log4net;
using Belveza.Forms;
using DevExpress.XtraEditors;

namespace ECMCommander.Scripting
{
  enum RepositoryScriptState
  {
    Disabled,
    Processing,
    Ready,
    Info,
    Problem
  }
}
