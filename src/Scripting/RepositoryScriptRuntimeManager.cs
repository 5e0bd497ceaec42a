using System;
using System.IO;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Scripting;
using ECMCommander.Configuration;

namespace ECMCommander.Scripting
{
    /// <summary>
    /// After the login to a profile, finds the scripts of its repository and keeps their
    /// status (RepositoryScriptStatus) for display in the main window.
    /// </summary>
    internal sealed class RepositoryScriptRuntimeManager
    {
        /// <summary>The status of the profile started last.</summary>
        public RepositoryScriptStatus Status { get; private set; } = new RepositoryScriptStatus { State = RepositoryScriptState.Disabled, Caption = "Skripte: -" };

        /// <summary>The status has changed.</summary>
        public event EventHandler StatusChanged;

        /// <summary>
        /// Reads the scripts of the connection again. Without an ELO connection the status is Disabled,
        /// an error while reading gives Problem with the message.
        /// </summary>
        public RepositoryScriptStatus Start(ConnectionProfile profile, IELOIXWrapper wrapper)
        {
            string profileName = profile != null ? OpenConnectionRegistry.GetDisplayName(profile) : string.Empty;
            RepositoryScriptStatus status = new RepositoryScriptStatus();
            if (!(wrapper is ELOIXWrapper))
            {
                status.State = RepositoryScriptState.Disabled;
                status.Caption = "Skripte: -";
            }
            else
            {
                status.State = RepositoryScriptState.Processing;
                try
                {
                    ScriptManager manager = ((ELOIXWrapper)wrapper).ScriptManager;
                    manager.RefreshScripts();
                    foreach (ELOScript script in manager.Scripts)
                    {
                        status.Scripts.Add(new RepositoryScriptInfo
                        {
                            ProfileName = profileName,
                            Name = script.Name,
                            ObjectId = script.ObjectID,
                            Guid = script.ObjectID,
                            Kind = Path.GetExtension(!string.IsNullOrEmpty(script.Path) ? script.Path : script.Name ?? string.Empty).TrimStart('.'),
                            Status = RepositoryScriptState.Ready.ToString(),
                            LocalPath = script.Path
                        });
                    }
                    status.State = status.Scripts.Count > 0 ? RepositoryScriptState.Ready : RepositoryScriptState.Info;
                    status.Caption = "Skripte: " + status.Scripts.Count;
                    if (status.Scripts.Count == 0)
                        status.Messages.Add("Im Repository von " + profileName + " sind keine Skripte vorhanden.");
                }
                catch (Exception ex)
                {
                    status.State = RepositoryScriptState.Problem;
                    status.Caption = "Skripte: Fehler";
                    status.Messages.Add(ex.Message);
                }
            }

            Status = status;
            if (StatusChanged != null)
                StatusChanged(this, EventArgs.Empty);
            return status;
        }
    }
}
