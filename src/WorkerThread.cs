using System;
using System.Threading;

namespace ECMCommander
{
    /// <summary>
    /// A job on its own thread with progress on two levels: steps (e.g. tasks)
    /// and items per step (e.g. records). The subclass writes ThreadProc, reports the
    /// progress with SetStep.../SetItem..., checks TerminateFlag and calls FireFinished at the end.
    /// A progress dialog watches ProgressChanged and Finished and cancels with Terminate.
    /// </summary>
    public abstract class WorkerThread
    {
        private Thread m_thread = null;
        private volatile bool m_terminateFlag = false;

        /// <summary>The progress has changed (reported on the worker thread).</summary>
        public event EventHandler ProgressChanged;

        /// <summary>The job has ended, also after cancellation or an error (see Error).</summary>
        public event EventHandler Finished;

        public int StepCount { get; private set; }
        public int StepValue { get; private set; }
        public string StepText { get; private set; }
        public int ItemCount { get; private set; }
        public int ItemValue { get; private set; }
        public string ItemText { get; private set; }

        /// <summary>The error ThreadProc stopped with; null when none occurred.</summary>
        public Exception Error { get; private set; }

        public bool IsRunning
        {
            get { return m_thread != null && m_thread.IsAlive; }
        }

        /// <summary>A cancellation was requested; ThreadProc then ends itself.</summary>
        public bool TerminateFlag
        {
            get { return m_terminateFlag; }
        }

        /// <summary>Starts ThreadProc on its own STA thread in the background.</summary>
        public void Start()
        {
            m_terminateFlag = false;
            Error = null;
            m_thread = new Thread(run) { IsBackground = true, Name = GetType().Name };
            m_thread.SetApartmentState(ApartmentState.STA);
            m_thread.Start();
        }

        /// <summary>Requests the cancellation.</summary>
        public void Terminate()
        {
            OnTerminate();
        }

        /// <summary>Waits for the job to end; false when the time runs out.</summary>
        public bool Join(int millisecondsTimeout)
        {
            return m_thread == null || m_thread.Join(millisecondsTimeout);
        }

        private void run()
        {
            try
            {
                ThreadProc();
            }
            catch (Exception ex)
            {
                Error = ex;
                FireFinished();
            }
        }

        protected abstract void ThreadProc();

        /// <summary>Sets TerminateFlag; subclasses add their own cleanup.</summary>
        protected virtual void OnTerminate()
        {
            m_terminateFlag = true;
        }

        protected void SetStepCount(int count)
        {
            StepCount = count;
            FireProgressChanged();
        }

        protected void SetStepValues(string text, int value)
        {
            StepText = text;
            StepValue = value;
            FireProgressChanged();
        }

        protected void SetItemCount(int count)
        {
            ItemCount = count;
            FireProgressChanged();
        }

        protected void SetItemValues(string text, int value)
        {
            ItemText = text;
            ItemValue = value;
            FireProgressChanged();
        }

        private void FireProgressChanged()
        {
            EventHandler handler = ProgressChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        protected void FireFinished()
        {
            EventHandler handler = Finished;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
