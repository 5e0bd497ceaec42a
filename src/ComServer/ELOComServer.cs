using System;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.ComponentModel;
using System.Threading;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;

using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Scripting;
using ECMCommander.Interfaces;

using log4net;
namespace ECMCommander.ComServer
{
	[ComVisible(true),
	GuidAttribute("46F04742-1C1B-45eb-B508-470E43E3FC22"),
	ProgIdAttribute("FunClient4ELO.Application"),
	ComDefaultInterface(typeof(IELOComServer))]
	public class ELOComServer : IELOComServer
	{
		private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
		private static object m_criticalObject = new object();

		/// <summary>
		/// Declaration of external methods to call from the shell32 dll
		/// </summary>
		[DllImport("shell32.dll")]
		public static extern int ShellExecute(IntPtr hwnd, string lpOperation,
		   string lpFile, string lpParameters, string lpDirectory, int nShowCmd);

		public ELOComOpenSaveDialog OpenSave = new ELOComOpenSaveDialog();

		#region Configuration

		public ELOComServer()
		{
			string test = string.Empty;
			test = "test";

		}

		#endregion

		#region IELOComServer Member


		string IELOComServer.get_OpenSave(int index)
		{
			return OpenSave[index];

		}

		void IELOComServer.set_OpenSave(int index, string value)
		{
			OpenSave[index] = value;
		}

		#endregion


		private string convertBool(bool input)
		{
			string result = string.Empty;

			if (input)
				result = "TRUE";
			else
				result = "FALSE";

			return result;
		}

		/// <summary>
		/// Maps only the legacy types 3 and 4 (to 253 and 254). Every other input becomes 0.
		/// </summary>
		private int convertToNewObjType(int objType)
		{
			int result = 0;

			if (objType == 3)
				result = 0xFD;
			else if (objType == 4)
				result = 0xFE;

			return result;
		}

		/// <summary>
		/// Maps extended object types back to the legacy values: 254 or more gives 4, 3 to 253
		/// gives 3, and 0 to 2 or any negative value passes through unchanged.
		/// </summary>
		private int convertToOldObjType(int objTypeEx)
		{
			int result = 0;

			if (objTypeEx >= EloixClient.IndexServer.SordC.LBT_DOCUMENT)
				result = 0x4;
			else if (objTypeEx >= 3 && objTypeEx <= 253)
				result = 0x3;
			else
				result = objTypeEx;


			return result;
		}

		private object createInstance(Type type)
		{
			object result = null;

			// Dialogs are created through the activator when there is one, so they are made on its
			// thread. An ISynchronizeInvoke activator is called by marshalled invocation.
			if (ELOComServerStack.HasActivator())
			{
				if (ELOComServerStack.Activator is System.ComponentModel.ISynchronizeInvoke)
				{
					ISynchronizeInvoke target = (ISynchronizeInvoke)ELOComServerStack.Activator;
					ThreadSafePropertySetter propSetter = new ThreadSafePropertySetter(target);

					result = propSetter.CallMethod(ELOComServerStack.Activator, "CreateInstance", new object[] { type });
				}
				else
					result = ELOComServerStack.Activator.CreateInstance(type);
			}
			else
			{
				result = System.Activator.CreateInstance(type);
			}

			return result;
		}

		private void disposeObject(object obj)
		{
			if (obj is IDisposable)
				invokeMethod(obj, "Dispose", new object[] { });
		}

		private object invokeMethod(object obj, string methodName, object[] paramArray)
		{
			bool useDefault = true;
			object result = null;

			if (ELOComServerStack.HasActivator())
			{
				if (ELOComServerStack.Activator is System.ComponentModel.ISynchronizeInvoke)
				{
					ISynchronizeInvoke target = (ISynchronizeInvoke)ELOComServerStack.Activator;
					ThreadSafePropertySetter propSetter = new ThreadSafePropertySetter(target);

					result = propSetter.CallMethod(obj, methodName, paramArray);
					useDefault = false;
				}
			}

			// Without an ISynchronizeInvoke activator nothing is invoked and null is returned.
			// Callers that cast the result to DialogResult will then throw.
			if (useDefault)
			{
			}
			return result;
		}

		private string resolveScriptOptionName(string eventName)
		{
			int scriptId = -1;
			return resolveScriptOptionName(eventName, ref scriptId);
		}

		/// <summary>
		/// Accepts "#n" with a 0-based script ID n, or a name listed in NamedScriptEvents, where
		/// its position is the ID. The option key uses ID + 1, so "#0" gives
		/// "Client.1169.1.1.Options.EventScript.".
		/// </summary>
		private string resolveScriptOptionName(string eventName, ref int scriptId)
		{
			string result = string.Empty;

			// A "#" value that is not a number leaves scriptId at 0, because TryParse sets its out
			// parameter to 0 on failure. So "#x" resolves to the first script.
			if (eventName.StartsWith("#"))
				int.TryParse(eventName.Substring(1), out scriptId);
			else
			{
				for (int counter = 0; counter < ELOComServerStack.NamedScriptEvents.Length; counter++)
				{
					if (string.Compare(ELOComServerStack.NamedScriptEvents[counter], eventName, true) == 0)
					{
						scriptId = counter;
						break;
					}
				}
			}

			// An unknown name leaves scriptId at -1, and the empty option name tells callers the
			// event is not known.
			if (scriptId >= 0)
			{
				result = @"Client.1169.1.{0}.Options.EventScript.";
				result = string.Format(result, scriptId + 1);
			}

			return result;
		}

