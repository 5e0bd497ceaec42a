/*
 * Collects general WinForms helpers used across the application. A Ctrl+B key check saves a PNG
 * capture of a form under the user's application data folder. A thread-marshalling class runs
 * reflection calls and property reads or writes on the thread that owns an ISynchronizeInvoke. A
 * static utility class covers colour packing, deep cloning, tree checking, registry and ODBC
 * lookups, MD5 hashing, the clipboard, prompts and process start. A thin name/value collection
 * closes the file.
 */
using ECMCommander.Interfaces;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using log4net;
using System.ComponentModel;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using DevExpress.XtraEditors;
using System.Linq;
using Microsoft.Win32;
using DevExpress.XtraNavBar;
using System.Drawing;
namespace ECMCommander
{
    public static class ScreenshotHelper
    {
		// --- Screenshot-Tool (Ctrl+B) -----------------------------------------

		#region Screenshot

		public static bool HandleCmdKey(Form form, Keys keyData)
        {
            // keyData carries every modifier that is held, so only the exact Ctrl+B combination
            // matches; Ctrl+Shift+B returns false and is left to the caller's normal key handling.
            if (keyData != (Keys.B | Keys.Control))
                return false;
            Capture(form);
            return true;
        }

        /// <summary>
        /// Any failure, such as folder creation or the capture itself, is caught and shown to the
        /// user in a message box, so this method never throws to its caller.
        /// </summary>
        public static void Capture(Form form)
        {
            try
            {
                var dir = System.IO.Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    "ECMCommander", "Screenshots");
                System.IO.Directory.CreateDirectory(dir);
                // The name has the form FormType_User_timestamp.png with the timestamp to the
                // second, so two captures of the same form by the same user within one second get
                // the same path.
                var fileName = string.Format("{0}_{1}_{2}.png",
                    SanitizeFileNamePart(form.GetType().Name),
                    SanitizeFileNamePart(Environment.UserName),
                    DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"));

                var path = System.IO.Path.Combine(dir, fileName);
                var capture = new Belveza.Forms.ScreenCapture();
                capture.CaptureWindowToFile(form.Handle, path, System.Drawing.Imaging.ImageFormat.Png);

                // The dialog is owned by the captured form, so it opens after the capture has been
                // taken.
                DevExpress.XtraEditors.XtraMessageBox.Show(form,
                    "Screenshot gespeichert:" + Environment.NewLine + path,
                    "Screenshot", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                DevExpress.XtraEditors.XtraMessageBox.Show(form,
                    "Fehler beim Erstellen des Screenshots: " + ex.Message, "Screenshot");
            }
        }

        private static string SanitizeFileNamePart(string value)
        {
            if (string.IsNullOrEmpty(value))
                return "Unbekannt";
            foreach (var c in System.IO.Path.GetInvalidFileNameChars())
                value = value.Replace(c, '_');
            return value;
        }
        #endregion
    }

    /// <summary>
    /// CreateInstance itself does no marshalling: it runs on whichever thread calls it and needs a
    /// public parameterless constructor on the type.
    /// </summary>
    public class ThreadActivator : Control
    {

        public object CreateInstance(Type type)
        {
            return Activator.CreateInstance(type);
        }
    } //----------------------------- INVOKE ----------------------------- 


    /// <summary>
    /// Each public method first checks InvokeRequired; when it is true, the method re-invokes
    /// itself synchronously through the sync object, so the reflection work always runs on the
    /// owning thread and the result returns to the caller.
    /// </summary>
    public class ThreadSafePropertySetter
    {

        public delegate object CallMethodDelegate(object hostClass, string methodName, object[] methodParams);

        public delegate void SetCtrlPropertyDelegate(object ctrl, string propName, Object propValue);

        public delegate object GetCtrlPropertyDelegate(object ctrl, string propName);

        /// <summary>
        /// The thread owner against which every call is marshalled; it must be non-null before any
        /// method is used.
        /// </summary>
        private System.ComponentModel.ISynchronizeInvoke m_syncInvokeObject;

