using System;
using System.IO;

namespace ECMCommander
{
    /// <summary>
    /// Schreibt Fehler, die den Start der Anwendung stoeren, in
    /// %APPDATA%\ECMCommander\Logs\crash_&lt;Zeit&gt;.log.
    /// </summary>
    public static class CrashHelper
    {
        public static string LogDirectory
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ECMCommander", "Logs"); }
        }

        /// <summary>
        /// Protokolliert einen Fehler bei der Initialisierung des Hauptfensters; liefert die Datei.
        /// Ein Fehler beim Schreiben wird ignoriert, damit die Fehlermeldung noch angezeigt wird.
        /// </summary>
        public static string LogMainInitializationException(Exception ex)
        {
            try
            {
                Directory.CreateDirectory(LogDirectory);
                string file = Path.Combine(LogDirectory, "crash_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + ".log");
                File.WriteAllText(file, "Fehler bei der Initialisierung der Hauptanwendung" + Environment.NewLine
                    + "Zeit: " + DateTime.Now.ToString("O") + Environment.NewLine
                    + "Version: " + Program.GetDisplayVersion() + Environment.NewLine
                    + "Betriebssystem: " + Environment.OSVersion + Environment.NewLine + Environment.NewLine
                    + ex);
                return file;
            }
            catch
            {
                return null;
            }
        }
    }
}
