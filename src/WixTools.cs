using System;
using System.Runtime.InteropServices;
using System.Data;
using System.Xml;
using System.IO;
using System.Collections.Specialized;
using System.Diagnostics;
using Microsoft.Win32;

namespace ECMCommander
{
	/// <summary>
	/// An assorted collection of functions that support the Wix 2.0 setup libraries
	/// </summary>
	public static class WixTools
	{
		//pinvoke functions
		[DllImport("kernel32.dll", SetLastError = true)]
		static extern IntPtr LoadLibrary(string fileName);

		[DllImport("kernel32.dll", SetLastError = true)]
		static extern int FreeLibrary(IntPtr hMod);

		[DllImport("kernel32.dll", SetLastError = true)]
		static extern IntPtr GetProcAddress(IntPtr hModule, string funcName);

		//Functions
		public static bool HasDllRegisterServer(string fileName)
		{
			IntPtr dllPtr;
			IntPtr functPtr;

			bool retValue = false;

			//load dll
			dllPtr = LoadLibrary(fileName);
			if (dllPtr != IntPtr.Zero)
			{
				// This provisional true is always overwritten by the export check below.
				retValue = true;

				//resolve function address
				functPtr = GetProcAddress(dllPtr, "DllRegisterServer");

				//if function address found function is present
				if (functPtr != IntPtr.Zero) retValue = true; else retValue = false;

				// The library is freed on every successful load, whether or not the export is
				// found.
				FreeLibrary(dllPtr);
			}
			else
			{
				// GetLastWin32Error is only meaningful here because the import is declared with
				// SetLastError = true.
				throw new Exception(string.Format("Error loading library: {0}", Marshal.GetLastWin32Error()));
			}

			return retValue;
		}

		private static string lookupDriverName(string dllName)
		{
			string sRetVal = "";
			string baseKey = "SOFTWARE\\ODBC\\ODBCINST.INI";

			// OpenSubKey returns null when ODBCINST.INI is missing, and GetSubKeyNames would then
			// throw.
			RegistryKey regKey = Registry.LocalMachine.OpenSubKey(baseKey);
			string[] subKeys = regKey.GetSubKeyNames();

			for (int i = 0; i < subKeys.Length; i++)
			{
				RegistryKey subKey = regKey.OpenSubKey(subKeys[i]);
				string driverName = (string)subKey.GetValue("Driver", "");
				// The comparison ignores case, and the first driver whose Driver path matches
				// wins.
				if (string.Compare(dllName, driverName, true) == 0)
				{
					sRetVal = subKeys[i];
					break;
				}
			}

			return sRetVal;
		}

		public static void AttachELOOptions(XmlDocument wixXml, string mainKey, NameValueCollection eloOptions)
		{
			XmlNode compNode = null;

			//namespaces used in wix xml
			XmlNamespaceManager xmlNsMgr = new XmlNamespaceManager(wixXml.NameTable);
			// The empty prefix cannot be used in XPath, so queries go through the "ns" prefix.
			xmlNsMgr.AddNamespace("", "http://schemas.microsoft.com/wix/2003/01/wi");
			xmlNsMgr.AddNamespace("ns", "http://schemas.microsoft.com/wix/2003/01/wi");

			//locate feature node
			compNode = wixXml.SelectSingleNode(string.Format("//ns:Component"), xmlNsMgr);

			//foreach option to attach
			foreach (string key in eloOptions.Keys)
			{
				// These elements are created in the WiX namespace, like the nodes made in
				// CreateDataSourceXml.
				XmlNode regNode = compNode.AppendChild((wixXml.CreateElement("Registry", "http://schemas.microsoft.com/wix/2003/01/wi")));
				regNode.Attributes.Append(wixXml.CreateAttribute("Root")).InnerText = mainKey;
				regNode.Attributes.Append(wixXml.CreateAttribute("Key")).InnerText = @"Software\ELO Digital\Elo32.1\Options";
				regNode.Attributes.Append(wixXml.CreateAttribute("Name")).InnerText = key;
				regNode.Attributes.Append(wixXml.CreateAttribute("Type")).InnerText = "string";
				regNode.Attributes.Append(wixXml.CreateAttribute("Value")).InnerText = eloOptions[key];
			}
		}

