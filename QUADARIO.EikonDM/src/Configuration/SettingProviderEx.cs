using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QUADARIO.EikonDM.Controller;
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.Data.Product;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Tools.Xml;

namespace QUADARIO.EikonDM.Configuration
{
	/// <summary>
	/// Holds every setting of every source in one dictionary. Keys have the form "{source}name"
	/// with slashes, and values are stored unexpanded.
	/// </summary>
	internal class SettingProviderEx : ISettingProvider
	{
		#region Singleton part

		private static SettingProviderEx _Instance;

		public static SettingProviderEx Instance
		{
			// The instance is created on first access and then shared, so all callers see the same
			// settings.
			get { return _Instance ?? (_Instance = new SettingProviderEx()); }
		}

		private SettingProviderEx()
		{
			database = new Dictionary<string, string>();
		}

		#endregion Singleton part
		readonly Dictionary<string, string> database;
	
		#region ISettingProvider Members

		/// <summary>
		///		Stores a value for a setting
		/// </summary>
		/// <param name="source">sourceName of the setting (machine, etc)</param>
		/// <param name="name">keyName of the setting</param>
		/// <param name="value">value of the setting</param>
		/// <returns>
		///		0 if success,
		///		non-0 if failed
		/// </returns>
		public int SetValue(string source, string name, string value)
		{
			// Only SetValue rejects an empty source. The other members accept it and use the bare
			// name as the key.
			if (source == "")
                return -2;

			ILogger log = ObjectProvider.GetInstance<ILogger>();
			// The caller's dotted name is kept so log lines show it as given, not the internal
			// key.
			string withoutSource = name;
			NormalizeName(source, ref name);
			if (SetPropertyValue(name, value) != 0)
			{
				log.Error("KobraProviders: Could not set [" + withoutSource + "] to [" + value + "] ");
				return -2;
			}
			log.Trace("SettingProvider: [" + withoutSource + "] set to [" + value + "]");
			return 0;
		}

		/// <summary>
		///		Replaces dots with slashes and prefixes the source
		/// </summary>
		/// <param name="source"></param>
		/// <param name="name"></param>
		private void NormalizeName(string source, ref string name)
		{
			// Example: source "Machine" and name "A.B" give "{Machine}A/B". An empty source gives
			// "A/B" with no prefix.
			name = name.Replace('.', '/');
			if (source != "")
            {
	            name = "{" + source + "}" + name;
            }
		}

		/// <summary>
		///		Returns the expanded value
		/// </summary>
		/// <param name="source">the source for the setting (machine, etc)</param>
		/// <param name="name">the name of the setting</param>
		/// <param name="inputValue">value to be expanded</param>
		/// <param name="outputValue">out, the expanded value of the setting</param>
		/// <param name="defaultValue">the default value to be used if the setting is not found</param>
		/// <returns>
		///		0 if success,
		///		non-0 if failed
		/// </returns>
		public int ExpandValue(string source, string name, string inputValue, out string outputValue, string defaultValue)
		{
			string value = inputValue;
			int result = GetExpandedValue(source, name, ref value, defaultValue);
			outputValue = value;
			return result;
		}

		/// <summary>
		///		Returns the expanded value of a setting
		/// </summary>
		/// <param name="source">the source for the setting (machine, local override etc)</param>
		/// <param name="name">the name of the setting</param>
		/// <param name="value">as input, the value to be expanded
		///		as output, the expanded value of the setting</param>
		/// <param name="defaultValue">the default value to be used if the setting is not found</param>
		/// <returns>
		///		0 if success,
		///		non-0 if failed
		/// </returns>
		public int GetExpandedValue(string source, string name, ref string value, string defaultValue)
		{
			string withoutSource = name;
			NormalizeName(source, ref name);
			ILogger log = ObjectProvider.GetInstance<ILogger>();
			// On a hit the stored value is expanded. On a miss the default is expanded instead,
			// and -2 is still returned.
			if (GetPropertyValueEx(name, ref value) != 0)
			{
				log.Trace("SettingProvider: Could not get [" + withoutSource + "]");
				value = ExpandPropertyValue(defaultValue);
				log.Trace("SettingProvider: Returning default value [" + value + "]");
				return -2;
			}
			log.Trace("SettingProvider: Read [" + withoutSource + "] => [" + value + "]");
			return 0;
		}

		/// <summary>
		///		Remove a key
		/// </summary>
		/// <param name="source"></param>
		/// <param name="name"></param>
		/// <returns>
		///		0 if success,
		///		non-0 if failed
		/// </returns>
		public int RemoveValue(string source, string name)
		{
			string withoutSource = name;
			NormalizeName(source, ref name);
			ILogger log = ObjectProvider.GetInstance<ILogger>();
			if (RemoveProperty(name) != 0)
			{
				log.Trace("SettingProvider: Could not remove [" + withoutSource + "]");
				return -2;
			}
			log.Trace("SettingProvider: Removed [" + withoutSource + "]");
			return 0;
		}