        public ThreadSafePropertySetter(System.ComponentModel.ISynchronizeInvoke syncObject)
        {
            this.m_syncInvokeObject = syncObject;
        }

        public object CallMethod(object hostClass, string methodName, object[] methodParams)
        {
            object returnValue;
            System.Reflection.MethodInfo methodToCall = default(System.Reflection.MethodInfo);
            if (m_syncInvokeObject.InvokeRequired)
            {
                returnValue = m_syncInvokeObject.Invoke(new CallMethodDelegate(CallMethod), new object[] {
				hostClass,
				methodName,
				methodParams
			});
            }
            else
            {

                // With no arguments, only an overload that takes exactly zero parameters is looked
                // up.
                if (methodParams == null || methodParams.Length == 0)
                    methodToCall = hostClass.GetType().GetMethod(methodName, new Type[] { });
                else
                {
                    try
                    {
                        // A single method of that name is taken as it is; only when the name is
                        // overloaded does the loop below pick the first overload whose parameter
                        // count matches, without comparing parameter types.
                        methodToCall = hostClass.GetType().GetMethod(methodName);
                    }
                    catch (System.Reflection.AmbiguousMatchException)
                    {
                        // there are overloaded functions -> iterate
                        foreach (System.Reflection.MethodInfo method in hostClass.GetType().GetMethods())
                        {
                            if (method.Name.Equals(methodName))
                            {
                                if (method.GetParameters().Length == methodParams.Length)
                                {
                                    methodToCall = method;
                                    break;
                                }
                            }
                        }
                        if (methodToCall == null)
                            throw new Exception("Cannot find method " + methodName + " with " + methodParams.Length + " parameters");
                    }
                }


                returnValue = null;
                // A method that is not found returns null instead of throwing; exceptions thrown
                // inside the invoked method arrive wrapped in a TargetInvocationException.
                if (methodToCall != null)
                {
                    returnValue = methodToCall.Invoke(hostClass, methodParams);
                }
            }
            return returnValue;
        }

        public object GetCtrlProperty(object ctrl, string propName)
        {
            object returnValue = null;
            if (m_syncInvokeObject.InvokeRequired)
            {
                returnValue = m_syncInvokeObject.Invoke(new GetCtrlPropertyDelegate(GetCtrlProperty), new object[] {
				ctrl,
				propName
			});
            }
            else
            {

                // Only public properties are found; a missing property gives null, so null cannot
                // be told apart from a property whose value is null.
                System.Reflection.PropertyInfo propToSet = ctrl.GetType().GetProperty(propName);
                if (propToSet != null)
                {
                    returnValue = propToSet.GetValue(ctrl, null);
                }


            }
            return returnValue;
        }

        /// <summary>
        /// The generic parameter only lets callers pass typed values; the value is boxed and handed
        /// on as object.
        /// </summary>
        public void SetCtrlProperty<templ>(object ctrl, string propName, templ propValue)
        {
            SetObjectProperty(ctrl, propName, propValue);
        }

        public void SetObjectProperty(object obj, string propName, object propValue)
        {

            if (m_syncInvokeObject.InvokeRequired)
            {
                // The delegate targets SetCtrlProperty<object>, which matches
                // SetCtrlPropertyDelegate; on the owning thread it calls back into this method,
                // where InvokeRequired is now false.
                m_syncInvokeObject.Invoke(new SetCtrlPropertyDelegate(SetCtrlProperty<object>), new object[] {
				obj,
				propName,
				propValue
			});
            }
            else
            {

                System.Reflection.PropertyInfo propToSet = obj.GetType().GetProperty(propName);
                // A property name that does not exist is silently ignored.
                if (propToSet != null)
                {
                    // If we should set an empty or null object
                    if (propValue == null)
                        propToSet.SetValue(obj, null, null);
                    else
                        propToSet.SetValue(obj, propValue, null);
                }

            }
        }
    }