		/// <summary>
		/// This function will compile a wixobject using candle.exe and link the result via light.exe
		/// </summary>
		/// <param name="fileName">the input wix xml file</param>
		/// <param name="outputFileName">the name of the output file</param>
		/// <param name="binaryPath">path to your wix tools</param>
		/// <returns>true on success, false otherwise</returns>
		public static bool CompileWixObject(string fileName, string outputFileName, string binaryPath)
		{
			bool retValue = false;

			// The intermediate .wixobj lands next to the source file with the same base name, so a
			// later run overwrites the previous object file.
			string wixObjFile = Path.Combine(Path.GetDirectoryName(fileName), Path.GetFileNameWithoutExtension(fileName) + ".wixobj");

			/* ok, lets first compile the wix object */
			Process proc = new Process();
            proc.StartInfo.UseShellExecute = false;
			proc.StartInfo.FileName = Path.Combine(binaryPath, "candle.exe");
			// The input path is spliced in after Format, so a brace in fileName is never read as a
			// format item; only wixObjFile goes through {0}.
			proc.StartInfo.Arguments = string.Format("-out \"{0}\" \"" + fileName + "\"", wixObjFile);
			proc.StartInfo.WorkingDirectory = binaryPath;
			proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

			proc.Start();
			// Output is not redirected, so waiting for exit cannot block on a full pipe buffer.
			proc.WaitForExit();

			// light.exe only runs when candle.exe exits with 0; any nonzero code leaves retValue
			// false without a link step.
			if (proc.ExitCode == 0)
			{
				Process linkProc = new Process();
                linkProc.StartInfo.UseShellExecute = false;
				linkProc.StartInfo.FileName = Path.Combine(binaryPath, "light.exe");
				linkProc.StartInfo.Arguments = string.Format("-out \"{0}\" \"" + wixObjFile + "\"", outputFileName);
				linkProc.StartInfo.WorkingDirectory = binaryPath;
				linkProc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

				linkProc.Start();
				linkProc.WaitForExit();

				if (linkProc.ExitCode == 0)
				{
					retValue = true;
				}
			}

			return retValue;
		}

