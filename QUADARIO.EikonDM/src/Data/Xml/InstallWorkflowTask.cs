/*
 * Defines the task kinds an install workflow can hold. Each kind is a subclass of an empty base
 * class, and the controller chooses an executor by checking the type. The attributes map one to
 * one onto XML attributes and elements. Each is kept as a raw string, so flags such as deleteAfter
 * or abortIfError are not parsed here.
 */
using System;
using System.Xml.Serialization;

namespace QUADARIO.EikonDM.Data.Xml
{
    public class InstallWorkflowTask
    {
    }

    [Serializable]
    public class BackupTask : InstallWorkflowTask
    {
    }

    public class CheckTask : InstallWorkflowTask
    {
        [XmlAttribute(AttributeName = "filename")]
        public string Filename { get; set; }
    }

    public class DeleteTask : InstallWorkflowTask
    {
        [XmlAttribute(AttributeName = "filename")]
        public string Filename { get; set; }
    }

    [Serializable]
    public class PrepareTask : InstallWorkflowTask
    {
    }

    [Serializable]
    public class RunTask : InstallWorkflowTask
    {
        [XmlAttribute(AttributeName = "filename")]
        public string Filename { get; set; }

        [XmlAttribute(AttributeName = "kind")]
        public string Kind { get; set; }

        [XmlAttribute(AttributeName = "cache")]
        public string Cache { get; set; }

        [XmlAttribute(AttributeName = "deleteAfter")]
        public string DeleteAfter { get; set; }

        [XmlAttribute(AttributeName = "abortIfError")]
        public string AbortIfError { get; set; }

        [XmlAttribute(AttributeName = "condition")]
        public string Condition { get; set; }

        [XmlAttribute(AttributeName = "popup")]
        public string Popup { get; set; }

        [XmlElement(ElementName = "param")]
        public string Param { get; set; }

        [XmlElement(ElementName = "transform")]
        public string Transform { get; set; }

        [XmlElement(ElementName = "installdir")]
        public string InstallDir { get; set; }
    }

    [Serializable]
    public class StartProductTask : InstallWorkflowTask
    {
    }

    [Serializable]
    public class SwitchTask : InstallWorkflowTask
    {
        /// <summary>
        /// The component list is one attribute string, with no splitting into separate items here.
        /// </summary>
        [XmlAttribute(AttributeName = "ComponentList")]
        public string ComponentList { get; set; }
    }

    [Serializable]
    public class Uninstall5XTask : InstallWorkflowTask
    {
    }

    [Serializable]
    public class UninstallTask : InstallWorkflowTask
    {
    }
}
