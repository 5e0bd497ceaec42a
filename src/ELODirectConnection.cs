using System;
using System.Reflection;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Xml;
using System.Xml.XPath;
using System.IO;
using System.Collections.Generic;
using Belveza.Imaging;
using System.Linq;

namespace ECMCommander
{
	/// <summary>
	/// Sends commands to ELO instances by accessing the underlying databases directly
	/// i. e. avoiding the ELO Java clients
	/// </summary>
	public class ELODirectConnection : WorkerThread
	{
		public const string TASK_CORRECTCHILDCOUNT = "CorrectChildCount";
		public const string TASK_REMAPDOCUMENTTYPES = "RemapDocumentTypes";

		private IDbConnection m_amConnection = null;
		private IDbConnection m_dmConnection = null;
		private string[] m_taskNames = null;

		/// <summary>
		/// Enumeration of the ELO Accessmanager database tables
		/// </summary>
		enum AMTableNames
		{
			/// <summary>
			/// Options table
			/// </summary>
			amoptions,
			/// <summary>
			/// Userdata table
			/// </summary>
			userdata
		}
		/// <summary>
		/// Enumeration of the ELO Documentmanager database tables
		/// </summary>
		enum DMTableNames
		{
			/// <summary>
			/// Base objects table
			/// </summary>
			objekte,
			/// <summary>
			/// Relations table
			/// </summary>
			relation,
			/// <summary>
			/// Document metadata table
			/// </summary>
			elodmdocs,
		}

		#region Constructor
		/// <summary>
		/// Creates a new ELODirectConnection instance
		/// </summary>
		public ELODirectConnection()
		{
			init();
		}

		/// <summary>
		/// Creates a new ELODirectConnection instance to be used with the given list of tasks (class methods)
		/// </summary>
		/// <param name="taskNames">Method names to call when thread is started</param>
		public ELODirectConnection(string[] taskNames)
		{
			m_taskNames = taskNames;
			init();
		}
		#endregion

		#region Methods

		/// <summary>
		/// Counts the number of records when executing the given query
		/// </summary>
		/// <param name="sql">Query command</param>
		/// <param name="connection">Database connection</param>
		/// <returns>Count</returns>
		private int countRecords(string sql, IDbConnection connection)
		{
			// Turns a SELECT into a count query by keeping everything from the first "from"
			// onward, e.g. "SELECT a FROM t WHERE x=1 ORDER BY a" becomes "SELECT COUNT(*) FROM t
			// WHERE x=1".
			string sqlCount = "SELECT COUNT(*) ";
			int count = 0;
			// A query without "from" is never run and gives a count of 0.
			if(sql.ToLower().IndexOf("from")!=-1)
			{
				// ORDER BY is cut off before counting, because the rest of the query follows it
				// unchanged.
				if(sql.ToLower().IndexOf("order by")!=-1)
					sql = sql.Substring(0, sql.ToLower().IndexOf("order by"));
				sqlCount += sql.Substring(sql.ToLower().IndexOf("from"));
				IDbCommand command = connection.CreateCommand();
				command.CommandText = sqlCount;
				object cnt = command.ExecuteScalar();
				// A NULL result leaves the count at 0.
				if(!Convert.IsDBNull(cnt))
					count = Convert.ToInt32(cnt);
				command.Dispose();
			}
			return count;
		}

		/// <summary>
		/// Creates a new database connection from the given one (Especially required for threaded database access in MS SQL ODBC driver environments)
		/// </summary>
		/// <param name="connection">IDbconnection to copy</param>
		/// <returns>Cloned IDbConnection</returns>
		private IDbConnection cloneConnection(IDbConnection connection)
		{
			// The new connection is built from the same provider type and connection string, with
			// the password appended again so it can log on even when the stored string no longer
			// carries it.
			IDbConnection newConnection = (IDbConnection)Activator.CreateInstance(connection.GetType());
			newConnection.ConnectionString = connection.ConnectionString+";PWD="+Program.ConnectionProfile.DBPassword;
			newConnection.Open();
			return newConnection;
		}

