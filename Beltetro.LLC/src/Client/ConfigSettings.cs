/*
 * Stores settings in an XML file through a DataSet in which each section is a table and each
 * setting is a column of that table's first row. The shared Application instance is built lazily
 * from ConfigPath, but it reads nothing until Load is called, and SetValue changes only memory
 * until Save runs. Load and Save share a last-write time, so an unforced Load rereads the file
 * only after it has changed elsewhere. Every failure inside Load, Save, GetValue and SetValue is
 * swallowed.
 */
using System;
using System.IO;
using System.Data;
using System.Xml;

namespace Beltetro.LLC.Client
{
	public class ConfigSettings : IDisposable
	{
		/// <summary>
		/// MinValue lets the first unforced Load read any existing file.
		/// </summary>
		private DateTime updateTime = DateTime.MinValue;
		private DataSet dataSet = new DataSet("ConfigSettings");
		private static ConfigSettings appSettings;
		private static string configPath;
		private FileInfo fileInfo;

		public static string ConfigPath
		{
			get
			{
				return configPath;
			}
			set
			{
				configPath = value;
			}
		}

		public static ConfigSettings Application
		{
			get
			{
				// ConfigPath must be set before the first call; once the instance is cached, later
				// changes to ConfigPath do not move it.
				if(appSettings == null) 
				{
					string file = Path.Combine(ConfigPath, "ConfigSettings.xml");
					appSettings = new ConfigSettings(file);
				}
				return appSettings;
			}
		}

		public static ConfigSettings CurrentUser
		{
			get
			{
				throw new NotSupportedException();
			}
		}

		public ConfigSettings(string filePath)
		{
			fileInfo = new FileInfo(filePath);
		}

		public void Load()
		{
			Load(false);
		}

		public void Load(bool forceLoad)
		{
			try 
			{
				if(File.Exists(fileInfo.FullName))
				{
					fileInfo.Refresh();
					DateTime lastWrite = fileInfo.LastWriteTime;
					if(lastWrite > updateTime || forceLoad)
					{
						// The file is read into a separate set first; rows from earlier loads are
						// dropped only once it reads whole, and table and column definitions are kept.
						DataSet loaded = new DataSet(dataSet.DataSetName);
						XmlReaderSettings readerSettings = new XmlReaderSettings();
						readerSettings.DtdProcessing = DtdProcessing.Prohibit;
						readerSettings.XmlResolver = null;
						using(XmlReader reader = XmlReader.Create(fileInfo.FullName, readerSettings))
						{
							loaded.ReadXml(reader);
						}
						dataSet.Clear();
						dataSet.Merge(loaded);
						loaded.Dispose();
						// Leaves no pending changes, so Save writes nothing until SetValue alters
						// a value.
						dataSet.AcceptChanges();
						updateTime = lastWrite;
					}
				}
			} 
			catch 
			{
			}
		}

		public void Save()
		{
			Save(false);
		}

		public void Save(bool forceSave)
		{
			try 
			{
				// Changes are accepted only after the write succeeds, so a failed write keeps them
				// pending for the next Save.
				if(dataSet.HasChanges())
				{
					dataSet.WriteXml(fileInfo.FullName);
					dataSet.AcceptChanges();
					fileInfo.Refresh();
					// Storing the file's new write time stops the next unforced Load from
					// rereading this save.
					updateTime = fileInfo.LastWriteTime;
				}
			}
			catch 
			{
			}
		}
    
		public object GetValue(string sectionName, string settingName, Type settingType)
		{
			object val = null;
			try 
			{
				// A missing section, a missing setting or a section with no rows throws here and
				// gives null. A stored "42" with type int gives 42.
				val = dataSet.Tables[sectionName].Rows[0][settingName];
				if(val != null && settingType != null) 
				{
					val = System.Convert.ChangeType(val, settingType, System.Globalization.CultureInfo.InvariantCulture);
				}
				return val;
			} 
			catch 
			{
				val = null;
			}
			return val;
		}

		public object GetValue(string sectionName, string settingName, object settingDefault)
		{
			object val = null;
			try 
			{
				// The default's runtime type picks the conversion: a stored "19200" with default
				// 9600 gives 19200, and a missing or unconvertible value gives 9600.
				Type type = settingDefault != null ? settingDefault.GetType() : null;
				val = GetValue(sectionName, settingName, type);
				if(val == null) 
				{
					val = settingDefault;
				}
			} 
			catch 
			{
			}
			return val;
		}

		public void SetValue(string sectionName, string settingName, object settingValue)
		{
			try 
			{
				DataTable table = null;
				if(dataSet.Tables != null)
				{
					table = dataSet.Tables[sectionName];
				}
				if (table == null) 
				{
					table = dataSet.Tables.Add(sectionName);
				}

				DataColumn column = null;
				if(table.Columns != null)
				{
					column = table.Columns[settingName];
				}
				if (column == null) 
				{
					column = table.Columns.Add(settingName);
				}

				DataRow row = null;
				if(table.Rows != null && table.Rows.Count > 0)
				{
					row = table.Rows[0];
				}
				if (row == null) 
				{
					table.Rows.Add(row = table.NewRow());
				}

				// Values are kept as text. A null settingValue throws here and is swallowed, but
				// any table or column added above stays.
				row[column] = settingValue.ToString();
			} 
			catch 
			{
			}
		}

		void IDisposable.Dispose()
		{
			dataSet.Dispose();
		}
	}
}