		/// <summary>
		/// Create Wix XML for the setup of an ODBC data source (on Windows systems that have the ODBCCP32.DLL library installed)
		/// This function requires that Microsoft Windows Installer (msi.dll) is installed, which is the
		/// case for all up to date systems
		/// </summary>
		/// <param name="dsnName">the name of the dsn to retrieve the information from</param>
		/// <param name="aliasName">a new name for the dsn to use instead if different from the original dsn</param>
		/// <param name="manufacturer">the manufacturer attribute for the wix xml document</param>
		/// <param name="productId">a valid guid for the Id tag used in the setup document</param>
		/// <param name="componentId">a valid guid for the Component element in the setup document</param>
		/// <param name="fileTable">a table of File and Directory entries (currently unused)</param>
		/// <param name="installLocation">the desired installation directory specified as a variable e.g. [INSTALLLOCATION]</param>
		public static XmlDocument CreateDataSourceXml(string dsnName, string aliasName, string manufacturer, Guid productId, Guid componentId, DataTable fileTable, string installLocation, WixCollection dsnOptions)
		{
			//the resulting xmldoc
			XmlDocument retValue = new XmlDocument();

			string sRegistration = "";
			string sDriverName = "";

			// Only an empty alias falls back to the DSN name; a null alias is kept as null.
			if (aliasName == "") aliasName = dsnName;

			/* get the ODBC options */
			if (dsnOptions == null) dsnOptions = GetODBCOptions(dsnName, aliasName, ref sRegistration, ref sDriverName);
			else GetODBCOptions(dsnName, aliasName, ref sRegistration, ref sDriverName);

			// This check can only fire when the caller passed null and no DSN was found in either
			// hive.
			if (dsnOptions == null) throw (new Exception(string.Format("No Data Source named '{0}' found within system", aliasName)));

			string sDescription = "";
			if (dsnOptions["Description"] == null) sDescription = string.Format("{0} database connection", aliasName); else sDescription = Convert.ToString(dsnOptions["Description"]);

			//this is the default XML Namespace
			string sDefaultOpenXmlNs = "http://schemas.microsoft.com/wix/2003/01/wi";

			//Add XML declaration as first node
			retValue.AppendChild(retValue.CreateProcessingInstruction("xml", "version=\"1.0\" encoding=\"utf-8\""));

			XmlNode xSetupNode,
				xProduct,
				xPackage,
				xMedia,
				xDir1,
				xDir2,
				xDir3,
				xComp,
				xODBC,
				xProperty,
				xFeature,
				xCompRef;

			//start with the wix tag
			xSetupNode = retValue.AppendChild(retValue.CreateElement("Wix", sDefaultOpenXmlNs));

			xProduct = xSetupNode.AppendChild(retValue.CreateElement("Product", sDefaultOpenXmlNs));
			xProduct.Attributes.Append(retValue.CreateAttribute("Id")).InnerText = productId.ToString().ToUpper();
			xProduct.Attributes.Append(retValue.CreateAttribute("Name")).InnerText = aliasName + " ODBC data source";
			xProduct.Attributes.Append(retValue.CreateAttribute("Language")).InnerText = "1033";
			xProduct.Attributes.Append(retValue.CreateAttribute("Version")).InnerText = "1.0.0.1";
			xProduct.Attributes.Append(retValue.CreateAttribute("Manufacturer")).InnerText = manufacturer;

			xPackage = xProduct.AppendChild(retValue.CreateElement("Package", sDefaultOpenXmlNs));
			// A fresh package GUID is generated on every call, while the product Id stays whatever
			// the caller supplies.
			xPackage.Attributes.Append(retValue.CreateAttribute("Id")).InnerText = Guid.NewGuid().ToString().ToUpper();
			xPackage.Attributes.Append(retValue.CreateAttribute("Description")).InnerText = "Creates " + aliasName + " ODBC data source";
			xPackage.Attributes.Append(retValue.CreateAttribute("Comments")).InnerText = "Creates " + aliasName + " ODBC data source";
			xPackage.Attributes.Append(retValue.CreateAttribute("Compressed")).InnerText = "yes";
			xPackage.Attributes.Append(retValue.CreateAttribute("InstallerVersion")).InnerText = "200";

			xMedia = xProduct.AppendChild(retValue.CreateElement("Media", sDefaultOpenXmlNs));
			xMedia.Attributes.Append(retValue.CreateAttribute("Id")).InnerText = "1";
			xMedia.Attributes.Append(retValue.CreateAttribute("Cabinet")).InnerText = "Product.cab";
			xMedia.Attributes.Append(retValue.CreateAttribute("EmbedCab")).InnerText = "yes";

			xDir1 = xProduct.AppendChild(retValue.CreateElement("Directory", sDefaultOpenXmlNs));
			xDir1.Attributes.Append(retValue.CreateAttribute("Id")).InnerText = "TARGETDIR";
			xDir1.Attributes.Append(retValue.CreateAttribute("Name")).InnerText = "SourceDir";

			xDir2 = xDir1.AppendChild(retValue.CreateElement("Directory", sDefaultOpenXmlNs));
			xDir2.Attributes.Append(retValue.CreateAttribute("Id")).InnerText = "ProgramFilesFolder";

			xDir3 = xDir2.AppendChild(retValue.CreateElement("Directory", sDefaultOpenXmlNs));
			xDir3.Attributes.Append(retValue.CreateAttribute("Id")).InnerText = "INSTALLLOCATION";
			xDir3.Attributes.Append(retValue.CreateAttribute("Name")).InnerText = "MyAppDir";
			xDir3.Attributes.Append(retValue.CreateAttribute("LongName")).InnerText = "My Application Directory";

			xComp = xDir3.AppendChild(retValue.CreateElement("Component", sDefaultOpenXmlNs));
			xComp.Attributes.Append(retValue.CreateAttribute("Id")).InnerText = "ProductComponent";
			// An empty componentId produces an empty Guid attribute instead of the all-zero GUID
			// text.
			xComp.Attributes.Append(retValue.CreateAttribute("Guid")).InnerText = (componentId.Equals(Guid.Empty) ? "" : componentId.ToString()).ToUpper();

			xODBC = xComp.AppendChild(retValue.CreateElement("ODBCDataSource", sDefaultOpenXmlNs));
			xODBC.Attributes.Append(retValue.CreateAttribute("Name")).InnerText = aliasName;
			xODBC.Attributes.Append(retValue.CreateAttribute("Id")).InnerText = "odbc." + aliasName;
			xODBC.Attributes.Append(retValue.CreateAttribute("Registration")).InnerText = sRegistration;
			xODBC.Attributes.Append(retValue.CreateAttribute("DriverName")).InnerText = sDriverName;

			string sValue;
			foreach (string sKey in dsnOptions.AllKeys)
			{
				sValue = Convert.ToString(dsnOptions[sKey]);
				// Options with empty values produce no Property element.
				if (sValue == "")  continue;

				xProperty = xODBC.AppendChild(retValue.CreateElement("Property", sDefaultOpenXmlNs));
				xProperty.Attributes.Append(retValue.CreateAttribute("Id")).InnerText = sKey;
				xProperty.Attributes.Append(retValue.CreateAttribute("Value")).InnerText = sValue;
			}

			xFeature = xProduct.AppendChild(retValue.CreateElement("Feature", sDefaultOpenXmlNs));
			xFeature.Attributes.Append(retValue.CreateAttribute("Id")).InnerText = "ProductFeature";
			xFeature.Attributes.Append(retValue.CreateAttribute("Title")).InnerText = "TheODBCDSN";
			xFeature.Attributes.Append(retValue.CreateAttribute("Level")).InnerText = "1";

			xCompRef = xFeature.AppendChild(retValue.CreateElement("ComponentRef", sDefaultOpenXmlNs));
			xCompRef.Attributes.Append(retValue.CreateAttribute("Id")).InnerText = "ProductComponent";

			return retValue;
		}

