/*
 * Settable descriptor of a test: numeric ID, name, default description, enabled and help flags,
 * and group ID and name; FailedStatus defaults to Fail unless a caller sets another status.
 */
namespace QUADARIO.SystemTest
{
    public class TestInfo
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string DefaultDescription { get; set; }

        public bool Enabled { get; set; }

        public string GroupId { get; set; }

        public string GroupName { get; set; }

        public bool IsHelpAvailable { get; set; }

        private TestStatus _failedStatus = TestStatus.Fail;

        /// <summary>
        /// FailedStatus property indicates the failed status for a test.
        /// QUADARIO default is TestStatus.Fail
        /// </summary>
        public TestStatus FailedStatus 
        {
            get
            {
                return _failedStatus;
            }
            set
            {
                _failedStatus = value;
         }
        }
    }
}
