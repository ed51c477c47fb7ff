/*
 * Loads country-to-datacenter mappings from an XML file beside the executable and answers small
 * static queries about the local machine: host and domain names, culture and OS language, a
 * machine id, and Windows service state. RSTTestEngine fills a dictionary that the caller passes
 * by reference. The ComputerInfoUtils methods keep no state of their own, and IsServiceRunning
 * calls DoesServiceExist before it touches the service.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using QUADARIO.SystemTest.Core;
using System.Management;
using System.Security.Principal;
using System.ServiceProcess;
using System.Net.NetworkInformation;
using System.Globalization;

namespace QUADARIO.SystemTest.Utils
{
    internal class RSTTestEngine
    {
        /// <summary>
        /// The caller's dictionary is replaced, not cleared, so any other reference to the old
        /// dictionary keeps its entries. The file path is the directory holding exePath plus
        /// Config\CountryDataCenter.xml, e.g. C:\App\run.exe gives
        /// C:\App\Config\CountryDataCenter.xml.
        /// </summary>
        public static void ReadCountryDataCenterFile(string exePath, ref Dictionary<string, CountryDatacenterInfo> countryList)
        {
            countryList = new Dictionary<string, CountryDatacenterInfo>(); //Clear all
            // Any failure is swallowed, such as a missing file, malformed XML, or a country
            // without name, dataCenter, geoid or main. Entries added before the failure stay in
            // the list.
            try
            {
                DirectoryInfo dir = Directory.GetParent(exePath);
                string parentpath = dir.FullName;
                parentpath = System.IO.Path.Combine(parentpath, @"Config\CountryDataCenter.xml");
                Logger.Information("Reading from " + parentpath);
                XDocument xDoc = XDocument.Load(parentpath);
                if (xDoc != null)
                {
                    IEnumerable<XElement> xmlElements = xDoc.Descendants("country");
                    if (xmlElements != null)
                    {
                        CountryDatacenterInfo cdi = new CountryDatacenterInfo();
                        foreach (XElement c in xmlElements)
                        {
                            cdi.country = c.Element("name").Value;
                            cdi.datacenter = c.Element("dataCenter").Value;
                            cdi.displayedDatacenter = cdi.datacenter;
                            string geoid = c.Attribute("geoid").Value;
                            // An empty geoid maps to 0, while a non-numeric one makes int.Parse
                            // throw and ends the load.
                            cdi.geoid = string.IsNullOrEmpty(geoid) ? 0 : int.Parse(geoid);
                            // Only the exact, case-sensitive text "yes" marks a main country.
                            cdi.isMain = c.Attribute("main").Value == "yes" ? true : false;
                            // When a country name repeats, the first occurrence is kept.
                            if (!countryList.ContainsKey(cdi.country))
                                countryList.Add(cdi.country, cdi);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            // An empty result is the only failure signal, because the exceptions above are not
            // rethrown.
            if (countryList.Count == 0)
            {
                Logger.Error("CountryDataCenter -> -1 (could not load document)");
            }
        }
    }

    public class ComputerInfoUtils
    {
        /// <summary>
        /// This is the host name as the IP stack reports it, which can differ from the one
        /// GetBiosHostName returns.
        /// </summary>
        public static string GetHostName()
        {
            var properties = IPGlobalProperties.GetIPGlobalProperties();
            return properties.HostName;
        }

        public static string GetBiosHostName()
        {
            return Environment.MachineName;
        }

        /// <summary>
        /// For domain "corp.local" this returns ".corp.local". A null or empty domain gives an
        /// empty string.
        /// </summary>
        public static string GetDomainNameWithDotPrefix()
        {
            var domain = GetDomainName();
            if (!string.IsNullOrEmpty(domain))
            {
                return "." + domain;
            }
            return "";
        }

        public static string GetDomainName()
        {
            var properties = IPGlobalProperties.GetIPGlobalProperties();
            return properties.DomainName;
        }

        public static string GetLocale()
        {
            return CultureInfo.CurrentCulture.Name;
        }

        /// <summary>
        /// A neutral culture contributes its own English name and a specific culture its parent's,
        /// so a specific English culture yields "English, " plus the region's display name.
        /// RegionInfo throws for an LCID it cannot map to a region, and that exception propagates
        /// to the caller.
        /// </summary>
        public static string GetLocaleFromLanguageId(int LID)
        {
            var LangCulture = CultureInfo.GetCultureInfo(LID);
            var regionInfo = new RegionInfo(LID);
            return string.Format("{0}, {1}", LangCulture.IsNeutralCulture ? LangCulture.EnglishName : LangCulture.Parent.EnglishName, regionInfo.DisplayName);
        }

        public static uint GetLCID()
        {
            uint lcid;
            // 0 marks a failed WMI query, since the out value is overwritten whenever the query
            // reports false.
            if (!WMIQuery.GetWMIUInt32Value("SELECT OSLanguage FROM Win32_OperatingSystem", "OSLanguage", out lcid))
            {
                lcid = 0;
            }
            return lcid;
        }

        public static string GetMachineId()
        {
            return MachineId.Value;
        }

        public static bool DoesServiceExist(string serviceName)
        {
            var services = ServiceController.GetServices();
            // Service names are compared with ordinal, case-sensitive equality.
            var service = services.FirstOrDefault(s => s.ServiceName == serviceName);
            return service != null;
        }

        public static bool IsServiceRunning(string serviceName)
        {
            // Existence is checked first so a missing service returns false without reaching
            // ServiceController. Any other exception is logged and also yields false.
            try
            {
                if (!DoesServiceExist(serviceName))
                {
                    return false;
                }
                var serviceController = new ServiceController(serviceName);
                return serviceController.Status == ServiceControllerStatus.Running;
            }
            catch (Exception e)
            {
                Logger.Error("ComputerInfoUtils.IsServiceRunning(): Exception message = " + e.Message);
                return false;
            }
        }
    }
}