		public static bool IsCOMServerRegistered()
		{
			bool result = false;
			// Counts as registered only when LocalServer32 names this executable exactly, ignoring
			// case. A different path triggers a new registration.
			string reg = "{" + typeof(ELOComServer).GUID.ToString() + "}";
			Microsoft.Win32.RegistryKey keyLocalServer = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(@"Clsid\" + reg + @"\LocalServer32");
			if (keyLocalServer != null)
			{
				string localServerValue = (string)keyLocalServer.GetValue("");
				string executableFileLocation = System.Reflection.Assembly.GetEntryAssembly().Location;
				//Only if the keys match exactly, the old registry entry will be used.
				//Otherwise a new entry will be reqistered.
				if (!string.IsNullOrEmpty(localServerValue) && string.Compare(executableFileLocation, localServerValue, true) == 0)
					result = true;

				keyLocalServer.Dispose();
			}

			return result;
		}

		/// <summary>
		/// Creates registry information for external access of the COM server.
		/// In order to unregister the COM server simply call Registry.ClassesRoot.DeleteSubKey(@"Clsid\{46F04742-1C1B-45eb-B508-470E43E3FC22}");
		/// </summary>
		public static void RegisterCOMServer(string progId = "", bool currentUser = false, string clsId="")
		{
			Type SelfType = typeof(ELOComServer);
			Guid SelfTypeGuid = SelfType.GUID;

			bool customClsId = false;
			bool customProgId = false;
			if (string.IsNullOrEmpty(progId))
			{
				ProgIdAttribute progIdAttribute = null;
				object[] atts = SelfType.GetCustomAttributes(typeof(ProgIdAttribute), false);
				progIdAttribute = (ProgIdAttribute)atts[0];
				progId = progIdAttribute.Value;
			}
			else
				customProgId = true;

			if (string.IsNullOrEmpty(clsId))
				clsId = "{" + SelfTypeGuid.ToString() + "}";
			else
				customClsId = true;

			// The per-user registration writes under HKCU\SOFTWARE\Classes. Otherwise it writes to
			// HKEY_CLASSES_ROOT, which may need admin rights.
			using (Microsoft.Win32.RegistryKey keyRoot = currentUser?Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Classes", true):Microsoft.Win32.Registry.ClassesRoot)
			{
				using (Microsoft.Win32.RegistryKey keyApp = keyRoot.CreateSubKey(progId))
				{
					Microsoft.Win32.RegistryKey keyAppClsIdSubKey = keyApp.CreateSubKey("Clsid");
					Microsoft.Win32.RegistryKey keyClsIdSubKey = keyRoot.CreateSubKey(@"Clsid\" + clsId);

					//write application name / description 
					keyApp.SetValue("", "FunClient4ELO COM server");

					//write the CLSID entry under the progId key
					keyAppClsIdSubKey.SetValue("", clsId);

					//write the command which will start the server
					string exeLocation = System.Reflection.Assembly.GetEntryAssembly().Location;
					// A custom CLSID or ProgID is added to the server command line, so the started
					// process can register under the same identity.
					if (customClsId)
						exeLocation += @" /clsid " + clsId;
					if (customProgId)
						exeLocation += @" /progid " + progId;

					//write the ProgId under the CLSID key
					keyClsIdSubKey.CreateSubKey("ProgID").SetValue(String.Empty, progId);

					//write the local server entry under the CLSID key
					keyClsIdSubKey.CreateSubKey("LocalServer32").SetValue(String.Empty, exeLocation);

					keyApp.Close();
					keyClsIdSubKey.Close();
					keyAppClsIdSubKey.Close();
				}
			}
		}

		/// <summary>
		/// Returns the UserId from the active user profile
		/// </summary>
		/// <returns>integer. -1 if there is no ix connection otherwise the id of the active user</returns>
		public int ActiveUserId
		{
			get
			{
				if (Program.ELOIXWrapper != null)
					return Program.ELOIXWrapper.ActiveUserId;
				else
					return -1;
			}
		}

		public int ActionKey
		{
			get
			{
				return ELOComServerStack.ActionKey;
			}
			set
			{
				ELOComServerStack.ActionKey = value;
			}
		}

		public string ActivePostFile
		{
			get
			{
				return ELOComServerStack.ActivePostFile;
			}

			set
			{
				ELOComServerStack.ActivePostFile = value;
			}
		}


		/// <summary>
		/// Starts a workflow for a document
		/// </summary>
		/// <example>
		/// <code lang="VB">
		///	Function ActivateFlowDocument()
		///		Dim wfId as Integer
		///		Dim flowTest as Integer
		///
		///		wfId = ELOCntrl.GetObjFromGuid("D/ELOXX/wf/new/test-pack")
		///		flowTest = ELOCntrl.ActivateFlow(wfId, objId, -1, "FlowName of Document")
		///	End Function
		///	</code>
		/// </example>
		/// <seealso cref="StartFlow" />
		/// <param name="flowId">Defines the workflow to start</param>
		/// <param name="objectId">Defines the document for the workflow</param>
		/// <param name="flowUser">This parameter is not used</param>
		/// <param name="flowName">Defines the name of the workflow</param>
		/// <returns>
		/// <list type="number">
		///		<item>
		///			<description><c>-1</c>: No ix connection</description>
		///			
		///		</item>
		///		<item>
		///			<description><c>-2</c>: Unable to activate workflow</description>
		///		</item>
		/// </list>
		/// </returns>
		public int ActivateFlow(int flowId, int objectId, int flowUser, string flowName)
		{
			int result = -1;
			if (Program.ELOIXWrapper != null)
			{
				try
				{
					result = Program.ELOIXWrapper.StartWorkflow(objectId.ToString(), flowId.ToString(), flowName);
				}
				catch (Exception)
				{
					result = -2;
				}
			}
			return result;
		}

		/// <summary>
		/// Add a controlType to a AutodDlg
		/// </summary>
		/// <example>
		/// <code lang="VB">
		///	Function TestControl
		///	
		///		Dim maskNew As string
		///		Dim maskId As Integer
		///		
		///		test = ELOCntrl.CreateAutoDlg("Maskenauswahl")
		///	
		///		maskItems = "0:Alle¶"
		///		maskItems = maskItems & "3:Organisation¶"
		///		maskItems = maskItems & "9:Personnel File"
		///	
		///		test = ELOCntrl.AddAutoDlgControl(50, 30, "Maskenauswahl:", maskItems)
		///		test = ELOCntrl.ShowAutoDlg()
		///	
		///		value = ELOCntrl.GetAutoDlgValue(1)
		///		maskId = ELOCntrl.LookupMaskNumber(value)
		///	End Function
		///	</code>
		/// </example>
		/// <remarks>
		/// This function is usefull to create dynamic interacitve dialogs
		/// </remarks>
		/// <seealso cref="CreateAutoDlg" />
		/// <seealso cref="GetAutoDlgValue" />
		/// <seealso cref="AddAutoDlgControl" />
		/// <seealso cref="ShowAutoDlg" />
		/// <param name="controlType">
		/// <list type="number">
		///		<item>
		///			<description>10 = </description>
		///			<description>Static text</description>
		///		</item>
		///		<item>
		///			<description>20 = </description>
		///			<description>label & editline</description>
		///		</item>
		///		<item>
		///			<description>30 = </description>
		///			<description>label & multitext</description>
		///		</item>
		///		<item>
		///			<description>40 = </description>
		///			<description>group box</description>
		///		</item>
		///		<item>
		///			<description>50 = </description>
		///			<description>label & combobox</description>
		///		</item>
		///		<item>
		///			<description>60 = </description>
		///			<description>button</description>
		///		</item>
		///		<item>
		///			<description>70 = </description>
		///			<description>listbox</description>
		///		</item>
		/// </list>
		/// </param>
		/// <param name="rasterInc">defines the raster which is used to sort the items. 100 is the top, 0 os the bottom. Items with the same raster are sorted alphabetical</param>
		/// <param name="caption">Defines the caption of this control</param>
		/// <param name="def">
		/// For control type 10,20,30 this values must be a simple string
		///
		/// For ControlType 40 this is the width of the component
		///
		/// For ControlType 50,70 this value defines the items of the combobox / listbox
		///Each item is delimited by ¶
		///e.g. Value1¶Value2¶Value3
		///Which points the active item is defined by "priority ¶"
		///e.g. "Value1¶1¶Value2¶Value3"
		///
		///For ControlType 60 this value defines the sizing and the style of the button
		///e.g. "default", "small 10 8","Big 12 10"
		/// </param>
		/// <returns>
		/// <list type="number">
		///		<item>
		///			<description><c>-1</c>: AutoDlg is not created. Call <see cref="CreateAutoDlg" /> first</description>
		///		</item>
		///		<item>
		///			<description><c>1</c>: Success</description>
		///		</item>
		/// </list>
		/// </returns>
		public int AddAutoDlgControl(int controlType, int rasterInc, string caption, string def)
		{
			int result = -1;

			if (ELOComServerStack.AutoDialog != null)
			{
				object defValue = def;
				ControlType cType = (ControlType)controlType;
				// Group box and button controls take a boolean default: "1" gives true, and any
				// other text gives false.
				if(cType == ControlType.GroupBoxType || cType == ControlType.ButtonType)
				{
					if (def == "1")
						defValue = true;
					else
						defValue = false;
				}
				ELOComServerStack.AutoDialog.AddControl((ControlType)controlType, rasterInc, caption, defValue);

				result = 1;
			}

			return result;
		}


		/// <summary>
		/// Use this api to add a new link between two documents
		/// </summary>
		/// <example>
		/// <code lang="VB">
		///	Function TestControl
		///		Dim retVal as Integer
		///		retVal = ELOCntrl.AddLink(10,11)
		///	End Function
		///	</code>
		/// </example>
		/// <param name="startObjectId">This parameter specifies the object from which the link points to 
		/// the <see cref="targetObjectId"/></param>
		/// <param name="targetObjectId">This parameter specifies the objectid where you link to. See the <see cref="startObjectId"/></param>
		public int AddLink(int startObjectId, int targetObjectId)
		{
			int result = -1;
			if (Program.ELOIXWrapper != null)
			{
				try
				{
					Program.ELOIXWrapper.AddLink(startObjectId.ToString(),targetObjectId.ToString());
					result = 1;
				}
				catch (Exception)
				{
					result = -2;
				}
			}

			return result;
		}

		public int AddNote(int objectId, int noteType, string text)
		{
			return AddNoteEx(objectId, noteType, text, 0, 0, 0);
		}


		public int AddNoteEx(int objectId, int noteType, string text, int pageNo, int x, int y)
		{
			return AddNoteEx2(objectId, noteType, text, pageNo, x, y, 0);
		}

		public int AddNoteEx2(int objectId, int noteType, string text, int pageNo, int x, int y, int color)
		{
			return AddNoteEx3(objectId, noteType, text, pageNo, x, y, color, 0, 0, string.Empty);
		}

		public int AddNoteEx3(int objectId, int noteType, string text, int pageNo, int x, int y, int color, int w, int h, string acl)
		{
			int result = -1;
			if (Program.ELOIXWrapper != null)
			{
				try
				{
					ELONote n = Program.ELOIXWrapper.CreateNote(objectId.ToString());
					n.Color = color;
					n.Text = text;

					switch (noteType)
					{
						case 1: n.Type = Belveza.Runtime.Wrappers.ELOIndexServerBS.NoteType.NoteType; break;
						case 2: n.Type = Belveza.Runtime.Wrappers.ELOIndexServerBS.NoteType.PopupNote; break;
						case 3: n.Type = Belveza.Runtime.Wrappers.ELOIndexServerBS.NoteType.OCRNote; break;
						default: n.Type = (Belveza.Runtime.Wrappers.ELOIndexServerBS.NoteType)noteType;break;
					}
					n.PageIndex = pageNo;
					n.XPos = x;
					n.YPos = y;
					n.Width = w;
					n.Height = h;

					Program.ELOIXWrapper.WriteNote(n);

					result = n.ID;
				}
				catch (Exception)
				{
					result = -2;
				}
			}
			return result;
		}

		public int AddPostboxFile(string fileName)
		{
			int result = -1;

			if (!ELOComServerStack.HasNode())
			{
				result = -2;
			}
			else if (ELOComServerStack.HasMainForm())
			{
				ECMCommander.Controls.PostboxControl pc = ELOComServerStack.MainForm.PostboxControl;
				ThreadSafePropertySetter propSetter = new ThreadSafePropertySetter(pc);

				if (string.IsNullOrEmpty(fileName))
				{
					fileName = ELOComServerStack.ActivePostFile;
				}

				try
				{
					// The postbox may rename the file as it is inserted, so the name it returns
					// becomes the active postfile.
					fileName = (string)propSetter.CallMethod(pc, "InsertRepNode2", new object[]{ELOComServerStack.RepNode, fileName});
					result = 1;
					ELOComServerStack.ActivePostFile = fileName;
				}
				catch (Exception)
				{
					result = -3;
				}
			}

			return result;
		}

		public int AddRibbonButton(string tabName, string groupName, string scriptName, string screenTip, int flags)
		{
			int result = 0;

			DevExpress.XtraBars.Ribbon.RibbonPage tab = ELOComServerStack.MainForm.GetRibbonTab(tabName, null, false);
			if (tab != null)
			{
				DevExpress.XtraBars.Ribbon.RibbonPageGroup group = ELOComServerStack.MainForm.GetRibbonGroup(tab, groupName, null, false);
				if (group != null)
				{
					ELOComServerStack.MainForm.GetRibbonButton(group, scriptName, scriptName, screenTip);
					result = 1;
				}
			}

			return result;
		}

		public int AddRibbonTab(string tabName, string caption, int flags)
		{
			ELOComServerStack.MainForm.GetRibbonTab(tabName, caption, true);

			return 1;
		}

		public int AddRibbonGroup(string tabName, string groupName, string caption, int flags)
		{
			DevExpress.XtraBars.Ribbon.RibbonPage tab = ELOComServerStack.MainForm.GetRibbonTab(tabName, null, false);

			if (tab != null)
			{
				ELOComServerStack.MainForm.GetRibbonGroup(tab, groupName, caption, true);
				return 1;
			}
			else
			{
				return 0;
			}
		}

		public int AddSignature(int objectId, string fileName)
		{
			int result = -1;
			if (Program.ELOIXWrapper != null)
			{
				try
				{
					Program.ELOIXWrapper.AddSignature(objectId.ToString(), fileName);
					result = 1;
				}
				catch (Exception)
				{
					result = -2;
				}
			}

			return result;
		}

		public int AssignWorkflowUser(int line, int userId, int flag)
		{
			int result = -1;

			int viewId = SelectView(0);

			if (ELOComServerStack.HasMainForm())
			{
				// -1 stands for the user who is currently logged in.
				if (userId == -1)
					userId = ActiveUserId;

				// A callback port or a selected workflow means the external task list is in use. A
				// task is then accepted through the callback only when the node does not already
				// belong to the target user.
				if (ELOComServerStack.CallbackPort.HasValue || ELOComServerStack.SelectedFlowId.HasValue || ELOComServerStack.SelectedNodeId.HasValue)
				{
					// WorkFlow task list or wfNode filter
					// Assign task to different user - make it unavailable to user and put it on hold
					bool done = false;
					if (ELOComServerStack.SelectedFlowId.HasValue && ELOComServerStack.SelectedNodeId.HasValue)
					{
						// If delegated user is active user, we do not need to do anything special here - user will be selected anyway!
						ELOWorkflowNode node = Program.ELOIXWrapper.GetWorkflowNode(ELOComServerStack.SelectedFlowId.Value, ELOComServerStack.SelectedNodeId.Value);
						if (node.UserId != userId)
							done = false;
						else
							done = true;
					}

					if (done == false && ELOComServerStack.CallbackPort.HasValue)
					{
						ClickOn("AcceptWorkflow");
						result = 1;
					}
				}
				else
				{
					// Without a callback, assignment is only checked: -2 if the view is not 5, -3
					// if no node was read, -5 if the line is not a workflow line.
					if (viewId == 5)
					{
						if (ELOComServerStack.WorkflowNode != null)
						{
							if (IsWFLine != 1)
								result = -5;
						}
						else
							result = -3;
					}
					else
						result = -2;
				}
			}

			return result;

		}

		public int BringToFront()
		{
			int result = -1;

			if (ELOComServerStack.HasMainForm())
			{
				ThreadSafePropertySetter propSetter = new ThreadSafePropertySetter(ELOComServerStack.MainForm);

				propSetter.CallMethod(ELOComServerStack.MainForm, "BringToFront", new object[] { });
			}

			return result;
		}

		public int CheckFile(int option, string fileName)
		{
			int result = -1;

			if (option == 0)
			{
				try
				{
					FileStream f = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.None);
					f.Close();
				}
				catch (Exception)
				{
					result = -2;
				}
			}


			return result;
		}

		public int CheckUpdate(int mode)
		{
			int result = -1;

			if (mode == 0)
				result = 1;
			else if (mode == 1)
				result = 0;

			return result;
		}

		/// <summary>
		/// Initializes the callback.
		/// If for what reason ever (no connection, no console is running or anything) 
		/// to tcp connection is available false will be returned.
		/// 
		/// </summary>
		/// <param name="componentName">Name of the component.</param>
		/// <returns>
		/// Returns a value indicating whether the callback was initialized
		/// </returns>
		private bool initCallback(string componentName)
		{
			bool result = false;
			if (ELOComServerStack.CallbackPort.HasValue)
			{
				try
				{
					if (log.IsInfoEnabled)
						log.InfoFormat(string.Format("Calling function {0} through callback port {1}...", componentName, ELOComServerStack.CallbackPort), new object[] { });

					// Sends the component name with a trailing CRLF to the local callback
					// listener. Success only means the bytes were written and says nothing about
					// whether the action ran.
					using (TcpClient tcpClient = new TcpClient("127.0.0.1", ELOComServerStack.CallbackPort.Value))
					{
						using (NetworkStream stream = tcpClient.GetStream())
						{
							byte[] buffer = Encoding.Default.GetBytes(componentName + "\r\n");
							stream.Write(buffer, 0, buffer.Length);
						}
					}
					// Records the last action and its time only when sending succeeded.
					ELOComServerStack.LastClickOnAction = componentName;
					ELOComServerStack.LastClickOnTime = DateTime.Now;
					result = true;
				}
				catch (Exception ex)
				{
					if (log.IsErrorEnabled)
						log.Error(string.Format("Error calling callback port {0}: ", ELOComServerStack.CallbackPort.Value), ex);
				}
			}

			return result;
		}

		public int ClickOn(string componentName)
		{
			int result = -1;

			if (ELOComServerStack.HasMainForm())
			{
				result = -2;
				if (initCallback(componentName))
					result = 1;
			}
			else
			{
				//In case of missing main form we provide at least some basic functionality
				switch (componentName.ToLower())
				{
					case "wvcollect":
						result = 1;
						break;
					default:
						break;
				}
			}

			return result;
		}

		public int ColorInfo
		{
			get
			{
				return ELOComServerStack.HasColorInfo()?ELOComServerStack.ColorInfo.RGB:0;
			}
			set
			{
				if (ELOComServerStack.HasColorInfo()) ELOComServerStack.ColorInfo.RGB = value;
			}
		}

		public string ColorName
		{
			get
			{
				return ELOComServerStack.HasColorInfo()?ELOComServerStack.ColorInfo.Name:string.Empty;
			}
			set
			{
				if (ELOComServerStack.HasColorInfo()) ELOComServerStack.ColorInfo.Name= value;
			}
		}

		public int ColorNo
		{
			get
			{
				return ELOComServerStack.HasColorInfo() ? ELOComServerStack.ColorInfo.ID : 0;
			}
			set
			{
				if (ELOComServerStack.HasColorInfo()) ELOComServerStack.ColorInfo.ID = value;
			}
		}

		public string CollectChildList(int parentId)
		{
			string result = string.Empty;
			if (Program.ELOIXWrapper != null)
			{
				try
				{
					ELORepositoryNodeCollection coll = Program.ELOIXWrapper.CollectChildList(parentId.ToString(), string.Empty, true, true);
					if (coll.Count > 0)
					{
						string[] subResult = new string[coll.Count];
						int index = 0;
						foreach (ELORepositoryNode item in coll)
						{
							subResult[index++] = item.ID.ToString();
						}
						// Each ID is followed by ':', including the last one: "5:7:". No children
						// gives an empty string.
						result = string.Join(":", subResult) + ":";
					}
				}
				catch (Exception)
				{
					//Do nothing
				}
			}
			return result;
		}

		public string CollectLinks(int objectId, int mode)
		{
			string result = "-1";
			if (Program.ELOIXWrapper != null)
			{
				try
				{
					string[] links = Program.ELOIXWrapper.CollectLinks(objectId.ToString(), true);

					result = string.Join(",", links);
				}
				catch (Exception)
				{
					//Do nothing
				}
			}

			return result;
		}

		public int CreateAutoDlg(string caption)
		{
			int result = -1;

			if (ELOComServerStack.AutoDialog != null)
			{
				if (ELOComServerStack.AutoDialog is IDisposable)
					disposeObject(ELOComServerStack.AutoDialog);

				ELOComServerStack.AutoDialog = null;
			}

			// The previous dialog is released first, so only one AutoDialog exists at a time and
			// its controls start out empty.
			ELOComServerStack.AutoDialog = (ECMCommander.UI.AutoDialog)createInstance(typeof(ECMCommander.UI.AutoDialog));
			((IDialog)ELOComServerStack.AutoDialog).Text = caption;

			result = 1;

			return result;
		}

		public int ConfirmWorkflow(int lineNo, string caption, string comment, int activateAll, int flags)
		{
			int result = -1;

			if (ELOComServerStack.HasMainForm())
			{
				int flowId = -1;
				int nodeId = -1;
				if (lineNo == -1)
				{
					if (ELOComServerStack.SelectedFlowId.HasValue)
						flowId = ELOComServerStack.SelectedFlowId.Value;

					if (ELOComServerStack.SelectedNodeId.HasValue)
						nodeId = ELOComServerStack.SelectedNodeId.Value;
				}
				else
				{
					result = -3;
				}

				if (flowId != -1 && nodeId != -1)
				{
					result = ConfirmWorkflowEx(flowId, nodeId, 0, 0, caption, comment, activateAll, flags);
				}
				else
				{
					if (log.IsInfoEnabled)
						log.InfoFormat("No active workflow is selected", new object[] { });
				}
			}

			return result;
		}

		public int ConfirmWorkflowEx(int flowId, int nodeId, int eloObjId, int department, string caption, string comment,
														int activateAll, int flags)
		{
			int result = -1;

			if (log.IsInfoEnabled)
				log.InfoFormat("Confirming workflow FlowId = {0} / NodeId = {1}", flowId, nodeId);


			if (ELOComServerStack.HasMainForm())
			{
				if (AppEngine.IXWrapperInterface == null && log.IsWarnEnabled)
					log.WarnFormat("No IXWrapper present. IXWrapper == null", new object[] { });

				if (AppEngine.IXWrapperInterface is ELOIXWrapper)
				{
					ELOIXWrapper wrp = (ELOIXWrapper)AppEngine.IXWrapperInterface;
					try
					{
						// result records how far the call got: -3 means the edit could not begin,
						// and -5 means it began but could not finish.
						result = -3;
						if (wrp.IndexServer == null && log.IsWarnEnabled)
							log.WarnFormat("No IndexServer connection present. EloIx == null", new object[] { });

						EloixClient.IndexServer.WFEditNode wfInfo = wrp.IndexServer.beginEditWorkFlowNode(flowId, nodeId, EloixClient.IndexServer.LockC.YES);

						if (string.IsNullOrEmpty(comment))
						{
							comment = wfInfo.node.comment;
						}

						if (string.IsNullOrEmpty(caption))
						{
							caption = wfInfo.node.name;
						}

						result = -5;

						List<int> lstNodes = new List<int>();
						// With activateAll == 0 only the first successor node is passed on, so
						// exactly one branch continues.
						foreach (EloixClient.IndexServer.WFNode wfNode in wfInfo.succNodes)
						{
							lstNodes.Add(wfNode.id);
							if (activateAll == 0)
							{
								//To activate not all and mark the node as finished
								//we activate just the first node
								break;
							}
						}

						// The node is locked when editing begins and is released here. An
						// exception before this line goes to the catch and leaves the lock open.
						wrp.IndexServer.endEditWorkFlowNode(flowId, nodeId, false, false, caption, comment, lstNodes.ToArray());
						result = 1;
					}
					catch (Exception ex)
					{
						if (log.IsErrorEnabled)
							log.Error("Error confirming workflow " + flowId.ToString() + ", " + nodeId.ToString(), ex);
					}
				}
				else
				{
					result = -4;
				}
			}

			return result;
		}

		public int CreateCounter(string counterName, int initialValue)
		{
			return -1;
		}

		public string CreateStructure(string arcPath, int offsetId)
		{
			List<string> result = new List<string>();

			//Determine the offset
			if (offsetId == 0 && arcPath.StartsWith(LookupDelimiter))
				offsetId = 1;
			else if (offsetId == 0 && !arcPath.StartsWith(LookupDelimiter))
				offsetId = GetEntryId(-1);// default to personal repository
			else if (Math.Sign(offsetId) == -1)
				offsetId = Math.Abs(offsetId);
			else if (offsetId != 1)
				offsetId = int.Parse(Program.ELOIXWrapper.GetParentID(offsetId.ToString(), false));

			string path = Program.ELOIXWrapper.CreateRepositoryPath(arcPath, LookupDelimiter, string.Empty, string.Empty, offsetId.ToString());

			if (!string.IsNullOrEmpty(path))
			{
				if (Program.ELOIXWrapper is ELOIXWrapper)
				{
					ELOIXWrapper wrp = (ELOIXWrapper)Program.ELOIXWrapper;
					EloixClient.IndexServer.SordPaths sords = wrp.IndexServer.checkoutSordPath(path, EloixClient.IndexServer.SordC.mbOnlyId,
															new EloixClient.IndexServer.CheckoutSordPathInfo()
															{
																inclRefPaths = false
															}
					);
					if (sords.sordPaths.Count > 0)
					{
						EloixClient.IndexServer.SordPath sordPath = sords.sordPaths[0];

						foreach (EloixClient.IndexServer.Sord sord in sordPath.sords)
						{
							result.Add(sord.id.ToString());
						}
					}
				}
			}
			// Returns the IDs of every entry along the created path, joined with the lookup
			// delimiter, or an empty string when the path could not be created.
			return string.Join(LookupDelimiter, result.ToArray());
		}

		public int DateToInt(string date)
		{
			// 1899-12-30 is the base date for both directions. DateToInt gives whole minutes from
			// it, and IntToDate adds them back: 1440 gives 1899-12-31.
			DateTime Y1899 = new DateTime(1899, 12, 30);
			DateTime test = ELOComServerStack.ParseDate(date, Y1899);

			return Convert.ToInt32((test - Y1899).TotalMinutes);
		}

		public void DebugOut(string message)
		{
			if (log.IsInfoEnabled)
				log.Info(message);
		}

		public int DeleteObj(int objectId)
		{
			int result = -1;
			if (Program.ELOIXWrapper != null)
			{
				try
				{
					Program.ELOIXWrapper.DeleteObject(objectId.ToString(), false);
					result = 1;
				}
				catch (Exception)
				{
					result = -2;
				}
			}

			return result;
		}

		public int DocKind
		{
			get
			{
				return ELOComServerStack.GetDocKind();
			}
			set
			{
				ELOComServerStack.SetDocKind(value);
			}
		}

		public int DoEditObject()
		{
			return DoEditObjectEx(1, 0, 0);
		}

		public int DoEditObjectEx(int mode, int handle, int minimize)
		{
			int result = -1;

			if (ELOComServerStack.HasMainForm())
			{
				if (minimize == 1)
					EloWindow("MINIMIZE");

				result = 1;
			}
			return result;
		}

		/// <summary>
		/// Execute a program specified in fileName
		/// </summary>
		/// <param name="fileName">File to be executed</param>
		/// <returns>Value returned by the ShellExecute Win32 API function</returns>
		public int DoExecute(string fileName)
		{
			return DoExecuteEx(fileName, string.Empty, string.Empty, string.Empty, -1);
		}

		public int DoExecuteEx(string fileName, string param, string workingDir, string action, int mode)
		{
			int result = 0;

			result = ShellExecute(IntPtr.Zero, action, fileName, param, workingDir, mode);

			return result;
		}

		public int DoInvisibleSearch()
		{
			ELOFindOptions findOptions = new ELOFindOptions();
			int result = 0;
			if (ELOComServerStack.HasNode())
			{
				ELOIXWrapper ix = (ELOIXWrapper)Program.ELOIXWrapper;
				ELORepositoryNode currentNode = ELOComServerStack.RepNode;

				findOptions.ShortName = currentNode.ShortName;
				// Document types (254 and up) search only documents, and lower types search only
				// folders. A negative type searches both.
				if (currentNode.Type >= 0)
				{
					if (currentNode.Type >= EloixClient.IndexServer.SordC.LBT_DOCUMENT)
					{
						findOptions.IncludeFolders = false;
						findOptions.IncludeDocuments = true;
					}
					else
					{
						findOptions.IncludeFolders = true;
						findOptions.IncludeDocuments = false;
					}
				}
				else
				{
					findOptions.IncludeDocuments = true;
					findOptions.IncludeFolders = true;
				}

				if (!string.IsNullOrEmpty(currentNode.MaskName))
					findOptions.MaskID = currentNode.MaskName;

				if (!string.IsNullOrEmpty(currentNode.ShortName))
					findOptions.ShortName = currentNode.ShortName;

				if (currentNode.Keys != null && currentNode.Keys.Count > 0)
				{
					foreach (ELOObjectKey objKey in currentNode.Keys)
					{
						findOptions.SetKeyCriteria(objKey.Name, objKey.Value);
					}
				}


				ELOComServerStack.FindResult = ix.FindFirstSords(findOptions);

				// GetEntryId reads the stored result at the offset 1 << 28.
				result = ELOComServerStack.FindResult.Nodes.Count;
			}
			else
			{
				result = -1;//No active object available
			}
			return result;
		}

		public string ExecuteRegisteredFunction(string functionName, string paraData)
		{
			if (Program.ELOIXWrapper != null)
			{
				ELOIXWrapper wrp = (ELOIXWrapper)Program.ELOIXWrapper;
				return wrp.IndexServer.executeRegisteredFunctionString(functionName, paraData);
			}
			else
			{
				throw new Exception("No active IndexServer connection present");
			}
		}



		public int DoSelArcTree(int hwndParent, string dialogTitle, int controlCode, int minimize)
		{
			int result = -1;

			if (ELOComServerStack.HasMainForm())
			{
				if (minimize != 0)
					EloWindow("MINIMIZE");

				ECMCommander.UI.ArchiveBrowserDialog arcDialog = (ECMCommander.UI.ArchiveBrowserDialog)createInstance(typeof(ECMCommander.UI.ArchiveBrowserDialog));

				if (controlCode == 1)
					arcDialog.ShowDocuments = false;

				if (!string.IsNullOrEmpty(dialogTitle))
					arcDialog.Text = dialogTitle;

				DialogResult dialogResult = (DialogResult)invokeMethod(arcDialog, "ShowDialog", new object[] { });


				// A dialog that is not cancelled returns the selected ID, which can be 0 if
				// nothing was chosen.
				if (dialogResult == DialogResult.Cancel)
					result = 0;
				else
					result = arcDialog.SelectedObjectID;

				disposeObject(arcDialog);
			}
			return result;
		}

		public int EditDlgActive
		{
			get
			{
				return ELOComServerStack.EditDlgActive;
			}
			set
			{
				ELOComServerStack.EditDlgActive = value;
			}
		}

		public int EloWindow(string windowState)
		{
			int result = -1;

			if (ELOComServerStack.HasMainForm())
			{
				FormWindowState formState = FormWindowState.Normal;

				bool state = true;
				switch (windowState.ToUpper())
				{
					case "NORMAL":
						formState = FormWindowState.Normal;
						break;
					case "MINIMIZE":
						formState = FormWindowState.Minimized;
						break;
					case "MAXIMIZE":
						formState = FormWindowState.Maximized;
						break;
					default:
						state = false;
						break;
				}

				if (state)
				{
					ThreadSafePropertySetter propSetter = new ThreadSafePropertySetter(ELOComServerStack.MainForm);

					propSetter.SetObjectProperty(ELOComServerStack.MainForm, "WindowState", formState);
				}
			}

			return result;
		}

		public string FilterText
		{
			get
			{
				return ELOComServerStack.FilterText;
			}
			set
			{
				ELOComServerStack.FilterText = value;
			}
		}

		public int FindFirstNote()
		{
			int result = 0;

			if (ELOComServerStack.RepNode != null)
			{
				ELONote[] notes = Program.ELOIXWrapper.ReadNotes(ELOComServerStack.RepNode.ID.ToString());

				List<EloixClient.IndexServer.Note> resultList = new List<EloixClient.IndexServer.Note>();
				foreach (ELONote d in notes)
				{
					// The notes are stored as raw IX notes so that FindNextNote can step through
					// the same snapshot.
					resultList.Add((EloixClient.IndexServer.Note)d);
				}
				ELOComServerStack.ActiveNotes = resultList.ToArray();
				ELOComServerStack.ActiveNoteIndex = 0;

				if (ELOComServerStack.ActiveNoteIndex < ELOComServerStack.ActiveNotes.Length)
				{
					ELOComServerStack.Note = new ELONote(ELOComServerStack.ActiveNotes[ELOComServerStack.ActiveNoteIndex], Program.ELOIXWrapper);
					result = 1;
				}
			}
			return result;
		}

		public int FindFlowTemplate(string templateName)
		{
			int result = -1;
			if (Program.ELOIXWrapper != null)
			{
				try
				{
					ELOWorkflowTable table = Program.ELOIXWrapper.GetWorkflowTemplates(templateName);

					if (table.Rows.Count > 0)
					{
						ELOWorkflowTableRow row = (ELOWorkflowTableRow)table.Rows[0];
						ELOComServerStack.FlowTemplate = row.Diagram;

						result = row.Diagram.ID;
					}
					else
						result = -3;
				}
				catch (Exception)
				{
					result = -2;
				}
			}

			return result;
		}

		public int FindNextNote()
		{
			int result = 0;

			// Calling this before FindFirstNote has no snapshot, and then the ActiveNotes access
			// throws.
			ELOComServerStack.ActiveNoteIndex++;

			if (ELOComServerStack.ActiveNoteIndex < ELOComServerStack.ActiveNotes.Length)
			{
				ELOComServerStack.Note = new ELONote(ELOComServerStack.ActiveNotes[ELOComServerStack.ActiveNoteIndex], Program.ELOIXWrapper);
				result = 1;
			}

			return result;
		}

		public int FindUser(string userName)
		{
			return FindUserEx(userName, 0);
		}

		public int FindUserEx(string userName, int mode)
		{
			return LookupUserName(userName);
		}

		public string FromClipboard()
		{
			string result = string.Empty;
			try
			{
				result = Clipboard.GetText();
			}
			catch (Exception)
			{
				//Do nothing
			}

			return result;
		}

		public int GetArcKey()
		{
			int result = -1;

			if (Program.ELOIXWrapper != null)
			{
				string[] archiveList = Program.ELOIXWrapper.GetArchiveNames();

				for (int i = 0; i < archiveList.Length; i++)
				{
					if (string.Compare(archiveList[i], Program.ELOIXWrapper.GetArcName(), true) == 0)
					{
						result = i;
						break;
					}
				}
			}
			return result;
		}

		public string GetArcName()
		{
			return Program.ELOIXWrapper.GetArcName();
		}

		public string GetArcPath(int objectId)
		{
			string result = "";

			ELORepositoryNode node = Program.ELOIXWrapper.ReadNode(objectId.ToString(), ReadNodeFlags.Node | ReadNodeFlags.Refpath);

			EloixClient.IndexServer.Sord sord = (EloixClient.IndexServer.Sord)node;
			if (sord.refPaths != null && sord.refPaths.Length > 0)
			{
				result = sord.refPaths[0].pathAsString;
			}

			return result;
		}

		public string GetArchiveName(int archiveIndex)
		{
			string result = string.Empty;

			if (Program.ELOIXWrapper != null)
			{
				string[] archiveList = Program.ELOIXWrapper.GetArchiveNames();

				if (archiveIndex == -1)
				{
					result = string.Join(LookupDelimiter, archiveList);
				}
				else
				{
					if (archiveIndex < archiveList.Length)
						result = archiveList[archiveIndex];
				}
			}
			return result;
		}

		public string GetAssemblyVersion(string assName)
		{
			string version = null;
			foreach (Assembly asmbl in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (asmbl.GetName().Name.Contains(assName))
				{
					version = asmbl.GetName().Version.ToString();
					break;
				}
			}
			return version;
		}


		public string GetAutoDlgValue(int valueIndex)
		{
			string result = string.Empty;

			// Script indexes are 1-based. An index of 0 or less becomes negative, so the indexer
			// throws instead of returning an empty string.
			valueIndex--;
			if (ELOComServerStack.AutoDialogValues != null && ELOComServerStack.AutoDialogValues.Length > valueIndex)
			{
				result = Convert.ToString(ELOComServerStack.AutoDialogValues[valueIndex]);
			}
			return result;
		}

		[NotSupported]
		public string GetBarcode(int barcodeIndex)
		{
			string result = string.Empty;

			if (ELOComServerStack.BarcodeList != null && ELOComServerStack.BarcodeList.Length > barcodeIndex)
			{
				result = ELOComServerStack.BarcodeList[barcodeIndex];
			}

			return result;
		}

		public string GetCookie(string cookieName)
		{
			string result = string.Empty;
			string cookieValue = ELOComServerStack.Cookies[cookieName];
			if (!string.IsNullOrEmpty(cookieValue))
				result = cookieValue;

			return result;
		}

		/// <summary>
		/// Retrieves an event counter by name.
		/// 
		/// The counter is the same as in the client, it is possible
		/// that the counter is used in the background, e.g. by workflows or the import.
		/// If increment is not 0, the counter will be incremented after retrieving, so the
		/// next call will return Value + 1
		/// </summary>
		/// <param name="counterName">The name of the event counter in question</param>
		/// <param name="increment">if increment is not 0, the counter will be incremented after retrieving</param>
		/// <returns>
		/// the value of the specified counter or -1 on error.
		/// </returns>
		public int GetCounter(string counterName, int increment)
		{
			int result = -1;
			try
			{
				result = Program.ELOIXWrapper.GetCounter(counterName, increment == 0?false:true);
			}
			catch (Exception)
			{
				//do nothing return -1;
			}

			return result;
		}

		public string GetCounterList()
		{
			string result = string.Empty;
			try
			{
				string[] counterList = Program.ELOIXWrapper.GetCounterNames();
				// The list starts and ends with the delimiter, and an empty list returns the
				// delimiter alone.
				result = LookupDelimiter;
				if (counterList.Length > 0)
					result = result + string.Join(LookupDelimiter, counterList) + LookupDelimiter;
			}
			catch (Exception)
			{
				//do nothing return -1;
			}
			return result;
		}

		public string GetDocExt(int objectOrDocId, int status)
		{
			string result = string.Empty;

			if (Program.ELOIXWrapper != null)
			{
				try
				{
					ELODocVersion version = null;

					if (status == 1)
						version = Program.ELOIXWrapper.GetDocumentWorkVersion(objectOrDocId.ToString());
					else
					{
						ELODocVersion[] versions = Program.ELOIXWrapper.GetDocumentVersions("", objectOrDocId.ToString());
						if (versions.Length > 0)
						{
							version = versions[0];
						}
					}

					if (version != null)
						result = version.Extension;

					
				}
				catch (Exception)
				{
					//Do nothing
				}
			}
			return result;
		}

		public int GetDocFromObj(int objectId, int flags)
		{
			int result = -1;

			if (Program.ELOIXWrapper != null)
			{
				try
				{
					bool isFolder = false;
					ELODocVersion version = Program.ELOIXWrapper.GetDocumentWorkVersion(objectId.ToString(), ref isFolder);

					if (version != null)
						result = version.DocumentID;
					else if (isFolder)
						result = -3;
					else
						result = 0;
				}
				catch (Exception)
				{
					//Do nothing
					result = -2;
				}
			}
			return result;
		}

		public string GetDocRefComment(int objectId, int documentId)
		{
			string result = string.Empty;
			if (Program.ELOIXWrapper != null)
			{
				ELODocVersion version = null;

				try
				{
					//Get the version comment of the active work version
					if (documentId < 0)
						version = Program.ELOIXWrapper.GetDocumentWorkVersion(objectId.ToString());
					else
					{
						ELODocVersion[] versions = Program.ELOIXWrapper.GetDocumentVersions(objectId.ToString(), documentId.ToString());
						if (versions.Length > 0)
						{
							version = versions[0];
						}
					}

					if (version != null)
						result = version.Version + "|" + version.Comment;
				}
				catch (Exception)
				{
					//Do nothing
				}
			}

			return result;
		}

		public string GetDocumentExt(int docId)
		{
			return GetDocExt(docId, 0);
		}

		[NotSupported]
		public int GetDocumentOrientation(string fileName, int pageNumber)
		{
			int result = -1;
			if (!File.Exists(fileName))
			{
				result = -2;
			}
			else
			{
				result = -3;
			}

			return result;
		}

		public string GetDocumentPath(int docId, int status)
		{
			return GetDocumentPathVersion(docId, status, 0);
		}

		public string GetDocumentPathName(int documentId)
		{
			string result = string.Empty;
			if (Program.ELOIXWrapper != null)
			{
				try
				{
					// The full edit info is turned on only for this lookup so the physical path
					// gets filled. It is reset afterwards only when no exception occurs.
					Program.ELOIXWrapper.EditInfoZ = (EloixClient.IndexServer.EditInfoZ)EloixClient.IndexServer.EditInfoC.mbAll;
					ELODocVersion[] versions = Program.ELOIXWrapper.GetDocumentVersions(null, documentId.ToString());
					if (versions.Length > 0)
					{
						result = versions[0].PhysicalPath;
					}
					Program.ELOIXWrapper.EditInfoZ = null;
				}
				catch (Exception)
				{
					//Do nothing
				}
			}

			return result;
		}

		/// <summary>
		/// Retrieve the file name, type or status of a document version
		/// </summary>
		/// <example>
		/// <code lang="VB">
		///
		///
		///	Function TestDocumentOperation
		///		Dim value As String
		///		value = ELOCntrl.GetDocumentPathVersion(docId, 0, 0)
		///		value = ELOCntrl.GetDocumentPathVersion(docId, 2, 0)
		///	End Function
		///	</code>
		/// </example>
		/// <remarks>
		/// This sample demonstrats how to get single document's path (local cache path)
		/// <seealso cref="GetDocumentPathVersion"/>
		/// </remarks>
		/// <param name="docId">Defines the document version id.</param>
		/// <param name="status">
		///	Bitmask 
		///		bit0 = Mode (1 = int value, 0 = string value)
		///		bit1 = Active version
		///		bit2 = first history version
		///		bit3 = all history versions delimited by pipe: e.g. (1234|1235|1236|...)
		///		bit4 = all versions including active version delimited by pipe: e.g.(1234|1235|1236|...)
		///		bit5 = Version data -> version specified in param version (int value) or -1 (string value)
		///	</param>
		///	<param name="version">
		///		This parameter shows wich version is required <br />0 = active version <br />1..n = specific history version index<br />n = latest version</param>
		/// <returns>String that contains document expansion</returns>
		public string GetDocumentPathVersion(int docId, int status, int version)
		{
			string result = string.Empty;

			if (Program.ELOIXWrapper != null)
			{
				try
				{
					// The bits are tested one place higher than the documentation states: bit 1
					// (value 2) is treated as mode, 4 as active, 8 as first and 16 as all.
					bool mode = (status & 2) == 2;
					bool active = (status & 4) == 4;
					bool first = (status & 8) == 8;
					bool all = (status & 16) == 16;

					ELODocVersion[] versions = Program.ELOIXWrapper.GetDocumentVersions(docId.ToString(), version == 0 ? "" : "-1");
					if (mode)
					{
					}
					else
					{
						if (active)
						{
						}
						else if (first)
						{
						}
						else if (all)
						{
							//Store all versions
							string[] id = new string[versions.Length];
							for (int i = 0; i < versions.Length; i++)
							{
								id[i] = versions[i].DocumentID.ToString();
							}

							result = string.Join("|", id);
						}
						else
						{
							// A 1-based history index becomes 0-based, and 0 stays the first
							// entry. The chosen version is downloaded to a new cache file, and
							// that file's path is returned.
							if (version > 0)
								version--;

							if (version < versions.Length)
							{
								string localFile = Program.GenerateCacheFileName();
								// The "!" prefix is placed before the document ID given to
								// DownloadDocument.
								Program.ELOIXWrapper.DownloadDocument("!" + versions[version].DocumentID.ToString(), ref localFile);
								result = localFile;
							}
						}
					}
				}
				catch (Exception)
				{
					//Do nothing
				}
			}
			return result;
		}

		public int GetDocumentSize(int documentId)
		{
			int result = -1;
			if (Program.ELOIXWrapper != null)
			{
				result = -2;
				try
				{
					ELODocVersion[] versions = Program.ELOIXWrapper.GetDocumentVersions(null, documentId.ToString());
					if (versions.Length > 0)
					{
						result = (int)versions[0].Size;
					}
				}
				catch (Exception)
				{
					//Do nothing
				}
			}

			return result;
		}

		[PartiallySupported("-10,-11,-12,-13 codes not supported yet")]
		public int GetEntryId(int entryIndex)
		{
			int result = -1;

			// Values of 1 << 28 (268435456) or more index the last search result: 268435458 gives
			// the third node found by DoInvisibleSearch. Smaller values are special codes.
			int offsetIndex = 1 << 28;//268435456;

			if (ELOComServerStack.HasMainForm())
			{

				if (entryIndex >= offsetIndex) // Result of a search must be stored at offsetIndex 1<<28 = 268435456
				{
					int findResultIndex = entryIndex - offsetIndex;

					if (ELOComServerStack.HasFindResult())
					{
						if (ELOComServerStack.FindResult.Nodes.Count > findResultIndex)
							result = ELOComServerStack.FindResult.Nodes[findResultIndex].ID;
					}
				}
				else
				{
					result = 0;

					// -2 means the prepared repository node and -1 means the selected object. Any
					// other code below the offset returns 0.
					if (ELOComServerStack.HasNode() && entryIndex == -2)
					{
						result = ELOComServerStack.RepNode.ID;
					}
					else if (entryIndex == -1)
					{
						if (ELOComServerStack.SelectedObjectId.HasValue)
						{
							result = ELOComServerStack.SelectedObjectId.Value;
						}
						else
						{
							// Without a stored selection, the current object is read from the main
							// form through its invoker, because the form lives on the UI thread.
							ThreadSafePropertySetter propSetter = new ThreadSafePropertySetter(ELOComServerStack.MainForm);
							ELORepositoryNode node = (ELORepositoryNode)propSetter.CallMethod(ELOComServerStack.MainForm, "GetCurrentObject", new object[] { });

							if (node != null)
							{
								result = node.ID;
							}
						}
					}
				}
			}

			return result;
		}

		public string GetEntryName(int objectId)
		{
			string result = string.Empty;
			if (Program.ELOIXWrapper != null)
			{
				result = Program.ELOIXWrapper.GetShortDescription(objectId.ToString(), true, false);
			}

			return result;
		}

		public string GetGuidFromObj(int objectId)
		{
			return Program.ELOIXWrapper.GetSordGuid(objectId);
		}

		/// <summary>
		/// This funtion returns the documentId of a history search result. 
		/// </summary>
		/// <remarks>
		/// GetHistDoc is directly connected with GetHistObj (document id = result[0], objectId = result[1]
		/// <EXAMPLE>
		/// <code lang="VB">
		///	Function LookupHistMD5()
		///		Dim result as String
		///		Dim itemIndex as Integer
		///
		///		itemIndex = 0
		///		resultObjId = ELOCntrl.LookupHistMD5("DD88FD12-0D60-4C5C-A047-27463F9EC3C7")
		///	
		///		If resultObjId  > 0 Then
		///			For itemIndex = 0 To resultObjId  
		///				result = result & ", " & ELOCntrl.GetHistObj(itemIndex)
		///			Next
		///		End If
		///
		///		MsgBox result
		///	End Function
		///</code>
		///result:
		///<code>
		/// URI:
		///	ELOIX | RK | DocId | Version
		/// Result:
		/// ELOIX, RK, ObjId, DocId, Version
		///</code>
		/// <code lang="VB">...
		///	For itemIndex = 0 To resultCount
		///		result = result & "(" & ELOCntrl.GetHistObj(itemIndex) & ", " & ELOCntrl.GetHistDoc(itemIndex) & ")"
		///	</code>
		/// </EXAMPLE>
		/// 	result:
		///<code>
		/// URI:
		///	ELOIX | RK | DocId | Version
		/// Result:
		/// ELOIX, RK, ObjId, DocId, Version
		///	
		///...(-1, 56)(-1, 70)(-1, 57)(-1, 141)...
		///</code>
		/// </remarks>
		/// <seealso cref="LookupHistMD5" />
		/// <seealso cref="GetHistObj" />
		/// <param name="resultIndex">Defines the index of the hist object to retrieve</param>
		/// <returns>Id of the document of the specified histo obj</returns>
		public int GetHistDoc(int resultIndex)
		{
			int result = -1;

			if (ELOComServerStack.MD5LookupList != null && ELOComServerStack.MD5LookupList.Count > resultIndex)
			{
				// Each entry holds the object ID at index 0 and the document ID at index 1.
				result = ELOComServerStack.MD5LookupList[resultIndex][1];
			}
			return result;
		}

		/// <summary>
		/// This funtion returns the object id of a history search result. 
		/// </summary>
		/// <example title="Retrieving hist search result">
		/// <code lang="VB">
		///	Function ShowHistResult
		///
		///		Dim result As String
		///		Dim itemIndex As Integer
		///
		///		itemIndex = 0
		///		resultCount = ELOCntrl.LookupHistMD5("DD88FD12-0D60-4C5C-A047-27463F9EC3C7")
		///	
		///		If resultCount > 0 Then			
		///			For itemIndex = 0 To resultCount - 1
		///				result = result & "(" & ELOCntrl.GetHistObj(itemIndex) & ", " & ELOCntrl.GetHistDoc(itemIndex) & ")"
		///			Next
		///		End If
		///
		///		MsgBox result
		///	End Function
		///	</code>
		///<code>
		/// URI:
		///	ELOIX | RK | DocId | Version
		/// Result:
		/// ELOIX, RK, ObjId, DocId, Version
		///</code>
		///	result:
		///<code>
		/// URI:
		///	ELOIX | RK | DocId | Version
		/// Result:
		/// ELOIX, RK, ObjId, DocId, Version
		///	
		///...(-1, 56)(-1, 70)(-1, 57)(-1, 141)...
		///</code>
		/// </example>
		/// <seealso cref="LookupHistMD5" />
		/// <seealso cref="GetHistDoc" />
		/// <param name="resultIndex">Defines the index of the hist object to retrieve</param>
		/// <returns>Id of the object of the specified histo obj</returns>
		public int GetHistObj(int resultIndex)
		{
			int result = -1;

			if (ELOComServerStack.MD5LookupList != null && ELOComServerStack.MD5LookupList.Count > resultIndex)
			{
				result = ELOComServerStack.MD5LookupList[resultIndex][0];
			}

			return result;
		}

		public int GetLastDocId()
		{
			return Program.ELOIXWrapper.GetLastDocId();
		}

		/// <summary>
		/// Retrieve the MD5 Hash Sign of a file
		/// </summary>
		/// <example>
		/// <code lang="VB">
		///	Function GetMD5Hash(fileName)
		///		GetMD5Hash = ELOCntrl.GetMD5Hash(fileName)
		///	End Function
		///	</code>
		/// </example>
		/// <param name="fileName">Name of the file from which to generate the MD5 hash</param>
		/// <returns>32 alphanumeric digist of the MD5 hash</returns>
		public string GetMD5Hash(string fileName)
		{
			return Utils.MD5(fileName);
		}

		public int GetNodeList(int mode)
		{
			int result = -1;

			if (ELOComServerStack.HasWFNode())
			{
				// Counts every node in the workflow diagram of the current node.
				result = ELOComServerStack.WorkflowNode.Parent.Nodes.Count;
			}
			return result;
		}

		public int GetObjFromGuid(string objectGuid)
		{
			return Program.ELOIXWrapper.GetSordID(objectGuid);
		}

		public int GetObjMaskNo()
		{
			return ObjMaskNo;
		}

		public string GetObjAttrib(int lineNo)
		{
			return ELOComServerStack.GetObjAttrib(lineNo);
		}

		public int GetObjAttribFlags(int lineNo)
		{
			return ELOComServerStack.GetObjAttribFlags(lineNo);
		}
		public string GetObjAttribKey(int lineNo)
		{
			return ELOComServerStack.GetObjAttribKey(lineNo);
		}

		public int GetObjAttribMax(int lineNo)
		{
			return ELOComServerStack.GetObjAttribMax(lineNo);
		}

		public int GetObjAttribMin(int lineNo)
		{
			return ELOComServerStack.GetObjAttribMin(lineNo);
		}

		public string GetObjAttribName(int lineNo)
		{
			return ELOComServerStack.GetObjAttribName(lineNo);
		}

		public int GetObjAttribType(int lineNo)
		{
			return ELOComServerStack.GetObjAttribType(lineNo);
		}

		public string GetPostDir()
		{
			string result = string.Empty;
			if (ELOComServerStack.HasMainForm())
			{
				result = ELOComServerStack.MainForm.PostboxControl.Path;
			}

			return result;
		}

		public string GetRegInfo(int regIndex)
		{
			string result = string.Empty;

			if (Program.ELOIXWrapper != null && Program.ELOIXWrapper is ELOIXWrapper)
			{
				ELOIXWrapper wrp = (ELOIXWrapper)Program.ELOIXWrapper;

				ELOServerInfo serverInfo = wrp.ServerInfo;
				EloixClient.IndexServer.License licene = serverInfo.InnerInfo.license;

				switch (regIndex)
				{
					case 0:
						// The serial holds literal "\n" sequences, which are turned into real line
						// breaks here.
						result = licene.serno.Replace("\\n", "\n");
						break;
					case 1:
						result = licene.nbOfServerLicenses.ToString();
						break;
					case 2:
						result = licene.nbOfIgLicenses.ToString();
						break;
					case 3:
						result = this.convertBool(licene.demoVersion);
						break;
					case 4:
						result = this.convertBool(licene.limitedVersion);
						break;
					case 5:
						result = this.convertBool(licene.fultext);
						break;
					case 6:
						result = this.convertBool(licene.replication);
						break;
					case 7:
						result = this.convertBool(licene.backup);
						break;
					case 8:
						Regex dateRegEx = new Regex(@"[0-9]{2}\.[0-9]{2}\.[0-9]{4}");
						Match dateMatch = null;
						dateMatch = dateRegEx.Match(licene.serno);

						// Regex.Match never returns null. With no match, Value is an empty string.
						if (dateMatch != null)
							result = dateMatch.Value;
						else
							result = string.Empty;
						break;
					case 9:
						result = this.convertBool(licene.limitedIg);
						break;
					case 10:
						result = this.convertBool(licene.dispatchFolder);
						break;
					case 11:
						result = this.convertBool(licene.emailOnly);
						break;
					case 20:
						result = this.convertBool(licene.tobid);
						break;
					case 21:
						result = this.convertBool(licene.cold);
						break;
					case 22:
						result = this.convertBool(licene.xmlImport);
						break;
					case 23:
						result = this.convertBool(licene.sapALink);
						break;
					case 24:
						result = convertBool(licene.httpServer);
						break;
					case 25:
						result = this.convertBool(true);
						break;
					case 26:
						result = this.convertBool(licene.signature);
						break;
					case 27:
						result = this.convertBool(licene.stack);
						break;
				}
			}

			return result;
		}

		public string GetScriptEvent(string eventName, int mode)
		{
			string result = string.Empty;


			string optionName = resolveScriptOptionName(eventName);

			ELOUserProfile userProfile = Program.ELOIXWrapper.UserProfile;

			result = userProfile[optionName];
			if (string.IsNullOrEmpty(result))
				result = "0";//If no value present quick search event = 0


			return result;
		}

		public string GetUILanguage()
		{
			return "D";
		}

		/// <summary>
		/// If the item is located in the archive view- set the view to this item and selects it
		/// </summary>
		/// <example>
		/// <code lang="VB">
		///	Function TestDocumentOperation
		///		Dim value As Integer
		///		value = ELOCntrl.GotoId(ELOCntrl.SelectedItem)
		///	End Function
		///	</code>
		/// </example>
		/// <remarks>
		/// This sample navigates to the selected item. But this is only an example because the function does not
		///give a benefict. You may use this to scroll to a multiselection of items and store the active focus
		///</remarks>
		/// <seealso cref="GotoPath" />
		/// <param name="objectId">Id of the item to point to</param>
		/// <returns>
		/// <list type="number">
		///		<item>
		///			<description><c>1</c>: Success</description>
		///		</item>
		///		<item>
		///			<description><c>-1</c>: MainForm was not found</description>
		///		</item>
		/// </list>
		/// </returns>
		public int GotoId(int objectId)
		{
			int result = -1;

			if (ELOComServerStack.HasMainForm())
			{
				ThreadSafePropertySetter propSetter = new ThreadSafePropertySetter(ELOComServerStack.MainForm);
				propSetter.CallMethod(ELOComServerStack.MainForm, "GotoId", new object[] { objectId.ToString() });
				result = 1;
			}
			return result;
		}

		/// <summary>
		/// If the item is located in the archive view- set the view to this item and selects it
		/// </summary>
		/// <example>
		/// <code lang="VB">
		///	Function TestDocumentOperation
		///		Dim value As Integer
		///		value = ELOCntrl.GotoPath("0\Dokumente")
		///	End Function
		///	</code>
		/// </example>
		/// <remarks>
		/// The sample navigates to the root directory of yout personal archive
		///</remarks>
		/// <seealso cref="GotoId" />
		/// <param name="arcPath">String representation of the path uing @see LookupDelimiter as Delimiter</param>
		/// <returns>
		/// <list type="number">
		///		<item>
		///			<description><c>1</c>: Success</description>
		///		</item>
		///		<item>
		///			<description><c>-1</c>: MainForm was not found</description>
		///		</item>
		/// </list>
		/// </returns>
		public int GotoPath(string arcPath)
		{
			int result = -1;

			if (ELOComServerStack.HasMainForm())
			{
				ThreadSafePropertySetter propSetter = new ThreadSafePropertySetter(ELOComServerStack.MainForm);
				propSetter.CallMethod(ELOComServerStack.MainForm, "GotoPath", new object[] { arcPath });
				result = 1;
			}
			return result;
		}

		/// <summary>
		/// Insert a document attachment. 
		/// </summary>
		/// <example>
		/// <code lang="VB">
		///	Function InsertDocAttachment(parentDoc, fileName)
		///		InsertDocAttachment = ELOCntrl.InsertDocAttachment(parentDoc, fileName)
		///	End Function
		///	</code>
		/// </example>
		/// <param name="parentDoc">Document ID into which the document is to be mixed</param>
		/// <param name="fileName">Name of the file to be mixed into the parent document</param>
		/// <returns>1 on Success or -2 on Error</returns>
		public int InsertDocAttachment(int parentDoc, string fileName)
		{
			return InsertDocAttachmentEx(parentDoc, fileName, string.Empty, string.Empty);
		}

		/// <summary>
		/// <see cref="InsertDocAttachment"/>
		/// </summary>
		/// <remarks>Supports only version and comment</remarks>
		public int InsertDocAttachmentEx(int parentDoc, string fileName, string comment, string version)
		{
			int result = -1;
			if (Program.ELOIXWrapper != null)
			{
				try
				{
					Program.ELOIXWrapper.AddAttachment(parentDoc.ToString(), fileName, comment, version);
					result = 1;
				}
				catch (Exception)
				{
					result = -2;
				}
			}

			return result;
		}

		/// <summary>
		/// Insert a document refference. 
		/// </summary>
		/// <remarks>Move object from one (folder)node to another if oldParent is != -1, -1 create an additional refference.</remarks>
		public int InsertRef(int objId, int oldParent, int newParent, int checkTypes)
		{
			int result = -1;

			if (Program.ELOIXWrapper != null)
			{
				try
				{
					if (oldParent == -1)
					{
						Program.ELOIXWrapper.CreateReference(objId.ToString(), newParent.ToString());
						result = 1;
					}
					else
					{
						Program.ELOIXWrapper.MoveReference(objId.ToString(), oldParent.ToString(), newParent.ToString());
						result = 1;
					}

				}
				catch (Exception)
				{
					result = -10;
				}
			}

			return result;
		}

		/// <summary>
		/// Converts an integer number into a string containing the encoded date and time value
		/// </summary>
		/// <example>
		/// <code lang="VB">
		///	Function IntToDate(ival)
		///		IntToDate = ELOCntrl.IntToDate(ival)
		///	End Function
		///	</code>
		/// </example>
		/// <param name="ival">Integer value to convert. This value counts the minutes from the epoche date 1899-12-30</param>
		/// <returns>
		///	Date calculated from the parameter ival Or empty string if ival is 0. The string 
		///	representsation is based on the active date format in ECM.
		/// </returns>
		public string IntToDate(int ival)
		{
			string result = string.Empty;

			DateTime ELO_EPOCHE = new DateTime(1899, 12, 30);

			// 0 gives an empty string and never the base date itself.
			if (ival != 0)
			{
				result = ELO_EPOCHE.AddMinutes(ival).ToString(ELOComServerStack.DateFormat);
			}

			return result;
		}

		/// <summary>
		/// Defines if the active position is a workflow
		/// </summary>
		/// <example>
		/// <code lang="VB">
		///	Function RemoveNeededKeys(KeyName)
		///		RemoveNeededKeys = Not (ELOCntrl.IsWFLine = 1)
		///	End Function
		///	</code>
		/// </example>
		/// <remarks>
		/// Use this to enable and disable buttons in a UI
		/// </remarks>
		///<returns>
		///<list type="number">
		///<item>
		///			<description>0 the active line is no workflow</description>
		///		</item>
		///		<item>
		///			<description>1 the active line contains a workflow</description>
		///		</item>
		/// </list>
		/// </returns>
		public int IsWFLine
		{
			get
			{
				int result = 0;

				if (ELOComServerStack.SelectedFlowId.HasValue && ELOComServerStack.SelectedNodeId.HasValue)
				{
					result = 1;
				}
				else if (ELOComServerStack.MainForm.TaskListControl != null)
				{
					if (ELOComServerStack.MainForm.TaskListControl.SelectedTask != null)
					{
						if (ELOComServerStack.MainForm.TaskListControl.SelectedTask.WFNode != null)
						{
							result = 1;
						}
					}
				}
				
				return result;
			}
			set
			{
				//NOOP
			}
		}

		/// <summary>
		/// Lookup a document by it's hash value, stored in the ELO dababase. The MD5 value is 
		/// stored automatically in the database, either for a new version or for the
		/// VersionHash feature.
		/// </summary>
		/// <remarks>
		/// This function is useful for one strategy to check for duplicates. MD5 hash values are very
		/// nearly unique. Of course it makes no sense to check for partial/subset or superset duplicates. To do
		/// so use fulltext search. Other functions exists for searching and collecting order search.
		/// </remarks>
		/// <remarks>
		/// This function only returnes the existing IDs. You have <b>to obtain single IDs and seperate
		/// the object and document IDs</b>:
		/// <EXAMPLE>
		/// <code lang="VB">
		///	Function LookupHistMD5(md5Hash as String)
		///		Dim result as String
		///		Dim resultCount as Integer
		///		Dim itemIndex as Integer
		///
		///		itemIndex = 0
		///		resultCount = ECM.LookupHistMD5(md5Hash)
		///	
		///		If resultCount &gt; 0 Then
		///			For itemIndex = 0 To resultCount - 1
		///				result = result &amp; "(" &amp; ECM.GetHistObj(itemIndex) &amp; ", " &amp; ECM.GetHistDoc(itemIndex) &amp; ")"
		///			Next
		///		End If
		///		LookupHistMD5 = result
		///	End Function
		///	</code>
		///result:
		///<code>
		/// URI:
		///	ELOIX | RK | DocId | Version
		/// Result:
		/// ELOIX, RK, ObjId, DocId, Version
		///	
		///...(-1, 56)(-1, 70)(-1, 57)(-1, 141)...
		///</code>
		///	You can parse the result in this order:
		///	
		///<code language="VB">
		///[-1, 56]
		///</code>
		///<code language="VB">
		///[-1, 70]
		///</code>
		///<code language="VB">
		///[-1, 57]
		///</code>
		///<code language="VB">
		///[-1, 141]
		///</code>
		///</EXAMPLE>
		/// <seealso cref="GetHistObj" />
		/// </remarks>
		/// <seealso cref="GetHistDoc" />
		/// <seealso cref="GetHistObj" />
		/// <param name="md5Hash">MD5 value of the object or file in question</param>
		/// <returns>The count of items. -1 is returned if there is no ix connection</returns>
		public int LookupHistMD5(string md5Hash)
		{
			return LookupHistMD5Ext(md5Hash, 1);
		}

		public int LookupHistMD5Ext(string md5Hash, int mode)
		{
			int result = -1;

			if (Program.ELOIXWrapper != null)
			{
				EloixClient.IndexServer.FindResult xpt = null;
				EloixClient.IndexServer.FindInfo findInfo = new EloixClient.IndexServer.FindInfo();

				findInfo.findByVersion = new EloixClient.IndexServer.FindByVersion();
				findInfo.findByVersion.versionMD5 = md5Hash;

				List<int[]> lk = new List<int[]>();
				ELOFindMD5Entry[] entries = Program.ELOIXWrapper.FindMD5Entries(md5Hash);

				foreach (ELOFindMD5Entry col in entries)
				{
					lk.Add(col.ToIntArray());
				}

				ELOComServerStack.MD5LookupList = lk;

				result = lk.Count;
			}
			return result;
		}

		public int LookupIndex(string repPath)
		{
			int result = -2;
			/* Attention: This function has not the same behavoiur like the
			 * IndexClient function. If you call LookupRepositoryPath("OOOOAABA", "\") you get the
			 * path of the objid 12585
			 * the same call here gets the objid 12585 of the pathname in the guid
			 */

			if (repPath.StartsWith("#"))
			{
				// "#n" returns n without checking it on the server. A value that is not a number
				// keeps -2.
				int id = 0;
				repPath = repPath.Substring(1);
				if (Int32.TryParse(repPath, out id))
				{
					result = id;
				}
			}
			else
			{
				// The first character of the path is its delimiter, as in "\0\Dokumente".
				string delimiter = repPath.Substring(0, 1);
				string path = Program.ELOIXWrapper.LookupRepositoryPath(repPath, delimiter);
				result = Program.ELOIXWrapper.GetSordID(path);
			}

			return result;
		}

		public int LoadPostImg(string fileName, int iflags)
		{
			int result = -1;

			if (ELOComServerStack.HasMainForm())
			{
				try
				{
					ThreadSafePropertySetter propSetter = new ThreadSafePropertySetter(ELOComServerStack.MainForm);
					propSetter.CallMethod(ELOComServerStack.MainForm, "RefreshViewFile", new object[] { fileName });
					result = 1;
				}
				catch (Exception)
				{
					result = -2;
				}
			}
			return result;
		}

		public int LookupUserName(string userName)
		{
			int result = -1;

			result = Program.ELOIXWrapper.LookupUserName(userName);

			return result;
		}

		public string LoadUserName(int userId)
		{
			return Program.ELOIXWrapper.LookupUserID(userId);
		}

		/// <summary>
		/// Log in the user
		/// </summary>
		/// <example title="Log in">
		///		<code lang="VB">
		///	Function TestLogin
		///		Dim test As Integer
		///		test = ELOCntrl.Login("LOGOUT","nopass", "")
		///		test = ELOCntrl.Login("ELOADMIN","", "LA")
		///	End Function
		///		</code>
		/// </example>
		/// <remarks>
		/// If username is "LOGOUT" the active session is closed. Othwise a login window is offered
		/// </remarks>
		/// <param name="userName">
		/// <list type="number">
		///		<item>
		///			<description><c>LOGOUT : string constant</c></description>
		///			<description>Closes the active connection and the client.</description>		
		///		</item>
		///		<item>
		///			<description> final login window is shown No further parameters has to be stated.</description>		
		///		</item>
		///		<item>
		///			<description><c>loginName</c>: the userrname of the user which should be logged in. This user has to exist in the server configuration. Use the password
		///			form also to set the value</description>		
		///		</item>
		/// </list>
		/// </param>
		/// <param name="password">The Clear text password of the user account</param>
		/// <param name="arcName">
		/// <list type="number">
		///		<item>
		///			<description><c>LA</c>: Context of the user will be LocalArchiv after login is completed</description>
		///		</item>
		///		<item>
		///			<description><c>EA</c>: Context of the user will be External Archives after login is completed</description>
		///		</item>
		///		<item>
		///			<description><c>-1</c>: Last context is restored on the login event</description>
		///		</item>
		///		<item>
		///			<description><c>n</c>: Context to logon to</description>
		///		</item>
		///		<item>
		///			<description><c></c>: To get a list of the available arcName values us <see cref="GetArchiveName"/></description>
		///		</item>
		/// </list>
		/// </param>
		/// <returns>
		///	<list type="number">
		///		<item>
		///			<description>Userid</description>
		///		</item>
		/// </list>
		/// </returns>
		public int Login(string userName, string password, string arcName)
		{
			int result = -1;

			if (Program.ELOIXWrapper == null || Program.ELOIXWrapper.ActiveUserId < 0)
			{
				bool done = false;
				// Polls every 200 ms until the login form reports a result or the main form
				// exists. If neither ever happens, this call blocks for good.
				while (true)
				{
					if (ECMCommander.Forms.FormLogin.CurrentInstance != null)
					{
						System.Threading.AutoResetEvent are = new AutoResetEvent(false);
						ECMCommander.Forms.FormLogin login = ECMCommander.Forms.FormLogin.CurrentInstance;
						ECMCommander.Forms.FormLogin.CurrentInstance.DoLogin(userName, password, arcName, are);

						// The login form signals this event once DoLogin has finished, so LoginOk
						// is only read after the login attempt is complete.
						are.WaitOne();

						if (login.LoginOk == true)
						{
							result = ActiveUserId;
						}
						else
						{
							result = -1;
						}
						//Allows multiple simultaneous situation of DoLogin
						done = true;
					}
					else
					{
						//When DoLogin will call the FormLogin object, do not wait any longer
						if (!done)
							result = -1;
					}

					// Leaves the loop after a failed login attempt. A successful attempt keeps
					// polling until the main form appears.
					if (done && result == -1)
					{
						//Abort execution
						break;
					}


					if (ELOComServerStack.HasMainForm())
					{
						//As ECM main form is executing (invisbly) we can stop executing
						break;
					}
					System.Threading.Thread.Sleep(200);
				}
			}
			else
			{
				// "LOGOUT" is honoured only when a user is already logged in. Without an active
				// form the whole process exits at once.
				if (userName == "LOGOUT")
				{
					if (Form.ActiveForm != null)
					{
						Form.ActiveForm.Close();
					}
					else
					{
						Environment.Exit(0);
					}
					result = 1;
				}
				else
				{
					result = ActiveUserId;
				}
			}

			return result;
		}

		/// <summary>
		/// Gets or sets the Path Delimter. This delimiter is used by all functions wich use
		///path objects like the repository
		/// </summary>
		/// <example>
		/// <code lang="VB">
		///	Function UseBackSlash
		///		Dim retVal as Integer
		///		ELOCntrl.LookupDelimiter = "\" 
		///		retVal = ELOCntrl.GotoPath("0\Dokumente")
		///		ELOCntrl.LookupDelimiter = "/" 
		///	End Function
		///	</code>
		/// </example>
		/// <remarks>
		/// The sample navigates to the root directory of yout personal archive. This
		/// is used just to sample the property. No direct benifit is given of opening
		/// the repository
		///</remarks>
		public string LookupDelimiter
		{
			set
			{
				ELOComServerStack.Delimiter = value;
			}
			get
			{
				return ELOComServerStack.Delimiter;
			}
			
		}

		public int LookupMaskName(string maskName)
		{
			return Program.ELOIXWrapper.LookupMaskName(maskName);
		}

		public int MinDocLevel
		{
			get
			{
				return ELOComServerStack.MinDocLevel;
			}
			set
			{
				ELOComServerStack.MinDocLevel = value;
			}
		}

		/// <summary>
		/// Moves the current object and the postbox as the new repository state and version
		/// </summary>
		/// <example>
		/// <code lang="VB">
		///	Function MoveTest(postIndex As String, versionNo As String, versionName As String)
		///	
		///		Dim value, returncode
		///		
		///		value = ELOCntrl.PrepareObject(-2, 8, 42)
		///		
		///		if (context.ObjMaskNo < 1) Then
		///			value = ELOCntrl.ObjMaskNo 
		///		End If
		///		
		///		If (InStr(Tport, postIndex) > 0) Then
		///			ELOCntrl.SelectPostBoxLine(52)
		///		Else
		///			ELOCntrl.UnselectAllPostBoxLines()
		///		End If
		///		
		///		value = ELOCntrl.MoveToArchive(context.ObjIndex)
		///
		///	End Function
		///	</code>
		/// </example>
		/// <remarks>
		/// Make sure, you are in the right mask. Context.ObjMaskNo is not editable
		///</remarks>
		/// <seealso cref="MoveToArchiveEx" />
		/// <param name="objIndex">Defines the path to store in the archive</param>
		/// <returns>
		/// <list type="number">
		///		<item>
		///			<description><c>1</c>: Success</description>
		///		</item>
		///		<item>
		///			<description><c>-1</c>: No postFile is selected</description>
		///		</item>
		///		<item>
		///			<description><c>-2</c>: Unable to create/store object</description>
		///		</item>
		/// </list>
		/// </returns>
		public int MoveToArchive(string objIndex)
		{
			return MoveToArchiveEx(objIndex, string.Empty, string.Empty);
		}

		/// <summary>
		/// This function allows you the write back the postbox file as new version
		/// </summary>
		/// <example>
		/// <code lang="VB">
		///	Sub TestMoveToArchive()
		///
		///		Dim pf as String
		///		Dim testValue as Integer
		///
		///		testValue = ELOCntrl.SelectPostBoxLine(1)
		///		testValue = ELOCntrl.LoadPostImg("9:ax-714", 0)
		///		testValue = ELOCntrl.PrepareObject(-1 ,0, -1)
		///		testValue = ELOCntrl.MoveToArchiveEx("ax-714", 3, "Version 3")
		///	
		///		Msgbox "FinisheD"
		///	End Function
		///	</code>
		/// </example>
		/// <remarks>
		/// This sample writes the postboxfile "9:ax-714" as new version 3.
		///</remarks>
		/// <seealso cref="MoveToArchiveEx" />
		/// <param name="objIndex">Defines the path to store in the archive</param>
		/// <param name="versionNo">Number of the new version</param>
		/// <param name="versionComment">Free text field a desctiption why the version has changed</param>
		/// <returns>
		/// <list type="number">
		///		<item>
		///			<description><c>1</c>: Success</description>
		///		</item>
		///		<item>
		///			<description><c>-1</c>: There is no active repository node</description>
		///		</item>
		///		<item>
		///			<description><c>-2</c>: No valid path is selected</description>
		///		</item>
		///		<item>
		///			<description><c>-3</c>: No archive file selected</description>
		///		</item>
		/// </list>
		/// </returns>
		public int MoveToArchiveEx(string objIndex, string versionNo, string versionComment)
		{
			int result = -1;
			int objId = 0;

			if (Program.ELOIXWrapper != null)
			{
				ELORepositoryNode node = ELOComServerStack.RepNode;

				// The postfile is checked before the node, so a missing file gives -3 even when
				// there is no node.
				if(!File.Exists(ELOComServerStack.ActivePostFile))
				{
					result = -3;
				}
				else if (node != null)
				{
					if (string.IsNullOrEmpty(objIndex))
						objIndex = ELOComServerStack.MoveIndex;

					if (!string.IsNullOrEmpty(objIndex))
						objId = LookupIndex(objIndex);

					// Continues with a lookup result above 0, or with a parent ID of 0 when no
					// index was given anywhere. A failed lookup gives -2.
					if (objId > 0 || (objId == 0 && string.IsNullOrEmpty(objIndex)))
					{
						node.ParentID = objId;

						// The node must be written before the postfile is stored as its version,
						// so that it has an ID when it is new.
						if (UpdateObject() > 0)
						{
							ELOStoreDocumentOptions options = new ELOStoreDocumentOptions();
							options.ObjectID = node.ID.ToString();
							options.FileName = ELOComServerStack.ActivePostFile;
							options.Comment = versionComment;
							options.Version = versionNo;
							Program.ELOIXWrapper.StoreDocumentVersion(options, new ELOTransferStatus());
							result = 1;
						}
						else
						{
							result = -2;
						}
					}
					else
					{
						result = -2;
					}
				}
			}

			return result;
		}

		public int MovePostboxFile(string fileName, int targetUser, int mode)
		{
			return MovePostboxFile2(fileName, targetUser, mode, string.Empty);
		}

		public int MovePostboxFile2(string fileName, int targetUser, int mode, string reportParam)
		{
			int result = -1;

			bool moveMode = false;

			if (mode == 0)
				moveMode = true;

			if (Program.ELOIXWrapper != null && Program.ELOIXWrapper is ELOIXWrapper)
			{
				ELOIXWrapper wrp = (ELOIXWrapper)Program.ELOIXWrapper;
				try
				{
					wrp.SendToPostbox(targetUser, fileName, Path.GetFileName(fileName), moveMode);
					result = 1;
				}
				catch (Exception)
				{
					//Do nothing
				}
			}

			return result;
		}

		public string NodeActivateDate
		{
			get
			{
				return ELOComServerStack.GetNodeActivateDate();
			}
			set
			{
				ELOComServerStack.SetNodeActivateDate(value);
			}
		}

		public string NodeActivateScript
		{
			get
			{
				return ELOComServerStack.GetNodeActivateScript();
			}
			set
			{
				ELOComServerStack.SetNodeActivateScript(value);
			}
		}

		public string NodeComment
		{
			get
			{
				return ELOComServerStack.GetNodeComment();
			}
			set
			{
				ELOComServerStack.SetNodeComment(value);
			}
		}

		public int NodeFlowId
		{
			get
			{
				return ELOComServerStack.GetNodeFlowId();
			}
			set
			{
				ELOComServerStack.SetNodeFlowId(value);
			}
		}

		public string NodeFlowName
		{
			get
			{
				return ELOComServerStack.GetNodeFlowName();
			}
			set
			{
				ELOComServerStack.SetNodeFlowName(value);
			}
		}

		public int NodeId
		{
			get
			{
				return ELOComServerStack.GetNodeId();
			}
			set
			{
				ELOComServerStack.SetNodeId(value);
			}
		}

		public string NodeName
		{
			get
			{
				return ELOComServerStack.GetNodeName();
			}
			set
			{
				ELOComServerStack.SetNodeName(value);
			}
		}

		public int NodeObjectId
		{
			get
			{
				return ELOComServerStack.GetNodeObjectId();
			}
			set
			{
				ELOComServerStack.SetNodeObjectId(value);
			}
		}

		public int NodePrio
		{
			get
			{
				return ELOComServerStack.GetNodePrio();
			}
			set
			{
				ELOComServerStack.SetNodePrio(value);
			}
		}

		public int NodeUser
		{
			get
			{
				return ELOComServerStack.GetNodeUser();
			}
			set
			{
				ELOComServerStack.SetNodeUser(value);
			}
		}

		public string NodeTerminateDate
		{
			get
			{
				return ELOComServerStack.GetNodeTerminateDate();
			}
			set
			{
				ELOComServerStack.SetNodeTerminateDate(value);
			}
		}

		public string NodeTerminateScript
		{
			get
			{
				return ELOComServerStack.GetNodeTerminateScript();
			}
			set
			{
				ELOComServerStack.SetNodeTerminateScript(value);
			}
		}

		public int NodeType
		{
			get
			{
				return ELOComServerStack.GetNodeType();
			}
			set
			{
				ELOComServerStack.SetNodeType(value);
			}
		}

		public string NodeYesNoCondition
		{
			get
			{
				return ELOComServerStack.GetNodeYesNoCondition();
			}
			set
			{
				ELOComServerStack.SetNodeYesNoCondition(value);
			}
		}

		public int NoteOwner
		{
			get
			{
				return ELOComServerStack.GetNoteOwner();
			}
			set
			{
				ELOComServerStack.SetNoteOwner(value);
			}
		}

		public string NoteText
		{
			get
			{
				return ELOComServerStack.GetNoteText();
			}
			set
			{
				ELOComServerStack.SetNoteText(value);
			}
		}

		public int NoteType
		{
			get
			{
				return ELOComServerStack.GetNoteType();
			}
			set
			{
				ELOComServerStack.SetNoteType(value);
			}
		}

		public string ObjAcl
		{
			get
			{
				return ELOComServerStack.GetObjAcl();
			}
			set
			{
				ELOComServerStack.SetObjAcl(value);
			}
		}

		public int ObjFlags
		{
			get
			{
				return ELOComServerStack.GetObjFlags();
			}
			set
			{
				ELOComServerStack.SetObjFlags(value);
			}
		}

		public string ObjGuid
		{
			get
			{
				return ELOComServerStack.GetObjGuid();
			}
		}

		public string ObjIDate
		{
			get
			{
				return ELOComServerStack.GetObjIDate();
			}
			set
			{
				ELOComServerStack.SetObjIDate(value);
			}
		}

		public string ObjIndex
		{
			get
			{
				return ELOComServerStack.MoveIndex;
			}
			set
			{
				ELOComServerStack.MoveIndex = value;
			}
		}

		public int ObjMaskNo
		{
			get
			{
				return ELOComServerStack.GetObjMaskNo();
			}
			set
			{
				ELOComServerStack.SetObjMaskNo(value);
			}
		}

		public string ObjMName
		{
			get
			{
				return ELOComServerStack.GetObjMName();
			}
			set
			{
			}
		}

		public string ObjMemo
		{
			get
			{
				return ELOComServerStack.GetObjMemo();
			}
			set
			{
				ELOComServerStack.SetObjMemo(value);
			}
		}

		public int ObjMainParent
		{
			get
			{
				return ELOComServerStack.GetObjMainParent();
			}
			set
			{
			}
		}

		public string ObjShort
		{
			get
			{
				return ELOComServerStack.GetObjShort();
			}
			set
			{
				ELOComServerStack.SetObjShort(value);
			}
		}

		public int ObjStatus
		{
			get
			{
				return ELOComServerStack.GetObjStatus();
			}
			set
			{
				ELOComServerStack.SetObjStatus(value);
			}
		}

		public int ObjType
		{
			get
			{
				return convertToOldObjType(ELOComServerStack.GetObjTypeEx());
			}
			set
			{
				ELOComServerStack.SetObjTypeEx(convertToNewObjType(value));
			}
		}

		public int ObjTypeEx
		{
			get
			{
				return ELOComServerStack.GetObjTypeEx();
			}
			set
			{
				ELOComServerStack.SetObjTypeEx(value);
			}
		}

		public string ObjXDate
		{
			get
			{
				return ELOComServerStack.GetObjXDate();
			}
			set
			{
				ELOComServerStack.SetObjXDate(value);
			}
		}

		[NotSupported]
		public int OcrAddRect(string rect)
		{
			//no coding provided
			return 1;
		}

		[NotSupported]
		public int OcrAnalyze(string fileName, int pageNo)
		{
			return OcrAnalyzeEx(fileName, pageNo, 0);
		}

		[NotSupported]
		public int OcrAnalyzeEx(string fileName, int pageNo, int mode)
		{
			//no coding provided
			return -2;
		}

		[NotSupported]
		public int OcrClearRect()
		{
			//no coding provided
			return 1;
		}

		[NotSupported]
		public string OcrGetPattern(int patternNo)
		{
			return string.Empty;
		}

		[NotSupported]
		public string OcrGetText(int textNo)
		{
			return string.Empty;
		}

		[NotSupported]
		public int OcrPattern(int prepareText, string muster, string text)
		{
			return -2;
		}

		public int OfficeMaskNo
		{
			get
			{
				return ELOComServerStack.OfficeMaskNo;
			}
			set
			{
				ELOComServerStack.OfficeMaskNo = value;
			}
		}

		public int OfficeWnd
		{
			get
			{
				return ELOComServerStack.OfficeWnd;
			}
			set
			{
				ELOComServerStack.OfficeWnd = value;
			}
		}
		public int OkEnabled
		{
			get
			{
				return ELOComServerStack.OkEnabled;
			}
			set
			{
				ELOComServerStack.OkEnabled = value;
			}
		}

		public int OpenSaveDialog(int dialogType)
		{
			int result = -1;

			DialogResult dlgResult = DialogResult.None;

			ThreadSafePropertySetter invoker = new ThreadSafePropertySetter(ELOComServerStack.MainForm);

			switch (dialogType)
			{
				case 1:
					dlgResult = (DialogResult)invoker.CallMethod(OpenSave, "ShowOpenDialog", new object[] { });
					break;
				case 2:
					dlgResult = (DialogResult)invoker.CallMethod(OpenSave, "ShowSaveDialog", new object[] { });
					break;
			}

			if (dlgResult == DialogResult.OK)
				result = 1;
			else if (dlgResult == DialogResult.Cancel)
				result = 0;
			return result;
		}

		public int PopupObjID
		{
			get
			{
				return ELOComServerStack.PopupObjID;
			}
			set
			{
				ELOComServerStack.PopupObjID = value;
			}
		}

		public int PostBoxLineSelected(int lineNo)
		{
			int result = -1;
			if (ELOComServerStack.HasMainForm())
			{
				ECMCommander.Controls.PostboxControl pc = ELOComServerStack.MainForm.PostboxControl;
				ThreadSafePropertySetter propSetter = new ThreadSafePropertySetter(pc);
				result = (int)propSetter.CallMethod(pc, "IsLineSelected", new object[] { lineNo });
			}
			return result;
		}

		public int PrepareObject(int objectId, int objectType, int maskNumber)
		{
			// For objectId -1, objectType is a postbox line index and is passed on unchanged.
			// Otherwise the legacy type is mapped to the extended type: 3 becomes 253, 4 becomes
			// 254, and anything else becomes 0.
			return PrepareObjectEx(objectId, (objectId == -1)?(objectType):(convertToNewObjType(objectType)), maskNumber);
		}

		/// <summary>
		/// After a click on this api the global <c>Document active node</c>refresh
		/// <br/>Use this api to change the global active node
		/// </summary>
		/// <example>
		/// <code lang="VB">
		///	Function PrepareNode()
		///		ELOCntrl.PrepareObjectEx 36746, 0, 0
		///		ELOCntrl.PrepareObjectEx 0, 254, 42
		///		ELOCntrl.PrepareObjectEx -1, 0, -1
		///	End Function
		///	</code>
		/// </example>
		/// <remarks>
		/// This sample re-creates the updated versions. Simple and compact
		/// </remarks>
		/// <param name="objectId">
		/// <list type="number">
		///		<item>
		///			<description><c>0</c> Create a new node without objId</description>
		///		</item>
		///		<item>
		///			<description><c>-1</c>: Use Post element. The objectType (param2) defines the postbox line<br/> you get only valid results if the name of 
		///			the postbox file is also specified by nativ api</description>
		///		</item>
		///		<item>
		///			<description><c>&gt;0</c> Updates the repository node.</description>
		///		</item>
		///	</list>
		///</param>
		/// <param name="objectType">
		///		For new nodes a value of 254 or higher creates a document, otherwise a folder is created.
		///		For objectId -1 this value is the index of the postbox line.
		/// </param>
		/// <param name="maskNumber">
		///		Mask of a new node. -1 keeps the default mask
		///</param>
		/// <returns>
		/// <list type="number">
		///		<item>
		///			<description><c>1</c>: New node</description>
		///		</item>
		///		<item>
		///			<description><c>2</c>: Success, loaded the objId</description>
		///		</item>
		///		<item>
		///			<description><c>3</c>: Selected post node</description>
		///		</item>
		///		<item>
		///			<description><c>4</c>: Not selected post node</description>
		///		</item>
		///		<item>
		///			<description><c>-1</c>: Invalid objectId</description>
		///		</item>
		///		<item>
		///			<description><c>-6</c>: Post entry index is too high</description>
		///		</item>
		/// </list>
		/// </returns>
		public int PrepareObjectEx(int objectId, int objectType, int maskNumber)
		{
			int result = -1;
			ELORepositoryNode node = null;
			if (objectId > 0)
			{
				node = Program.ELOIXWrapper.ReadNode(objectId.ToString(), ReadNodeFlags.KeyValues);
				result = 2;
			}
			else if (objectId == 0)
			{
				// Types of 254 or more create a document, and anything lower creates a folder.
				// convertToOldObjType uses the same boundary.
				if (objectType >= EloixClient.IndexServer.SordC.LBT_DOCUMENT)
					node = ((ELOIXWrapper)Program.ELOIXWrapper).CreateDocument(null);
				else
					node = ((ELOIXWrapper)Program.ELOIXWrapper).CreateNode(null);

				node.InsertDate = System.DateTime.Now;
				node.ExternalDate = System.DateTime.Now;

				if (maskNumber >= 0)
				{
					node.MaskID = maskNumber;
					node.MaskName = Program.ELOIXWrapper.LookupMaskNumber(maskNumber);
				}
				else if (maskNumber == -1)
				{
				}

				node.Type = objectType;
				result = 1;
			}
			else if (objectId == -1)
			{
				result = -6;

				// Update Postbox-Information
				if (ELOComServerStack.SelectedWindowHandle == IntPtr.Zero && ELOComServerStack.HasMainForm())
				{
					ECMCommander.Controls.PostboxControl pc = ELOComServerStack.MainForm.PostboxControl;
					ThreadSafePropertySetter propSetter = new ThreadSafePropertySetter(pc);
					propSetter.CallMethod(pc, "SyncPostboxEntries", new object[] { });
				}

				// A negative line index also fails this check and clears the postfile.
				if (ELOComServerStack.VirtualPostboxEntries.Count > objectType)
				{
					VirtualPostboxEntry entry = ELOComServerStack.VirtualPostboxEntries[objectType];
					ELOComServerStack.ActivePostFile = entry.FileName;

					if (entry.Selected)
						result = 3;
					else
						result = 4;
				}
				else
				{
					// A line index past the end clears the active postfile, so a later
					// MoveToArchiveEx finds no file and returns -3.
					ELOComServerStack.ActivePostFile = string.Empty;
				}
			}

			// The current repository node is replaced only when a node was read or created. For
			// objectId -1 it stays unchanged.
			if(node != null)
				ELOComServerStack.RepNode = node;


			return result;
		}

		[NotSupported]
		public int ReadBarcodes(string sourceFile, string barcodeDescriptor, int maskNo, int readMultiple)
		{
			int result = -5;//No Barcode sdk provided
			return result;
		}

		public int ReadColorInfo(int colorNo)
		{
			int result = -1;
			try
			{
				ELOColor col = ELOComServerStack.ColorList.GetByID(colorNo);
				if (col == null)
					result = -2;
				else
				{
					ELOComServerStack.ColorInfo = col;
					result = 1;
				}
			}
			catch (Exception)
			{
				result = -3;
			}
			return result;
		}

		public int ReadObjMask(int maskNo)
		{
			int result = -3;

			try
			{
				//Check if mask is in cache and whether it has a form layout
				if (ELOComServerStack.KeywordingFormNames == null)
					ELOComServerStack.KeywordingFormNames = Program.ELOIXWrapper.GetKeywordingFormNames();

				// Only masks that have a form layout are accepted. A mask without one leaves -3.
				if (ELOComServerStack.KeywordingFormNames.ContainsKey(maskNo.ToString()))
				{
					ELODocMask m = Program.ELOIXWrapper.MaskCache[maskNo.ToString()];

					ELOComServerStack.DocMask = m;

					result = 1;
				}
			}
			catch (Exception)
			{
				result = -2;// DocMask not found
			}

			return result;
		}

		public int ReadUser(int userId)
		{
			int result = -1;

			// -1 and -2 start an empty user record instead of reading one.
			if (userId == -1 || userId == -2)
			{
				ELOComServerStack.UserInfo = new ELOUserInfo();
				result = 1;
			}
			else
			{
				try
				{
					ELOComServerStack.UserInfo = Program.ELOIXWrapper.GetUserInfo(userId.ToString());
					result = 2;
				}
				catch (Exception)
				{
					//Do nothing
				}
			}
			return result;
		}


		public string ReadUserProperty(int propId)
		{
			string result = string.Empty;

			if (ELOComServerStack.HasUser())
			{
				// Property IDs are 1-based here, as in WriteUserProperty. Values out of range
				// return an empty string.
				if (ELOComServerStack.UserInfo.Properties.Length > (propId - 1) && (propId - 1) >= 0)
					result = ELOComServerStack.UserInfo.Properties[propId - 1];
			}

			return result;
		}

		/// <summary>
		/// Fetch all relevant data of an workflow node
		/// </summary>
		/// <remarks>
		///	<list type="number">
		///		<item>
		///			<description><c>1</c>: Success</description>
		///		</item>
		///		<item>
		///			<description><c>-1</c>: No ix connection</description>
		///		</item>
		///		<item>
		///			<description><c>-3</c>: Cannot read node</description>
		///		</item>
		///		<item>
		///			<description><c>-4</c>: No active workflow is selected or node not found</description>
		///		</item>
		/// </list>
		///	</remarks>
		///<param name="flowId">Defines the workflow node to read. If = -2 use the active node</param>
		///<param name="nodeId">Defines the node Id. If flowId = -2 this value is not used</param>
		///<param name="objectId">This parameter is not used</param>
		///<param name="flags">This parameter is not used</param>
		public int ReadWFNode(int flowId, int nodeId, int objectId, int flags)
		{
			int result = -1;
			if (Program.ELOIXWrapper != null)
			{
				// -2 takes the flow and node from the stored selection, or else from the task
				// selected in the task list.
				if (flowId == -2)
				{
					if(ELOComServerStack.SelectedFlowId.HasValue && ELOComServerStack.SelectedNodeId.HasValue)
					{
						flowId = ELOComServerStack.SelectedFlowId.Value;                        
						nodeId = ELOComServerStack.SelectedNodeId.Value;                        
					}
                    else if (ELOComServerStack.MainForm.TaskListControl != null)
                    {                        
                        if (ELOComServerStack.MainForm.TaskListControl.SelectedTask != null)
                        {                            
                            if (ELOComServerStack.MainForm.TaskListControl.SelectedTask.WFNode != null)
                            {                                
                                flowId = ELOComServerStack.MainForm.TaskListControl.SelectedTask.WFNode.flowId;
                                nodeId = ELOComServerStack.MainForm.TaskListControl.SelectedTask.WFNode.nodeId;
                            }
                        }
                    }					
				}

				if (flowId >= 0)
				{
					try
					{
						ELOWorkflowNode node = Program.ELOIXWrapper.GetWorkflowNode(flowId, nodeId);

						if (node != null)
						{
							result = 1;
							ELOComServerStack.WorkflowNode = node;
						}
						else
							result = -4;
					}
					catch (Exception)
					{
						result = -3;
					}
				}
				else
				{
					result = -4;
				}
			}
			return result;
		}

		public string ReadSwl(string groupName, string parentId, string delimiter)
		{
			List<string> result = new List<string>();
			if (Program.ELOIXWrapper is ELOIXWrapper)
			{
				ELOIXWrapper wrp = (ELOIXWrapper)Program.ELOIXWrapper;

				ELOKeywordCollection keywords = wrp.GetKeywords(groupName);

				if (string.IsNullOrEmpty(parentId))
				{
					parentId = ".";
				}

				if (!parentId.Equals("."))
				{
					// key name can be null or Keyworkd ID
					string delimiters = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";

					// The parent ID is read as two-letter steps after its first character. Each
					// letter pair gives a child index: with "ABC", B=1 and C=2 give
					// (1*26)+2=28.
					for (int i = 1; i < parentId.Length; i += 2)
					{
						string firstChar = parentId.Substring(i, 1);
						string secondChar = parentId.Substring(i + 1, 1);

						int firstIndex = delimiters.IndexOf(firstChar);
						int secondIndex = delimiters.IndexOf(secondChar);

						if (firstIndex != -1 && secondIndex != -1)
						{
							int firstMultiplicator = firstIndex * delimiters.Length;
							int secondMultiplicator = secondIndex;
							int levelIndex = firstMultiplicator + secondMultiplicator;

							if (keywords.Count > levelIndex)
								keywords = keywords[levelIndex].Children;
							else
							{
								// An index past the end of a level gives an empty result, not a
								// partial list.
								keywords = null;
								break;
							}
						}
					}
				}

				if (keywords != null)
				{
					// The list is framed by empty entries, so with delimiter "|" the keywords X
					// and Y come back as "|X|Y|".
					result.Add("");
					foreach (ELOKeyword k in keywords)
					{
						result.Add(k.Text);
					}
					result.Add("");
				}
			}

			return string.Join(delimiter, result.ToArray());
		}

		public int ReadWv(int wvId)
		{
			int result = -1;

			if (wvId == 0)
			{
				ELOComServerStack.Reminder = Program.ELOIXWrapper.CreateReminder(string.Empty);
				result = 1;
			}
			else
			{
				try
				{
					ELOComServerStack.Reminder = Program.ELOIXWrapper.ReadReminder(wvId, false);
					result = 1;
				}
				catch (Exception)
				{
					result = -2;
				}
			}
			return result;
		}

		public int RunEloScript(string scriptName)
		{
			int result = -1;

			ELOIXWrapper wrp = Program.ELOIXWrapper as ELOIXWrapper;

			if (wrp != null)
			{
				ELOScript script = wrp.ScriptManager.Scripts[scriptName];

				if (!ELOComServerStack.IsReady)
				{
					result = -2;
				}
				else
				{
					if (script == null)
					{
						int oldScriptCount = 0;
						try
						{
							oldScriptCount = wrp.ScriptManager.Scripts.Count;
						}
						catch (Exception)
						{
							//do nothing
						}

						if (oldScriptCount == 0)
							log.Warn("Someone has reset IXWrapper. Rebuilding script cache");

						Program.AttachIXWrapperScriptMods(wrp);
						script = wrp.ScriptManager.Scripts[scriptName];
					}

					if (script != null)
					{
						try
						{
							wrp.ScriptManager.RunScript(script, ELOComServerStack.SelectedWindowHandle, this);
							result = 0;
						}
						catch (Exception ex)
						{
							if (log.IsErrorEnabled)
								log.Error("Error running script " + scriptName + ": ", ex);
						}
					}
					else
					{
						if (log.IsWarnEnabled)
							log.Warn("Script " + scriptName + " is not present in script cache");
					}
				}
			}
			else
			{
				result = -2;
			}


			return result;
		}

		public int SaveObject(int action)
		{
			int result = -1;

			switch (action)
			{
				case 1:
					//Save active repository node
					ELOComServerStack.PushNode();
					break;
				case 2:
					//Restore repository node (If previously saved)
					ELOComServerStack.PopNode();
					break;
			}
			return result;
		}

		public int ScriptActionKey
		{
			get
			{
				return ELOComServerStack.ScriptActionKey;
			}
			set
			{
				ELOComServerStack.ScriptActionKey = value;
			}
		}

		public int SelectAllPostBoxLines()
		{
			int result = -1;

			if (ELOComServerStack.HasMainForm())
			{
				ECMCommander.Controls.PostboxControl pc = ELOComServerStack.MainForm.PostboxControl;
				ThreadSafePropertySetter propSetter = new ThreadSafePropertySetter(pc);
				propSetter.CallMethod(pc, "SelectAll", new object[] { });
				result = 1;
			}

			return result;
		}

		public int SelectLine(int lineNo)
		{
			int result = 0;

			return result;
		}

		public int SelectNode(int nodeNumber)
		{
			int result = -2;

			if (ELOComServerStack.HasWFNode())
			{
				ELOWorkflowDiagram dia = ELOComServerStack.WorkflowNode.Parent;

				// Changes the current node only when the index is valid and then returns 1,
				// otherwise -2.
				if (dia.Nodes.Count > nodeNumber && nodeNumber >= 0)
				{
					ELOComServerStack.WorkflowNode = dia.Nodes[nodeNumber];
					result = 1;
				}
			}

			return result;
		}

		public int SelectPostBoxLine(int lineNo)
		{
			return SelectPostBoxLineEx(lineNo, 0);
		}

		public int SelectPostBoxLineEx(int lineNo, int mode)
		{
			int result = -1;
			if (ELOComServerStack.HasMainForm())
			{
				ECMCommander.Controls.PostboxControl pc = ELOComServerStack.MainForm.PostboxControl;
				ThreadSafePropertySetter propSetter = new ThreadSafePropertySetter(pc);

				result = (int)propSetter.CallMethod(pc, "SelectLine", new object[] { lineNo, (mode==1)});
			}
			return result;
		}

		public int SelectUser(int suppressOwnName)
		{
			// 0x100 is the flag that hides the caller's own name. With multi-select off, the
			// result is a single ID or "-1".
			return Int32.Parse(SelectUserEx((suppressOwnName == 1) ? 0x100 : 0));
		}

		public string SelectUserEx(int flags)
		{
			string result = "-1";

			ECMCommander.UI.UserDialog dlg = (ECMCommander.UI.UserDialog)createInstance(typeof(ECMCommander.UI.UserDialog));
			if ((flags & 0x100) == 0x100)
				dlg.SuppressOwnName = true;

			if ((flags & 1) == 1)
				dlg.MultiSelect = true;

			DialogResult dlgResult = (DialogResult)invokeMethod(dlg, "ShowDialog", new object[] { });

			if (dlgResult == DialogResult.OK)
			{
				string[] userIds = new string[dlg.UserIDList.Length];
				for (int i = 0; i < userIds.Length; i++)
					userIds[i] = dlg.UserIDList[i].ToString();
				// Selected user IDs are joined with commas.
				result = string.Join(",", userIds);
			}

			disposeObject(dlg);

			return result;
		}

		/// <summary>
		/// Select Tasklist view (6.0)
		/// </summary>
		/// <remarks>
		///	<list type="number">
		///		<item>
		///			<description><c>-1</c>: Error occured</description>
		///		</item>
		///		<item>
		///			<description><c>0</c>: Repository</description>
		///		</item>
		///		<item>
		///			<description><c>1</c>: Outbox</description>
		///		</item>
		///		<item>
		///			<description><c>2</c>: Postbox</description>
		///		</item>
		///		<item>
		///			<description><c>3</c>: Inbox</description>
		///		</item>
		///		<item>
		///			<description><c>4</c>: Reminder</description>
		///		</item>
		///		<item>
		///			<description>5: Taskview</description>
		///		</item>
		/// </list>
		///	</remarks>
		/// <param name="view"></param>
		/// <returns></returns>
		public int SelectView(int view)
		{
			int result = -1;

			if (ELOComServerStack.HasMainForm())
			{
				// While a callback port is active, any view other than 0 is handled by reporting
				// success without switching. Only view 5 triggers the "WvCollect" click.
				if (ELOComServerStack.CallbackPort.HasValue && view != 0)
				{
					if (view == 5)
						ClickOn("WvCollect");
					result = 1;
				}
				else
				{
					// A stored view index is returned as it is, and the requested view is then
					// ignored.
					if (ELOComServerStack.SelectedViewIndex.HasValue)
					{
						result = ELOComServerStack.SelectedViewIndex.Value;
					}
					else
					{
						ThreadSafePropertySetter propSetter = new ThreadSafePropertySetter(ELOComServerStack.MainForm);
						result = (int)propSetter.CallMethod(ELOComServerStack.MainForm, "SelectView", new object[] { view });
					}
				}
			}

			return result;
		}

		public int SetObjAttrib(int lineNo, string data)
		{
			return ELOComServerStack.SetObjAttrib(lineNo, data);
		}

		public int SetCookie(string cookieName, string cookieValue)
		{
			ELOComServerStack.Cookies[cookieName] = cookieValue;

			return 1;
		}

		public int SetScriptButton(int viewId, int buttonIdx, string scriptName, int visible) 
		{
			return 0;
		}

		public int SetScriptEvent(string eventName, string scriptName, int mode)
		{
			int result = -1;
			int scriptId = -1;
			string optionName = resolveScriptOptionName(eventName, ref scriptId);


			bool save = false;

			ELOUserProfile userProfile = Program.ELOIXWrapper.UserProfile;

			if (string.IsNullOrEmpty(optionName))
			{
				result = -2;
			}
			else if (mode == 0 || mode == 1)
			{
				// Mode 0 will not overwrite an event that already has a script and returns -3.
				// Mode 1 always overwrites.
				if (mode == 0 && !string.IsNullOrEmpty(userProfile[optionName]))
				{
					result = -3;
				}
				else
				{
					// Rooted script paths are only checked for existence and are never stored, so
					// the profile is not saved and the result stays -1 or -4.
					if (Path.IsPathRooted(scriptName))
					{
						if (!File.Exists(scriptName))
							result = -4;
					}
					else
					{
						userProfile[optionName] = scriptName;
						save = true;
					}
				}
			}

			if (save)
			{
				Program.ELOIXWrapper.WriteUserProfile();
				// On success the 0-based script ID is returned, not 1.
				result = scriptId;
			}

			return result;
		}

		public int SetScriptLock(int val)
		{
			// Returns the previous lock state. Only 1 sets the lock, and any other value clears
			// it.
			int result = ELOComServerStack.ScriptLock ? 1 : 0;

			ELOComServerStack.ScriptLock = (val==1) ? true : false;

			return result;
		}

		public int ShowAutoDlg()
		{
			int result = -1;

			if (ELOComServerStack.AutoDialog != null)
			{
				DialogResult dlgResult = (DialogResult)invokeMethod(ELOComServerStack.AutoDialog, "ShowDialog", new object[] { });
				object[] avalue = null;
				switch (dlgResult)
				{
					case System.Windows.Forms.DialogResult.OK:
						result = 1;
						avalue = ELOComServerStack.AutoDialog.Values;
						break;
					default:
						result = 0;
						break;
				}
				// Values are kept only after OK. Any other result clears them, so GetAutoDlgValue
				// then returns an empty string.
				ELOComServerStack.AutoDialogValues = avalue;

				// The dialog is released after every showing, so a new CreateAutoDlg is needed
				// before it can be shown again.
				if (ELOComServerStack.AutoDialog != null)
				{
					//Release the dialog for garbage collection. The dialog result and the values
					//remain available
					if (ELOComServerStack.AutoDialog is IDisposable)
						disposeObject(ELOComServerStack.AutoDialog);

					ELOComServerStack.AutoDialog = null;
				}
			}

			return result;
		}

		/// <summary>
		/// Pauses the API execution for a specified time
		/// </summary>
		/// <remarks>Flags are not used. Is provided for api compatibility</remarks>
		/// <param name="flags">
		///	Bitmask						<list type="bullet">		<item>			<description><c>bit0</c> Not implemented			</description>		</item>		<item>			<description><c>bit1</c> Not implemented</description>		</item>		<item>			<description><c>bit20</c> Not implemented</description>		</item>	</list>
		/// </param>
		/// <param name="delay">Time in millisecons</param>
		/// <returns>Value is always 1 because call can never fail</returns>
		public int Sleep(int flags, int delay)
		{
			System.Threading.Thread.Sleep(delay);
			return 1;
		}

		public string SplitFileName(string fileName, int mode)
		{
			string result = string.Empty;

			switch (mode)
			{
				case 1:
					result = Path.GetDirectoryName(fileName) + Path.DirectorySeparatorChar.ToString();
					break;
				case 2:
					result = Path.GetFileName(fileName);
					break;
				case 3:
					result = Path.GetExtension(fileName);
					break;
			}

			return result;
		}

		/// <summary>
		/// Starts or continues a workflow for a document
		/// </summary>
		/// <remarks>
		/// Flow dont't support the workflow published by properties columns at the moment
		/// AssignWorkflowUser is supported
		/// </remarks>
		///<example>
		///<code lang="VB">
		///<![CDATA[Function FlowWorkflow(docRK)]]>
		///	FlowWorkflow = ELOCntrl.StartFlow(3, docRK)
		///	End Function
		///	</code>
		///</example>
		///<param name="mode"><list type="bullet">		<item>			<description>0 : Start Flow</description>		</item>		<item>			<description>ELO = 0 : Start filter predefined flow</description>		</item>		<item>			<description>1 : Force flow</description>		</item>		<item>			<description>2 : Opens flow-detailed view (for advanced flow settings)</description>		</item>		<item>			<description>3 : Opens flow view (standard view)</description>		</item>		<item>			<description>4 : Opens only document</description>		</item>		<item>			<description>CWSR01 = 5 : Filter - Started flows</description>		</item>	</list>	</param>
		///<param name="objectId">The ID of the document</param>
		/// <returns>
		///<list type="number">
		///		<item>
		///			<description><c>1</c>: Success</description>
		///		</item>
		///		<item>
		///			<description><c>-1</c>: No main form is present</description>
		///		</item>
		/// </list>
		///</returns>
		public int StartFlow(int mode, int objectId)
		{
			int result = -1;

			if (ELOComServerStack.HasMainForm())
			{
				ThreadSafePropertySetter propSetter = new ThreadSafePropertySetter(ELOComServerStack.MainForm);

				propSetter.CallMethod(ELOComServerStack.MainForm, "StartFlow", new object[] { mode, objectId });
				result = 1;
			}
			return result;
		}

		public int StartFlowEx(int mode, int objectId, string flowName, string wfInfo)
		{
			int result = -1;
			if (ELOComServerStack.HasMainForm())
			{
				if (mode == 1)
				{
				}
				else
				{
					Program.ELOIXWrapper.StartWorkflow(objectId.ToString(), wfInfo, flowName);
					result = 1;
				}
			}
			return result;
		}

		public int Status(string message)
		{
			int result = -1;
			if (ELOComServerStack.HasMainForm())
			{
				ELOComServerStack.MainForm.Status = message;
				result = 1;
			}
			return result;
		}

		public string TextParam
		{
			get
			{
				return ELOComServerStack.TextParam;
			}
			set
			{
				ELOComServerStack.TextParam = value;
			}
		}

		public int ToClipboard(string text)
		{
			int result = 1;

			try
			{
				Clipboard.SetText(text);
			}
			catch (Exception)
			{
				//Do nothing
				result = -2;
			}
			return result;
		}

		public int UnselectAllPostBoxLines()
		{
			int result = -1;
			if (ELOComServerStack.HasMainForm())
			{
				ECMCommander.Controls.PostboxControl pc = ELOComServerStack.MainForm.PostboxControl;
				ThreadSafePropertySetter propSetter = new ThreadSafePropertySetter(pc);
				propSetter.CallMethod(pc, "UnselectAll", new object[] { });
				result = 1;
			}
			return result;
		}

		public int UnselectPostBoxLine(int lineNo)
		{
			int result = -1;
			if (ELOComServerStack.HasMainForm())
			{
				ECMCommander.Controls.PostboxControl pc = ELOComServerStack.MainForm.PostboxControl;
				ThreadSafePropertySetter propSetter = new ThreadSafePropertySetter(pc);
				result = (int)propSetter.CallMethod(pc, "UnselectLine", new object[] { lineNo });
			}
			return result;
		}

		public int UpdateDocument(int objectId, int status, string docFilePath)
		{
			return UpdateDocumentEx(objectId, status, docFilePath, string.Empty, string.Empty);
		}



		/// <remarks>
		/// This function is useful to store versions in a workflow. It doesn't belongs to the standard
		/// CSW interface but may be useful for script developer.
		/// 
		/// Status is not supported at the moment
		/// <EXAMPLE>
		/// <code lang="VB">
		///	Function UpdateDocument()
		///		'-- Update to database
		///		ELOCntrl.PrepareObjectEx -2, 8, -1
		///		ELOCntrl.UpdateDocumentEx ELOCntrl.SelectedItem, 0, "C:\Temp\Export\readme.doc", "62", "Minor text change"
		///		ELOCntrl.UpdateObject()
		///End Function
		///	</code>
		///	</EXAMPLE>
		/// </remarks>
		public int UpdateDocumentEx(int objectId, int status, string docFilePath, string version, string comment)
		{
			int result = 1;

			try
			{
				ELOStoreDocumentOptions options = new ELOStoreDocumentOptions();
				options.Comment = comment;
				options.Version = version;
				options.FileName = docFilePath;
				options.ObjectID = objectId.ToString();

				Program.ELOIXWrapper.StoreDocumentVersion(options, null);
			}
			catch (Exception)
			{
				//Do nothing
				result = -5;
			}
			return result;
		}

		public int UpdateObject()
		{
			int result = 0;
			ELORepositoryNode node = ELOComServerStack.RepNode;

			if (node != null)
			{
				// An ID of 0 or less means the node is new, which gives 1 or -2. An existing node
				// gives 3 or -4.
				bool isNew = (node.ID <= 0);
				try
				{

					// A node without a GUID is written without a mask name.
					if (string.IsNullOrEmpty(node.GUID))
					{
						node.MaskName = null;
					}
					Program.ELOIXWrapper.WriteNode(node);
					if (isNew)
						result = 1;
					else
						result = 3;
				}
				catch (Exception ex)
				{
					if (isNew)
						result = -2;
					else
						result = -4;

					if (log.IsErrorEnabled)
						log.Error(string.Format("Error updating object with id {0}: ", node.ID), ex);
				}
			}
			else
			{
				result = -3;

				if (log.IsErrorEnabled)
					log.Error("Error updating object. No object on stack");
			}

			return result;
		}

		public int UpdatePostBox()
		{
			return UpdatePostBoxEx(0, 0);
		}

		public int UpdatePostBoxEx(int mode, int line)
		{
			int result = -1;

			if (ELOComServerStack.HasMainForm())
			{
				if (ELOComServerStack.CallbackPort.HasValue)
				{
					initCallback("UpdatePostbox");
					result = 1;
				}
				else
				{
					ECMCommander.Controls.PostboxControl pc = ELOComServerStack.MainForm.PostboxControl;
					ThreadSafePropertySetter propSetter = new ThreadSafePropertySetter(pc);

					result = (int)propSetter.CallMethod(pc, "UpdatePostbox", new object[] { mode, line });
				}
			}

			return result;
		}

		public int UserFlags
		{
			get
			{
				return ELOComServerStack.GetUserFlags();				
			}
			set
			{
				ELOComServerStack.SetUserFlags(value);
			}
		}

		public int UserFlags2
		{
			get
			{
				return ELOComServerStack.GetUserFlags2();
			}
			set
			{
				ELOComServerStack.SetUserFlags2(value);
			}
		}

		public int UserGroup
		{
			get
			{
				return ELOComServerStack.GetUserGroup();
			}
			set
			{
				ELOComServerStack.SetUserGroup(value);
			}
		}

		public string UserGroups
		{
			get
			{
				return ELOComServerStack.GetUserGroups();
			}
			set
			{
				ELOComServerStack.SetUserGroups(value);
			}
		}

		public int UserId
		{
			get
			{
				return ELOComServerStack.GetUserId();				
			}
			set
			{
				ELOComServerStack.SetUserId(value);
			}
		}

		public string UserName
		{
			get
			{
				return ELOComServerStack.GetUserName();				
			}
			set
			{
				ELOComServerStack.SetUserName(value);
			}
		}

		public int UserParent
		{
			get
			{
				return ELOComServerStack.GetUserParent();
			}
			set
			{
				ELOComServerStack.SetUserParent(value);
			}
		}

		public string ViewFileName
		{
			get
			{
				return ELOComServerStack.ViewFileName;
			}
			set
			{
				ELOComServerStack.ViewFileName = value;
			}
		}

		public string Version
		{
			get
			{
				return "1000020";
			}
		}

        private string m_mailServer = "localhost";
        private int m_mailPort = 25;
        private bool m_mailSsl = false;
        private string m_mailUserName = string.Empty;
        private string m_mailPassword = string.Empty;

        public string MailServer
        {
            get { return m_mailServer; }
            set { m_mailServer = value; }
        }

        public int MailPort
        {
            get { return m_mailPort; }
            set { m_mailPort = value; }
        }

        public bool MailSsl
        {
            get { return m_mailSsl; }
            set { m_mailSsl = value; }
        }

        public string MailUserName
        {
            get { return m_mailUserName; }
            set { m_mailUserName = value; }
        }

        public string MailPassword
        {
            get { return m_mailPassword; }
            set { m_mailPassword = value; }
        }

        public int SendMail(string from, string to, string body, string bodyType)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(m_mailServer)) return -2;

                var message = new MimeKit.MimeMessage();
                message.From.Add(MimeKit.MailboxAddress.Parse(from));

                // Recipients can be separated by ';' or ','. Empty parts are dropped, and with no
                // recipients the method returns -3 before anything is sent.
                foreach (var recipient in (to ?? string.Empty).Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    message.To.Add(MimeKit.MailboxAddress.Parse(recipient.Trim()));
                }

                if (message.To.Count == 0) return -3;

                message.Subject = string.Empty;

                var builder = new MimeKit.BodyBuilder();
                if (string.Equals(bodyType, "html", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(bodyType, "text/html", StringComparison.OrdinalIgnoreCase))
                {
                    builder.HtmlBody = body ?? string.Empty;
                }
                else
                {
                    builder.TextBody = body ?? string.Empty;
                }
                message.Body = builder.ToMessageBody();

                using (var smtpClient = new MailKit.Net.Smtp.SmtpClient())
                {
                    // MailSsl picks Auto, which lets MailKit choose TLS by port or STARTTLS.
                    // Otherwise the connection is plain.
                    var options = m_mailSsl
                        ? MailKit.Security.SecureSocketOptions.Auto
                        : MailKit.Security.SecureSocketOptions.None;

                    smtpClient.Connect(m_mailServer, m_mailPort, options);

                    // Authentication is skipped when no user name is set.
                    if (!string.IsNullOrEmpty(m_mailUserName))
                        smtpClient.Authenticate(m_mailUserName, m_mailPassword ?? string.Empty);

                    smtpClient.Send(message);
                    smtpClient.Disconnect(true);
                }

                return 1;
            }
            catch (Exception ex)
            {
                log.Error("SendMail failed.", ex);
                return -1;
            }
        }

