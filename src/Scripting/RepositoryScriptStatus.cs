using System.Collections.Generic;

namespace ECMCommander.Scripting
{
    /// <summary>
    /// Captures whether IScript repository lookup worked and what was found after opening the archive.
    /// </summary>
    internal sealed class RepositoryScriptStatus
    {
        /// <summary>
        /// State of the repository lookup for the UI caption and warning text.
        /// </summary>
        public RepositoryScriptState State { get; set; }

        /// <summary>
        /// Short caption displayed on hosts that show repository state.
        /// </summary>
        public string Caption { get; set; }
        /// <summary>
        /// Both lists start out empty, so callers can add items without checking for null.
        /// </summary>
        public List<RepositoryScriptInfo> Scripts { get; set; } = new List<RepositoryScriptInfo>();
        public List<string> Messages { get; set; } = new List<string>();

        /// <summary>
        /// Java source packages mirrored into the repository Advanced tree.
        /// </summary>
        public List<RepositoryScriptJavaImport> JavaImports { get; set; } = new List<RepositoryScriptJavaImport>();
    }
}
