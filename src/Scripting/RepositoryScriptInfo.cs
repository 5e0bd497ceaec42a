namespace ECMCommander.Scripting
{
    /// <summary>
    /// Represents a discovered script found in the main repository archive.
    /// </summary>
    internal sealed class RepositoryScriptInfo
    {
        /// <summary>
        /// Profile that owns the archive being inspected.
        /// </summary>
        public string ProfileName { get; set; }

        /// <summary>
        /// Document, sord, or folder name.
        /// </summary>
        public string Name { get; set; }
        public string ObjectId { get; set; }
        public string Guid { get; set; }
        public string Kind { get; set; }
        public string Status { get; set; }
        public string LocalPath { get; set; }
        public string Message { get; set; }

        /// <summary>
        /// Returns a compact display name for tabs and messages.
        /// </summary>
        public override string ToString()
        {
            // Null parts are shown as empty text, for example "Main: Invoice ()" when Kind is
            // null.
            return string.Format("{0}: {1} ({2})", ProfileName, Name, Kind);
        }
    }
}
