/*
 * Keeps every program setting as a named, typed variable: definitions and defaults come from
 * embedded XML resources merged into variableIntDB, while current values live in parametersDict.
 * Build must run first; it loads the definitions, sets path variables from the executable
 * location, then applies a defaults file, rdmc.ini files and command-line arguments, and finally
 * settles the log folder and log file name. Writes go through SetValue, which trims, type-checks
 * by logging, and tracks dirty state and source. Expand replaces [name] with variable values and
 * %name% with environment values. LoadConfigFile and SaveConfig read and write an XML settings
 * file, and SaveOptions writes changed option variables to RDMC.ini.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.Tools.Extension;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Tools.System;
using QUADARIO.EikonDM.Utilities;
using System.IO;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.Download;
using QUADARIO.EikonDM.Factory;

namespace QUADARIO.EikonDM.Configuration
{
    /// <summary>
    /// Shared store for all named settings. A name can only be used after Build has created it from
    /// the resource definitions, because SetValue ignores names that are not already in
    /// parametersDict.
    /// </summary>
    internal class Parameters : IParameters
    {
        /// <summary>
        /// Kinds passed to Create. Each maps to the type string stored on the Variable ("XML",
        /// "STRING", "BOOLEAN", "INTEGER"), which SetValue, StoreDefaultValues and SaveConfig
        /// compare against.
        /// </summary>
        public enum VarType
        {
            XML = 0,
            STRING,
            BOOLEAN,
            INTEGER
        };

        public const string ExcelTargetKey = "_excelTarget";
        public const string VerExcelTargetX64 = "x64";

        /// <summary>
        /// Arguments handed to Build, kept so that CallLoadCommandLine can parse them again and
        /// GetCommandLine can return them.
        /// </summary>
        private string[] commandLine;

        /// <summary>
        /// Merged &lt;param&gt; definitions from every resource file under one parametersDatabase
        /// root. ResetToDefaults, IsDirty, CheckVariables and SaveOptions walk it, and
        /// StoreDefaultValues rewrites its defaultValue children. Build replaces this document, so
        /// methods that read DocumentElement need Build to have run first.
        /// </summary>
        XmlDocument variableIntDB = XmlUtilities.CreateXmlDocument();

        /// <summary>
        /// Live values keyed by variable name with the default case-sensitive comparer, so
        /// "_logLevel" and "_LOGLEVEL" are different keys.
        /// </summary>
        private Dictionary<string, Variable> parametersDict = new Dictionary<string, Variable>();

        /// <summary>
        /// Path of the product description file found through TRD_Location.xml; it stays empty when
        /// none was found.
        /// </summary>
        private string TRDXmlFilePath = string.Empty;
        /// <summary>
        /// Logs folder under the per-machine or per-user data folder, set by FindTRDValues and
        /// tried by CheckLogPath as the first fallback.
        /// </summary>
        private string DefaultLogsPath = string.Empty;
        private string LogsPath = string.Empty;
        private string ConfigMachinePath = string.Empty;
        private string ProductCode = string.Empty;

        protected Parameters()
        {
        }
        /// <summary>
        /// Created lazily on the first read of Instance; the protected constructor leaves Instance
        /// as the way to reach the shared store.
        /// </summary>
        private static Parameters instance;
        public static Parameters Instance
        {
            get
            {
                if (instance == null)
                    instance = new Parameters();

                return instance;
            }
        }

        /// <summary>
        /// Returns "" for an unknown name without logging. The [name] lookup in Expand resolves to
        /// this overload, so unknown tokens are probed quietly.
        /// </summary>
        public string GetValue(string inputKey)
        {
            if (parametersDict.ContainsKey(inputKey))
                return parametersDict[inputKey].Value;
            else
                return "";
        }

        /// <summary>
        /// Same lookup as above, but it logs a warning on a miss and lets the caller choose the
        /// fallback. Callers must pass the second argument to reach this overload, as
        /// AnalyseParameters does with "-1".
        /// </summary>
        public string GetValue(string varName, string ReturnWhenNotFound = "")
        {
            string thisTag = "Parameters.GetValue";

            if (parametersDict.ContainsKey(varName))
                return parametersDict[varName].Value;
            else
            {
                Logger.Instance.Warning("{0}: Not found variable name '{1}'", thisTag, varName);
                return ReturnWhenNotFound;
            }
        }
        /// <summary>
        /// Parses the stored text as an XML document. An unknown name and a value that does not
        /// parse both return ReturnWhenNotFound, so the result alone does not tell the two cases
        /// apart.
        /// </summary>
        public XmlDocument GetValueXML(string varName, XmlDocument ReturnWhenNotFound = null)
        {
            string thisTag = "Parameters.GetValueXML";
            string word = "";
            XmlDocument xmlDoc = XmlUtilities.CreateXmlDocument();

            if (parametersDict.ContainsKey(varName))
            {
                word = parametersDict[varName].Value;
                // loadDocumentFromString reports success as 0; any other code is treated as a
                // parse failure.
                if (XmlUtilities.loadDocumentFromString(ref xmlDoc, word) == 0)
                    return xmlDoc;
                else
                {
                    Logger.Instance.Warning("{0}: Cannot load variable name '{1}'", thisTag, varName);
                    return ReturnWhenNotFound;
                }
            }
            else
            {
                Logger.Instance.Warning("{0}: Not found variable name '{1}'", thisTag, varName);
                return ReturnWhenNotFound;
            }
        }

        /// <summary>
        /// Returns the Variable object itself, so changes made through it bypass the trimming, type
        /// check and dirty tracking of SetValue; returns null for an unknown name.
        /// </summary>
        public Variable GetVariable(string name)
        {
            if (parametersDict.ContainsKey(name))
                return parametersDict[name];

            return null;
        }

        /// <summary>
        /// Main write path for settings. Unknown names are ignored without a message, and so are a
        /// blank name or a blank source. The type check only logs, so a value that fails it is
        /// still stored. Example: a BOOLEAN set to " Yes " is trimmed, lowered to "yes", logged as
        /// an error and stored as "yes".
        /// </summary>
        public void SetValue(string varName, string varValue, string varFrom = "n/a")
        {
            if (string.IsNullOrWhiteSpace(varName) || string.IsNullOrWhiteSpace(varFrom))
                return;
            // Trimming happens before the type check, so the check and the stored value both use
            // the trimmed text.
            varValue = varValue.Trim();
            varValue = varValue.TrimDoubleQuote();

            if (parametersDict.ContainsKey(varName))
            {
                // Only BOOLEAN and INTEGER are checked; STRING and XML values are stored as given.
                // An empty value passes both checks.
                switch (parametersDict[varName].Type)
                {
                    case "BOOLEAN":
                        varValue = varValue.ToLower();
                        // Accepted boolean spellings after lowering are true, false, 0, 1, -1 and
                        // empty. The lowered text is what gets stored.
                        if (!(varValue == "true" || varValue == "false" || varValue == "0" || varValue == "1" || varValue == "-1" || varValue == ""))
                            Logger.Instance.Error("{0}: Cannot set value '{2}' for variable name '{1}' (type BOOLEAN). ", "Parameters.SetValue", varName, varValue);
                        break;
                    case "INTEGER":
                        int testInt;
                        // int.TryParse rejects values outside the Int32 range, so "3000000000" is
                        // logged as an error but still stored.
                        if (!(int.TryParse(varValue, out testInt) || varValue == ""))
                            Logger.Instance.Error("{0}: Cannot set value '{2}' for variable name '{1}' (type INTEGER). ", "Parameters.SetValue", varName, varValue);
                        break;
                }
                // mark as dirty only if the value previously existed and is actually changed
                if (!string.IsNullOrEmpty(parametersDict[varName].Value) && parametersDict[varName].Value != varValue)
                    parametersDict[varName].Dirty = true;
                // This method sets Dirty but never clears it, so editing a value back to its
                // original leaves the variable dirty until ResetDirty or ResetDirtyAll runs.
                // Example: "0" to "1" marks it dirty; "" to "1" does not.
                parametersDict[varName].Value = varValue;
                // "n/a" leaves the recorded source unchanged. ResetToDefaults and
                // LoadInternalDefault pass it so that restoring a default does not overwrite where
                // a value came from.
                if (varFrom != "n/a")
                    parametersDict[varName].From = varFrom;

            }
        }

        /// <summary>
        /// Stores the node's InnerXml, without the node's own tags. It applies the same dirty rule
        /// as SetValue but no trimming or type check, and logs a warning for an unknown name.
        /// </summary>
        public void SetValueXML(string varName, XmlNode varValue, string varFrom = "n/a")
        {
            if (parametersDict.ContainsKey(varName))
            {
                // mark as dirty only if the value previously existed and is actually changed
                if (!string.IsNullOrEmpty(parametersDict[varName].Value) && parametersDict[varName].Value != varValue.InnerXml)
                    parametersDict[varName].Dirty = true;
                parametersDict[varName].Value = varValue.InnerXml;

                if (varFrom != "n/a")
                    parametersDict[varName].From = varFrom;

            }
            else
            {
                Logger.Instance.Warning("{0}: Not found variable name '{1}'", "Parameters.SetValueXML", varName);
            }
        }

        public bool Exists(string varName)
        {
            if (parametersDict.ContainsKey(varName))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Copies the stored value into value only when the name exists; otherwise value is left
        /// untouched, which CheckLogPath relies on to keep its earlier LogsPath.
        /// </summary>
        public bool FindValue(string varName, ref string value)
        {
            if (parametersDict.ContainsKey(varName))
            {
                value = parametersDict[varName].Value;
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Any parse failure falls back to defaultValue, including empty text, non-digits or
        /// overflow. Example: a stored "12" gives 12; a stored "" gives defaultValue.
        /// </summary>
        public int FindIntValue(string name, int defaultValue)
        {
            int result = defaultValue;
            if (parametersDict.ContainsKey(name))
            {
                try
                {
                    result = int.Parse(parametersDict[name].Value);
                }
                catch (Exception)
                {
                }
            }
            return result;
        }

        /// <summary>
        /// Unlike GetValue, this method and IsFrom index the dictionary directly, so an unknown
        /// name throws KeyNotFoundException.
        /// </summary>
        public string Istype(string varName)
        {
            return parametersDict[varName].Type;
        }

        public string IsFrom(string varName)
        {
            return parametersDict[varName].From;
        }

        /// <summary>
        /// Clears the flag for one variable. SaveOptions uses the flags of option variables to
        /// decide what to write.
        /// </summary>
        public void ResetDirty(string varName)
        {
            string thisTag = "Parameters.ResetDirty";

            if (parametersDict.ContainsKey(varName))
            {
                parametersDict[varName].Dirty = false;
                Logger.Instance.Trace("{0}: Reset dirty status of variable name '{1}'", thisTag, varName);
            }
            else
            {
                Logger.Instance.Warning("{0}: Not found variable name '{1}'", thisTag, varName);
            }
            return;
        }
        /// <summary>
        /// Clears the flag only for definitions that are not options (option attribute missing or
        /// "no"), so dirty option variables stay pending for SaveOptions.
        /// </summary>
        public void ResetDirtyAll()
        {
            string thisTag = "Parameters.ResetDirty";

            XmlNodeList list = variableIntDB.DocumentElement.SelectNodes("//param");

            for (int i = 0; i < list.Count; i++)
            {
                XmlNode paramNode = list[i];
                string paramOption = XmlUtilities.GetNodeAttribute(paramNode, "option", "no");
                if (paramOption == "no")
                {
                    string paramId = paramNode.Attributes["id"].InnerText;
                    parametersDict[paramId].Dirty = false;
                }
            }
            Logger.Instance.Trace("{0}: Reset all dirty status in all variables", thisTag);
        }

        /// <summary>
        /// Reports whether any non-option variable has changed. A dirty variable whose definition
        /// has option="yes" is skipped, and the scan stops at the first hit.
        /// </summary>
        public bool IsDirty()
        {
            string thisTag = "Parameters.IsDirty";

            XmlNodeList list = variableIntDB.DocumentElement.SelectNodes("//param");

            for (int i = 0; i < list.Count; i++)
            {
                XmlNode paramNode = list[i];
                string paramId = paramNode.Attributes["id"].InnerText;

                if (parametersDict[paramId].Dirty)
                {
                    string paramOption = XmlUtilities.GetNodeAttribute(paramNode, "option", "no");
                    if (paramOption == "yes")
                        Logger.Instance.Trace("{0}: Skipping option [{1}]", thisTag, paramId);
                    else
                    {
                        Logger.Instance.Trace("{0}: parameters.IsDirty is True [{1}]", thisTag, paramId);
                        return true;
                    }
                }
            }
            Logger.Instance.Trace("{0}: parameters.IsDirty -> False", thisTag);
            return false;
        }

        /// <summary>
        /// Adds a variable with a type-specific starting value; an existing name is left as it is,
        /// without a message. boolSave becomes the variable's Save setting, and SaveConfig leaves
        /// out variables whose Save is "no".
        /// </summary>
        public void Create(string varName, Parameters.VarType variableType, string boolSave)
        {
            string thisTag = "Parameters.Create";

            if (parametersDict.ContainsKey(varName))
                return;

            switch (variableType)
            {
                case VarType.XML:
                    parametersDict.Add(varName, new Variable(varName, "XML", "<empty/>", Variable.FROMDEFAULT, boolSave));
                    break;
                case VarType.STRING:
                    parametersDict.Add(varName, new Variable(varName, "STRING", "", Variable.FROMDEFAULT, boolSave));
                    break;
                case VarType.BOOLEAN:
                    parametersDict.Add(varName, new Variable(varName, "BOOLEAN", "false", Variable.FROMDEFAULT, boolSave));
                    break;
                case VarType.INTEGER:
                    parametersDict.Add(varName, new Variable(varName, "INTEGER", "0", Variable.FROMDEFAULT, boolSave));
                    break;
                default:
                    Logger.Instance.Error("{0}: Cannot create variable name '{1}'", thisTag, varName);
                    break;
            }
        }

        public void Remove(string varName)
        {
            string thisTag = "Parameters.VariablesRemove";

            if (parametersDict.ContainsKey(varName))
                parametersDict.Remove(varName);
            else
                Logger.Instance.Warning("{0}: Not found variable name '{1}'", thisTag, varName);
        }

        /// <summary>
        /// Applies a saved configuration file on top of the defaults. The root must carry a version
        /// attribute of at least 8.0; otherwise the file is rejected with a warning and current
        /// values stay untouched. Example: version "7.5" is rejected and "8.0.2" is accepted.
        /// </summary>
        public bool LoadConfigFile(string filePath)
        {
            using (var thisLog = new BlocLog("Parameters.LoadConfigFile"))
            {
                var logger = ObjectProvider.GetInstance<ILogger>();
                var xmlDocumentFactory = ObjectProvider.GetInstance<QUADARIO.EikonDM.Tools.Xml.IXmlDocument>();
                var xmlDocument = xmlDocumentFactory.LoadFromPath(filePath);
                if (xmlDocument == null)
                {
                    logger.Warning(@"Could not load document [{0}].", filePath);
                    return false;
                }
                string configFileVersion = xmlDocument.GetAttributeValue(@"version", @"?");

                // cannot reload config file: version unknown
                if (configFileVersion == "?")
                {
                    logger.Warning("Could not load configuration file [" + filePath + "]: Version unknown");
                    return false;
                }

                // cannot reload config file: version too old
                Version fileVersion = new Version(configFileVersion);
                Version minimalVersion = new Version("8.0");
                if (fileVersion < minimalVersion)
                {
                    logger.Warning("Could not load configuration file [" + filePath + "]: Version too old");
                    return false;
                }
                // Every variable first returns to its stored default, so a setting missing from
                // the file ends at its default rather than keeping its previous value. The
                // defaults used are the defaultValue nodes that StoreDefaultValues last wrote.
                ResetToDefaults();

                var paramNodeList = xmlDocument.SelectNodes(@"//param");
                foreach (QUADARIO.EikonDM.Tools.Xml.IXmlNode paramNode in paramNodeList)
                {
                    string varName = paramNode.GetAttributeValue(@"id", string.Empty);
                    // A value of text only, as SaveConfig writes it, is read unescaped; a value
                    // holding elements keeps its inner XML.
                    string varValue = paramNode.SelectSingleNode("value/*") == null
                        ? XmlUtilities.GetNodeChildText(paramNode.Instance, "value", "")
                        : paramNode.GetNodeChildTextXML("value", "");
                    // SetValue drops ids that match no variable; the others are recorded with the
                    // config-file source.
                    SetValue(varName, varValue, Variable.FROMCONFIGFILE);
                    logger.Trace("Reloaded from configuration file: '{0}' with the value '{1}'.", varName, varValue);
                }
                // _platformConfig receives the PLATFORM value as it stands after loading, whether
                // it came from the file or from its default.
                SetValue("_platformConfig", GetValue(@"PLATFORM"), Variable.FROMCONFIGFILE);

                return true;
            }
        }

        /// <summary>
        /// Parses the arguments saved by Build again, after the rdmc.ini files. Any error text is
        /// dropped and only the success flag is returned.
        /// </summary>
        public bool CallLoadCommandLine()
        {
            using (new BlocLog(GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                string tmp = string.Empty;
                if (!LoadCommandLine(ref commandLine, ref tmp))
                    return false;

                return true;
            }
        }

        /// <summary>
        /// Restores one variable from the defaultValue text of its definition. When the definition
        /// is missing, FindNodeResourceXML logs an error and nothing changes.
        /// </summary>
        public void SetVariableToDefaultValue(string varName)
        {
            XmlNode paramNode = FindNodeResourceXML(varName);
            if (paramNode != null)
            {
                string defaultValue = XmlUtilities.GetNodeChildText(paramNode, @"defaultValue", "");
                SetValue(varName, defaultValue, "n/a");
            }
        }

        public string GetVariableDefaultValue(string varName)
        {
            XmlNode paramNode = FindNodeResourceXML(varName);
            if (paramNode == null) return string.Empty;
            string defaultValue = XmlUtilities.GetNodeChildText(paramNode, @"defaultValue", "");
            return defaultValue;
        }
        /// <summary>
        /// Walks every definition in variableIntDB and writes its defaultValue back through
        /// SetValue with "n/a". Sources therefore stay as they were, and the dirty rule of SetValue
        /// still applies.
        /// </summary>
        public virtual void ResetToDefaults()
        {
            using (new BlocLog(GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                XmlNodeList list = variableIntDB.DocumentElement.SelectNodes("//param");

                for (int i = 0; i < list.Count; i++)
                {
                    XmlNode paramNode = list[i];
                    string varName = paramNode.Attributes["id"].InnerText;
                    string defaultValue = XmlUtilities.GetNodeChildText(paramNode, @"defaultValue", "");
                    SetValue(varName, defaultValue, "n/a");
                }
            }
        }

        /// <summary>
        /// Logs every live variable with its value, type and source, in the dictionary's
        /// enumeration order.
        /// </summary>
        public void LogParameters()
        {
            if (parametersDict.Count > 0)
            {
                for (int i = 0; i < parametersDict.Count; i++)
                {
                    KeyValuePair<string, Variable> kvp = parametersDict.ElementAt(i);
                    Logger.Instance.Information("Parameter: \"{0}\" = \"{1}\"({2}) [from {3}]", kvp.Key, kvp.Value.Value, kvp.Value.Type, kvp.Value.From);
                }
            }
        }

        /// <summary>
        /// Expands tokens in data in place and reports whether anything was replaced. Each pass
        /// either expands the text up to the second '%' and rejoins the rest, or, when there is no
        /// '%' pair, expands the whole text. Passes repeat while one changes something, so a value
        /// that itself contains [name] is expanded on the next pass. Example: with _inputPath =
        /// C:\P, "[_inputPath]\Config" becomes "C:\P\Config" on the first pass; the second pass
        /// changes nothing, and true is returned.
        /// </summary>
        public bool Expand(ref string data)
        {
            var result = "";
            var datatraitement = data;

            bool stop = true;
            bool expanded = false;

            try
            {
                while (stop)
                {
                    int firstIndex = datatraitement.IndexOf('%');
                    // Searching from firstIndex + 1 also works when the text has no '%': the
                    // search then starts at 0, finds nothing, and lastIndex is -1 as well.
                    int lastIndex = datatraitement.IndexOf('%', firstIndex + 1);

                    if ((firstIndex >= 0) && (lastIndex >= 0))
                    {
                        // The prefix ends at the second '%', so it holds exactly one %name% pair
                        // for the percent pattern to match.
                        var premierepartie = datatraitement.Substring(0, lastIndex + 1);

                        var secondepartie = datatraitement.Substring(lastIndex + 1);

                        stop = Expand(premierepartie, ref result);

                        datatraitement = result + secondepartie;
                    }
                    else
                    {
                        stop = Expand(datatraitement, ref result);

                        datatraitement = result;
                    }
                    // A pass that replaced nothing ends the loop; expanded records whether any
                    // pass did replace something.
                    if (stop)
                        expanded = true;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Trace("Execption in Parameters.Expand: ", ex.Message);
            }

            // Written back even after an exception, so data holds whatever was expanded before it.
            data = datatraitement;
            return expanded;
        }

        /// <summary>
        /// Single substitution pass: [name] becomes the variable's value and %name% becomes an
        /// environment value. Tokens whose name is blank or whose value is empty are left as they
        /// are. Returns whether at least one replacement happened; value receives the result either
        /// way.
        /// </summary>
        public bool Expand(string data, ref string value)
        {
            bool found = false;
            string newS = data;
            // Names are searched in the text with line breaks removed. String.Replace later
            // substitutes every occurrence of a token, so a repeated [name] is handled in one
            // step.
            var listBrackets = (Regex.Matches(data.Replace(System.Environment.NewLine, ""), @"\[([^]]*)\]").Cast<Match>().Select(x => x.Groups[1].Value)).ToList();

            var listPercent = (Regex.Matches(data.Replace(System.Environment.NewLine, ""), @"\%([^]]*)\%").Cast<Match>().Select(x => x.Groups[1].Value)).ToList();

            for (int i = 0; i < listBrackets.Count; i++)
            {
                var s = listBrackets.ElementAt(i);

                if (string.IsNullOrWhiteSpace(s)) continue;

                // The one-argument GetValue is used here, so unknown names produce no warning and
                // stay unexpanded.
                string envVar = GetValue(s);

                if (string.IsNullOrWhiteSpace(envVar)) continue;

                newS = newS.Replace(@"[" + s + @"]", envVar);
                found = true;
            }

            for (int i = 0; i < listPercent.Count; i++)
            {
                var s = listPercent.ElementAt(i);
                if (string.IsNullOrWhiteSpace(s)) continue;

                string envVar = "";

                try
                {
                    // When _envVarFilePath names an existing file, %name% values come from that
                    // file instead of the process environment.
                    string fileToLoad = Parameters.Instance.GetValue(@"_envVarFilePath");

                    if (!string.IsNullOrEmpty(fileToLoad) && FileUtilities.FileExists(fileToLoad))
                    {
                        envVar = EnvVariablesUtilities.Instance.GetValue(fileToLoad, s);
                    }
                    else
                    {
                        // A missing environment variable yields null, which the blank check below
                        // treats like an empty value.
                        envVar = Environment.GetEnvironmentVariable(s);
                    }
                }
                catch (Exception)
                {
                }

                if (string.IsNullOrWhiteSpace(envVar)) continue;

                newS = newS.Replace(@"%" + s + @"%", envVar);
                found = true;
            }

            value = newS;
            return found;
        }

        /// <summary>
        /// Resolves filename to a full path in value, after expanding both arguments. A name that
        /// FileUtilities treats as complete is used as it is, and the folder is ignored; otherwise
        /// it is joined to the expanded folder, which must not be blank. With mustExist, the result
        /// must exist on disk. value is "" whenever false is returned.
        /// </summary>
        public bool FindFile(string defaultFoldername, string filename, ref string value, bool mustExist = true)
        {
            value = "";
            Expand(ref filename);

            if (FileUtilities.IsCompleteFileName(filename))
            {
                if (!mustExist || FileUtilities.FileExists(filename))
                {
                    value = filename;
                    return true;
                }
                return false;
            }

            Expand(ref defaultFoldername);
            if (string.IsNullOrWhiteSpace(defaultFoldername))
                return false;

            var resultName = defaultFoldername;
            FileUtilities.AddFileName(ref resultName, filename);

            if (!mustExist || FileUtilities.FileExists(resultName))
            {
                value = resultName;
                return true;
            }
            return false;
        }

        public string[] GetCommandLine()
        {
            return commandLine;
        }

        public string GetLogsPath()
        {
            return LogsPath;
        }

        public string GetTRDXmlFilePath()
        {
            return TRDXmlFilePath;
        }

        /// <summary>
        /// Turns one &lt;param&gt; definition into a live variable. The type defaults to string,
        /// and any unknown type also becomes STRING. A save attribute starting with "no" in any
        /// case, such as "No" or "none", becomes "no"; anything else becomes "yes".
        /// </summary>
        private void CreateVariable(XmlNode paramNode)
        {
            string varName = paramNode.Attributes["id"].InnerText;

            // When the same id appears in more than one resource file, the first variable keeps
            // its type and Save setting.
            if (Exists(varName))
            {
                Logger.Instance.Error("Could not create variable [{0}]: It already exists.", varName);
                return;
            }

            string type = XmlUtilities.GetNodeAttribute(paramNode, "type", "string");

            string saveValue = XmlUtilities.GetNodeAttribute(paramNode, @"save", "yes");
            if (saveValue.StartsWith("no", System.StringComparison.OrdinalIgnoreCase))
                saveValue = "no";
            else
                saveValue = "yes";

            Logger.Instance.Trace("Creating parameter: {0}({1})", varName, type);
            switch (type)
            {
                case "xml":
                    Create(varName, VarType.XML, saveValue);
                    break;
                case "boolean":
                    Create(varName, VarType.BOOLEAN, saveValue);
                    break;
                case "integer":
                    Create(varName, VarType.INTEGER, saveValue);
                    break;
                default:
                    Create(varName, VarType.STRING, saveValue);
                    break;
            }
        }

        /// <summary>
        /// Sets the variable to the defaultValue of its definition, read with GetNodeChildTextXML.
        /// A definition with a getDefaultScript attribute gets an empty value here instead. A
        /// missing id gives an empty name, which SetValue ignores.
        /// </summary>
        private void LoadInternalDefault(XmlNode paramNode)
        {
            string varName = (paramNode.Attributes["id"] != null)
                ? paramNode.Attributes["id"].InnerText
                : string.Empty;

            string getDefaultScript = XmlUtilities.GetNodeAttribute(paramNode, "getDefaultScript", "");
            string defaultValue = string.Empty;

            if (getDefaultScript == "")
            {
                defaultValue = XmlUtilities.GetNodeChildTextXML(paramNode, "defaultValue", "");
            }

            Logger.Instance.Trace("Loading internal default parameter: \"{0}\" = \"{1}\"", varName, defaultValue);

            SetValue(varName, defaultValue, "n/a");
        }

        /// <summary>
        /// Looks for the defaults file in the configuration folder. When it exists, it is loaded as
        /// a configuration file, so its values sit on top of the resource defaults.
        /// </summary>
        private void LoadDefaultsFile()
        {
            using (new BlocLog(GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                string defaultPath = string.Empty;
                FindFile(@"[_configFilePath]", "EikonDefaults.xml", ref defaultPath);
                FindFile(@"[_configFilePath]", @"[_defaultsFileName]", ref defaultPath);
                if (defaultPath != string.Empty)
                {
                    if (FileUtilities.FileExists(defaultPath))
                    {
                        Logger.Instance.Trace(@"Defaults file [{0}] found.", defaultPath);
                        // StoreDefaultValues runs first because LoadConfigFile starts with
                        // ResetToDefaults. The snapshot keeps the paths set by Initialize and the
                        // keep-backup value as defaults, instead of letting the reset bring back
                        // the bare resource defaults.
                        StoreDefaultValues();
                        LoadConfigFile(defaultPath);
                    }
                    else
                    {
                        Logger.Instance.Trace(@"Defaults file [{0}] not found.", defaultPath);
                        defaultPath = "";
                    }
                }
            }
        }

        /// <summary>
        /// Copies each variable's current value into the defaultValue of its definition. This makes
        /// the current state the baseline that ResetToDefaults, GetVariableDefaultValue and
        /// SetVariableToDefaultValue return to.
        /// </summary>
        private void StoreDefaultValues()
        {
            using (new BlocLog(GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                string varName, defaultValue;
                XmlNodeList list = variableIntDB.SelectNodes(@".//param");
                for (int i = 0; i < list.Count; i++)
                {
                    XmlNode paramNode = list[i];
                    varName = XmlUtilities.GetNodeAttribute(paramNode, "id", "");
                    defaultValue = GetValue(varName);
                    // XML-typed values are escaped before SetNodeChildXML stores them; every other
                    // type is written as text.
                    if (Istype(varName) == "XML")
                    {
                        defaultValue = System.Security.SecurityElement.Escape(defaultValue);
                        XmlUtilities.SetNodeChildXML(paramNode, @"defaultValue", defaultValue);
                    }
                    else
                        XmlUtilities.SetNodeChildText(paramNode, @"defaultValue", defaultValue);
                }
            }
        }

        /// <summary>
        /// True when the definition's option attribute contains "yes". A missing definition logs an
        /// error and counts as not an option.
        /// </summary>
        private bool IsOption(string varName)
        {
            XmlNode paramNode = FindNodeResourceXML(varName);
            if (paramNode == null) return false;
            string option = XmlUtilities.GetNodeAttribute(paramNode, "option", "no");
            return (option.Contains("yes"));
        }

        /// <summary>
        /// Loads one embedded resource of definitions. For each &lt;param&gt;, the node is copied
        /// into variableIntDB, the live variable is created and its default is applied. When an id
        /// repeats across files, the copy is still appended and its default overwrites the value,
        /// while the type stays from the first file.
        /// </summary>
        private void LoadAllVariablesFrom(string p_dbName)
        {
            using (new BlocLog(GetType().Name + "." + MethodBase.GetCurrentMethod().Name + " [" + p_dbName + "]"))
            {
                XmlDocument variableDB = GetResourceXmlFile(p_dbName + ".xml");

                XmlNodeList list = variableDB.SelectNodes(".//param");
                for (int i = 0; i < list.Count; i++)
                {
                    XmlNode paramNode = list[i];
                    string varName = XmlUtilities.GetNodeAttribute(paramNode, "id", "");

                    Logger.Instance.Trace("Loading variable: \"{0}\"", varName);
                    // ImportNode with a deep copy is needed because a node that belongs to another
                    // XmlDocument cannot be appended directly.
                    variableIntDB.DocumentElement.AppendChild(variableIntDB.ImportNode(paramNode, true));

                    CreateVariable(paramNode);

                    // NOTE: load default values (Remark: LoadConfigFile apply the Config values toward the default values if exist)
                    LoadInternalDefault(paramNode);
                }
            }
        }

        /// <summary>
        /// Reads an embedded resource under the Configuration.ResourcesXML prefix. A missing
        /// resource gives a null stream, which StreamReader rejects with ArgumentNullException, so
        /// every name Build passes must be embedded.
        /// </summary>
        private XmlDocument GetResourceXmlFile(string filename)
        {
            Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("QUADARIO.EikonDM.Configuration.ResourcesXML." + filename);
            StreamReader reader = new StreamReader(stream);
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(reader.ReadToEnd());
            return xmlDoc;
        }

        /// <summary>
        /// Looks up the definition by id anywhere in variableIntDB; if several files define the
        /// same id, the first match in document order wins.
        /// </summary>
        private XmlNode FindNodeResourceXML(string varName)
        {
            XmlNode paramNode = variableIntDB.DocumentElement.SelectSingleNode("//param[@id='" + varName + "']");
            if (paramNode == null)
            {
                Logger.Instance.Error("Could not find variable [" + varName + "]");
                return null;
            }
            return paramNode;
        }

        /// <summary>
        /// Works out the log and machine-configuration folders. Values read through the TRD file
        /// are traced. The fields then take the LogFolder and ConfigMachineFolder of EikonDM, and
        /// blank ones fall back to folders under the per-machine data folder for administrators, or
        /// the per-user one otherwise.
        /// </summary>
        private void FindTRDValues()
        {
            using (new BlocLog(GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                // Fills TRDXmlFilePath, or leaves it empty, before anything is read from it.
                FindTRDLocationFile();

                if (!string.IsNullOrWhiteSpace(TRDXmlFilePath))
                {
                    Logger.Instance.Trace("Reading values from TRD file");

                    if (FileUtilities.FileExists(TRDXmlFilePath))
                    {
                        string pathTRD = Path.GetDirectoryName(TRDXmlFilePath);

                        // Folder entries in the TRD file may be relative. FindFile resolves them
                        // against the TRD file's folder and requires them to exist; otherwise it
                        // leaves the field empty.
                        string imgPath = XmlUtilities.ReadFromXML(TRDXmlFilePath, "Product/LogFolder");
                        FindFile(pathTRD, imgPath, ref LogsPath, true);
                        Logger.Instance.Trace("Logs path = [{0}]", LogsPath);

                        string imgConfigPath = XmlUtilities.ReadFromXML(TRDXmlFilePath, "Product/ConfigMachineFolder");
                        FindFile(pathTRD, imgConfigPath, ref ConfigMachinePath, true);
                        Logger.Instance.Trace("ConfigMachine path = '{0}'", ConfigMachinePath);

                        ProductCode = XmlUtilities.ReadFromXML(TRDXmlFilePath, "Product/MSIProductCode");
                        Logger.Instance.Trace("ProductCode = '{0}'", ProductCode);
                    }
                }

                string path = "";

                // Common Application Data
                if (SystemUtilities.IsAdmin())
                    path = Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
                else
                    path = Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);

                path = Path.Combine(path, "Minerex Calleria", "Eikon Data");
                DefaultLogsPath = Path.Combine(path, "Logs");

                LogsPath = EikonDM.Instance.LogFolder;
                ConfigMachinePath = EikonDM.Instance.ConfigMachineFolder;

                // A blank LogFolder falls back to DefaultLogsPath, and a blank ConfigMachineFolder
                // falls back to the ConfigMachine subfolder of the same data folder.
                if (string.IsNullOrWhiteSpace(LogsPath)) // value not found
                {
                    LogsPath = DefaultLogsPath;
                    Logger.Instance.Trace("Default value for Logs path = '{0}'", LogsPath);
                }

                if (string.IsNullOrWhiteSpace(ConfigMachinePath)) // value not found
                {
                    ConfigMachinePath = Path.Combine(path, "ConfigMachine");
                    Logger.Instance.Trace("Default value for ConfigMachine path = '{0}'", ConfigMachinePath);
                }
            }
        }

        /// <summary>
        /// Reads Root/Location from TRD_Location.xml beside the executable and resolves it against
        /// _exePath. Returns true whenever the location file exists, even if the TRD file it names
        /// was not found; in that case TRDXmlFilePath becomes empty, since FindFile clears imgPath.
        /// </summary>
        private bool FindTRDLocationFile()
        {
            bool result = false;

            using (new BlocLog(GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                string path = "";
                Expand(@"[_exePath]\TRD_Location.xml", ref path);

                //Search path in file "TRD_Location.xml"
                if (FileUtilities.FileExists(path))
                {
                    Logger.Instance.Trace("TRD location file found '{0}'", path);
                    string locationPath = XmlUtilities.ReadFromXML(path, "Root/Location");

                    string imgPath = "";

                    if (FindFile(@"[_exePath]", locationPath, ref imgPath, true))
                        Logger.Instance.Trace(@"Using registered TRD file ({0})", imgPath);
                    else
                        Logger.Instance.Error(@"Registered TRD file not found ({0})", locationPath);
                    TRDXmlFilePath = imgPath;

                    result = true;
                }
                else
                {
                    Logger.Instance.Trace(@"TRD location file does not exist ({0})", path);
                }
            }

            return result;
        }

        /// <summary>
        /// Sets the path variables that later steps expand as [_exePath], [_configFilePath] and
        /// [_configMachinePath]. Example: for C:\P\bin\app.exe, _exePath is C:\P\bin and _inputPath
        /// is C:\P.
        /// </summary>
        private void Initialize()
        {
            // The first module of the process is its executable file; the path goes through Uri to
            // get a local path.
            var location = new Uri(System.Diagnostics.Process.GetCurrentProcess().Modules[0].FileName);
            string exePath = Path.GetDirectoryName(location.LocalPath);

            string inputPath = Directory.GetParent(exePath).FullName;  // Parent path of Exec

            SetValue(@"_inputPath", inputPath, Variable.FROMDEFAULT);
            SetValue(@"_exePath", exePath, Variable.FROMDEFAULT);

            FindTRDValues(); // LogsPath and ConfigMachinePath

            // Stored unexpanded. FindFile and Expand resolve [_inputPath] each time the value is
            // used, so a later change to _inputPath also moves the config folder.
            SetValue(@"_configFilePath", @"[_inputPath]\Config", Variable.FROMDEFAULT);
            // FindTRDValues has to run before these two lines because it fills LogsPath and
            // ConfigMachinePath.
            SetValue(@"_logFilePath", LogsPath, Variable.FROMDEFAULT);
            SetValue(@"_configMachinePath", ConfigMachinePath, Variable.FROMDEFAULT);
        }

        /// <summary>
        /// Builds the whole settings store in a fixed order. Definitions come first, because
        /// SetValue ignores unknown names. Then come the process paths, which other steps expand,
        /// the keep-backup value, the defaults file and a snapshot of defaults. After that come the
        /// rdmc.ini files and arguments, the log folder, and finally the log file name. Any earlier
        /// content of variableIntDB is discarded.
        /// </summary>
        public bool Build(string[] commandLineArgs)
        {
            using (new BlocLog(GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                commandLine = commandLineArgs;
                Logger.Instance.Trace("Creating internal variables...");
                variableIntDB = XmlUtilities.CreateXmlDocument();
                variableIntDB.AppendChild(variableIntDB.CreateElement(@"parametersDatabase"));  // create an empty 'parameters' root element

                Logger.Instance.Trace("Loading variables files...");
                // Files are loaded in this order, so when an id repeats, the default from the
                // later file is the one that ends up in the value.
                LoadAllVariablesFrom(@"Variables_Options");
                LoadAllVariablesFrom(@"Variables_Install");
                LoadAllVariablesFrom(@"Variables_SystemTest");
                LoadAllVariablesFrom(@"Variables_DBU");
                LoadAllVariablesFrom(@"Variables_DACS");
                LoadAllVariablesFrom(@"Variables_RUS");
                LoadAllVariablesFrom(@"Variables_REALTIME");
                LoadAllVariablesFrom(@"Variables_CONFIG");
                LoadAllVariablesFrom(@"Variables_FEEDS");
                LoadAllVariablesFrom(@"Variables_LOG");
                LoadAllVariablesFrom(@"Variables_MISC");

                string commandLineError = string.Empty; // no defined source possible for errors yet

                Initialize();
                InitializeKeepBackup();
                LoadDefaultsFile();
                // The snapshot is taken after the defaults file, so a configuration loaded later
                // resets missing settings to these values rather than to the bare resource
                // defaults.
                StoreDefaultValues();
                // Arguments and rdmc.ini files come after the snapshot, so they override values
                // without becoming defaults.
                LoadCommandLine(ref commandLineArgs, ref commandLineError);
                // Runs after the arguments, so a _logFilePath given there is checked and replaced
                // by a fallback if needed.
                CheckLogPath();
                if (string.IsNullOrEmpty(GetValue(@"_logFileName")))
                {
                    string logBaseName = NoDateTimeInLog() ?
                                         Logger.Instance.GetDefaultFilenameWithoutDateTime() :
                                         Logger.Instance.GetDefaultFilename();
                    SetValue(@"_logFileName", logBaseName, Variable.FROMDEFAULT);
                }
                // Applied even to a name given by the user. With no source argument, the recorded
                // source stays as it was.
                SetValue("_logFileName", EikonDM.Instance.fileUtilities.MakeValidFileName(GetValue("_logFileName")));
                return true;
            }
        }

        /// <summary>
        /// Only the CHECKRUNNINGPROCESSES action uses a log name without a date and time.
        /// </summary>
        private bool NoDateTimeInLog()
        {
            string execute = GetValue("_execute");
            return
               (execute == "CHECKRUNNINGPROCESSES");
        }

        /// <summary>
        /// Chooses the log folder: the LogFolder of EikonDM when set, replaced by the _logFilePath
        /// variable when that is defined, then the default folder, then a folder under the temp
        /// path. A chosen fallback is written back to _logFilePath with the source
        /// "fallback:default".
        /// </summary>
        private void CheckLogPath()
        {
            if (EikonDM.Instance.LogFolder != string.Empty)
                LogsPath = EikonDM.Instance.LogFolder;

            // When _logFilePath is defined, its value replaces the one taken from LogFolder, even
            // if it is empty.
            FindValue(@"_logFilePath", ref LogsPath);

            // TryLogPath expands LogsPath in place, so the later error messages show the expanded
            // path.
            if (TryLogPath(ref LogsPath))
                return;

            string newPath;
            // The default folder is only tried when it differs from the failing one, so the same
            // folder is not attempted twice.
            if (LogsPath != DefaultLogsPath)
            {
                newPath = DefaultLogsPath;
                if (TryLogPath(ref newPath))
                {
                    Logger.Instance.Error(@"Using fallback log path ""{0}"" instead of bad one ""{1}""", newPath, LogsPath);
                    SetValue(@"_logFilePath", newPath, "fallback:default");
                    LogsPath = newPath;
                    return;
                }
            }
            // Last resort: the folder <temp>\Eikon Data\Logs is created and used.
            newPath = QUADARIO.EikonDM.Utilities.FileUtilities.GetTempPath();
            newPath = QUADARIO.EikonDM.Utilities.FileUtilities.Combine(newPath, @"Eikon Data");
            newPath = QUADARIO.EikonDM.Utilities.FileUtilities.Combine(newPath, @"Logs");
            QUADARIO.EikonDM.Utilities.FileUtilities.MakeDir(newPath);
            Logger.Instance.Error(@"Using fallback log path ""{0}"" instead of bad one ""{1}""", newPath, LogsPath);
            SetValue(@"_logFilePath", newPath, "fallback:default");
            LogsPath = newPath;
        }

        /// <summary>
        /// Expands path in place and accepts it when the folder exists or can be created.
        /// </summary>
        private bool TryLogPath(ref string path)
        {
            Expand(ref path);

            if (FileUtilities.FolderExists(path))
                return true;

            return FileUtilities.MakeDir(path);
        }

        /// <summary>
        /// Reads rdmc.ini from the executable folder, then the config folder, then the machine
        /// config folder, and finally the arguments. Each later source overwrites values set by an
        /// earlier one. The first ini file that fails stops the load with error set.
        /// </summary>
        public bool LoadCommandLine(ref string[] commandLineArgs, ref string error)
        {
            using (new BlocLog(GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                string path = "";
                // This expansion only feeds the trace message; FindFile clears path and refills
                // it.
                Expand(@"[_exePath]\Rdmc.ini", ref path);
                Logger.Instance.Trace("Looking for Rdmc.ini in [_exePath] ({0})", path);
                // The search uses the lowercase name; whether it matches a file spelled Rdmc.ini
                // or RDMC.ini depends on how the file system handles case.
                if (FindFile(@"[_exePath]", @"rdmc.ini", ref path, true))
                {
                    if (!AnalyseIniFile(path, ref error))
                        return false;
                }

                Expand(@"[_configFilePath]\Rdmc.ini", ref path);
                Logger.Instance.Trace("Looking for Rdmc.ini in [_configFilePath] ({0})", path);
                if (FindFile(@"[_configFilePath]", @"rdmc.ini", ref path, true))
                {
                    if (!AnalyseIniFile(path, ref error))
                        return false;
                }

                Expand(@"[_configMachinePath]\Rdmc.ini", ref path);
                Logger.Instance.Trace("Looking for Rdmc.ini in [_configMachinePath] ({0})", path);
                if (FindFile(@"[_configMachinePath]", @"rdmc.ini", ref path, true))
                {
                        if (!AnalyseIniFile(path, ref error))
                        return false;
                }

                return AnalyseParameters(Variable.FROMCOMMANDLINE, ref commandLineArgs, ref error);
            }
        }

        /// <summary>
        /// Applies each entry in order and stops at the first one that fails. After a non-empty
        /// list, a _logLevel still at "-1", or not defined, since the lookup then falls back to
        /// "-1", takes the value of _scriptLogLevel. from labels the source: the command-line
        /// constant or an ini file name.
        /// </summary>
        protected virtual bool AnalyseParameters(string from, ref string[] data, ref string error)
        {
            if (data != null && data.Length > 0)
            {
                int i;
                for (i = 0; i < data.Length; i++)
                {
                    if (!AnalyseParameter(ref from, ref data[i], ref error))
                        return false;
                }
                var change_scriptloglevel = GetValue("_logLevel", "-1");
                if (change_scriptloglevel == "-1") // log level not changed after
                    SetValue("_logLevel", GetValue("_scriptLogLevel"), "n/a");
            }
            return true;
        }

        /// <summary>
        /// Used for options given on the command line, so that SaveOptions writes them even when
        /// the value matches the old one.
        /// </summary>
        public void SetDirty(string varName)
        {
            if (parametersDict.ContainsKey(varName))
            {
                parametersDict[varName].Dirty = true;
                Logger.Instance.Trace("{0}: Set dirty status of variable name '{1}'", "Parameters.SetDirty", varName);
            }
            else
                Logger.Instance.Warning("{0}: Not found variable name '{1}'", "Parameters.SetDirty", varName);
        }
        //----- private

        private void UpdateHelpRelatedParameters()
        {
            // Acts only when a help page was requested. It switches the action to HELP and, for
            // the return-code page, sets _returnCodes to 1.
            if (!EikonDM.Instance.IsHelpPage)
                return;
            SetValue("_execute", "HELP");
            if (EikonDM.Instance.IsReturnCodePage)
                SetValue("_returnCodes", @"1");
            return;
        }

        public bool helpRequest { get; set; }
        public bool showInternalUse { get; set; }


        private bool AnalyseParameter(ref string from, ref string data, ref string error)
        {
            string dataLower = data.ToLower();

            if (dataLower == @"/?" || dataLower == @"-?"
                || dataLower == @"/h" || dataLower == @"-h"
                || dataLower == @"/help" || dataLower == @"=help" || dataLower == @"-help")
            {
                EikonDM.Instance.IsHelpPage = true;
                EikonDM.Instance.IsHelpInternal = false;
                UpdateHelpRelatedParameters();
                return true;
            }

            if (dataLower == @"/??")
            {
                EikonDM.Instance.IsHelpPage = true;
                EikonDM.Instance.IsHelpInternal = true;
                UpdateHelpRelatedParameters();
                return true;
            }

            if (dataLower == @"/errorcodes" || dataLower == @"-errorcodes"
                || dataLower == @"/returncodes" || dataLower == @"-returncodes")
            {
                EikonDM.Instance.IsReturnCodePage = true;
                EikonDM.Instance.IsHelpPage = true;
                EikonDM.Instance.IsHelpInternal = false;
                UpdateHelpRelatedParameters();
                return true;
            }

            string name;

            // A nested file is parsed with its own file name as the source, and a failure inside
            // it fails this argument too.
            if (data.StartsWith("@"))
            {
                name = data;
                return AnalyseIniFile(name, ref error);
            }
            else
            {
                // Every entry needs '=', so a line without one, including a blank line in an ini
                // file, fails the whole load with a message naming it.
                if (!data.Contains('='))
                {
                    error = @"'=' sign expected after """ + data + @"""";
                    return false;
                }

                // Splits at the first '=' only: "A=b=c" sets A to "b=c". The name is not trimmed,
                // so "A =1" looks up "A " and is discarded.
                string[] token = data.Split(new string[] { "=" }, 2, StringSplitOptions.None);
                if (token.Length == 2)
                {
                    if (!Exists(token[0]))
                        Logger.Instance.Warning("Unknown argument: '{0}' with the value '{1}' is discarded.", token[0], token[1]);
                    else
                    {
                        Logger.Instance.Trace("Reloaded from command line: '{0}' with the value '{1}'.", token[0], token[1]);
                        // Options set on the command line are marked dirty before the value is
                        // stored, so SaveOptions writes them to RDMC.ini; values from ini files
                        // are not marked this way.
                        if (from == Variable.FROMCOMMANDLINE)
                        {
                            // mark controls that have changed from command line
                            if (IsOption(token[0]))
                                SetDirty(token[0]);
                            SetValue(token[0], token[1], Variable.FROMCOMMANDLINE);
                        }
                        else
                            SetValue(token[0], token[1], from);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Loads name=value lines from a local file or, when no such file exists but the downloader
        /// accepts the name, from downloaded text split on Environment.NewLine. A leading '@' is
        /// removed together with surrounding double quotes. A missing source, an empty file or an
        /// exception sets error and returns false.
        /// </summary>
        private bool AnalyseIniFile(string filename, ref string error)
        {
            using (var thisLog = new BlocLog(@"Parameters.AnalyseIniFile"))
            {
                var logger = ObjectProvider.GetInstance<ILogger>();
                var fileUtils = ObjectProvider.GetInstance<IFile>();
                var downloader = ObjectProvider.GetInstance<IDownloader>().Create();
                var pathUtils = ObjectProvider.GetInstance<IPath>();

                if (filename.StartsWith(@"@"))
                {
                    filename = filename.Substring(1);
                    filename = filename.Trim(new char[] { '"' });
                }

                logger.Trace("Loading '{0}'", filename);

                bool isfile;
                if (fileUtils.Exists(filename))
                    isfile = true;
                else if (downloader.CanGetData(filename))
                    isfile = false;
                else
                { // file not found                        
                    error = filename + " does not exist";
                    logger.Error(error);
                    return false;
                }

                string[] value = null;
                bool retval = false;
                try
                {
                    if (!isfile)
                    {
                        var content = downloader.DownloadString(filename);
                        value = content.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
                    }
                    else
                        value = fileUtils.ReadAllLines(filename);

                    // Entries are applied with the bare file name as their source, which
                    // LogParameters later shows.
                    if (value.Length > 0)
                        retval = AnalyseParameters(pathUtils.GetFileName(filename), ref value, ref error);
                    else
                    {// No data in file
                        error = "Cannot load " + filename;
                        return false;
                    }
                }
                catch (Exception e)
                {
                    error = "Cannot load " + filename;
                    logger.Error("Cannot load {0}. {1}", filename, e.Message);
                }
                return retval;
            }
        }

        /// <summary>
        /// Returns the messages from the checkers of definitions that carry a check attribute,
        /// joined with newlines; an empty string means there were no messages.
        /// </summary>
        public string CheckVariables()
        {
            Logger.Instance.Trace("Checking that the settings are correctly set");
            string result = string.Empty;

            XmlNodeList list = variableIntDB.DocumentElement.SelectNodes("//param");

            for (int i = 0; i < list.Count; i++)
            {
                XmlNode paramNode = list[i];
                string paramCheck = XmlUtilities.GetNodeAttribute(paramNode, "check", string.Empty);

                if (!string.IsNullOrWhiteSpace(paramCheck))
                {
                    string paramAvailable = XmlUtilities.GetNodeAttribute(paramNode, "available", string.Empty);
                    // Unrecognised or empty deployment modes are treated as CMLF.
                    string myDeploymentMode = GetValue("DEPLOYMENT_MODE");
                    if (myDeploymentMode != "TRH" && myDeploymentMode != "TRM" && myDeploymentMode != "CMH" && myDeploymentMode != "CMCP" && myDeploymentMode != "CMLF")
                        myDeploymentMode = "CMLF";

                    bool checkAvailableOnThisDeploymentMode = false;
                    if ((string.IsNullOrWhiteSpace(paramAvailable)) || (paramAvailable == myDeploymentMode))
                        checkAvailableOnThisDeploymentMode = true;
                    else
                    {
                        // Entries in the available list must be separated by exactly a comma and a
                        // space; "TRH,CMH" is read as one entry and matches neither mode.
                        string[] deploymentModes = paramAvailable.Split(new string[] { ", " }, StringSplitOptions.None);
                        foreach (string deploymentMode in deploymentModes)
                        {
                            if (!string.IsNullOrWhiteSpace(deploymentMode))
                            {
                                if (deploymentMode == myDeploymentMode)
                                    checkAvailableOnThisDeploymentMode = true;
                            }
                        }

                        if (checkAvailableOnThisDeploymentMode)
                        {
                            Logger.Instance.Trace("Running " + paramCheck);

                            string errorMessage = CallTheChecker(paramCheck);
                            if (!string.IsNullOrWhiteSpace(errorMessage))
                            {
                                if (!string.IsNullOrWhiteSpace(result))
                                    result += "\n";
                                result += errorMessage;
                            }
                        }
                    }
                }
            }
            return result;
        }

        private string CallTheChecker(string paramCheck)
        {
            return string.Empty;
        }

        /// <summary>
        /// Settings whose Save is "no" are left out, booleans go through ConvertBoolStrToInt, and
        /// other values are escaped as XML text. The old file is removed before writing. Returns 0
        /// on success and -2 if the write fails or the file is missing afterwards.
        /// </summary>
        public int SaveConfig(string fileName)
        {
            int retval = 0;
            string data = string.Empty;

            // The version written here comes from SystemUtilities.GetFileVersion, and
            // LoadConfigFile later compares it with 8.0.
            data += string.Format("<parameters version=\"{0}\">", SystemUtilities.GetFileVersion());

            foreach (KeyValuePair<string, Variable> entry in parametersDict)
            {
                if (entry.Value.Save != "no")
                {
                    if (entry.Value.Type == "BOOLEAN")
                        data += string.Format("<param id=\"{0}\"><value>{1}</value></param>", entry.Key, EikonDM.Instance.stringUtilities.ConvertBoolStrToInt(entry.Value.Value));
                    else
                        data += string.Format("<param id=\"{0}\"><value>{1}</value></param>", entry.Key, System.Security.SecurityElement.Escape(entry.Value.Value));
                }
            }
            data += @"</parameters>";

            // Removing the old file first means the existence check below reflects the new write
            // rather than a leftover file.
            FileUtilities.RemoveFile(fileName);
            if (XmlUtilities.WriteXmlStringToFile(data, fileName, true) != 0)
            {
                Logger.Instance.Warning(@"Cannot write the config file: " + fileName);
                return -2;
            }

            if (!FileUtilities.FileExists(fileName))
            {
                Logger.Instance.Warning(@"Cannot write the config file: " + fileName);
                Logger.Instance.Warning(@"Please check your permission.");
                return -2;
            }

            return retval;
        }

        /// <summary>
        /// Writes dirty option variables (option="yes") into RDMC.ini in the machine config folder,
        /// under an empty section name, and saves the file only when at least one was added. The
        /// dirty flags stay set after saving. Errors are logged, not thrown.
        /// </summary>
        public void SaveOptions()
        {
            using (new BlocLog(GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                try
                {
                    var iniFile = new IniFile(FileUtilities.Combine(EikonDM.Instance.ConfigMachineFolder, @"RDMC.ini"));
                    var modified = false;
                    if (variableIntDB.DocumentElement != null)
                    {
                        var paramList = variableIntDB.DocumentElement.SelectNodes(@"//param");
                        if (paramList == null) return;
                        for (int i = 0; i < paramList.Count; i++)
                        {
                            var paramNode = paramList[i];
                            var paramName = XmlUtilities.GetNodeAttribute(paramNode, "id", string.Empty);
                            var paramOption = XmlUtilities.GetNodeAttribute(paramNode, "option", "no");
                            if (paramOption == @"yes" && parametersDict.ContainsKey(paramName) && parametersDict[paramName].Dirty)
                            {
                                var paramValue = parametersDict[paramName].Value;
                                Logger.Instance.Information("Add {0} option [value : {1}] to RDMC.ini.", paramName, paramValue);

                                // get the value from the parameter
                                iniFile.SetValue(string.Empty, paramName, paramValue);
                                modified = true;
                            }
                        }
                    }
                    if (!modified) return;
                    iniFile.Save();
                }
                catch (Exception e)
                {
                    Logger.Instance.Error("Found unexpected in Parameters.Instance.SaveOptions() with [{0}].", e.Message);
                }
            }
        }

        /// <summary>
        /// Expands a copy, so the caller's string is unchanged; returns true when any token could
        /// be replaced.
        /// </summary>
        public bool IsExpandable(string value)
        {
            if (Expand(ref value))
                return true;
            return false;
        }

        /// <summary>
        /// Set a value for given variable
        /// </summary>
        /// <param name="variableName"></param>
        /// <param name="value"></param>
        /// <param name="mustExist">raise an error if the key must be exist ?</param>
        public void SetVariableValue(string variableName, string value, bool mustExist)
        {
            if (!parametersDict.ContainsKey(variableName))
            {
                if (mustExist)
                {
                    Logger.Instance.Error("No [" + variableName + @"] variable exists.");
                    return;
                }
            }

            // Writes the value directly, with no trimming, type check, dirty flag or change of
            // source.
            parametersDict[variableName].Value = value;
            Logger.Instance.Trace("[parameters." + variableName + @"] set to [" + value + @"]");
        }

        // This function is called only in the context of the current user, so this is adequate and simple.
        public static bool IsAdmin()
        {
            // True only when the current Windows identity is in the Administrators role; under
            // UAC, an unelevated process reports false. Any exception counts as not an
            // administrator.
            bool isAdmin = false;
            try
            {
                var currentUser = System.Security.Principal.WindowsIdentity.GetCurrent();
                var principal = new System.Security.Principal.WindowsPrincipal(currentUser);
                isAdmin = principal.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator);
            }
            catch (UnauthorizedAccessException)
            {
                isAdmin = false;
            }
            catch (Exception)
            {
                isAdmin = false;
            }
            return isAdmin;
        }

        /// <summary>
        /// Copies KeepBackup from EikonRoot.xml in the shared data folder (per-machine for
        /// administrators, per-user otherwise) into _keepBackup. A missing file, a failed load or
        /// an empty value leaves the variable as it is, and every exception is swallowed.
        /// </summary>
        private void InitializeKeepBackup()
        {
            try
            {
                var environment = ObjectProvider.GetInstance<IEnvironment>();
                var path = ObjectProvider.GetInstance<IPath>();
                var file = ObjectProvider.GetInstance<IFile>();
                var systemTool = ObjectProvider.GetInstance<ISystemTool>();
                string eikonDataPath = environment.GetFolderPath(
                    systemTool.IsAdministrator() ? Environment.SpecialFolder.CommonApplicationData : Environment.SpecialFolder.LocalApplicationData
                    );
                eikonDataPath = path.Combine(eikonDataPath, @"Minerex Calleria", @"Eikon Data", @"EikonRoot.xml");

                // If EikonRoot does not exist this is an RIA installation. No need to worry about keeping a backup
                if (!file.Exists(eikonDataPath))
                    return;

                var serializer = ObjectProvider.GetInstance<IXmlSerializer>();
                EikonRootXml eikonRoot;
                if (!serializer.TryLoad(eikonDataPath, out eikonRoot))
                    return;

                var KeepBackup = eikonRoot.KeepBackup;
                if (!string.IsNullOrEmpty(KeepBackup))
                {
                    SetValue("_keepBackup", KeepBackup);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns data with its tokens expanded; text with no resolvable tokens comes back
        /// unchanged.
        /// </summary>
        public string ExpandValue(string data)
        {
            Expand(ref data);
            return data;
        }
    }
}
