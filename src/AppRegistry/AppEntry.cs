/// <summary>
/// General Purpose Classes - AppEntry
/// 
/// Business object classes that handle application objects registered in the
/// AppRegistry class.
/// </summary>
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Security.Policy;
using System.IO;
using System.Linq;
using log4net;

namespace ECMCommander.AppRegistry
{
/// <summary>
/// One loaded add-in application: the assemblies found in its repository folder and the name used
/// in error messages.
/// </summary>
public class AppEntry
{
	private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

	private AppDomain m_appDomain = null;
  private List<Assembly> m_assemblies = new List<Assembly>();
	private string m_appName = null;

	/// <summary>
	/// Returns an active object instance of the app object.
	/// </summary>
	/// <param name="fullName">Name of the object</param>
	public object CreateObject(string fullName)
	{
		object retVal = null;

    Type type = null;

    // Assemblies are searched in load order and the first match wins, so duplicate type names
    // resolve to the earliest loaded DLL.
    foreach (Assembly asm in m_assemblies)
    {
      type = asm.GetType(fullName, false);
      if (type != null)
      {
        break;
      }
    }

    // Requires a public parameterless constructor; an unknown name throws instead of returning
    // null.
    if (type != null)
      retVal = Activator.CreateInstance(type);
    else
      throw new Exception("Cannot find type " + fullName + " in app " + m_appName);

    return retVal;
	}

	/// <summary>
	/// Creates an app entry with an application domain for
	/// the passed in application name.
	/// </summary>
	/// <param name="appName">Name of application</param>
	/// <returns></returns>
	public static AppEntry CreateEntry(string appName)
	{
		// Folder is the per-user application data directory plus the application name, e.g.
		// "...\AppData\Roaming\Sysworx\AppRepository\MyApp".
		string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Sysworx\AppRepository\" + appName);
    // Hard-wired to false, so the separate application domain branch below is never taken and
    // m_appDomain stays null.
    bool useAppDomain = false;

		if (!Directory.Exists(path)) 
			throw new DirectoryNotFoundException("Cannot find directory for app " + appName);

		AppEntry entry = new AppEntry();
		entry.m_appName = appName;

		if (useAppDomain)
		{
			AppDomainSetup setup = new AppDomainSetup();
			setup.ApplicationBase = path;

			Evidence evidence = AppDomain.CurrentDomain.Evidence;
			AppDomain appDomain = AppDomain.CreateDomain("App_" + appName, evidence, setup);

			entry.m_appDomain = appDomain;
		}
    else
    {
      int nAssemblyCount = 0;
      List<String> assemblyList = new List<string>();

      // Only top-level "*.dll" files are loaded, in the order the file system returns them.
      foreach (String s in Directory.GetFiles(path, "*.dll"))
      {
        try
        {
          entry.m_assemblies.Add(Assembly.LoadFrom(s));
          assemblyList.Add(Path.GetFileNameWithoutExtension(s));
          nAssemblyCount++;
        }
        catch (Exception e)
        {
          if (log.IsWarnEnabled) log.Warn("Cannot load assembly " + Path.GetFileName(s) + ": ", e);
        }
      }

      if (log.IsInfoEnabled) log.Info("Assemblies loaded: [" + string.Join(", ", assemblyList.ToArray()) + "]");
    }
    return entry;
	}
}
}
