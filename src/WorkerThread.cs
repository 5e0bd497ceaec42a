using System;
using System.Threading;

namespace ECMCommander
{
    /// <summary>
    /// Eine Arbeit auf eigenem Thread mit Fortschritt in zwei Ebenen: Schritte (z.B. Aufgaben)
    /// und Elemente je Schritt (z.B. Datensaetze). Die Ableitung schreibt ThreadProc, meldet den
    /// Fortschritt mit SetStep.../SetItem..., prueft TerminateFlag und ruft am Ende FireFinished.
    /// Ein Fortschrittsdialog beobachtet ProgressChanged und Finished und bricht mit Terminate ab.
    /// </summary>
    public abstract class WorkerThread
    {
        private Thread m_thread = null;
        private volatile bool m_terminateFlag = false;

        /// <summary>Der Fortschritt hat sich geaendert (auf dem Arbeits-Thread gemeldet).</summary>
        public event EventHandler ProgressChanged;

        /// <summary>Die Arbeit ist beendet, auch nach Abbruch oder Fehler (siehe Error).</summary>
        public event EventHandler Finished;

        public int StepCount { get; private set; }
        public int StepValue { get; private set; }
        public string StepText { get; private set; }
        public int ItemCount { get; private set; }
        public int ItemValue { get; private set; }
        public string ItemText { get; private set; }

        /// <summary>Der Fehler, mit dem ThreadProc abbrach; null, wenn keiner auftrat.</summary>
        public Exception Error { get; private set; }

        public bool IsRunning
        {
            get { return m_thread != null && m_thread.IsAlive; }
        }

        /// <summary>Ein Abbruch wurde angefordert; ThreadProc beendet sich dann selbst.</summary>
        public bool TerminateFlag
        {
            get { return m_terminateFlag; }
        }

        /// <summary>Startet ThreadProc auf einem eigenen STA-Thread im Hintergrund.</summary>
        public void Start()
        {
            m_terminateFlag = false;
            Error = null;
            m_thread = new Thread(run) { IsBackground = true, Name = GetType().Name };
            m_thread.SetApartmentState(ApartmentState.STA);
            m_thread.Start();
        }

        /// <summary>Fordert den Abbruch an.</summary>
        public void Terminate()
        {
            OnTerminate();
        }

        /// <summary>Wartet auf das Ende der Arbeit; false nach Ablauf der Zeit.</summary>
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

        /// <summary>Setzt TerminateFlag; Ableitungen ergaenzen eigene Aufraeumarbeit.</summary>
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
