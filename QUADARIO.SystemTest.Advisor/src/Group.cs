/*
 * Defines a group node in a tree of system tests that XmlSerializer reads and writes, holding its
 * own tests and nested subgroups. Property changes on Status, Enabled and Expanded raise
 * PropertyChanged so bound views refresh. CanRun, NumTests, Passed, Failed and Warning are
 * computed on each read by walking the subgroups recursively. Nothing is cached, so the results
 * always reflect the current children and their statuses.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using QUADARIO.SystemTest.Advisor.Tests;
using System.ComponentModel;


namespace QUADARIO.SystemTest.Advisor
{
    public class Group : Displayable, ITest, INotifyPropertyChanged
    {
        public delegate void UpdateProgressDelegate(string doing);
        #region Fields
        private bool m_enabled = true;
        private TestStatus m_status;
        /// <summary>
        /// Each entry's XML element is named after its runtime type, and the four listed Test
        /// subtypes are the ones the serializer maps back when reading.
        /// </summary>
        private List<Test> m_TestList = new List<Test>();
        private List<Group> m_groupList = new List<Group>();
        private bool m_bExpanded;
        UpdateProgressDelegate m_updateProgressBar = null;
        #endregion Fields

        #region Constructors
        protected Group() { }
        /// <summary>
        /// Only Title is set here; Status, Id and the other values keep their defaults, and both
        /// lists start empty.
        /// </summary>
        public Group(string title)
        {
            Title = title;
        }
        #endregion Constructors

        #region Properties
        public int Id { get; set; }

        public string TestId { get; set; }

        [XmlElement(Type = typeof(UrlTest))]
        [XmlElement(Type = typeof(MultiComputerTest))]
        [XmlElement(Type = typeof(CertificateTest))]
        [XmlElement(Type = typeof(RegistryTest))]
        public List<Test> TestList
        {
            get { return m_TestList; }
            set { m_TestList = value; }
        }

        [XmlElement(Type = typeof(Group))]
        public List<Group> GroupList
        {
            get { return m_groupList; }
            set { m_groupList = value; }
        }
        public TestStatus Status
        {
            get
            {
                return m_status;
            }
            // The event is raised on every set, even when the value has not changed.
            set
            {
                m_status = value;
                OnPropertyChanged("Status");
            }
        }
        public bool Enabled
        {
            get { return m_enabled; }
            set
            {
                m_enabled = value;
                OnPropertyChanged("Enabled");
            }
        }
        public string Description { get; set; }
        /// <summary>
        /// True only when this group is enabled and at least one direct test, or recursively one
        /// subgroup, can run. An enabled group with no tests and no subgroups returns false. A
        /// disabled group returns false even if its children could run.
        /// </summary>
        public bool CanRun
        {
            get
            {
                bool result = Enabled;
                if (result)
                {
                    bool hasSomeRunnable = false;
                    foreach (ITest test in m_TestList)
                    {
                        if (test.CanRun)
                        {
                            hasSomeRunnable = true; break;
                        }
                    }
                    if (!hasSomeRunnable)
                    {
                        foreach (Group group in m_groupList)
                        {
                            if (group.CanRun)
                            {
                                hasSomeRunnable = true; break;
                            }
                        }
                    }
                    result = hasSomeRunnable;
                }
                return result;
            }
        }
        public bool Expanded
        {
            get { return m_bExpanded; }
            set
            {
                m_bExpanded = value; 
                OnPropertyChanged("Expanded");

            }
        }
        /// <summary>
        /// Counts only tests, never groups. For example, two direct tests plus a subgroup holding
        /// three tests gives 5.
        /// </summary>
        public int NumTests
        {
            get
            {
                int result = 0;
                foreach (Group group in this.GroupList)
                    result += group.NumTests;
                result += this.TestList.Count;
                return result;
            }
        }
        /// <summary>
        /// A delegate cannot be written to XML, so it is excluded from serialization.
        /// </summary>
        [XmlIgnore]
        public UpdateProgressDelegate UpdateProgressBar
        {
            get { return m_updateProgressBar; }
            set { m_updateProgressBar = value; }
        }
        /// <summary>
        /// Adds up the Pass results of direct tests and, recursively, all subgroups. Other statuses
        /// are ignored, so Passed + Failed + Warning can be less than NumTests.
        /// </summary>
        public int Passed
        {
            get
            {
                int result = 0;
                foreach (Group group in this.GroupList)
                    result += group.Passed;
                foreach (Test test in m_TestList)
                    result += test.Status == TestStatus.Pass ? 1 : 0;
                return result;
            }
        }
        public int Failed
        {
            get
            {
                int result = 0;
                foreach (Group group in this.GroupList)
                    result += group.Failed;
                foreach (Test test in m_TestList)
                    result += test.Status == TestStatus.Fail ? 1 : 0;
                return result;
            }
        }
        public int Warning
        {
            get
            {
                int result = 0;
                foreach (Group group in this.GroupList)
                    result += group.Warning;
                foreach (Test test in m_TestList)
                    result += test.Status == TestStatus.Warn ? 1 : 0;
                return result;
            }
        }
        #endregion Properties

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copying the event to a local first means a handler removed between the null check and
        /// the call cannot cause a null invocation.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        private void NotifyChanges()
        {
            // A null property name tells listeners that every property may have changed.
            OnPropertyChanged(null);
        }
        #endregion
        #region Methods
        /// <summary>
        /// Raises an Enabled change without altering the value, so bound views re-read Enabled. The
        /// flag itself is only passed down to subgroups, and tests in TestList are not notified.
        /// </summary>
        public void NotifyTestIsRunning(bool isRunning)
        {
            this.OnPropertyChanged("Enabled");
            foreach (Group child in GroupList)
                child.NotifyTestIsRunning(isRunning);
        }

        #endregion Methods

        #region ITest Members
        public void Init(TestInfo info)
        {

        }
        #endregion
    }
}