		/// <summary>
		/// Executes a database query which doesn't return a value, e. g. an Update or Insert query
		/// </summary>
		/// <param name="sql">Query to execute</param>
		/// <param name="connection">Database connection</param>
		/// <returns>Type dependent return value</returns>
		private int execute(string sql, IDbConnection connection)
		{
			IDbCommand command = connection.CreateCommand();
			int ret = 0;
			command.CommandText = sql;
			ret = command.ExecuteNonQuery();
			command.Dispose();
			return ret;
		}

		/// <summary>
		/// Executes a database query which doesn't return a value, passing the given values as positional parameters
		/// </summary>
		/// <param name="sql">Query to execute, containing ? markers for the parameters</param>
		/// <param name="connection">Database connection</param>
		/// <param name="parameters">Parameter values in marker order</param>
		/// <returns>Type dependent return value</returns>
		private int executeParameterized(string sql, IDbConnection connection, params object[] parameters)
		{
			IDbCommand command = connection.CreateCommand();
			int ret = 0;
			command.CommandText = sql;
			foreach(object value in parameters)
			{
				IDbDataParameter parameter = command.CreateParameter();
				parameter.Value = value ?? DBNull.Value;
				command.Parameters.Add(parameter);
			}
			ret = command.ExecuteNonQuery();
			command.Dispose();
			return ret;
		}

		/// <summary>
		/// Returns a new datareader for the given query
		/// </summary>
		/// <param name="sql">Query to execute</param>
		/// <param name="connection">Database connection</param>
		/// <returns>IDataReader</returns>
		private IDataReader getDataReader(string sql, IDbConnection connection)
		{
			IDbCommand command = connection.CreateCommand();
			IDataReader reader = null;
			command.CommandText = sql;
			reader = command.ExecuteReader();
			command.Dispose();
			return reader;
		}

		/// <summary>
		/// Returns the DataTable for the given query
		/// </summary>
		/// <param name="sql">Query to execute</param>
		/// <param name="connection">Database connection</param>
		/// <returns>DataTable</returns>
		private DataTable getDataTable(string sql, IDbConnection connection)
		{
			IDbCommand command = connection.CreateCommand();
			IDbDataAdapter dataAdapter = null;
			DataSet data = new DataSet();
			object cmdBuilder = null;

			command.CommandText = sql;
			// Only SqlClient, ODBC and OLE DB commands get an adapter here.
			if(command is System.Data.SqlClient.SqlCommand)
			{
				dataAdapter = new System.Data.SqlClient.SqlDataAdapter((System.Data.SqlClient.SqlCommand)command);
				cmdBuilder = new System.Data.SqlClient.SqlCommandBuilder((System.Data.SqlClient.SqlDataAdapter)dataAdapter);
			}
			else if(command is System.Data.Odbc.OdbcCommand)
			{
				dataAdapter = new System.Data.Odbc.OdbcDataAdapter((System.Data.Odbc.OdbcCommand)command);
				cmdBuilder = new System.Data.Odbc.OdbcCommandBuilder((System.Data.Odbc.OdbcDataAdapter)dataAdapter);
			}
			else if(command is System.Data.OleDb.OleDbCommand)
			{
				dataAdapter = new System.Data.OleDb.OleDbDataAdapter((System.Data.OleDb.OleDbCommand)command);
				cmdBuilder = new System.Data.OleDb.OleDbCommandBuilder((System.Data.OleDb.OleDbDataAdapter)dataAdapter);
			}

			// The adapter and command builder are stored with the DataSet so updateTable can later
			// find them from the table alone; the builder supplies the adapter's update commands.
			data.ExtendedProperties.Add("DataAdapter", dataAdapter);
			data.ExtendedProperties.Add("CommandBuilder", cmdBuilder);
			dataAdapter.Fill(data);
			// Only the first result table is returned.
			return data.Tables[0];
		}

		/// <summary>
		/// Builds the full table name for the ELO Access manager including the Database name (Oracle only)
		/// </summary>
		/// <param name="tableName">Enumeration value of the table</param>
		/// <returns>Full table name including Database name if necessary (Oracle)</returns>
		private string getFullTableName(AMTableNames tableName)
		{
			return getFullTableName((object)tableName);
		}