		/// <summary>
		///		Does nothing in this provider
		/// </summary>
		/// <param name="p"></param>
		public void ForceLocalSources(bool p)
		{
		}

		/// <summary>
		///		Writes all settings (ordered by name) of a given source
		///		to its configuration file in one operation
		/// </summary>
		/// <param name="source"></param>
		public void Flush(string source)
		{
			int iRc = FlushSource(source);
			if (iRc != 0)
				ObjectProvider.GetInstance<ILogger>().Error("Could not flush source : " + source) ;
		}

		/// <summary>
		///		Returns the value of a setting
		/// </summary>
		/// <param name="source"></param>
		/// <param name="name"></param>
		/// <param name="value"></param>
		/// <param name="defaultValue"></param>
		/// <returns>
		///		<para>0 if success </para>
		///		<para>non-0 if failed</para>
		/// </returns>
		public int GetValueEx(string source, string name, out string value, string defaultValue)
		{
			// Starting from an empty string means the out value is always assigned, even on
			// failure.
			string result = string.Empty;
			int retValue = GetValue(source, name, ref result, defaultValue);
			value = result;
			return retValue;
		}

		/// <summary>
		///		Returns the value of a setting
		/// </summary>
		/// <param name="source">sourceName of the setting (machine, etc)</param>
		/// <param name="name">keyName of the setting</param>
		/// <param name="value">[in,out] that takes the value of the setting (if it is found) or the default value (if provided)</param>
		/// <param name="defaultValue">a defaultValue of the setting to be used if the setting is not found </param>
		/// <returns>
		///		<para>0 if success </para>
		///		<para>non-0 if failed</para>
		/// </returns>
		public int GetValue(string source, string name, ref string value, string defaultValue)
		{
			string withoutSource = name;
			NormalizeName(source, ref name);
			ILogger log = ObjectProvider.GetInstance<ILogger>();
			// Unlike GetExpandedValue, this returns the raw stored value. On a miss it returns the
			// default unexpanded.
			if (GetPropertyValue(name, ref value) != 0)
			{
				log.Trace("SettingProvider: Could not get [" + withoutSource + "] ");
				log.Trace("SettingProvider: Returning default value [" + defaultValue + "]");
				// The caller receives the default but also gets -2, so a non-zero result does not
				// mean the value is unusable.
				value = defaultValue;
				return -2;
			}
			log.Trace("SettingProvider: Read [" + withoutSource + "] => [" + value + "]");
			return 0;
		}



		#endregion ISettingProvider Members

		/// <summary>
		///		Gets a property value 
		///		Update the input string 
		///		return if the operation succeeded
		/// </summary>
		/// <param name="name"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		private int GetPropertyValueEx(string name, ref string value)
		{
            if (!database.ContainsKey(name))
                return -2;            
			value = database[name];
			// Expansion runs on every read, so parameter changes show up without storing the
			// setting again.
			value = ObjectProvider.GetInstance<IParameters>().ExpandValue(value);
			return 0;

		}

		/// <summary>
		///		Applies any expand operator to the input string
		///		return the updated input string
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		private string ExpandPropertyValue(string value)
		{
			string result = value;
			result = ObjectProvider.GetInstance<IParameters>().ExpandValue(result);
			return result;
		}

		private int SetPropertyValue(string name, string value)
		{
			try
			{
				// An existing key is overwritten, so a duplicate name keeps the last value set.
				if (database.ContainsKey(name))
					database[name] = value;
				else
					database.Add(name, value);
				return 0;
			}
			catch (Exception ex)
			{
				return -2;
			}
		}

		private int RemoveProperty(string name)
		{
			// A missing key is not an error; this always returns 0.
			if (database.ContainsKey(name))
				database.Remove(name);
			return 0;
		}

