/*
 * Holds the configuration for a certificate test: the store it is expected in and the names used
 * to match an intermediate certificate. Two static helpers map store names to and from the
 * CertificateStore enum.
 */
using System;
using QUADARIO.SystemTest.Groups;

namespace QUADARIO.SystemTest.Advisor.Tests
{
    public class CertificateInfo : TestInfo
    {
        private CertificateStore m_expectStore;
        private String m_intermediateIssuedBy;
        private String m_intermediateIssuedTo;


        public CertificateStore ExpectedStore
        {
            get { return m_expectStore; }
            set { m_expectStore = value; }
        }

        public static CertificateStore GetCertificateStoreFromName(string storeIn)
        {
            
            // Matching is exact and case-sensitive: "root" gives Root, but "Root" or an empty
            // string gives Unknown.
            switch (storeIn)
            {
                case "root":
                    return CertificateStore.Root;
                case "intermediate":
                    return CertificateStore.Intermediate;
                default:
                    return CertificateStore.Unknown;
            }
        }

        public static string GetCertificateStoreFromEnum(CertificateStore storeIn)
        {
            // Reverses the name mapping for Root and Intermediate. Unknown and any other value
            // become "not predefined", which does not map back.
            switch (storeIn)
            {
                case CertificateStore.Root:
                    return "root";
                case CertificateStore.Intermediate:
                    return "intermediate";
                default:
                    return "not predefined";
            }
        }

        public String IntermediateIssuedBy
        {
            get 
            { 
                // Only null falls back to the test's Name. An explicitly set empty string is
                // returned unchanged.
                if (m_intermediateIssuedBy == null)
                {
                    return Name;
                }
                else
                {
                    return m_intermediateIssuedBy; 
                }
                
            }
            set { m_intermediateIssuedBy = value; }
        }

        public String IntermediateIssuedTo
        {
            get { return m_intermediateIssuedTo; }
            set { m_intermediateIssuedTo = value; }
        }
    }
}