		/// <summary>
		/// Builds the full table name for the ELO Document manager including the Database name (Oracle only)
		/// </summary>
		/// <param name="tableName">Enumeration value of the table</param>
		/// <returns>Full table name including Database name if necessary (Oracle)</returns>
		private string getFullTableName(DMTableNames tableName)
		{
			return getFullTableName((object)tableName);
		}

		/// <summary>
		/// Generic method for the full table name builders
		/// </summary>
		/// <param name="tableName">TableName enum value as object</param>
		/// <returns>Full table name including Database name if necessary (Oracle)</returns>
		private string getFullTableName(object tableName)
		{
			string dbName = null;
			string tblName = Convert.ToString(tableName);
			IDbConnection connection = null;

			// The enum type decides which database name and connection are used.
			if(tableName is AMTableNames)
			{
				dbName = Program.ConnectionProfile.AccessManagerDBName;
				connection = m_amConnection;
			}
			else if(tableName is DMTableNames)
			{
				dbName = Program.ConnectionProfile.DocumentManagerDBName;
				connection = m_dmConnection;
			}

			// Table names are prefixed with the database name only when the ODBC driver is
			// SQORA32.DLL, compared ignoring case, e.g. "dbName.objekte"; other drivers get the
			// bare name.
			if(connection is System.Data.Odbc.OdbcConnection)
			{
				if(0 == String.Compare(((System.Data.Odbc.OdbcConnection)connection).Driver, "SQORA32.DLL", true))
				{
					tblName = dbName+"."+Convert.ToString(tableName);
				}
			}

			return tblName;
		}

		/// <summary>
		/// Prepares the ELODirectConnection instance by attaching to the database environment
		/// </summary>
		private void init()
		{
			string[] dbNames = new string[] {
				Program.ConnectionProfile.AccessManagerDBName,
				Program.ConnectionProfile.DocumentManagerDBName
			};

			// Index 0 opens the Access manager database and index 1 the Document manager database,
			// in the order of dbNames; changing that order swaps the two connections.
			for (int j = 0; j < dbNames.Length; j++)
			{
				string connectionString = String.Format("DSN={0};UID={1};PWD={2};DATABASE={3}",
					Program.ConnectionProfile.DBDSNName, 
					Program.ConnectionProfile.DBUserName, 
					Program.ConnectionProfile.DBPassword,
					dbNames[j]
				);

				IDbConnection connection;

				connection = new System.Data.Odbc.OdbcConnection(connectionString);

				connection.Open();

				if(j == 0)
					m_amConnection = connection;
				else if(j == 1)
					m_dmConnection = connection;
			}
		}

		/// <summary>
		/// Update datatable via its extended properties containing the database adapter
		/// </summary>
		/// <param name="table">DataTable to update</param>
		private void updateTable(DataTable table)
		{
			// Works only for tables created by getDataTable, which stores the adapter in the
			// DataSet's extended properties.
			IDbDataAdapter adapter = (IDbDataAdapter)table.DataSet.ExtendedProperties["DataAdapter"];
			adapter.Update(table.DataSet);
		}
		#endregion

		#region Administration
		/// <summary>
		/// Reads the current License key from the ELO database
		/// </summary>
		/// <returns>License key as string</returns>
		public string GetAMLicenseKey()
		{
			// The licence key is kept as option 2 in the options table.
			string sql = String.Format("SELECT optval FROM {0} WHERE optid = 2", getFullTableName(AMTableNames.amoptions));
			string value = "";
			DataTable table = getDataTable(sql, m_amConnection);

			// A missing row or a NULL value gives an empty string.
			if(table.Rows.Count > 0)
			{
				DataRow row = table.Rows[0];

				if(!Convert.IsDBNull(row[0]))
					value = (string)row[0];
			}

			return value;
		}

		/// <summary>
		/// Returns the Index server license key, which is not read from the database
		/// </summary>
		/// <returns>Always an empty string</returns>
		public string GetIXLicenseKey()
		{
			return "";
		}
		#endregion

		#region Document management

