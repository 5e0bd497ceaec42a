/*
 * Opens a new e-mail with a subject, a body and attachments, either through Outlook COM automation
 * or through the SendMailXML export of MAPISendMail.dll. The static DLLCallMode picks the route
 * for every call: Auto becomes UseOutlook because IsOutlookInstalled returns true. UseOutlook
 * drives Outlook by late-bound reflection. RunDLL and Direct first write the mail as an XML temp
 * file and then run the export, either through rundll32.exe or by P/Invoke.
 */
using System;
using System.IO;
using DevExpress.XtraEditors;

namespace ECMCommander
{
    #region "Enums"
    #endregion
    #region "MAPISendMail"
    public class MAPISendMail
    {
        /// <summary>
        /// The signature follows the rundll32 entry-point form (window handle, instance handle,
        /// command line, show flag), so the same export serves both the in-process call and the
        /// rundll32 launch.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("MAPISendMail.dll", EntryPoint = "SendMailXML")]
        static extern int SendMailXML(System.IntPtr hwnd, System.IntPtr hinst, string xmlFileName, int nCmdShow);

        /// <summary>
        /// Shared by all callers and read on each send; the default is the rundll32 route.
        /// </summary>
        static DLLCallMode m_dllCallMode = DLLCallMode.RunDLL;
        public static DLLCallMode DLLCallMode
        {
            set { m_dllCallMode = value; }
            get { return m_dllCallMode; }
        }

        public static bool IsOutlookInstalled()
        {
            return true;
        }
        public static void SendMail(string subject, string body, string fileName, string caption)
        {
            // Wraps the single file and caption into one-element arrays, so both overloads share
            // one path.
            SendMail(subject, body, new string[] { fileName }, new string[] { caption });
        }
        public static void SendMail(string subject, string body, string[] fileNames, string[] captions)
        {
            
            DLLCallMode runMode = m_dllCallMode;
            // Only Auto is rewritten here; the Direct check further down reads the field, not this
            // local.
            if (IsOutlookInstalled() && runMode == DLLCallMode.Auto)
            {
                runMode = DLLCallMode.UseOutlook;
            }

            if (runMode == DLLCallMode.UseOutlook)
            {
                Object outlookApplication = null;
                Object mailItem = null;
                try
                {
                    outlookApplication = Activator.CreateInstance(Type.GetTypeFromProgID("Outlook.Application"));
                    // In the Outlook object model, CreateItem with 0 asks for a mail item; nothing
                    // is sent here.
                    mailItem = outlookApplication.GetType().InvokeMember("CreateItem",
                        System.Reflection.BindingFlags.InvokeMethod,
                        null,
                        outlookApplication,
                        new Object[] { 0 });
                    mailItem.GetType().InvokeMember("Subject",
                        System.Reflection.BindingFlags.SetProperty,
                        null,
                        mailItem,
                        new Object[] { subject });
                    mailItem.GetType().InvokeMember("Body",
                        System.Reflection.BindingFlags.SetProperty,
                        null,
                        mailItem,
                        new Object[] { body});

                    // fileNames must not be null; on this route a null array ends up in the catch
                    // below and is shown to the user.
                    for (int i = 0; i < fileNames.Length; i++)
                    {
                        // The caption falls back to the file name when captions is null or too
                        // short; for files {"C:\a\x.pdf", "C:\b\y.txt"} and captions {"Report"}
                        // the captions become "Report" and "y.txt".
                        var caption = Path.GetFileName(fileNames[i]);
                        if (((captions != null)) && captions.Length > i)
                            caption = captions[i];


                        // Attachments.Add gets the source path, the by-value type 1, a 1-based
                        // position (i + 1) and the display caption.
                        mailItem.GetType().InvokeMember("Attachments",
                            System.Reflection.BindingFlags.GetProperty,
                            null,
                            mailItem,
                            null).GetType().InvokeMember("Add",
                            System.Reflection.BindingFlags.InvokeMethod,
                            null,
                            mailItem.GetType().InvokeMember("Attachments",
                            System.Reflection.BindingFlags.GetProperty,
                            null,
                            mailItem,
                            null),
                            new Object[] { fileNames[i], 1, i + 1, caption });
                    }

                    // Display(false) shows the draft without blocking, so the user sends it from
                    // Outlook.
                    mailItem.GetType().InvokeMember("Display",
                        System.Reflection.BindingFlags.InvokeMethod,
                        null,
                        mailItem,
                        new Object[] { false });
                }
                catch (Exception e)
                {
                    DevExpress.XtraEditors.XtraMessageBox.Show("Fehler beim Versenden der E-Mail: " + e.Message, "PROBLEM", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                }
                finally
                {
                    // Releasing in finally drops the COM references even when a step above threw.
                    if (mailItem != null)
                    {
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(mailItem);
                    }
                    if (outlookApplication != null)
                    {
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(outlookApplication);
                    }
                }
            }
            else
            {
                MAPISendMailXmlFile sendMailXml = new MAPISendMailXmlFile();
                sendMailXml.Subject = subject;
                sendMailXml.Body = body;
                for (int i = 0; i < fileNames.Length; i++)
                {
                    var caption = Path.GetFileName(fileNames[i]);
                    if ((captions != null) && captions.Length > i)
                        caption = captions[i];
                    sendMailXml.Files.Add(new MAPISendFile(fileNames[i], caption));
                }
                // The XML file only describes the mail; the DLL reads it by its path.
                string tempFile = sendMailXml.SaveTempFile();
                int result = 0;
                // Direct calls the export in-process with null handles and show flag 1; the result
                // is not checked.
                if (m_dllCallMode == DLLCallMode.Direct)
                    result = SendMailXML((IntPtr)0, (IntPtr)0, tempFile, 1);
                else
                {
                    // Disposing the Process object does not end rundll32, and nothing waits for
                    // it, so this method returns while the mail dialog is still open.
                    using (System.Diagnostics.Process p = new System.Diagnostics.Process())
                    {
                        p.StartInfo.FileName = "rundll32.exe";
                        p.StartInfo.UseShellExecute = false;
                        // The DLL is looked up next to the executing assembly, and the export name
                        // follows the comma, as rundll32 expects.
                        p.StartInfo.Arguments = "\"" + Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "MAPISendMail.dll") + "\",SendMailXML " + tempFile;
                        p.StartInfo.WorkingDirectory = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                        if (!p.Start())
                        {
                            DevExpress.XtraEditors.XtraMessageBox.Show("Error starting RunDll32.exe");
                        }
                    }
                }
            }
        }
    }
    #endregion
}
