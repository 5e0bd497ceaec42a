// Stand-in for the script manager of the repository wrapper
// (Belveza.Runtime.Wrappers.ELOIndexServerBS.Scripting): the repository's scripts (documents with
// .js or .vbs below Administration), run with Jint for JavaScript; the automation object given to
// RunScript is the script's global "Elo". Errors go to the ScriptErrorManager.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Belveza.Runtime.Scripting;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using EloixClient.Server;
using Jint;
using Jint.Runtime;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Scripting
{
    /// <summary>A script of the repository: its document, local copy and source.</summary>
    public class ELOScript
    {
        private string m_source;

        public ELOScript(ScriptManager manager)
        {
            Manager = manager;
        }

        public ScriptManager Manager { get; }
        public string Name { get; set; }

        /// <summary>GUID of the script document.</summary>
        public string ObjectID { get; set; }

        /// <summary>The local copy of the script.</summary>
        public string Path { get; set; }

        /// <summary>The script text; until set, the text of the local copy.</summary>
        public string SourceCode
        {
            get => m_source ?? (!string.IsNullOrEmpty(Path) && File.Exists(Path) ? File.ReadAllText(Path, Encoding.Default) : string.Empty);
            set => m_source = value;
        }

        public string Extension => System.IO.Path.GetExtension(Path ?? string.Empty);

        public override string ToString() => Name;
    }

    public class ELOScriptCollection : List<ELOScript>
    {
        /// <summary>The script of a name (with or without extension), null when there is none.</summary>
        public ELOScript this[string name]
        {
            get
            {
                if (string.IsNullOrEmpty(name)) return null;
                return this.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase))
                    ?? this.FirstOrDefault(s => string.Equals(s.Name + s.Extension, name, StringComparison.OrdinalIgnoreCase));
            }
        }
    }

    public class ScriptManager
    {
        /// <summary>The global name the automation object has in a script.</summary>
        public const string AutomationObjectName = "Elo";

        private readonly ELOIXWrapper m_wrapper;
        private ELOScriptCollection m_scripts;

        public ScriptManager(ELOIXWrapper wrapper)
        {
            m_wrapper = wrapper;
        }

        private string CacheFolder => System.IO.Path.Combine(m_wrapper.CachePath, "scripts");

        /// <summary>The scripts of the repository, loaded on first use.</summary>
        public ELOScriptCollection Scripts
        {
            get
            {
                if (m_scripts == null)
                {
                    var list = new ELOScriptCollection();
                    collect(m_wrapper.ReadNode(IXRepository.AdministrationGuid), list);
                    m_scripts = list;
                }
                return m_scripts;
            }
        }

        private void collect(ELORepositoryNode folder, ELOScriptCollection list)
        {
            foreach (ELORepositoryNode n in m_wrapper.CollectChildList(folder.GUID, null, true, true))
            {
                if (n.IsFolder)
                    collect(n, list);
                else if (IsScript(n))
                    list.Add(load(n));
            }
        }

        private static bool IsScript(ELORepositoryNode n)
        {
            string ext = n.GetExtension();
            return string.Equals(ext, ".js", StringComparison.OrdinalIgnoreCase) || string.Equals(ext, ".vbs", StringComparison.OrdinalIgnoreCase);
        }

        private ELOScript load(ELORepositoryNode n)
        {
            Directory.CreateDirectory(CacheFolder);
            string file = System.IO.Path.Combine(CacheFolder, n.GUID.Trim('(', ')'));
            m_wrapper.DownloadDocument(n.GUID, ref file);
            return new ELOScript(this) { Name = n.ShortName, ObjectID = n.GUID, Path = file };
        }

        /// <summary>Reads the scripts of the repository again.</summary>
        public void RefreshScripts()
        {
            m_scripts = null;
            m_scripts = Scripts;
        }

        /// <summary>Reads a script document again and replaces it in the list.</summary>
        public ELOScript RefreshScript(ELORepositoryNode node)
        {
            ELORepositoryNode current = m_wrapper.ReadNode(node.GUID);
            if (!IsScript(current)) return null;
            ELOScript script = load(current);
            Scripts.RemoveAll(s => string.Equals(s.ObjectID, current.GUID, StringComparison.OrdinalIgnoreCase));
            Scripts.Add(script);
            return script;
        }

        /// <summary>Runs the repository script of a name; a text that names no script is run as JavaScript source.</summary>
        public void RunScript(string scriptNameOrSource, IntPtr windowHandle, object automationObject)
        {
            ELOScript script = Scripts[scriptNameOrSource] ?? new ELOScript(this) { Name = "Script.js", SourceCode = scriptNameOrSource };
            RunScript(script, windowHandle, automationObject);
        }

        /// <summary>Runs a JavaScript script with the automation object as global "Elo"; other kinds are reported as not runnable.</summary>
        public void RunScript(ELOScript script, IntPtr windowHandle, object automationObject)
        {
            string source = script.SourceCode;
            string ext = script.Extension;
            if (string.IsNullOrEmpty(ext)) ext = System.IO.Path.GetExtension(script.Name ?? string.Empty);
            if (!string.Equals(ext, ".js", StringComparison.OrdinalIgnoreCase))
            {
                report("VBScript kann hier nicht ausgeführt werden (nur JavaScript): " + script.Name, 0, 0, script, source);
                return;
            }
            try
            {
                var engine = new Engine();
                engine.SetValue(AutomationObjectName, automationObject);
                engine.Execute(source, script.Name ?? "script");
            }
            catch (JavaScriptException ex)
            {
                report(ex.Message, ex.Location.Start.Line, ex.Location.Start.Column, script, source);
            }
            catch (Exception ex)
            {
                report(ex.Message, 0, 0, script, source);
            }
        }

        private void report(string message, int line, int column, ELOScript script, string source)
        {
            ScriptErrorManager.GetInstance().RaiseScriptError(this, new ScriptError(message, line, column, new ScriptSource(script.Name, source)));
        }

        /// <summary>Writes all scripts into a zip file, each as name plus extension.</summary>
        public void CompressToZip(string fileName)
        {
            if (File.Exists(fileName)) File.Delete(fileName);
            using (ZipArchive zip = ZipFile.Open(fileName, ZipArchiveMode.Create))
                foreach (ELOScript s in Scripts)
                    using (var w = new StreamWriter(zip.CreateEntry(s.Name + s.Extension).Open(), Encoding.UTF8))
                        w.Write(s.SourceCode);
        }
    }
}