		/// <summary>
		/// Corrects the child count by comparing it to the actual number of items found in it
		/// </summary>
		public void CorrectChildCount()
		{
			// Only objects with type below 254 and status 0 have their child count checked.
			string sql = String.Format("SELECT objid, objchildcount FROM {0} WHERE (objtype < 254 AND objstatus = 0)", getFullTableName(DMTableNames.objekte));
			IDataReader reader = null;
			IDbConnection connection = null;

			try
			{
				// The total is taken on the main connection before the reader starts, so progress
				// can be shown against it.
				int rCount = countRecords(sql, m_dmConnection), rCounter = 0;

				// The reader runs on its own cloned connection, so the COUNT and UPDATE statements
				// below can use m_dmConnection while the reader is still open.
				connection = cloneConnection(m_dmConnection);
				reader = getDataReader(sql, connection);
				base.SetItemValues("Estimating records ...", rCounter);
				base.SetItemCount(rCount);
				// The terminate flag is checked before each record, so a stop request ends the
				// loop after the current object.
				while(reader.Read() && !base.TerminateFlag)
				{
					int objID = reader.GetInt32(0);
					int childCount = reader.GetInt32(1);
					
					base.SetItemValues("Processing object #"+objID, rCounter++);
					// check actual childcount
					int realCount = countRecords(String.Format("SELECT COUNT(*) FROM {0} WHERE relstatus = 0 AND parentid = {1}", getFullTableName(DMTableNames.relation), objID), m_dmConnection);
					// Only objects whose stored count differs are written, so a run on already
					// correct data changes no rows.
					if(realCount != childCount)
					{
						sql = String.Format("UPDATE {0} SET objchildcount = {1} WHERE objid = {2}", getFullTableName(DMTableNames.objekte), realCount, objID);
						execute(sql, m_dmConnection);
					}
				}

                // The reader and connection are closed here and set to null so the finally block
                // does not close them again.
                base.SetItemValues("Finishing", rCounter++);
				reader.Close(); connection.Close();
				connection = null;
				reader = null;
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				if(reader != null)
					reader.Close();
				if(connection != null)
					connection.Close();
			}
		}

		/// <summary>
		/// Builds the queries selecting the ELO records of an object
		/// </summary>
		/// <param name="objid">Object that shall be extracted</param>
		/// <param name="exportPath">Path (should exist)</param>
		/// <param name="infoFlags">Combination of base information that should be included</param>
		public void ExportObject(string objid, string exportPath, ExportInformation infoFlags)
		{
			DataSet datasetExport = new DataSet();
			Dictionary<string, string> queryStrings = new Dictionary<string, string>();
			string pGuid = "";
			
			// Queries dependent of parent only are parent independent
			string query_activity = String.Format("SELECT * FROM [activity] WHERE docguid = '{0}'", pGuid);
			string query_haftnotiz = String.Format("SELECT * FROM [haftnotiz] WHERE parentid = {0}", objid);
			string query_wiedervorlage = String.Format("SELECT * FROM [wiedervorlage] WHERE parentid = {0}", objid);
			string query_dochistory = String.Format("SELECT * FROM [dochistory] WHERE objectid = {0}", objid);

			// Each flag is tested on its own, so any combination of Base, Workflow and Report adds
			// its queries.
			if((infoFlags & ExportInformation.Base) == ExportInformation.Base)
			{
				string query_objekte = String.Format("SELECT * FROM [objekte] WHERE objid = {0}", objid);
				string query_relation = String.Format("SELECT * FROM [relation] WHERE objectid = {0}", objid);
				string query_objkeys = String.Format("SELECT * FROM [objkeys] WHERE parentid = {0}", objid);

				queryStrings.Add("objekte", query_objekte);
				queryStrings.Add("relation", query_relation);
				queryStrings.Add("objkeys", query_objkeys);
			}

			if((infoFlags & ExportInformation.Workflow) == ExportInformation.Workflow)
			{
				string query_workflowactivedoc = String.Format("SELECT * FROM [workflowactivedoc] WHERE wf_eloobjid = {0}", objid);
				string query_workflowcompletiondoc = String.Format("SELECT * FROM [workflowcompletiondoc] WHERE wf_eloobjid = {0}", objid);

				queryStrings.Add("workflowactivedoc", query_workflowactivedoc);
				queryStrings.Add("workflowcompletiondoc", query_workflowcompletiondoc);
			}

			if((infoFlags & ExportInformation.Report) == ExportInformation.Report)
			{
				string query_report = String.Format("SELECT * FROM [report] WHERE docid = {0}", objid);

				queryStrings.Add("report", query_report);
			}

		}

