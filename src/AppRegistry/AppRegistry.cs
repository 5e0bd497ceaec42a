/// <summary>
/// AppRegistry - AppEntry
/// 
/// Business object class that handles the registered application entries.
/// Their are used when one component loads an app and if there are no
/// existing instances of this app.
/// </summary>
using System;
using System.Collections.Generic;

namespace ECMCommander.AppRegistry
{
/// <summary>
/// Process-wide cache of app entries, so each app folder is scanned and loaded at most once.
/// </summary>
public class AppRegistry
{
	/// <summary>
	/// App names match case-insensitively using the current culture, so "MyApp" and "myapp" share
	/// one entry.
	/// </summary>
	private Dictionary<string, AppEntry> m_apps = new Dictionary<string, AppEntry>(StringComparer.CurrentCultureIgnoreCase);
	private static AppRegistry m_singleton = null;
	private static object m_lockObject = new object();

	/// <summary>
	/// Returns an instance of this registry
	/// </summary>
	/// <returns></returns>
	public static AppRegistry GetInstance()
	{
		// The same lock guards creation of the singleton and access to the dictionary.
		lock (m_lockObject)
		{
			if (m_singleton == null)
			{
				m_singleton = new AppRegistry();
			}
			return m_singleton;
		}
	}

	/// <summary>
	/// Tries to query a registry entry from the collection.
	/// If entry cannot be found a new one will be added
	/// and returned by the method.
	/// </summary>
	/// <param name="appName">Name of application</param>
	/// <returns></returns>
	public AppEntry QueryApp(string appName)
	{
		lock (m_lockObject)
		{
      AppEntry retVal = null;
			if (m_apps.ContainsKey(appName))
			{
        retVal = m_apps[appName];
			}
			else
			{
				// If CreateEntry throws, nothing is added, so a later query retries the folder.
				retVal = AppEntry.CreateEntry(appName);
				m_apps.Add(appName, retVal);
			}
			return retVal;
		}
	}
}
}
