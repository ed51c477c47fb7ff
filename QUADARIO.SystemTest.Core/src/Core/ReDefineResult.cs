/*
 * Plain holder of four strings that tie a ResultID to a ReDefID and a key and value, all set in
 * the constructor and publicly settable.
 */
namespace QUADARIO.SystemTest.Core
{
    public class ReDefineResult
    {
        public string ResultID { get; set; }

        public string ReDefID { get; set; }

        public string ReDefKey { get; set; }

        public string ReDefValue { get; set; }

        public ReDefineResult(string resultID, string reDefID, string reDefKey, string reDefVal)
        {
            this.ResultID = resultID;
            this.ReDefID = reDefID;
            this.ReDefKey = reDefKey;
            this.ReDefValue = reDefVal;
        }
    }
}