		/// <summary>
		/// Re-map ELO document types to the extension's mapped type
		/// </summary>
		public void RemapDocumentTypes()
		{
			XmlDocument maps = new XmlDocument();
			Stream mapfile = Utils.GetResourceStream("Xml.elotypes.xml");
			Dictionary<string, int> mappings = new Dictionary<string, int>();
			
			/// <summary>Load supplied values from stream</summary>
			maps.Load(mapfile);
			mapfile.Close();
			
			XmlNode root = maps.SelectSingleNode("elotypes");

			#region Create hashtable for document types

			/// <summary>Create the document mappings</summary>
			foreach (XmlNode item in root.ChildNodes)
			{
				// Extensions are lowercased here and at lookup, so matching ignores case.
				string ext = item.SelectSingleNode("extension").InnerText.ToLower();
				int type = Convert.ToInt32(item.SelectSingleNode("elotype").InnerText);
			
				// Only target types above 254 are accepted, and the first entry for an extension
				// wins when the list has duplicates.
				if(type > 254 && !mappings.ContainsKey(ext))
				{
					mappings.Add(ext, type);
				}
			}
			#endregion

		
			#region Process database contents

			IDataReader reader = null;
			IDbConnection connection = null;

			try
			{
				// Only objects of type 254 with status 0 are candidates for remapping.
				string sql = String.Format("SELECT objdoc, objid FROM {0} WHERE objtype = 254 AND objstatus = 0 ORDER BY objid", getFullTableName(DMTableNames.objekte));
				int rCounter = 0;
				int rCount = countRecords(sql, m_dmConnection);

				connection = cloneConnection(m_dmConnection);
				reader = getDataReader(sql, connection);

				base.SetItemCount(rCount-1);
				base.SetItemValues("", 0);

				while(reader.Read())
				{
					/// <summary>Process thread contract</summary>
					if(base.TerminateFlag)
					{
						break;
					}

					// A NULL document reference is read as 0 and the object is skipped.
					int objdoc = (reader.IsDBNull(0) ? 0 : Convert.ToInt32(reader.GetValue(0)));
					int objid = Convert.ToInt32(reader.GetValue(1));
			
					base.SetItemValues(objid.ToString(), rCounter);
				
					/// <summary>object must have a document</summary>
					if(objdoc > 0)
					{
						sql = String.Format("SELECT ext FROM {0} WHERE docid = {1}", getFullTableName(DMTableNames.elodmdocs), objdoc);
						DataTable data = getDataTable(sql, m_dmConnection);

						// An object whose document row is missing is left unchanged.
						if(data.Rows.Count > 0)
						{
							DataRow docRow = data.Rows[0];
							string ext = Convert.ToString(docRow["ext"]).ToLower();
					
							if(mappings.ContainsKey(ext))
							{
								// update objekte set objtype = [etype] where objid = [objid]
								sql = String.Format("UPDATE {0} SET objtype = {1} WHERE objid = {2}", getFullTableName(DMTableNames.objekte), mappings[ext], objid);
								execute(sql, m_dmConnection);
							}					
						}
					}

					rCounter++;				
				}
			}
			catch(Exception ex)
			{
				throw ex;
			}
			finally
			{
				if(reader != null)
					reader.Close();
				if(connection != null)
					connection.Close();
			}

			#endregion
		}
		#endregion