		private int FlushSource(string source)
		{
			var p = ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct()
				as Product4X;
			if (p == null)
				return -2;
			string configPath = p.ProductInfo.Paths.ConfigFolder;
			string configMachinePath = p.ProductInfo.Paths.ConfigMachineFolder;
			IPath pathTools = ObjectProvider.GetInstance<IPath>();
			string xmlString ="" ;
			// Sorting by key makes the file content follow the order of the normalized names. The
			// output is the same for the same settings.
			foreach (var item in database.OrderBy(i => i.Key))
			{
				string settingName = item.Key;
				// Example: "{Machine}RATING/INTRADAY/X" is written as "RATING.INTRADAY.X". Names
				// are uppercased, so a reload brings them back in upper case.
				if (settingName.Contains("{" + source + "}"))
				{
					settingName = settingName.Replace("{" + source + "}", "");
					settingName = settingName.Replace("/", ".");
					settingName = settingName.ToUpper();
					string value = item.Value;
					// Null or whitespace-only values become an empty element. Other values are
					// XML-escaped.
					if (string.IsNullOrWhiteSpace(value))
					{
						xmlString = xmlString + "<Setting name=\"" + settingName + "\"></Setting>";
					}
					else
					{
						// <Setting name="RATING.INTRADAY.MAXWEIGHTMETRICS">1</Setting>

						xmlString = xmlString + "<Setting name=\"" + settingName + "\">" + System.Security.SecurityElement.Escape(value) + "</Setting>";
					}
				}
			}

			// The header and the "Root" wrapper are added only when at least one setting matched.
			// An empty result returns -2 and leaves the file untouched.
			if (!string.IsNullOrWhiteSpace(xmlString))
				xmlString = "<?xml version=\"1.0\" encoding=\"utf-8\" ?>" + Environment.NewLine + "<Setting name=\"Root\">" + xmlString + "</Setting>";
			{
				string targetFileName = string.Empty;
				// Only "LocalOverride" and "Machine" map to a file. Any other source returns -2.
				if (source == "LocalOverride" && !string.IsNullOrWhiteSpace(configPath))
				{
					targetFileName = pathTools.Combine(configPath, Constants.Filename.OverrideConfigurationXml);

				}
				if (source == "Machine" && !string.IsNullOrWhiteSpace(configMachinePath))
				{
					targetFileName = pathTools.Combine(configMachinePath, Constants.Filename.MachineConfigurationXml);
				}
				if (string.IsNullOrWhiteSpace(targetFileName) || string.IsNullOrWhiteSpace(xmlString))
					return -2;
				{
					try
					{
						// A UTF8Encoding built with no arguments emits no byte order mark, and the
						// bytes match the declared utf-8.
						UTF8Encoding encoding = new UTF8Encoding();
						byte[] encodedString = encoding.GetBytes(xmlString);
						IFile fileTools = ObjectProvider.GetInstance<IFile>();
						fileTools.WriteAllBytes(targetFileName, encodedString);
						return 0;
					}
					catch (Exception ex)
					{
						return -2;
					}

				}
			}
		}

		/// <summary>
		/// Reloads each configuration file that exists. When neither exists, nothing is loaded
		/// and -2 is returned. Loaded entries overwrite existing keys; other keys stay.
		/// </summary>
		public int RecoverSource()
		{
			using (var log = new BlocLog(GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name))
			{
				int iRc = 0;
				string source = string.Empty;

				ILogger logger = ObjectProvider.GetInstance<ILogger>();
				var pathTools = ObjectProvider.GetInstance<IPath>();
				IFile fileTools = ObjectProvider.GetInstance<IFile>();
				var p = ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct();
				string overrideconfigFile = pathTools.Combine(p.ProductInfo.Paths.ConfigFolder,
				                                              Constants.Filename.OverrideConfigurationXml);
				string machineconfigFile = pathTools.Combine(p.ProductInfo.Paths.ConfigMachineFolder,
				                                             Constants.Filename.MachineConfigurationXml);
				string[] listConfigFiles = new[] {overrideconfigFile, machineconfigFile};
				if (fileTools.Exists(overrideconfigFile) || fileTools.Exists(machineconfigFile))
				{
					foreach (string configFile in listConfigFiles)
						{
							// The source is taken from the file name inside the path. The override
							// file is read before the machine file.
							if (configFile.Contains(Constants.Filename.OverrideConfigurationXml))
							{
								source = "LocalOverride";
							}
							else if (configFile.Contains(Constants.Filename.MachineConfigurationXml))
							{
								source = "Machine";
							}
							if (fileTools.Exists(configFile))
							{
								IXmlDocument xmlDoc =
									ObjectProvider.GetInstance<IXmlDocument>().Create();
								if (xmlDoc.Load(configFile) != 0)
								{
									logger.Warning("[{0}] cannot load properly",
													new object[] {configFile});
									iRc = -2;
								}
								else
								{
									logger.Trace("Load configuration file from [{0}].",
													new object[] {configFile});
									// Matches the Setting elements nested under the "Root" Setting
									// that FlushSource writes.
									var listNodes = xmlDoc.SelectNodes("//Setting/Setting");
									if (listNodes == null)
									{
										iRc = -2;
										// A null node list ends recovery at once, so the remaining
										// file is not read.
										return iRc;
									}
									foreach (IXmlNode nodeSetting in listNodes)
									{
										string name =
											nodeSetting.GetAttributeValue("name", string.Empty);
										string value = nodeSetting.InnerText;
										// Going through SetValue applies the same name
										// normalization as callers use. A failing entry is logged
										// and the rest still load.
										int k = SetValue(source, name, value);
										if (k != 0)
										{
											logger.Warning("[{0}] cannot add to dictionary.",
															new object[] {name});
											iRc = -2;
										}
									}
								}
							}
						}
				}
				else
				{
					iRc = -2;
				}
				// The whole dictionary is traced on every outcome, including failed recovery.
				foreach (var item in database)
				{
					logger.Trace("DumpDatabaseToLog: database[{0}]={1}", item.Key, item.Value);
				}
				return iRc;
			}
		}

		private int GetPropertyValue(string name, ref string value)
		{
			if (!database.ContainsKey(name))
				return -2;
			value = database[name];
			return 0;
		}
	}
}
