namespace ECMCommander.Scripting
{
    /// <summary>
    /// Represents one JavaClient source package file exported from the repository snapshot.
    /// </summary>
    internal sealed class RepositoryScriptJavaImport
    {
        /// <summary>
        /// Main repository profile that owns the imported package.
        /// </summary>
        public string ProfileName { get; set; }

        /// <summary>
        /// Operational-data script that referenced the import.
        /// </summary>
        public string ScriptName { get; set; }

        /// <summary>
        /// Script kind that declared the import, such as repository or javaClient.
        /// </summary>
        public string Kind { get; set; }

        /// <summary>
        /// Relative path of the exported .java source file in the repository scripting tree.
        /// </summary>
        public string PackagePath { get; set; }
    }
}