		#region Overrides
		/// <summary>
		/// Thread proc to execute all passed tasks
		/// </summary>
		override protected void ThreadProc()
		{
			if(m_taskNames != null)
			{
				MethodInfo[] methods = new MethodInfo[m_taskNames.Length];

				for (int j = 0; j < m_taskNames.Length; j++)
				{
					// Task names are matched to public instance methods ignoring case, e.g.
					// "correctchildcount" finds CorrectChildCount.
					methods[j] = this.GetType().GetMethod(m_taskNames[j], BindingFlags.Public|BindingFlags.Instance|BindingFlags.IgnoreCase);
				}

				base.SetStepCount(methods.Length);
				// Tasks run in the given order, and a stop request prevents the next task from
				// starting.
				for (int j = 0; j < methods.Length && !base.TerminateFlag; j++)
				{
					base.SetStepValues(methods[j].Name, j);
					methods[j].Invoke(this, null);
				}
			}
			// Called once the task list ends or is stopped, and also when no tasks were given.
			this.FireFinished();
		}
		#endregion
		#region Administration
		/// <summary>
		/// Saves the given license key to the ELO databse
		/// </summary>
		/// <param name="lickey">License key</param>
		public void SetAMLicenseKey(string lickey)
		{
			// create or update option 2
			string sql = String.Format("SELECT * FROM {0} WHERE optid = 2", getFullTableName(AMTableNames.amoptions));
			DataTable table = getDataTable(sql, m_amConnection);

			// Option 2 is inserted when no row exists yet and updated otherwise.
			if(table.Rows.Count == 0)
			{
				// The key itself is passed as a parameter rather than placed in the SQL text.
				sql = String.Format("INSERT INTO {0} (optid, remark, optval) VALUES({1},'{2}',?)", getFullTableName(AMTableNames.amoptions), 0x02, "ELOenterprise serial number");
				// A null key is stored as an empty string.
				executeParameterized(sql, m_amConnection, lickey ?? "");
			}
			else
			{
				sql = String.Format("UPDATE {0} SET optval = ? WHERE optid = 2", getFullTableName(AMTableNames.amoptions));
				executeParameterized(sql, m_amConnection, lickey ?? "");
			}
		}

		/// <summary>
		/// Does nothing; the Index server license key is not saved to the database
		/// </summary>
		/// <param name="lickey">License key</param>
		public void SetIXLicenseKey(string lickey)
		{
		}
		#endregion
	}

	public class SysImageProvider : ECMCommander.Interfaces.IImageProvider
	{
		#region IImageProvider Member

		public object GetFileIcon(string fileName, int width, int height)
		{
			object imageObject = null;

			// A small icon is taken from the system image list for the file name.
			ECMCommander.UI.Preview.SysImageList sysImageList = new UI.Preview.SysImageList(UI.Preview.SysImageListSize.SmallIcons);
			int sysImageIndex = sysImageList.IconIndex(fileName, false);		
			System.Drawing.Icon    i = sysImageList.Icon(sysImageIndex);
			imageObject = i;

			sysImageList.Dispose();

			return imageObject;
		}

		#endregion
	}

	public class KeywordingFormProvider : ECMCommander.Interfaces.IKeywordingFormProvider {
		#region IKeywordingFormProvider Member

		public ECMCommander.Interfaces.IKeywordingForm GetInstance()
		{
			return Forms.FormMask.GetInstance();
		}

		#endregion
	}

    public class LocalRepositoryPasswordCache
    {
        /// <summary>
        /// Shared by the whole process; this class adds no locking around it.
        /// </summary>
        public static Dictionary<string, string> PasswordCache = new Dictionary<string, string>();
    }

    public static class Log4NetUtils
    {
        public static void AddAppender(string loggerName, log4net.Appender.IAppender appender)
        {
            log4net.ILog log = null;
            log4net.Repository.Hierarchy.Logger l = null;

            // A null or empty logger name addresses the root logger.
            if (string.IsNullOrEmpty(loggerName))
            {
                log4net.Repository.Hierarchy.Hierarchy h = (log4net.Repository.Hierarchy.Hierarchy)log4net.LogManager.GetRepository();
                l = h.Root;

            }
            else
            {
                log = log4net.LogManager.GetLogger(loggerName);
                l = (log4net.Repository.Hierarchy.Logger)log.Logger;
            }
            l.AddAppender(appender);
            // Marking the repository as configured lets loggers write without a configuration
            // file.
            l.Repository.Configured = true;
        }

