using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace QUADARIO.EikonDM.Data.Xml
{
    /// <summary>
    /// A class representing installation workflow in xml.
    /// This is the root node of an install.xml file
    /// </summary>
    [Serializable()]
    [XmlRoot(ElementName = "install")]
    public class InstallWorkflow
    {
        #region Xml Elements
        /// <summary>
        /// list of Instructions for installation
        /// </summary>
        [XmlElement("switch", typeof(SwitchTask))]
        [XmlElement("uninstall", typeof(UninstallTask))]
        [XmlElement("delete", typeof(DeleteTask))]
        [XmlElement("backup", typeof(BackupTask))]
        [XmlElement("check", typeof(CheckTask))]
        [XmlElement("run", typeof(RunTask))]
        [XmlElement("uninstall5X", typeof(Uninstall5XTask))]
        [XmlElement("prepare", typeof(PrepareTask))]
        [XmlElement("startProduct", typeof(StartProductTask))]
        public List<InstallWorkflowTask> Tasks;
        #endregion

        #region Xml Attributes
        /// <summary>
        /// Version of the package. package version in bootstrap head
        /// example:
        /// for raptor, this is the RILQA number
        /// for activator, this is the CL number.
        /// </summary>
        [XmlAttribute(AttributeName = "PackageVersion")]
        public string PackageVersion { get; set; }
        /// <summary>
        /// Eikon Version of the released package. EikonBase in bootstrap head
        /// </summary> 
        [XmlAttribute(AttributeName = "BaseVersion")]
        public string BaseVersion { get; set; }
        /// <summary>
        /// bit of the package (32 for add-ins, 64 for the datastream excel).
        /// Only for raptor at moment. For 5X, default is 32 for all apps
        /// </summary>
        [XmlAttribute(AttributeName = "PackageBinaryType")]
        public string PackageBinaryType { get; set; }
        /// <summary>
        /// raptor package type routers, llagent, addins, excel... 
        /// For activator it is always "Product" for now
        /// </summary>
        [XmlAttribute(AttributeName = "PackageType")]
        public string PackageType { get; set; }
        /// <summary>
        /// Target of the excel used. it is for CFX, CAL, or 32 bit.
        /// Only for 5X packages
        /// </summary>
        [XmlAttribute(AttributeName = "ExcelTarget")]
        public string ExcelTarget { get; set; }
        /// <summary>
        /// Generic name of the package for raptor packages package (ex: routers, llagent, angular...)
        /// Not used for 5X
        /// </summary>
        [XmlAttribute(AttributeName = "PackageName")]
        public string PackageName { get; set; }
        /// <summary>
        /// In raptor PackageId is used to map the package folder and the package id in the PackageMetaData node of the bom needed to determine if we need to upgrade or not.
        /// For 5X, It determines the current installed product and to which product switch if needed
        /// </summary>
        [XmlAttribute(AttributeName = "PackageID")]
        public string ProductId { get; set; }
        /// <summary>
        /// Eikon Version to install. Only used for 5X
        /// </summary>
        [XmlAttribute(AttributeName = "EikonVersion")]
        public string EikonVersion { get; set; }
        /// <summary>
        /// specification derived from the BOM file using the  BomRepository component.
        /// The Eikon Updater does not use it at all.
        /// </summary>
        [XmlAttribute(AttributeName = "StringID")]
        public string StringId { get; set; }
        /// <summary>
        /// Version string as read from the RollbackVersion attribute; nothing in this class reads
        /// or sets it.
        /// </summary>
        [XmlAttribute(AttributeName = "RollbackVersion")]
        public string RollbackVersion { get; set; }
        /// <summary>
        /// Optionnal field. Possible value: ClickOnce, SFD, or None.
        /// None means standard installation. ClickOnce means installation using existing msi files.
        /// </summary>
        [XmlAttribute(AttributeName = "InstallMethod")]
        public string InstallMethod { get; set; }
        #endregion
        #region Private/properties
        /// <summary>
        /// Not an xml attribute or element, so it is never written by Save; Get fills it with the
        /// uri the workflow was loaded from.
        /// </summary>
        public string Path { get; set; }
        #endregion
        #region Public
        /// <summary>
        /// Serialize the InstallWorkflow object to xml.
        /// </summary>
        /// <param name="path">the absolute path to save the file</param>
        public void Save(string path)
        {
            // The serializer comes from the ObjectProvider rather than being created here, so the
            // registered IXmlSerializer decides how the file is written.
            IXmlSerializer serializer = QUADARIO.EikonDM.Factory.ObjectProvider.GetInstance<IXmlSerializer>();
            serializer.Save<InstallWorkflow>(path, this);
        }

        /// <summary>
        /// allows to create an empty InstallWorkflow object ready to be filled with tasks and attributes then
        /// saved with the Save method
        /// </summary>
        /// <returns>An InstallWorkflow object</returns>
        public static InstallWorkflow Create()
        {
            // Tasks is set to an empty list so callers can Add tasks straight away without a null
            // check.
            return new InstallWorkflow { Tasks = new List<InstallWorkflowTask>() };
        }

        /// <summary>Deserialize xml to get install.xml object. </summary>
        /// <param name="uri">the path of the install.xml. It can also be an URI</param>
        /// <returns>InstallWorkflow object</returns>
        public static InstallWorkflow Get(string uri)
        {
            // Stays null when TryLoad fails, so callers of Get must handle a null result.
            InstallWorkflow install = null;
            IXmlSerializer serializer = QUADARIO.EikonDM.Factory.ObjectProvider.GetInstance<IXmlSerializer>();
            if (serializer.TryLoad(uri, out install))
            {
                // Path is set only on a successful load, which is why the checks below still test
                // for null.
                install.Path = uri;
            }

            // Only "Product" workflows get a default ExcelTarget, and only when the attribute is
            // missing or empty; a value in the xml is kept.
            if(install != null && install.PackageType == "Product" && string.IsNullOrEmpty(install.ExcelTarget))
            {
                // The "_excelTarget" parameter may itself be unset, in which case ExcelTarget
                // stays whatever GetValue returns.
                install.ExcelTarget = QUADARIO.EikonDM.Factory.ObjectProvider.GetInstance<Configuration.IParameters>().GetValue("_excelTarget");
            }

            return install;
        }

        /// <summary>Deserialize from xml content. </summary>
        /// <param name="xml">the xml content of an install.xml</param>
        /// <returns>InstallWorkflow object</returns>
        public static InstallWorkflow GetFromXml(string xml)
        {
            try
            {
                InstallWorkflow install = null;
                IXmlSerializer serializer = QUADARIO.EikonDM.Factory.ObjectProvider.GetInstance<IXmlSerializer>();

                // The xml is read from an in-memory string, so unlike Get the Path property is not
                // filled here.
                var stringReader = new System.IO.StringReader(xml);
                var reader = new XmlTextReader(stringReader);
                // With no resolver, external DTDs and entities referenced by the content are not
                // fetched while reading.
                reader.XmlResolver = null;

                // The TryLoad result is ignored; install is returned as is, which may be null on
                // failure.
                serializer.TryLoad(reader, out install);

                return install;
            }
            catch(Exception)
            {
                // Any failure, including null xml, gives null instead of an exception.
                return null;
            }
        }
        
        /// <summary>
        /// Returns null or empty when neither spelling of the parameter is set.
        /// </summary>
        public static string GetPathFromParameter()
        {
            Configuration.IParameters parameters = QUADARIO.EikonDM.Factory.ObjectProvider.GetInstance<Configuration.IParameters>();
            string workflow = parameters.GetValue("_installWorkflow");
            //When using bootstrapper, the parameter value is _InstallWorkflow.
            if(string.IsNullOrEmpty(workflow))
            {
                // Parameter names are compared exactly, so both spellings are tried, lowercase
                // first.
                workflow = parameters.GetValue("_InstallWorkflow");
            }
            return workflow;
        }
        #endregion
    }
}
