/*
 * Shows the progress of a WorkerThread job and closes itself when the job ends. The job is started
 * only once the form has been shown, so the window handle exists when progress arrives. Progress
 * and finish events may come from another thread and are posted to the UI thread with BeginInvoke.
 * Cancel only asks the job to stop; the dialog stays open until Finished fires, and finish derives
 * the dialog result from TerminateFlag at that point.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace ECMCommander.UI
{
    /// <summary>
    /// Progress of a WorkerThread job: starts it when shown, shows steps and
    /// items, cancels on request and closes when the job has ended
    /// (DialogResult OK, after a cancel Cancel; an error of the job is reported).
    /// </summary>
    public class ProgressDialog : XtraForm
    {
        private readonly WorkerThread m_thread;
        private readonly Label m_lblStep;
        private readonly ProgressBar m_barStep;
        private readonly Label m_lblItem;
        private readonly ProgressBar m_barItem;
        private readonly SimpleButton m_btnCancel;
        /// <summary>
        /// Set by finish on the UI thread so that its own Close call gets past OnFormClosing.
        /// </summary>
        private bool m_finished;

        public ProgressDialog(WorkerThread thread)
        {
            m_thread = thread;
            Text = "Bitte warten ...";
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(440, 170);
            m_lblStep = new Label { Location = new Point(12, 12), Size = new Size(416, 18) };
            m_barStep = new ProgressBar { Location = new Point(12, 32), Size = new Size(416, 18) };
            m_lblItem = new Label { Location = new Point(12, 62), Size = new Size(416, 18) };
            m_barItem = new ProgressBar { Location = new Point(12, 82), Size = new Size(416, 18) };
            m_btnCancel = new SimpleButton { Text = "Abbrechen", Location = new Point(328, 126), Size = new Size(100, 28) };
            m_btnCancel.Click += (s, e) =>
            {
                // Disabling the button keeps Terminate from being requested twice; the next
                // progress update replaces this text with the job's item text.
                m_btnCancel.Enabled = false;
                m_lblItem.Text = "Wird abgebrochen ...";
                m_thread.Terminate();
            };
            Controls.AddRange(new Control[] { m_lblStep, m_barStep, m_lblItem, m_barItem, m_btnCancel });
            m_thread.ProgressChanged += thread_ProgressChanged;
            m_thread.Finished += thread_Finished;
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Starting in OnShown ensures the handle exists, because events that arrive before it
            // exists are dropped by the IsHandleCreated checks.
            m_thread.Start();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // While the job is running, only its end closes the dialog.
            if (!m_finished && m_thread.IsRunning)
            {
                // A close request while the job runs is turned into a cancel request; finish
                // closes the form once the job has ended.
                e.Cancel = true;
                m_thread.Terminate();
            }
            base.OnFormClosing(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The handlers are removed so a thread that outlives the form no longer calls into
                // it.
                m_thread.ProgressChanged -= thread_ProgressChanged;
                m_thread.Finished -= thread_Finished;
            }
            base.Dispose(disposing);
        }

        private void thread_ProgressChanged(object sender, EventArgs e)
        {
            // BeginInvoke posts the update without blocking the job; events arriving before the
            // handle exists or after disposal are dropped.
            if (IsHandleCreated && !IsDisposed)
                BeginInvoke((Action)showProgress);
        }

        private void showProgress()
        {
            m_lblStep.Text = m_thread.StepText ?? string.Empty;
            setBar(m_barStep, m_thread.StepValue, m_thread.StepCount);
            m_lblItem.Text = m_thread.ItemText ?? string.Empty;
            setBar(m_barItem, m_thread.ItemValue, m_thread.ItemCount);
        }

        private static void setBar(ProgressBar bar, int value, int count)
        {
            // Maximum is at least 1 and Value is clamped into 0..Maximum, e.g. count 0 with value
            // 5 gives Maximum 1 and Value 1.
            bar.Maximum = Math.Max(1, count);
            bar.Value = Math.Max(0, Math.Min(bar.Maximum, value));
        }

        private void thread_Finished(object sender, EventArgs e)
        {
            if (IsHandleCreated && !IsDisposed)
                BeginInvoke((Action)finish);
        }

        private void finish()
        {
            // Set before Close so OnFormClosing lets the dialog close.
            m_finished = true;
            showProgress();
            if (m_thread.Error != null)
                XtraMessageBox.Show(this, "Fehler: " + m_thread.Error.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            // A requested termination gives Cancel even if the job finished its work; an error
            // without termination still gives OK after the message.
            DialogResult = m_thread.TerminateFlag ? DialogResult.Cancel : DialogResult.OK;
            Close();
        }
    }
}