        public static void SetLevel(string loggerName, string levelName)
        {
            log4net.ILog log = null;
            log4net.Repository.Hierarchy.Logger l = null;

            if (string.IsNullOrEmpty(loggerName))
            {
                log4net.Repository.Hierarchy.Hierarchy h = (log4net.Repository.Hierarchy.Hierarchy)log4net.LogManager.GetRepository();
                l = h.Root;

            }
            else
            {
                log = log4net.LogManager.GetLogger(loggerName);
                l = (log4net.Repository.Hierarchy.Logger)log.Logger;
            }

            // The level is looked up by name in the hierarchy's level map, e.g. "DEBUG".
            l.Level = l.Hierarchy.LevelMap[levelName];
            l.Repository.Configured = true;
        }

        public static log4net.Appender.IAppender CreateFileAppender(string name, string fileName)
        {
            // The file rolls by date and keeps a fixed file name for the current log, appending to
            // an existing file.
            var appender = new log4net.Appender.RollingFileAppender();
            appender.Name = name;
            appender.File = fileName;
            appender.AppendToFile = true;
            appender.RollingStyle = log4net.Appender.RollingFileAppender.RollingMode.Date;
            appender.StaticLogFileName = true;

            var layout = new log4net.Layout.PatternLayout();

            layout.ConversionPattern = "%d [%t] %-5p %c [%x] - %m%n";
            // The layout and the appender are both activated before use, the layout first because
            // the appender takes it.
            layout.ActivateOptions();

            appender.Layout = layout;
            appender.ActivateOptions();

            return appender;
        }
    }
    
    #region MAPISendMailXmlFile
    [System.Xml.Serialization.XmlRoot("mail")]
	public class MAPISendMailXmlFile
	{
		protected string m_subject = string.Empty;
		protected string m_body = string.Empty;
		protected MAPISendFileCollection m_files = new MAPISendFileCollection();
		protected string m_to = string.Empty;

		[System.Xml.Serialization.XmlElement("body")]
		public string Body
		{
			get { return m_body; }
			set { m_body = value; }
		}
		
		[System.Xml.Serialization.XmlArray("files")]
		[System.Xml.Serialization.XmlArrayItem("file")]
		public MAPISendFileCollection Files
		{
			get { return m_files; }
			set { m_files = value; }
		}

		[System.Xml.Serialization.XmlElement("subject")]
		public string Subject
		{
			get { return m_subject; }
			set { m_subject = value; }
		}

		[System.Xml.Serialization.XmlElement("to")]
		public string To
		{
			get { return m_to; }
			set { m_to = value; }
		}

		/// <summary>
		/// Serializes the instance to the given file name
		/// </summary>
		/// <param name="fileName">XMl filename</param>
		public void Save(string fileName)
		{
			using(FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
			{
				System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(MAPISendMailXmlFile));
				serializer.Serialize(stream, this);
			}
		}

		/// <summary>
		/// Serializes the content and returns the file name of the temp file
		/// </summary>
		/// <returns>XML filename</returns>
		public string SaveTempFile()
		{
			// GetTempFileName creates an empty .tmp file; Save overwrites it, and it is then
			// renamed to the same name with a .xml extension.
			string fileName = System.IO.Path.GetTempFileName();
			string xmlName = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(fileName), System.IO.Path.GetFileNameWithoutExtension(fileName)+".xml");

			Save(fileName);
			// File.Move throws if a file with the .xml name already exists.
			System.IO.File.Move(fileName, xmlName);
			fileName = xmlName;
			return fileName;
		}
	}
	#endregion

	#region MAPISendFile
	[System.Xml.Serialization.XmlRoot("file")]
	public class MAPISendFile
	{
		protected string m_path = string.Empty;
		protected string m_name = string.Empty;

		public MAPISendFile()
		{
		}

		public MAPISendFile(string path, string name)
		{
			m_path = path;
			m_name = name;
		}

		[System.Xml.Serialization.XmlAttribute("name")]
		public string Name
		{
			set { m_name = value; }
			get { return m_name; }
		}

		[System.Xml.Serialization.XmlAttribute("path")]
		public string Path
		{
			set { m_path = value; }
			get { return m_path; }
		}
	}
	#endregion

	#region MAPISendFileCollection
	/// <summary>
	/// A BindingList so the file list can be bound to UI controls and still serialised as the
	/// "files" array.
	/// </summary>
	public class MAPISendFileCollection : System.ComponentModel.BindingList<MAPISendFile>
	{
	}
	#endregion
}