		public static WixCollection GetODBCOptions(string dsnName, string aliasName)
		{
			string sRegistration = "";
			string sDriverName = "";
			return GetODBCOptions(dsnName, aliasName, ref sRegistration, ref sDriverName);
		}

		/// <summary>
		/// Get ODBC data source options from Microsoft Windows host system
		/// </summary>
		/// <param name="dsnName">the name of the dsn</param>
		/// <param name="aliasName">a new non-confliciting alias name for the dsn</param>
		/// <param name="scope">the scoping of the dsn (machine (default) or user)</param>
		/// <param name="driverName">the driver used by said dsn</param>
		/// <returns>a WixCollection with all the parameter names and values of the dsn</returns>
		public static WixCollection GetODBCOptions(string dsnName, string aliasName, ref string scope, ref string driverName)
		{
			//start with creating the return collection
			WixCollection retValue = new WixCollection();

			//Registry keys to use
			string baseKey = @"SOFTWARE\ODBC\ODBC.INI";

			//variables
			RegistryKey[] baseRoots = new RegistryKey[] { Registry.CurrentUser, Registry.LocalMachine };
			RegistryKey dsnRegKey = null;

			//alias check
			if (aliasName == "") aliasName = dsnName;

			/* Try to retrieve the data source, first from user, then local machine */
			for (int i = 0; i < baseRoots.Length; i++)
			{
				// The current user hive is tried first, so a user DSN hides a machine DSN of the
				// same name.
				dsnRegKey = baseRoots[i].OpenSubKey(baseKey + "\\" + dsnName);
				// The scope is set before the null check, so when no DSN exists it is left as
				// "machine" from the last pass.
				scope = i == 0 ? "user" : "machine";

				//If found we stop
				if (dsnRegKey != null)
				{
					break;
				}
			}

			// if found we process
			if (dsnRegKey == null) return null;
			else
			{
				//Do a driver name lookup
				driverName = WixTools.lookupDriverName((string)dsnRegKey.GetValue("Driver", ""));

				//process each value
				foreach (string name in dsnRegKey.GetValueNames())
				{
					object value = dsnRegKey.GetValue(name, "");

					// GetValue is given "" as a default, so null only comes back if the stored
					// value itself yields null.
					if (value == null) continue;

					/*These do not make sense for SQL Server DSN's as they are never used or have environment strings that are indeterminate on a different machine*/
					if (string.Compare(driverName, "SQL Server", true) == 0)
					{
						switch (name.ToUpper())
						{
							case "DRIVER":
							case "LASTUSER":
								continue;
						}
					}
					else
					{
						//cleanup bogos subst
						if (string.Compare(name, "Driver", true) == 0) continue;
						// This renames the data source inside the exported properties so it does
						// not clash with the original DSN name on the target machine.
						if (string.Compare(name, "DSN", true) == 0) value = aliasName;
					}

					retValue.Add(name, value);
				}

				return retValue;
			}
		}


		/// <summary>
		/// This function runs the Microsoft Tool TALLOW.EXE on the specified assembly file and rebases the script relative to a 
		/// standard wix location ([INSTALLDIR]).
		/// </summary>
		/// <param name="assemblyFileName">name of the assembly to be tallowed</param>
		/// <param name="binaryPath">path to the tallow program</param>
		/// <returns>the tallowed xml script</returns>
		public static XmlDocument GrabTallowXml(string assemblyFileName, string binaryPath)
		{
			return WixTools.GrabTallowXml(assemblyFileName, binaryPath, "[INSTALLDIR]");
		}