		public int WindowState
		{
			get
			{
				int result = -1;

				if (ELOComServerStack.HasMainForm())
				{
					switch (ELOComServerStack.MainForm.WindowState)
					{
						case FormWindowState.Normal:
							result = 1;
							break;
						case FormWindowState.Minimized:
							result = 2;
							break;
						case FormWindowState.Maximized:
							result = 3;
							break;
					}
				}
				return result;
			}
		}

		/// <summary>
		/// Write to the profile. Only special properties are stored
		/// </summary>
		/// <remarks>
		/// To commit changes to the permanent profile use <see href="api_WriteUser" />
		/// </remarks>
		/// <seealso cref="WriteUser" />
		/// <param name="propId">Id of the property to write. <see href="api_ReadUserProperty" /> </param>
		/// <param name="propValue">String representation of the property to write</param>		
		///<returns>
		///	<list type="number">
		///		<item>
		///			<description><c>1</c>: Property is set</description>
		///		</item>
		///		<item>
		///			<description><c>-3</c>: Property may not be changed</description>
		///		</item>
		///		<item>
		///			<description><c>-4</c>: No user is available or unable to write user</description>
		///		</item>
		/// </list>
		///</returns>
		public int WriteUserProperty(int propId, string propValue)
		{
			int result = -4;
			if (ELOComServerStack.HasUser())
			{
				bool retayWriteUser = false;

				//This behavoiur is not as IX but more flexible. In IX just the first 20 Properties may
				//be altered. The first 4 properties are not editable. 
				//For simplicity allow altering of all none session properties
				result = 1;
				// IDs above 1000 change the stored user right away: 1005 to 1008 are accepted, and
				// 1005 becomes property 5. Any other ID of 1000 or less only changes the user info
				// held in memory.
				if (propId > 1000)
				{
					retayWriteUser = true;

					propId -= 1000;

					//Only full name and department may be changed. Do not allow changes to the rest

					if (propId < 5 || propId > 8)
						result = -3;
				}

				if (result == 1)
				{
					// Turns the 1-based ID into an array index. An index out of range is ignored
					// but still returns 1.
					propId--;

					if (propId >= 0 && propId < ELOComServerStack.UserInfo.Properties.Length)
						ELOComServerStack.UserInfo.Properties[propId] = propValue;

					if(retayWriteUser)
						if (WriteUser() != 1)
							result = -4;
				}
			}

			return result;
		}

