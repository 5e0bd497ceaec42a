using System;
using System.IO;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Scripting;
using ECMCommander.Configuration;

namespace ECMCommander.Scripting
{
    /// <summary>
    /// Ermittelt nach der Anmeldung an ein Profil die Skripte seines Repositorys und haelt ihren
    /// Stand (RepositoryScriptStatus) fuer die Anzeige im Hauptfenster.
    /// </summary>
    internal sealed class RepositoryScriptRuntimeManager
    {
        /// <summary>Der Stand des zuletzt gestarteten Profils.</summary>
        public RepositoryScriptStatus Status { get; private set; } = new RepositoryScriptStatus { State = RepositoryScriptState.Disabled, Caption = "Skripte: -" };

        /// <summary>Der Stand hat sich geaendert.</summary>
        public event EventHandler StatusChanged;

        /// <summary>
        /// Liest die Skripte der Verbindung neu ein. Ohne ELO-Verbindung ist der Stand Disabled,
        /// ein Fehler beim Lesen ergibt Problem mit der Meldung.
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
