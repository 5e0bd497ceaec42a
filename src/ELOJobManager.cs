using System.ComponentModel;
using EloixClient.IndexServer;

namespace ECMCommander
{
    /// <summary>
    /// Ein auf dem Indexserver gestarteter Job und sein zuletzt abgefragter Zustand.
    /// </summary>
    public class ELOJobStateHolder
    {
        public JobState State { get; set; }

        /// <summary>Ein Aufraeum-Job; sein Zustand kommt aus cleanupState statt queryJobState.</summary>
        public bool IsCleanup { get; set; }
    }

    /// <summary>
    /// Die in dieser Sitzung gestarteten Server-Jobs; das Hauptfenster fragt ihren Zustand ab,
    /// solange einer laeuft.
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
