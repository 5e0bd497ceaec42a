using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using ECMCommander.Interfaces;
using log4net;

namespace ECMCommander
{
    /// <summary>
    /// Die Client-Plugins: jede oeffentliche Klasse mit IClientExtensibility und parameterlosem
    /// Konstruktor aus den DLLs des Plugin-Ordners, unter ihrem vollen Typnamen.
    /// </summary>
    public static class ClientPluginManager
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static Dictionary<string, IClientExtensibility> Plugins { get; } = new Dictionary<string, IClientExtensibility>();

        /// <summary>
        /// Laedt die Plugins des Ordners; ein fehlender Ordner bedeutet keine Plugins, eine
        /// fehlerhafte DLL wird protokolliert und uebersprungen.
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
