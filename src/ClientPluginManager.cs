using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using ECMCommander.Interfaces;
using log4net;

namespace ECMCommander
{
    /// <summary>
    /// The client plugins: every public class with IClientExtensibility and a parameterless
    /// constructor from the DLLs of the plugin folder, under its full type name.
    /// </summary>
    public static class ClientPluginManager
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static Dictionary<string, IClientExtensibility> Plugins { get; } = new Dictionary<string, IClientExtensibility>();

        /// <summary>
        /// Loads the plugins of the folder; a missing folder means no plugins, a
        /// faulty DLL is logged and skipped.
        /// </summary>
        public static void LoadPlugins(string directory)
        {
            if (!Directory.Exists(directory))
                return;
            foreach (string file in Directory.GetFiles(directory, "*.dll"))
            {
                try
                {
                    foreach (Type type in Assembly.LoadFrom(file).GetExportedTypes())
                    {
                        if (!type.IsAbstract && typeof(IClientExtensibility).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
                            Plugins[type.FullName] = (IClientExtensibility)Activator.CreateInstance(type);
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Plugin " + file + " nicht geladen: ", ex);
                }
            }
        }
    }
}
