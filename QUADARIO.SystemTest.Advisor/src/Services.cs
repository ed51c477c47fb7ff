/*
 * Turns one services XML element into sub-groups of tests and returns how many tests it added.
 * LoadTests takes the element's name as the title, then asks the configuration reader for
 * certificate, registry and per-UrlTest test lists. It hands each list to AddTestsToGroup, which
 * attaches a sub-group only when the list is non-empty. Every sub-group shares this group's
 * progress-bar callback, and the per-list counts add up to the return value.
 */
using System;
using System.Xml.Linq;
using QUADARIO.SystemTest.Groups;
using System.Collections.Generic;
using QUADARIO.SystemTest.Advisor.Utils;
using QUADARIO.SystemTest.Advisor.Messages;

namespace QUADARIO.SystemTest.Advisor
{
    public class Services : Group
    {
        private String m_name;

        public Services()
        {
            Expanded = true;
        }

        public Services(String name)
            : base(name)
        {
            Name = name;
            Expanded = true;
        }

        public String Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public int LoadTests(XElement servicesNode, IConfiguration configuration)
        {
            var qtyTest = 0;

            if (servicesNode == null)
            {
                // A null element is an error, not an empty result: it throws before any title or
                // group is set.
                throw new Exception(Messages.Messages.Exception_ServiceNodeIsMandatory);
            }

            if (servicesNode.Attribute("name") != null)
            {
                Title = servicesNode.Attribute("name").Value;
            }
            else
            {
                // Without a name the whole services element is skipped: no sub-groups are added
                // and 0 is returned.
                CLogger.Instance.LogMessage(Messages.Messages.Logger_NameAttributeIsMissingInServices, CLogger.LogLevel.Error);
                return qtyTest;
            }


            // Certificate
            Group certificateGroup = new Group(Messages.Messages.GroupName_Certificates);
            certificateGroup.UpdateProgressBar = UpdateProgressBar;
            IList<Test> certificateList = ConfigurationReader.GetCertificateList(servicesNode, configuration);
            qtyTest += AddTestsToGroup(certificateGroup, certificateList);

            // Registry
            Group registryGroup = new Group(Messages.Messages.GroupName_RegistryKeys);
            registryGroup.UpdateProgressBar = UpdateProgressBar;
            IList<Test> registryList = ConfigurationReader.GetRegistryList(servicesNode, configuration);
            qtyTest += AddTestsToGroup(registryGroup, registryList);

            // Url Test
            IEnumerable<XElement> urlNodeList = servicesNode.Descendants("UrlTest");

            foreach (XElement urlElement in urlNodeList)
            {
                // A UrlTest without a name attribute is ignored without logging and adds nothing
                // to the count.
                if (urlElement.Attribute("name") != null)
                {
                    Group urlGroup = new Group(urlElement.Attribute("name").Value);
                    IList<Test> urlList = ConfigurationReader.GetCommonUrlList(urlElement, configuration);
                    qtyTest += AddTestsToGroup(urlGroup, urlList);
                    urlGroup.UpdateProgressBar = UpdateProgressBar;
                }
            }

            return qtyTest;
        }

        // Verify if there are tests and adds it to the group
        private int AddTestsToGroup(Group group, IList<Test> tests)
        {
            var size = 0;
            // Null or empty lists leave GroupList untouched and count 0. For example, 3
            // certificates and no registry keys give one sub-group and 3 from these two steps.
            if (tests != null && tests.Count > 0)
            {
                size = tests.Count;
                group.TestList.AddRange(tests);
                GroupList.Add(group);
            }

            return size;
        }


    }
}