    public class Utils
    {
        /// <summary>
        /// The logger is named after Utils, because the declaring type of the static initializer is
        /// this class.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Win32 imports for reading and moving the mouse cursor in screen coordinates.
		/// </summary>
		[DllImport("user32.dll")]
        internal static extern bool GetCursorPos(out Point lpPoint);

        [DllImport("user32.dll")]
        internal static extern int SetCursorPos(int x, int y);

        /// <summary>
        /// Deletes only the files directly in the folder and leaves subfolders alone; a file that
        /// cannot be deleted is skipped, so the rest are still tried.
        /// </summary>
        public static void CleanDirectory(string dirName)
        {
            string[] files = System.IO.Directory.GetFiles(dirName);
            for (int i = 0; i < files.Length; i++)
            {
                try
                {
                    System.IO.File.Delete(files[i]);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Unpacks a 0xRRGGBB integer into an opaque colour: 0x123456 gives R=0x12, G=0x34, B=0x56.
        /// </summary>
        public static System.Drawing.Color ConvertRGBColor(int rgb)
        {
            int R = (rgb >> 16) & 0x000000FF;
            int G = (rgb >> 8) & 0x000000FF;
            int B = (rgb >> 0) & 0x000000FF;
            System.Drawing.Color color;
            color = System.Drawing.Color.FromArgb(255, R, G, B);
            return color;
        }

        /// <summary>
        /// Reads the integer with the bytes in the opposite order, as 0xBBGGRR: 0x123456 gives
        /// R=0x56, G=0x34, B=0x12.
        /// </summary>
        public static System.Drawing.Color ConvertRGBColorRev(int rgb)
        {
            int R = (rgb >> 16) & 0x000000FF;
            int G = (rgb >> 8) & 0x000000FF;
            int B = (rgb >> 0) & 0x000000FF;
            System.Drawing.Color color;
            color = System.Drawing.Color.FromArgb(255, B, G, R);
            return color;
        }

        /// <summary>
        /// Inverse of ConvertRGBColor; the alpha channel is dropped, so a round trip always returns
        /// an opaque colour.
        /// </summary>
        public static int ToRGBColor(System.Drawing.Color color)
        {
            int rgb = color.R << 16 | color.G << 8 | color.B;
            return rgb;
        }

        /// <summary>
        /// Makes a deep copy by serialising to memory and deserialising again; every object in the
        /// graph must be marked serialisable or Serialize throws.
        /// </summary>
        public static object CloneObject(object graph)
        {
            object result = null;
            MemoryStream memStream = new MemoryStream();
            BinaryFormatter binaryFormatter = new BinaryFormatter();
            binaryFormatter.Serialize(memStream, graph);
            memStream.Position = 0L;
            result = binaryFormatter.Deserialize(memStream);
            memStream.Close();
            return result;
        }

        /// <summary>
        /// Recursively sets every descendant to the flag; the parent node's own checked state is
        /// not changed.
        /// </summary>
        public static void CheckChildrenNodes(TreeNode parentNode, bool checkflag)
        {
            foreach (TreeNode node in parentNode.Nodes)
            {
                node.Checked = checkflag;
                if (node.Nodes.Count > 0)
                {
                    CheckChildrenNodes(node, checkflag);
                }
            }
        }

        public static bool ContainsElement(int[] intArray, int value)
        {
            bool result = false;
            for (int i = 0; i < intArray.Length; i++)
            {
                if (intArray[i] == value)
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Uses the invalid path characters, not the file-name ones, so separators such as '\' and
        /// ':' are kept.
        /// </summary>
        public static string EscapeFileName(string fileName)
        {
            foreach (char ch in Path.GetInvalidPathChars())
            {
                fileName = fileName.Replace(ch.ToString(), "_");
            }
            return fileName;
        }

        /// <summary>
        /// Merges the ODBC data source names of the current user and the machine, drops duplicates
        /// and returns them sorted.
        /// </summary>
        public static string[] GetDataSourceNames()
        {
            string subKeyName = @"SOFTWARE\ODBC\ODBC.INI";
            RegistryKey[] hives = new RegistryKey[]
            {
                Registry.CurrentUser,
                Registry.LocalMachine
            };
            List<string> nameList = new List<string>();
            for (int i = 0; i < hives.Length; i++)
            {
                string[] result = hives[i].OpenSubKey(subKeyName).GetSubKeyNames();
                for (int j = 0; j < result.Length; j++)
                    if (!nameList.Contains(result[j]))
                        nameList.Add(result[j]);
            }
            nameList.Sort();
            return nameList.ToArray();
        }

        public static NavBarGroup GetDragGroup(NavBarControl nbc, DragEventArgs e)
        {
            // DragEventArgs coordinates are in screen space and must be converted to client space
            // before the hit test; the result is null when the point is not over a group.
            Point pt = new Point(e.X, e.Y);
            NavBarGroup group = null;
            pt = nbc.PointToClient(pt);
            NavBarHitInfo hitInfo = nbc.CalcHitInfo(pt);
            if (hitInfo.InGroup)
            {
                group = hitInfo.Group;
            }
            return group;
        }

        public static string GetFileTypeDescription(string ext)
        {
            // "pdf" and ".pdf" are treated the same, and the fallback reads "Unbekannter Dateityp
            // PDF".
            if (!ext.StartsWith("."))
                ext = "." + ext;
            string description = "Unbekannter Dateityp " + ext.Substring(1).ToUpper();
            try
            {
                // The extension key's default value is the ProgID, and that ProgID key's default
                // value is the readable type name; an empty type name falls back to the ProgID,
                // and any registry error keeps the fallback.
                RegistryKey key = Registry.ClassesRoot.OpenSubKey(ext);
                if (key != null)
                {
                    string progId = (string)key.GetValue("");
                    key.Close();
                    key = Registry.ClassesRoot.OpenSubKey(progId);
                    if (key != null)
                    {
                        string typeName = (string)key.GetValue("");
                        if (string.IsNullOrEmpty(typeName))
                            description = progId;
                        else
                            description = typeName;
                    }
                }
            }
            catch (Exception)
            {
            }
            return description;
        }

        public static Stream GetResourceStream(string resName)
        {
            string assemblyName = System.Reflection.Assembly.GetEntryAssembly().GetName().Name;
            // Resource names are prefixed with the entry assembly's name, so "Images.logo.png" in
            // an assembly named "App" becomes "App.Images.logo.png"; the stream is null when no
            // such resource exists.
            string fullName = string.Format("{0}.{1}", assemblyName, resName);
            Stream stream = System.Reflection.Assembly.GetEntryAssembly().GetManifestResourceStream(fullName);
            return stream;
        }

        public static bool IsEmptyString(string svalue)
        {
            bool result = false;
            if (svalue == null || svalue == string.Empty)
                result = true;
            return result;
        }

        /// <summary>
        /// Only the ASCII digits 0-9 count, so "007" is true, while "-1", "1.5", "" and null are
        /// all false.
        /// </summary>
        public static bool IsNumeric(string svalue)
        {
            bool result = true;
            if (svalue != null && svalue.Length > 0)
            {
                for (int i = 0; i < svalue.Length; i++)
                {
                    if (svalue[i] < '0' || svalue[i] > '9')
                    {
                        result = false;
                        break;
                    }
                }
            }
            else
                result = false;
            return result;
        }

        /// <summary>
        /// Get MD5 hash string from a file
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string MD5(string fileName)
        {
            // The file is opened read-only and closed when hashing ends, even if hashing throws.
            using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                return MD5(stream);
            }
        }

        /// <summary>
        /// Get MD5 hash string from a stream
        /// </summary>
        /// <param name="stm"></param>
        /// <returns></returns>
        public static string MD5(Stream stm)
        {
            // Get MD5
            MD5CryptoServiceProvider cryptoProvider = new MD5CryptoServiceProvider();
            // Hashes from the stream's current position to its end; the 16-byte digest becomes 32
            // lowercase hex characters without dashes.
            byte[] md5Data = cryptoProvider.ComputeHash(stm);
            string md5 = string.Empty;
            md5 = BitConverter.ToString(md5Data).Replace("-", "").ToLower();
            return md5;
        }

        public static string PromptText(string prompt, string caption)
        {
            return Utils.PromptText(prompt, caption, "");
        }

        /// <summary>
        /// Runs on a pool thread after a one-second delay and prepares every declared method of
        /// every type in the executing assembly; the first exception ends the whole pass silently.
        /// </summary>
        public static void PreJitControls()
        {
            // PreJit all forms and controls
            ThreadPool.QueueUserWorkItem(new WaitCallback(t =>
            {
                Thread.Sleep(1000);
                try
                {
                    foreach (System.Type type in System.Reflection.Assembly.GetExecutingAssembly().GetTypes())
                    {
                        foreach (var method in type.GetMethods(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.DeclaredOnly | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static))
                        {
                            System.Runtime.CompilerServices.RuntimeHelpers.PrepareMethod(method.MethodHandle);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            ));
        }

        /// <summary>
        /// Returns the entered text only when the dialog closes with OK, and null otherwise, so
        /// callers can tell cancel apart from empty input.
        /// </summary>
        public static string PromptText(string prompt, string caption, string def)
        {

            string result = null;
            using (ECMCommander.FormPrompt fp = new ECMCommander.FormPrompt())
            {
                fp.PromptCaption = prompt;
                fp.PromptText = def;
                fp.Text = caption;
                if (fp.ShowDialog() == DialogResult.OK)
                {
                    result = fp.PromptText;
                }
            }
            return result;
        }

        public static void SetClipboardBase64(string fileName)
        {
            // FileShare.Read lets other readers keep the file open while it is copied.
            FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            SetClipboardBase64(fs);
            fs.Close();
        }

        public static void SetClipboardBase64(Stream stm)
        {
            // The buffer is sized from the stream's total length, and Convert.ToInt32 throws for
            // streams over int.MaxValue bytes; the base64 text goes onto the clipboard as a plain
            // string.
            byte[] buffer = new byte[Convert.ToInt32(stm.Length)];
            stm.Read(buffer, 0, buffer.Length);
            string data = Convert.ToBase64String(buffer);
            Clipboard.SetDataObject(data);
        }

        public static void ShellExecute(string fileName)
        {
            Process process = new Process();
            process.StartInfo.FileName = fileName;
            // Shell execution lets documents and URLs open in their associated program rather than
            // requiring an executable.
            process.StartInfo.UseShellExecute = true;
            process.Start();
        }

		public static bool SetIEEmulationVersion(int verId)
		{
			// The registry value is keyed by the executable's file name, so the setting applies
			// only to this program.
			string appname = System.IO.Path.GetFileName(System.Reflection.Assembly.GetEntryAssembly().Location);
			bool bResult = false;
			try
			{
				// CreateSubKey opens the key or creates it if it is missing; on error the failure
				// is logged and false is returned.
				using (var key = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION"))
				{
					key.SetValue(appname, verId);
				}
				bResult = true;
			}
			catch (Exception ex)
			{
				if (log.IsErrorEnabled) log.Error("Error setting IE emulation version: ", ex);
			}
			return bResult;
		}
    }

    /// <summary>
    /// BaseAdd allows duplicate names; lookup by name then returns the first match, while lookup by
    /// index reaches every entry.
    /// </summary>
    public class WixCollection : System.Collections.Specialized.NameObjectCollectionBase
    {
        public void Add(string name, Object val)
        {
            BaseAdd(name, val);
        }

        public string[] AllKeys
        {
            get { return BaseGetAllKeys(); }
        }

        public object this[string name]
        {
            get { return BaseGet(name); }
            // Setting a name that is not yet present adds a new entry.
            set { BaseSet(name, value); }
        }

        public object this[int index]
        {
            get { return BaseGet(index); }
            set { BaseSet(index, value); }
        }
    }

}
