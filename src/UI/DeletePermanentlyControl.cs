/*
 * Hosts a warning text and a confirmation checkbox inside a modal dialog. When the user confirms
 * with OK and the box is ticked, it asks the index server to start its cleanup job, registers the
 * returned job state with the job manager and reports the count processed so far. The dialog's
 * FormClosing handler is the only path into the cleanup. Any other dialog result closes without
 * action, and a missing tick or a failed start keeps the dialog open.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Belveza.Forms;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using DevExpress.XtraEditors;
using ECMCommander.Interfaces;
using EloixClient.IndexServer;

namespace ECMCommander.UI
{
    /// <summary>
    /// Permanent deletion: after confirmation, all entries of the repository marked as deleted
    /// are removed by the server's cleanup job; the job appears in the job view.
    /// </summary>
    public class DeletePermanentlyControl : XtraUserControl
    {
        /// <summary>
        /// Read by the dialog's FormClosing handler, which is why it is a field and not a local.
        /// </summary>
        private readonly CheckBox m_confirm;

        public DeletePermanentlyControl()
        {
            Label text = new Label
            {
                Dock = DockStyle.Top,
                Height = 70,
                Padding = new Padding(8),
                Text = "Alle als gelöscht markierten Einträge werden endgültig aus dem Repository entfernt. Dies kann nicht rückgängig gemacht werden."
            };
            m_confirm = new CheckBox { Dock = DockStyle.Top, Text = "Ja, gelöschte Einträge endgültig entfernen", Padding = new Padding(8, 0, 0, 0), Height = 30 };
            // Top-docked controls stack in reverse order of adding, so the checkbox added first
            // ends up below the warning text.
            Controls.Add(m_confirm);
            Controls.Add(text);
        }

        /// <summary>The dialog for permanent deletion.</summary>
        public static ModalDialog CreateModalDialog()
        {
            DeletePermanentlyControl control = new DeletePermanentlyControl();
            ModalDialog dlg = new ModalDialog { Text = "Endgültig löschen", TextGroupControl = "Papierkorb leeren", ClientSize = new Size(460, 190) };
            dlg.MainControl = control;
            dlg.FormClosing += (s, e) =>
            {
                // Cancel or closing the window skips all checks and starts nothing.
                if (dlg.DialogResult != DialogResult.OK)
                    return;
                if (!control.m_confirm.Checked)
                {
                    XtraMessageBox.Show("Bitte bestätigen Sie das endgültige Löschen.", "Endgültig löschen", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    // Cancelling the close keeps the dialog open, so the user can tick the box or
                    // leave with Cancel.
                    e.Cancel = true;
                    return;
                }
                // A false result from the start keeps the dialog open; true lets it close with OK.
                e.Cancel = !control.startCleanup();
            };
            return dlg;
        }

        private bool startCleanup()
        {
            // Without the index server interface the method returns false without a message, so OK
            // just leaves the dialog open.
            IELOHasIxInterface ix = AppEngine.IXWrapperInterface as IELOHasIxInterface;
            if (ix == null)
                return false;
            try
            {
                JobState state = ix.IndexServer.cleanupStart();
                ELOJobManager.AddJob(new ELOJobStateHolder { State = state, IsCleanup = true });
                // The state is the one returned at the start, so the count and the running flag
                // describe that moment; while jobRunning is true the text ends in "(läuft noch).".
                XtraMessageBox.Show("Endgültiges Löschen gestartet: " + state.countProcessed + " Eintrag/Einträge entfernt" + (state.jobRunning ? " (läuft noch)." : "."), "Endgültig löschen", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return true;
            }
            catch (Exception ex)
            {
                // Any exception from starting or registering the job is shown here and turns into
                // false instead of propagating.
                XtraMessageBox.Show("Fehler beim endgültigen Löschen: " + ex.Message, "PROBLEM", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
        }
    }
}
