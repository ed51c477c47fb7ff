using System;
using System.Collections.Generic;
using System.Linq;

namespace QUADARIO.SystemTest.Utils
{
    /// <summary>
    /// The tests the configuration turns off, by test name.
    /// </summary>
    public class TestcaseChecker
    {
        private static readonly TestcaseChecker _instance = new TestcaseChecker();

        public static TestcaseChecker Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// The comma-separated names in EIKONDM.SYSTEMTEST.DISABLEDTESTS; null when none are set.
        /// </summary>
        public List<string> GetDisabledList()
        {
            string names = Kobra.GetKobraConfigPropertyValue("EIKONDM.SYSTEMTEST.DISABLEDTESTS");
            if (string.IsNullOrWhiteSpace(names))
            {
                return null;
            }
            return names.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(n => n.Trim()).ToList();
        }
    }
}
