/*
 * Picks a random RIC name for an asset class from a static cache built from two sources: a list of
 * permissionable entities fetched from a SOAP web service for the configured user, and an embedded
 * ric-definition.xml resource. GetRandomRic is the entry point. When the cache has nothing for the
 * requested class, it clears both static collections, fetches the entity list, then rebuilds the
 * dictionary of RIC names per asset class. RICs whose pe attribute appears in the entity list are
 * preferred. A class with none falls back to its comma-separated defaultRIC text, as does every
 * class when no list was fetched.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace QUADARIO.SystemTest.Utils
{
    public class RicSelection
    {
        /// <summary>
        /// Maps an asset class name to the RIC names found for it. It is filled only by
        /// FindPermissionableRiCs and emptied only by RemoveRicFromDictionaryAndClearPeList.
        /// </summary>
        private static Dictionary<string, ArrayList> _ricDictionary = new Dictionary<string, ArrayList>();
        /// <summary>
        /// Holds entity names from the web service. It is null before any fetch or after a DENIED
        /// reply, and stays an empty list when a fetch fails right after a clear.
        /// </summary>
        private static ArrayList _peList = null;

        /// <summary>
        /// The user value is inserted by plain text replacement with no XML escaping, so it must
        /// hold no markup characters for the later LoadXml to succeed.
        /// </summary>
        private static string CreateGetPeListSoapenvelope(string user)
        {
            string xmlString = @"<soapenv:Envelope xmlns:soapenv='http://schemas.xmlsoap.org/soap/envelope/' xmlns:typ='urn:dacsWS/types'>
                                        <soapenv:Header/>
                                        <soapenv:Body>
                                        <typ:params_getPEList>
                                            <typ:dacsLogin>
                                                <typ:user>%USER%</typ:user> 	                                            
                                            </typ:dacsLogin>
                                            <!-- Optional:  --> 
                                            <typ:closure>?</typ:closure> 
                                            <typ:service>IDN_RDF</typ:service> 
                                        </typ:params_getPEList>
                                    </soapenv:Body>
                                </soapenv:Envelope>";

            xmlString = xmlString.Replace("%USER%", user);
            return xmlString;
        }

        /// <summary>
        /// The endpoint comes from a config property converted by Kobra.CpUrlToHttpUrl. Headers are
        /// set only when Internet.CreateWebRequest returns a request, so a null result goes back to
        /// the caller, where setting Timeout then throws and is caught.
        /// </summary>
        private static HttpWebRequest CreateWebRequest(string soapaction)
        {
            string httpUrl = "";
            string cpUrl = Kobra.GetKobraConfigPropertyValue("COMMON.WEBSERVICES.URL.ROUTINGSERVICE_DOCUMENTSTORE");
            httpUrl = Kobra.CpUrlToHttpUrl(cpUrl);

            Logger.Trace("RicSelection.CreateWebRequest(): CPURL = " + cpUrl);
            Logger.Trace("RicSelection.CreateWebRequest(): HTTPURL = " + httpUrl);

            HttpWebRequest webRequest = (HttpWebRequest)Internet.CreateWebRequest(httpUrl);
            try
            {
                if (webRequest != null)
                {
                    webRequest.Method = "POST";
                    webRequest.ContentType = "text/xml; charset=utf-8";
                    // Requesting gzip or deflate is paired with AutomaticDecompression below, so
                    // the response stream arrives already decompressed.
                    webRequest.Headers.Add("Accept-Encoding", "gzip,deflate");
                    webRequest.Headers.Add("SOAPAction", soapaction);
                    Internet.SetCookies(webRequest);
                    webRequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                }
                Logger.Trace("RicSelection.CreateWebRequest(): Created Webrequest successfully.");
                return webRequest;
            }
            catch (Exception ex)
            {
                Logger.Trace("RicSelection.CreateWebRequest(): Cannot create WebRequest.");
                throw ex;
            }
        }

        /// <summary>
        /// Returns null when any ns0:result element reads DENIED, after tracing every ns0:info text
        /// as the error message. Otherwise every ns0:info text becomes a list entry. Tags are
        /// matched by their literal prefixed name, so a reply that uses another prefix yields an
        /// empty list.
        /// </summary>
        private static ArrayList GetPeListFromXml(string xml)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(xml);

            XmlNodeList resultList = document.GetElementsByTagName("ns0:result");
            if (resultList.Count > 0)
            {
                foreach (XmlNode node in resultList)
                {
                    if (node.InnerText == "DENIED")
                    {
                        XmlNodeList errorMessageList = document.GetElementsByTagName("ns0:info");

                        foreach (XmlNode errorMessage in errorMessageList)
                        {
                            Logger.Trace("RicSelection.GetPEListFromXML(): Get PE List Error message: " + errorMessage.InnerText);
                        }
                        return null;
                    }
                }
            }

            XmlNodeList infoList = document.GetElementsByTagName("ns0:info");
            ArrayList peList = new ArrayList();
            foreach (XmlNode info in infoList)
            {
                peList.Add(info.InnerText);
            }
            return peList;
        }

        /// <summary>
        /// Stores the parsed reply in _peList. On a timeout (5000 ms), a network error or an
        /// unparseable reply, the exception is only traced and _peList keeps its previous value.
        /// </summary>
        private static void FindPermissionableEntityList()
        {
            try
            {
                HttpWebRequest request = CreateWebRequest("http://www.calleria.com/ns/2008/01/15/webservices/DocumentStore_1/DirectoryListEx_1");
                request.Timeout = 5000;
                XmlDocument soapEnvelopeXml = new XmlDocument();
                string StrUUID = Kobra.GetKobraConfigPropertyValue("USERDETAILS.UUID");
                soapEnvelopeXml.LoadXml(CreateGetPeListSoapenvelope(StrUUID));
                // The envelope must be written before GetResponse, which is the call that sends
                // the request.
                using (Stream stream = request.GetRequestStream())
                {
                    soapEnvelopeXml.Save(stream);
                }
                string xml = string.Empty;
                using (WebResponse response = request.GetResponse())
                {
                    Stream stream = response.GetResponseStream();
                    // A null response stream also leaves _peList unchanged.
                    if (stream == null) return;
                    using (StreamReader rd = new StreamReader(stream))
                    {
                        xml = rd.ReadToEnd();
                        _peList = GetPeListFromXml(xml);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Trace("RicSelection.FindPermissionableEntityList(): Error occurred while getting Eikon Cloud Service status.");
                Logger.Trace("RicSelection.FindPermissionableEntityList(): Error message: " + e.Message);
            }
        }

        /// <summary>
        /// Requires _peList to be non-null and the asset class to be present in _ricDictionary
        /// already. Matching names are appended to that class's list in document order, and each
        /// RIC element must carry pe and name attributes.
        /// </summary>
        private static void FindPermissionRicFromPeList(IList<XElement> xRics, string assetClass)
        {
            ArrayList ricNames = _ricDictionary[assetClass];
            foreach (var r in xRics)
            {
                if (_peList.Contains(r.Attribute("pe").Value))
                {
                    ricNames.Add(r.Attribute("name").Value);
                }
            }
        }

        /// <summary>
        /// Each element is reloaded into an XmlDocument so that GetElementsByTagName can find
        /// defaultRIC, including the element itself as the root. The text is split on commas and
        /// trimmed, e.g. "A, B ,C" adds A, B and C, and an empty segment adds an empty string.
        /// </summary>
        private static void FindDefaultRic(IList<XElement> defaultRic, string assetClass)
        {
            ArrayList ricNames = _ricDictionary[assetClass];
            XmlDocument doc = new XmlDocument();
            foreach (var xd in defaultRic)
            {
                doc.LoadXml(xd.ToString());
                XmlNodeList list = doc.GetElementsByTagName("defaultRIC");
                if (list.Count == 0)
                {
                    Logger.Trace("RicSelection.FindDefaultRic(): no default RIC in ric-definition.xml");
                }
                foreach (XmlNode n in list)
                {
                    var tempList = n.InnerText.Split(',');
                    foreach (var v in tempList)
                    {
                        ricNames.Add(v.Trim());
                    }
                }
            }
        }

        /// <summary>
        /// Reads the whole resource into memory before parsing, then adds one list per assetClass
        /// element. Each assetClass name must therefore be unique, because Dictionary.Add throws on
        /// a repeated key.
        /// </summary>
        private static void FindPermissionableRiCs()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            using (Stream str = assembly.GetManifestResourceStream("QUADARIO.SystemTest.ric-definition.xml"))
            {
                if (str == null)
                {
                    Logger.Error("RicSelection.FindPermissionableRICs(): cannot get stream from ric-definition.xml");
                    return;
                }
                str.Seek(0, SeekOrigin.Begin);
                var sr = new StreamReader(str);
                var sstr = new StringReader(sr.ReadToEnd());
                str.Close();

                XDocument f = XDocument.Load(sstr);
                var assetClasses = f.XPathSelectElements("//assetClass");
                foreach (var assetClass in assetClasses)
                {
                    string className = assetClass.Attribute("name").Value;
                    ArrayList ricNames = new ArrayList();
                    _ricDictionary.Add(className, ricNames);
                    if (_peList != null)
                    {
                        var rics = f.XPathSelectElements("//assetClass[@name='" + className + "']/RIC");
                        var tempRics = rics as IList<XElement> ?? rics.ToList();
                        FindPermissionRicFromPeList(tempRics, className);
                        // Default RICs are used only when no listed RIC was permitted, e.g. a
                        // class whose RIC pe values are all missing from the entity list.
                        if (_ricDictionary[className].Count == 0)
                        {
                            var defaultRic = f.XPathSelectElements("//assetClass[@name='" + className + "']/defaultRIC");
                            var tempDefaultRic = defaultRic as IList<XElement> ?? defaultRic.ToList();
                            FindDefaultRic(tempDefaultRic, className);
                        }
                    }
                    else
                    {
                        // Without an entity list, defaults are the only source of RIC names.
                        var defaultRic = f.XPathSelectElements("//assetClass[@name='" + className + "']/defaultRIC");
                        var tempDefaultRic = defaultRic as IList<XElement> ?? defaultRic.ToList();
                        FindDefaultRic(tempDefaultRic, className);
                    }
                }
            }
        }

        /// <summary>
        /// Returns false both for an unknown class and for one whose list is empty, so either case
        /// triggers a full reload in GetRandomRic.
        /// </summary>
        private static bool IsThereRicContainedInAssetClass(string assetClass)
        {
            if (!_ricDictionary.ContainsKey(assetClass)) return false;
            ArrayList ricList = _ricDictionary[assetClass];
            if (ricList.Count == 0) return false;
            return true;
        }

        /// <summary>
        /// _peList is emptied rather than set to null. A failed fetch right afterwards therefore
        /// leaves an empty list, and FindPermissionableRiCs then takes the default-RIC path for
        /// every class.
        /// </summary>
        private static void RemoveRicFromDictionaryAndClearPeList()
        {
            _ricDictionary.Clear();

            if (_peList != null)
            {
                _peList.Clear();
            }
        }

        public static string GetRandomRic(string assetClass)
        {
            // A reload discards cached RICs for every asset class, not only the requested one. A
            // class that ends up with no RICs therefore causes a full refetch on each call.
            bool needToCheck = !IsThereRicContainedInAssetClass(assetClass);
            if (needToCheck)
            {
                RemoveRicFromDictionaryAndClearPeList();
                FindPermissionableEntityList();
                if (_peList == null)
                {
                    Logger.Error("RicSelection.GetRandomRic(): cannot get PE list");
                }
                // Runs even when no entity list was fetched, so default RICs can still satisfy the
                // request.
                FindPermissionableRiCs();
                if (!IsThereRicContainedInAssetClass(assetClass))
                {
                    Logger.Error("RicSelection.GetRandomRic(): cannot get RIC or no default RIC");
                    return "";
                }
            }

            string result;
            try
            {
                ArrayList rics = _ricDictionary[assetClass];
                // The seed is the millisecond part of the clock, 0 to 999. Next excludes its upper
                // bound, so with 3 RICs the index is 0, 1 or 2.
                Random rnd = new Random(DateTime.Now.Millisecond);
                object num = rics[rnd.Next(0, rics.Count)];
                result = num.ToString();
            }
            catch (Exception)
            {
                // An empty string is the failure result here, the same as when no RIC could be
                // found above.
                Logger.Error("RicSelection.GetRandomRic(): There is an exception while getting random RIC");
                result = "";
            }
            return result;
        }
    }
}
