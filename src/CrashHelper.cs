using System;
using System.IO;

namespace ECMCommander
{
    /// <summary>
    /// Writes errors that disturb the start of the application to
    /// %APPDATA%\ECMCommander\Logs\crash_&lt;time&gt;.log.
    /// </summary>
    public static class CrashHelper
    {
        public static string LogDirectory
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ECMCommander", "Logs"); }
        }

        /// <summary>
        /// Logs an error during the initialisation of the main window; returns the file.
        /// An error while writing is ignored, so that the error message is still shown.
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
