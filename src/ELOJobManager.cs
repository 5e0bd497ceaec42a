using System.ComponentModel;
using EloixClient.IndexServer;

namespace ECMCommander
{
    /// <summary>
    /// A job started on the Index Server and its last queried state.
    /// </summary>
    public class ELOJobStateHolder
    {
        public JobState State { get; set; }

        /// <summary>A cleanup job; its state comes from cleanupState instead of queryJobState.</summary>
        public bool IsCleanup { get; set; }
    }

    /// <summary>
    /// The server jobs started in this session; the main window queries their state
    /// while one is running.
    /// </summary>
    public static class ELOJobManager
    {
        public static BindingList<ELOJobStateHolder> JobList { get; } = new BindingList<ELOJobStateHolder>();

        public static void AddJob(ELOJobStateHolder job)
        {
            lock (JobList)
                JobList.Add(job);
        }
    }
}
