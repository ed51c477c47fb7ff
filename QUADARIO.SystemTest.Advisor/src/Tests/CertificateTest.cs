/*
 * Checks whether a named certificate is installed and reports where it was found compared with
 * where it was expected. Init copies the name, expected store and intermediate names from a
 * CertificateInfo. GetValue searches the current user's stores by the name taken from each
 * certificate's subject, then falls back to the intermediate store matched by issuer, and stores
 * the outcome in FoundInIn. PrintCertificateResult turns that outcome into Description and
 * RawValue.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using QUADARIO.SystemTest.Groups;
using QUADARIO.SystemTest.Advisor.Utils;
using QUADARIO.SystemTest.Advisor.Messages;

namespace QUADARIO.SystemTest.Advisor.Tests
{
    public class CertificateTest : Test
    {
        private CertificateStore m_expectStore;
        private String _certificateName;
        private bool m_foundInRootStore = false;
        private bool m_foundInIntermediateStore = false;
        private string m_intermediateIssuedBy = String.Empty;
        private string m_intermediateIssuedTo = String.Empty;

        public CertificateTest() : this(null)
        { 
            
        }

        public CertificateTest(CertificateInfo certInfo) : base(certInfo)
        {
            Init(certInfo as TestInfo);
        }

        public void Init(TestInfo testInfo)
        {
            base.Init(testInfo);
            // A TestInfo of another type, or null, leaves the certificate fields at their
            // defaults. The name then stays null, so the by-name store searches cannot match.
            CertificateInfo certInfo = testInfo as CertificateInfo;
            if (certInfo != null)
            {
                _certificateName = certInfo.Name;
                ExpectedStore = certInfo.ExpectedStore;
                m_intermediateIssuedBy = certInfo.IntermediateIssuedBy;
                m_intermediateIssuedTo = certInfo.IntermediateIssuedTo;
                Title += ":";
            }
        }

        public CertificateStore ExpectedStore
        {
            get { return m_expectStore; }
            set { m_expectStore = value; }
        }

        public bool FoundInRootStore
        {
            get { return m_foundInRootStore; }
            set { m_foundInRootStore = value; }
        }

        public bool FoundInIntermediateStore
        {
            get { return m_foundInIntermediateStore; }
            set { m_foundInIntermediateStore = value; }
        }

        public CertificateStore FoundInIn { get; set; }

        protected override void GetValue()
        {
            Status = TestStatus.Running;

            // The || chain short-circuits. Stores are tried in the order Root, My, AuthRoot,
            // TrustedPeople, TrustedPublisher, and the first hit stops the search.
            var found = TrustedRootCerticateTest();
            found = found || MyCertificateTest();
            found = found || RootAuthCertificateTest();
            found = found || TrustedPeopleCertificateTest();
            found = found || TrustedPublisherCertificateTest();

            // A hit in any of these five stores is reported as Root. For example, a certificate
            // present only in TrustedPublisher still counts as found in Root.
            if (found)
            {
                FoundInIn = CertificateStore.Root;
            }
            else
            {
                // Reached only when the name matched nowhere. The result is Intermediate or
                // Unknown.
                FoundInIn = IntermediateCertificateTest();
            }

            PrintCertificateResult();
        }

        private CertificateStore IntermediateCertificateTest()
        {
            // Matches by issuer rather than by the test's name: the certificate's issuer name must
            // equal the configured issued-by name, which defaults to the test name. The subject is
            // checked only when an issued-to name is configured.
            X509Store store = new X509Store(StoreName.CertificateAuthority);

            store.Open(OpenFlags.ReadOnly);
            foreach (X509Certificate2 certificate in store.Certificates)
            {
                string certificateIssuedTo = GetCertificateNameFromSubject(certificate.Subject);
                string certificateIssuedBy = GetCertificateNameFromSubject(certificate.Issuer);
                if (m_intermediateIssuedBy == certificateIssuedBy)
                    if (string.IsNullOrEmpty(m_intermediateIssuedTo) || m_intermediateIssuedTo == certificateIssuedTo)
                        return CertificateStore.Intermediate;
            }
            return CertificateStore.Unknown;            
        }

        private bool TrustedRootCerticateTest()
        {
            return TestCertificates(StoreName.Root);
        }

        private bool RootAuthCertificateTest()
        {
            return TestCertificates(StoreName.AuthRoot);
        }

        private bool MyCertificateTest()
        {
            return TestCertificates(StoreName.My);
        }

        private bool TrustedPeopleCertificateTest()
        {
            return TestCertificates(StoreName.TrustedPeople);
        }

        private bool TrustedPublisherCertificateTest()
        {
            return TestCertificates(StoreName.TrustedPublisher);
        }

        /// <summary>
        /// Compares the configured name with each certificate's extracted name using exact,
        /// case-sensitive equality and returns on the first match.
        /// </summary>
        private bool TestCertificates(StoreName storeName)
        {
            X509Store store = new X509Store(storeName);

            store.Open(OpenFlags.ReadOnly);
            foreach (X509Certificate2 certificate in store.Certificates)
            {
                string certificateName = GetCertificateNameFromSubject(certificate.Subject);
                if (_certificateName == certificateName)
                    return true;
            }
            return false;
        }

        private string GetCertificateNameFromSubject(string distinguishedName)
        {
            // Trace: "CN=Example CA, O=Org" splits into "CN=Example CA" and " O=Org". The first
            // part starts with CN, so "Example CA" is returned. The first CN or OU part wins by
            // position, and a name with neither returns the whole string.
            var parts = distinguishedName.Split(',');
            foreach (var part in parts)
            {
                if (part != null)
                {
                    // Parts after the first begin with a space after the split, so leading
                    // whitespace is ignored for this prefix test.
                    if (part.TrimStart().StartsWith("CN") || part.TrimStart().StartsWith("OU"))
                    {
                        var keyValue = part.Split('=');
                        if (keyValue[1] != null)
                        {
                            return keyValue[1].Trim();
                        }
                    }
                }
            }
            return distinguishedName;
        }

        private void PrintCertificateResult()
        {
            // Status is always Info here. The outcome is carried only by RawValue and Description.
            Status = TestStatus.Info;
            // Outcomes, checked in order: a match with the expected store gives "Up-to-date". A
            // find in another store names both stores. A miss uses the configured default
            // description if it is non-empty, and otherwise a generic message naming the expected
            // store.
            if (FoundInIn == ExpectedStore)
            {
                RawValue = "Up-to-date";
            }
            else if (FoundInIn != CertificateStore.Unknown)
            {
                Description = string.Format(Messages.Messages.ExpectedStore_0_FoundIn_1, ExpectedStore, FoundInIn);

                RawValue = "Found in another location";
            }
            else if (DefaultDescription != string.Empty)
            {
                Description = DefaultDescription;

                RawValue = "Not found";
            }
            else
            {
                Description = string.Format(Messages.Messages.RequiresUpToDateCertificates_0_1, Environment.NewLine, CertificateInfo.GetCertificateStoreFromEnum(ExpectedStore));

                RawValue = "Not up-to-date";
            }
        }
    }
}