		/// <summary>
		/// Stores the active user profile
		/// </summary>
		/// <remarks>
		///	<list type="number">
		///		<item>
		///			<description><c>1</c>: Success</description>
		///		</item>
		///		<item>
		///			<description><c>-1</c>: No connection is open</description>
		///		</item>
		///		<item>
		///			<description><c>-2</c>: ELO IX Error. No Changes stored</description>
		///		</item>
		/// </list>
		///	</remarks>
		public int WriteUser()
		{
			int result = -1;

			if (!ELOComServerStack.HasUser() || Program.ELOIXWrapper == null)
				return result;

			ELOUserInfo userInfo = ELOComServerStack.UserInfo;

			object wrapper = Program.ELOIXWrapper;

			// Versuche, sich an eine IX-Fassung anzupassen, ohne das Projekt IX-spezifisch zu machen.
			var methodNames = new[] { "WriteUser", "WriteUserInfo", "SaveUser", "StoreUser", "UpdateUser", "CreateUser", "SetUserInfo" };
			// The wrapper's user-writing method is looked up by name at run time. Each public
			// instance method named in methodNames is tried in turn until one returns success.
			foreach (var m in wrapper.GetType().GetMethods(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
			{
				if (!methodNames.Contains(m.Name, StringComparer.OrdinalIgnoreCase)) continue;

				var ps = m.GetParameters();
				var args = new object[ps.Length];
				bool ok = true;

				// Parameters are filled by type: the ELOUserInfo goes to any slot it fits, string
				// slots get the user name when the parameter name contains "name" and the user ID
				// as text otherwise, int slots get the ID, and bool slots get false. Any other
				// parameter type rules the method out.
				for (int i = 0; i < ps.Length; i++)
				{
					var t = ps[i].ParameterType;
					var pname = ps[i].Name ?? string.Empty;

					// ELOUserInfo?
					if (t.IsAssignableFrom(typeof(ELOUserInfo)))
					{
						args[i] = userInfo;
						continue;
					}
					// string id/name (häufige Fälle)
					if (t == typeof(string))
					{
						args[i] = pname.IndexOf("name", StringComparison.OrdinalIgnoreCase) >= 0
								  ? userInfo.UserName
								  : Convert.ToString(userInfo.ID);
						continue;
					}
					// int id
					if (t == typeof(int))
					{
						args[i] = userInfo.ID;
						continue;
					}
					// bool flags
					if (t == typeof(bool))
					{
						args[i] = false;
						continue;
					}
					// Sonstige Pflichtparameter → Methode nicht passend
					ok = false;
					break;
				}

				if (!ok) continue;

				try
				{
					object ret = m.Invoke(wrapper, args);

					// einheitliche Erfolgskonvention: 1=OK (wenn numerisch), true (wenn bool), sonst OK
					if (m.ReturnType == typeof(int))
						result = (int)ret > 0 ? 1 : (int)ret;
					else if (m.ReturnType == typeof(bool))
						result = ((bool)ret) ? 1 : -2;
					else
						result = 1;

					// The loop stops only on success. After a failure, a later overload can still
					// overwrite result.
					if (result == 1) break; // Erfolg → fertig
				}
				catch
				{
					// An exception from one candidate only sets -2 and moves on to the next. The
					// last attempt decides the result if none succeeds.
					result = -2;
					// nächste Überladung probieren
				}
			}

			return result;
		}

		/// <summary>
		/// Stores a value to the connection. Not implemented yet
		/// 
		/// See GetKey / SetKey for alternatives
		/// </summary>
		[NotSupported]
		public int WriteKey(int keyNo, string keyName)
		{
			return -1;
		}

		/// <summary>
		/// Store the changes of the reminder
		/// </summary>
		/// <example>
		/// <code lang="VB">
		///	Function TestReminder()
		///		ELOCntrl.ReadWv(0)
		///		ELOCntrl.WvDesc = datetimeString
		///		ELOCntrl.WvIdent = id
		///		ELOCntrl.WvDate = endDate
		///		ELOCntrl.WvUserObj = userid
		///		ELOCntrl.WvPrio = prio
		///	
		///		ELOCntrl.WriteWv(2)
		///	End Function
		///	</code>
		///	</example>
		/// <remarks>
		/// This example shows an alternative solution of GotoDuedate and gotoWfReminder
		/// .</remarks>
		public int WriteWv(int wvId)
		{
			int result = -1;

			if (ELOComServerStack.HasReminder())
			{
				if (wvId > 0)
					ELOComServerStack.Reminder.ID = wvId;

				// The write is treated as new when the ID is 0 or less after any given wvId has
				// been applied. WvNew reports this only after a successful write.
				bool isNewReminder = ELOComServerStack.Reminder.ID <= 0;
				try
				{
					Program.ELOIXWrapper.WriteReminder(ELOComServerStack.Reminder);

					result = 1;

					ELOComServerStack.IsReminderNew = isNewReminder;
				}
				catch (Exception)
				{
					result = -2;
				}
			}

			return result;
		}

		public string GetSetting(string chapter, string settingName)
		{
            // A null result, returned when the chapter could not be loaded, skips decryption and
            // is handed back as null.
            string result = GetSettingOriginal(chapter, settingName);

            if (!string.IsNullOrEmpty(result))
            {
                // Each '¶'-separated value is tested and decrypted on its own, so one encrypted
                // entry in a multi-value answer does not affect the others.
                string[] values = result.Split(new char[] { '¶' });
                for (int i = 0; i < values.Length; i++)
                {
                    if (Belveza.Security.Utils.IsEncrypted(values[i]))
                        values[i] = Belveza.Security.Utils.DecryptPassword(values[i]);
                }

                result = string.Join("¶", values);
            }

            return result;
        }

		public string GetSettingOriginal(string chapter, string settingName)
		{
			string result = null;

		    ECMCommander.Interfaces.GlobalSettings gs = null;
			// The whole lookup, removal and reload of a chapter runs under one static lock. This
			// keeps two callers from adding the same chapter to GlobalSettings twice.
			lock (m_criticalObject)
			{
				gs = ELOComServerStack.GlobalSettings.SingleOrDefault(i => string.Compare(i.ChapterName, chapter, true) == 0);

				// A chapter is cached for 600 seconds by default. The chapter's own "RefreshTime"
				// entry overrides this, as an integer or as an en-US decimal truncated to seconds:
				// "90.7" gives 90.
				int refreshInS = 600;

				if (gs != null && gs.ContainsKey("RefreshTime"))
				{
					int intRet;
					if (Int32.TryParse(gs["RefreshTime"], out intRet))
						refreshInS = intRet;
					else
					{
						double dblRet;
						if (Double.TryParse(gs["RefreshTime"], NumberStyles.Float,new CultureInfo("en-US"), out dblRet))
							refreshInS = (int)dblRet;
					}
				}

				// A missing chapter or a stale one is reloaded. The stale copy is removed first,
				// so if the reload throws, gs still holds the old copy and its values are
				// returned.
				if (gs == null || (DateTime.Now - gs.LastRefreshTime).TotalSeconds > refreshInS)
				{
					if (gs != null && ELOComServerStack.GlobalSettings.Contains(gs))
					{
						ELOComServerStack.GlobalSettings.Remove(gs);
					}

					ELOIXWrapper wrp = (ELOIXWrapper)(Program.ELOIXWrapper);
					if (log.IsInfoEnabled)
						log.InfoFormat("Loading global settings chapter: " + chapter, new object[] { });

					try
					{
						string globalSettings = wrp.IndexServer.executeRegisteredFunctionString(@"RF_SYLERIXTools_OSGI_getGlobalSettings", chapter);

						gs = ECMCommander.Interfaces.GlobalSettings.FromString(globalSettings);

						gs.LastRefreshTime = DateTime.Now;
						gs.ChapterName = chapter;

						ELOComServerStack.GlobalSettings.Add(gs);
					}
					catch (Exception ex)
					{
						if (log.IsErrorEnabled)
							log.Error("Error loading global settings chapter: " + chapter + ", ", ex);
					}
				}
			}

			if (gs != null)
			{
				// Several setting names can be asked for at once, separated by '¶'. The answer
				// holds one value per name, in the same order and with the same separator, and an
				// unknown name yields an empty slot, so "a¶b" can give "1¶".
				string[] requestedSettings = settingName.Split(new char[] { '¶' });
				var indexedValues = new List<string>();

				foreach (string requestedSetting in requestedSettings)
				{
					if (gs.ContainsKey(requestedSetting))
					{
						indexedValues.Add(gs[requestedSetting]);
					}
					else
					{
						indexedValues.Add("");
					}
				}
				result = string.Join("¶", indexedValues.ToArray());
			}


			return result;
		}

		public int WvActionCode
		{
			set
			{
				ELOComServerStack.SetWvActionCode(value);
			}
			get
			{
				return ELOComServerStack.GetWvActionCode();
			}
		}

		public string WvCreateDate
		{
			set
			{
				ELOComServerStack.SetWvCreateDate(value);
			}
			get
			{
				return ELOComServerStack.GetWvCreateDate();
			}
		}

		public string WvDate
		{
			set
			{
				ELOComServerStack.SetWvDate(value);
			}
			get
			{
				return ELOComServerStack.GetWvDate();
			}
		}

		public string WvDesc
		{
			set
			{
				ELOComServerStack.SetWvDesc(value);
			}
			get
			{
				return ELOComServerStack.GetWvDesc();
			}
		}

		public string WvDueDate
		{
			set
			{
				ELOComServerStack.SetWvDueDate(value);
			}
			get
			{
				return ELOComServerStack.GetWvDueDate();
			}
		}

		public int WvIdent
		{
			set
			{
				ELOComServerStack.SetWvIdent(value);
			}
			get
			{
				return ELOComServerStack.GetWvIdent();
			}
		}

		/// <summary>
		/// This method returns wether "New" flag of reminders has been set or not.
		/// The flag will be used automatically by WriteWv depending on the id of the reminder.
		/// </summary>
		public int WvNew
		{
			get
			{
				return ELOComServerStack.IsReminderNew ? 1 : 0;
			}
		}

		public int WvParent
		{
			set
			{
				ELOComServerStack.SetWvParent(value);
			}
			get
			{
				return ELOComServerStack.GetWvParent();
			}
		}

		public int WvParentType
		{
			set
			{
				ELOComServerStack.SetWvParentType(convertToNewObjType(value));
			}
			get
			{
				return convertToOldObjType(ELOComServerStack.GetWvParentType());
			}
		}

		public int WvParentTypeEx
		{
			set
			{
				ELOComServerStack.SetWvParentType(value);
			}
			get
			{
				return ELOComServerStack.GetWvParentType();
			}
		}

		public int WvPrio
		{
			set
			{
				ELOComServerStack.SetWvPrio(value);
			}
			get
			{
				return ELOComServerStack.GetWvPrio();
			}
		}

		public string WvShort
		{
			set
			{
				ELOComServerStack.SetWvShort(value);
			}
			get
			{
				return ELOComServerStack.GetWvShort();
			}
		}

		public int WvUserFrom
		{
			set
			{
				ELOComServerStack.SetWvUserFrom(value);
			}
			get
			{
				return ELOComServerStack.GetWvUserFrom();
			}
		}

		public int WvUserOwner
		{
			set
			{
				ELOComServerStack.SetWvUserOwner(value);
			}
			get
			{
				return ELOComServerStack.GetWvUserOwner();
			}
		}

		public string GetServerProgId()
		{
			return "FunClient4ELO.Application.User";
		}

		public string GetKey(string keyName)
		{
			string result = null;
			if (ELOComServerStack.HasNode())
			{
				result = ELOComServerStack.RepNode.Keys.GetValue(keyName);
			}

			if (result == null)
			{
				result = string.Empty;
			}

			return result;
		}

		public void SetKey(string keyName, string keyValue)
		{
			if (ELOComServerStack.HasNode())
			{
				ELOComServerStack.RepNode.Keys.SetValue(keyName, keyValue);
			}
		}

		public object CreateAppNETObject(string appName, string fullTypeName)
		{
			object result = null;
			ECMCommander.AppRegistry.AppRegistry registry = ECMCommander.AppRegistry.AppRegistry.GetInstance();

			try
			{
				ECMCommander.AppRegistry.AppEntry ass = registry.QueryApp(appName);
				result = ass.CreateObject(fullTypeName);
			}
			catch (Exception ex)
			{
				string debugMessage = "Cannot create app/type for " + appName + " / " + fullTypeName;
				if (log.IsErrorEnabled)
					log.Error(debugMessage, ex);
				throw;
			}


			return result;
		}

		/// <summary>
		/// This funtion downloads the config file with the type CONFIG_USER_APPLICATION
		/// to the specified local directory
		/// </summary>
		/// <param name="configFileName"></param>
		/// <param name="localFile"></param>
		/// <returns></returns>
		public bool DownloadConfigFile(string configFileName, string localFile)
		{
			bool result = false;

			try
			{
				string localPath = Path.GetDirectoryName(localFile);
				if (!Directory.Exists(localPath))
					Directory.CreateDirectory(localPath);

				Program.ELOIXWrapper.DownloadConfigFile(ConfigFileType.CONFIG_USER_APPLICATION, configFileName, localFile);
				result = true;
			}
			catch (Exception ex)
			{
				string debugMessage = "Error downloading config file " + configFileName + " to " + localFile;
				if (log.IsErrorEnabled)
					log.Error(debugMessage, ex);
			}

			return result;
		}



		public bool LoadAppPackage(string packageName)
		{
			if (log.IsInfoEnabled)
				log.InfoFormat("Trying to load app package {0}",packageName);

			bool result = false;

			string appRepository = Environment.ExpandEnvironmentVariables(@"%AppData%\Sysworx\AppRepository\");
			string localAppLocation = appRepository + packageName;

			// The package path is resolved and must stay inside the app repository, so names such
			// as "..\x" are refused.
			if (isInsideFolder(appRepository, localAppLocation) && System.IO.Directory.Exists(localAppLocation))
			{
				DirectoryInfo downloadApp = new DirectoryInfo(localAppLocation);

				//Load the direct assemblies files. Other dependencies are loaded
				//on demand, if require from one of the editor assemblies
				foreach (FileInfo fi in downloadApp.GetFiles())
				{
					// Only DLLs at the top level are loaded. Files that fail to load are skipped
					// quietly, and the result stays true.
					if (string.Compare(fi.Extension, ".dll", true) == 0)
					{
						try
						{
							if (log.IsInfoEnabled)
								log.InfoFormat("Loading file " + fi.Name + "...", new object[] { });

							Assembly.LoadFrom(fi.FullName);
						}
						catch (Exception)
						{
						}
					}
				}
				result = true;
			}

			if (log.IsInfoEnabled)
				log.InfoFormat("Ending load app package now", new object[] { });

			return result;
		}

		private static bool isInsideFolder(string baseFolder, string path)
		{
			try
			{
				string separator = Path.DirectorySeparatorChar.ToString();
				string basePath = Path.GetFullPath(baseFolder);
				// The trailing separator stops a sibling folder with a longer name from matching
				// the prefix. For example, "AppRepositoryX" does not count as inside
				// "AppRepository".
				if (!basePath.EndsWith(separator))
					basePath += separator;
				string fullPath = Path.GetFullPath(path);
				if (!fullPath.EndsWith(separator))
					fullPath += separator;
				return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
			}
			catch (Exception)
			{
				return false;
			}
		}

		private static string quoteArgument(string value)
		{
			value = value ?? string.Empty;
			// Backslashes before a quote are doubled and the quote is escaped, so that the Windows
			// argument parser gives back the exact value.
			value = Regex.Replace(value, @"(\\*)""", @"$1$1\""");
			// Trailing backslashes are doubled so they do not escape the closing quote.
			value = Regex.Replace(value, @"(\\+)$", @"$1$1");
			return "\"" + value + "\"";
		}

		public int InstallAppPackages(string autoUpdaterUrl, string appNamesString)
		{
			string[] applications = appNamesString.Split('|');

			string appPath = Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), @"SYLERIXAppDownloader40.exe");

			int result = 0;

			if (File.Exists(appPath))
			{
				for (int i = 0; i < applications.Length; i++)
				{
					// Each '|'-separated entry is "name,..." and only the first comma field is
					// used. The method returns 0 even when single installs fail.
					string[] items = applications[i].Split(',');

					string appName = items[0];

					string cookieName = "App_Status_" + appName;

					string cookieValue = GetCookie(cookieName);

					bool doInstall = false;

					// An app whose cookie says "installed" is skipped. The cookie is set only
					// after the downloader exits with code 0.
					if (string.Compare(cookieValue, "installed") == 0)
						doInstall = true;


					if (!doInstall)
					{
						if (log.IsInfoEnabled)
							log.InfoFormat("Trying to install the application {0} from URL {1}...", appName, autoUpdaterUrl);

						string param = "/downloadurl " + quoteArgument(autoUpdaterUrl + "?cmd=filelist&appname=" + appName) + " /appname " + quoteArgument(appName);

						bool success = false;
						try
						{
							System.Diagnostics.ProcessStartInfo info = new System.Diagnostics.ProcessStartInfo();
							info.FileName = appPath;
							info.Arguments = param;
							info.CreateNoWindow = true;
							info.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
							using (System.Diagnostics.Process p = System.Diagnostics.Process.Start(info))
							{
								p.WaitForExit();
								if (p.ExitCode == 0)
								{
									success = true;
								}
								else
								{
									if (log.IsErrorEnabled)
										log.ErrorFormat("Error while installing application {0}. Error code := {1}", appName, p.ExitCode);
								}
							}
						}
						catch (Exception ex)
						{
							if (log.IsErrorEnabled)
								log.Error(string.Format("Error while installing application {0}. Exception: ", appName), ex);
						}

						if (success)
						{
							//Write the new entry - install ended succesfully
							SetCookie(cookieName, "installed");
						}
					}
				}
			}
			else
			{
				result = -1;
				if (log.IsErrorEnabled)
					log.Error("Cannot find SYLERIXDownloader application at path: " + appPath);
			}
			return result;
		}

		public string GetIndexServerURL()
		{
			return Program.ELOIXWrapper.Config.IndexServerURL;
		}

		public string GetIndexServerHost()
		{
			return new Uri(Program.ELOIXWrapper.Config.IndexServerURL).Host;
		}

		public string GetWindowHandle()
		{
			IntPtr result = IntPtr.Zero;

			if (ELOComServerStack.SelectedWindowHandle != IntPtr.Zero)
				result = ELOComServerStack.SelectedWindowHandle;
			else if (ELOComServerStack.HasMainForm())
				result = ELOComServerStack.MainForm.Handle;


			// The handle is returned as decimal text of its 64-bit value, and "0" means none.
			return result.ToInt64().ToString();
		}
	}
}
