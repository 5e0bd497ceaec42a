namespace ECMCommander.Scripting
{
    /// <summary>
    /// Represents one line match returned by the repository database search.
    /// </summary>
    internal sealed class RepositoryScriptSearchResult
    {
        public string ProfileName { get; set; }
        public string Name { get; set; }
        public string Kind { get; set; }
        /// <summary>
        /// Line number of the match inside the script, as the search returned it.
        /// </summary>
        public int Line { get; set; }
        public string LineText { get; set; }
        public string LocalPath { get; set; }
    }
}