		/// <summary>
		/// This function runs the Microsoft Tool TALLOW.EXE on the specified assembly file and rebases the script relative to a 
		/// standard wix location.
		/// </summary>
		/// <param name="assemblyFileName">name of the assembly to be tallowed</param>
		/// <param name="installDir">standard wix directory to replace non-relative paths with</param>
		/// <param name="binaryPath">path to the tallow program</param>
		/// <returns>the tallowed xml script</returns>
		public static XmlDocument GrabTallowXml(string assemblyFileName, string binaryPath, string installDir)
		{
			XmlDocument retValue = null;

			//make sure the software to extract is installed, the tallow.exe doesnt exist in any default Wix 2.0 install
			//-> it will have to be installed as a required prerequisite to use this fuctionality
			string sTallowApp = System.IO.Path.Combine(binaryPath, "tallow.exe");

			//we will only work with .dll and .exe files
			string extension = System.IO.Path.GetExtension(assemblyFileName);
			string mainFilePath = System.IO.Path.GetDirectoryName(assemblyFileName) + System.IO.Path.DirectorySeparatorChar;

			// Each precondition failure throws its own exception, so a null return is never
			// reached from the paths shown.
			if (System.IO.File.Exists(sTallowApp))
			{
				//only COM objects can be registrated on install through the Windows Installer (hence also ran through tallow.exe)
				//if the function DllRegisterServer is not found on a .dll -> this Library has nothing to do with COM
				if (WixTools.HasDllRegisterServer(assemblyFileName))
				{
					Process proc = new Process();
					proc.StartInfo.FileName = sTallowApp;
					proc.StartInfo.Arguments = string.Format("-nologo -s \"{0}\"", assemblyFileName);
					proc.StartInfo.UseShellExecute = false;
					proc.StartInfo.CreateNoWindow = true;
					proc.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
					proc.StartInfo.RedirectStandardError = true;
					proc.StartInfo.RedirectStandardOutput = true;

					if (!proc.Start()) throw (new Exception("Error starting tallow.exe as process"));

					// Both streams are read to the end before WaitForExit so tallow cannot stall
					// writing into a full pipe; stdout is read fully before stderr.
					string stdOut = proc.StandardOutput.ReadToEnd();
					string stdErr = proc.StandardError.ReadToEnd();
					proc.WaitForExit();

					if (proc.ExitCode == 0)
					{
						retValue = new XmlDocument();

						//load the xml retrieved from tallow
						retValue.LoadXml(stdOut);

						//rebase paths in Registry constructs on path relative to the installation directory
						//the first should really be [INSTALLDIR] for system scope but lets just use INSTALL_DIR as THE installation directory
						//as the bindir properties could have been changed

						XmlNamespaceManager xmlNsMgr = new XmlNamespaceManager(retValue.NameTable);
						xmlNsMgr.AddNamespace("", "http://schemas.microsoft.com/wix/2003/01/wi");
						xmlNsMgr.AddNamespace("ns", "http://schemas.microsoft.com/wix/2003/01/wi");

						XmlNodeList regNodes = retValue.SelectNodes("//ns:Registry", xmlNsMgr);
						foreach (XmlNode node in regNodes)
						{
							XmlAttribute attribute = node.Attributes["Value"];
							// Registry elements without a Value attribute, such as key-only
							// entries, are skipped.
							if (attribute == null) continue;
							string value = attribute.InnerText;
							// Matching ignores case and needs the trailing separator added to
							// mainFilePath, so C:\Lib\x.dll maps to [INSTALLDIR]x.dll while
							// C:\Library\x.dll is left alone.
							if (value.StartsWith(mainFilePath, true, null))
							{
								// For example, with mainFilePath C:\Lib\ and value
								// C:\Lib\sub\a.dll, the result is [INSTALLDIR]sub\a.dll.
								value = installDir + value.Substring(mainFilePath.Length);
								attribute.InnerText = value;
							}
                        }
                    }
					else
					{
						throw new Exception(string.Format("tallow.exe failed with exit code {0}", proc.ExitCode));
					}
				}
				else
				{

					throw new Exception(string.Format("No DllRegisterServer entry present in '{0}'", assemblyFileName));
				}
			}
			else
			{
				throw new Exception("Tallow tool for COM extraction not found");
			}

			return retValue;
		}
    }
}
