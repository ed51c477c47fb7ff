/*
 * Holds one network connection's MAC address, enabled flag, name and DNS server addresses, and
 * renders them as text. DnsIpCollectionDisplay gives either a comma-separated address list or
 * "n/a". ToString puts the trimmed connection name first and then either the server list or a
 * disconnected notice.
 */
using System.Linq;
using System.Text;
using System.Net.NetworkInformation;

namespace QUADARIO.SystemTest.Core.Fxt
{
    public class DnsInfo
    {
        public string MacAddress { get; set; }
        public bool IsNetEnabled { get; set; }
        public string ConnectionName { get; set; }
        public IPAddressCollection DnsIpCollection { get; set; }

        public string DnsIpCollectionDisplay
        {
            get
            {
                StringBuilder dnsSb = new StringBuilder();

                // A disabled connection shows "n/a" even when addresses are set; an enabled
                // connection with an empty collection gives an empty string.
                if (IsNetEnabled)
                {
                    if (null == DnsIpCollection)
                    {
                        dnsSb.Append("n/a");
                    }
                    else
                    {
                        // The flag puts ", " before every address except the first, so two servers
                        // give "a, b".
                        bool check = true;
                        foreach (var p in DnsIpCollection)
                        {
                            if (check)
                            {
                                check = false;
                            }
                            else
                            {
                                dnsSb.Append(", ");
                            }
                            dnsSb.Append(string.Format("{0}", p.ToString()));
                        }
                    }
                }
                else
                {
                    dnsSb.Append("n/a");
                }

                return dnsSb.ToString();
            }
        }

        public override string ToString()
        {
            // A null name becomes empty, so the result then starts with " - ".
            string connectionName = (ConnectionName == null ? (string.Empty) : (ConnectionName.Trim()));

            StringBuilder dnsSb = new StringBuilder();
            if (DnsIpCollection != null)
            {
                int count = DnsIpCollection.Count;
                int num = 1;
                foreach (var p in DnsIpCollection)
                {
                    dnsSb.Append(p.ToString());
                    // Comparing the running position with Count leaves no comma after the last
                    // address.
                    if (!(num == count)) 
	                    dnsSb.Append(", ");
                    num++;
                }
            }
            // A disconnected connection reports "Media disconnected" and drops the addresses
            // collected above.
            if (!IsNetEnabled)
            {
                return string.Format("{0} - Media disconnected", connectionName);
            }
            return string.Format("{0} - DNS Servers: {1}", connectionName, dnsSb.ToString());
        }
    }
}
