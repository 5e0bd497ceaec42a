// Stand-in for the maker's Belveza.Runtime.Scripting: the process-wide report of script errors
// (FormCommander and FormScriptEditor listen to it; the script manager of the repository wrapper
// reports through it) and the runner that hands a script file to the Windows Script Host.
using System;
using System.Diagnostics;
using System.IO;

namespace Belveza.Runtime.Scripting
{
    public delegate void ScriptErrorOccuredEventHandler(object sender, ScriptError scriptError);

    /// <summary>The script an error occurred in.</summary>
    public class ScriptSource
    {
        public ScriptSource(string name, string sourceText)
        {
            Name = name;
            SourceText = sourceText;
        }

        public string Name { get; private set; }

        public string SourceText { get; private set; }
    }

    public class ScriptError
    {
        public ScriptError(string message, int lineIndex, int columnIndex, ScriptSource sourceScript)
        {
            Message = message;
            LineIndex = lineIndex;
            ColumnIndex = columnIndex;
            SourceScript = sourceScript;
        }

        public string Message { get; private set; }

        public int LineIndex { get; private set; }

        public int ColumnIndex { get; private set; }

        public ScriptSource SourceScript { get; private set; }
    }

    public class ScriptErrorManager
    {
        private static readonly ScriptErrorManager s_instance = new ScriptErrorManager();

        public static ScriptErrorManager GetInstance()
        {
            return s_instance;
        }

        public event ScriptErrorOccuredEventHandler ScriptErrorOccured;

        /// <summary>Hands the error to every listener.</summary>
        public void RaiseScriptError(object sender, ScriptError scriptError)
        {
            ScriptErrorOccured?.Invoke(sender, scriptError);
        }
    }
}

namespace Belveza.Runtime.Scripting.WindowsScriptHost
{
    /// <summary>
    /// Runs a script file in its own Windows Script Host process. Where there is no Windows Script
    /// Host (any system but Windows), the script error manager reports that.
    /// </summary>
    public static class IndirectScriptRunner
    {
        public static void Run(string scriptPath)
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                Process.Start(new ProcessStartInfo("wscript.exe", "\"" + scriptPath + "\"") { UseShellExecute = false });
                return;
            }

            string text = File.Exists(scriptPath) ? File.ReadAllText(scriptPath) : string.Empty;
            ScriptErrorManager.GetInstance().RaiseScriptError(null, new ScriptError(
                "Der Windows Script Host steht auf diesem System nicht zur Verfügung: " + scriptPath,
                0, 0, new ScriptSource(Path.GetFileName(scriptPath), text)));
        }
    }
}
