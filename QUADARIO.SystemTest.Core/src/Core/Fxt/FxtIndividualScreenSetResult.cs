/*
 * Collects per-screen records and renders them as a text table. The constructor creates the list
 * and only its contents can change afterwards. GetTableFormatDesc maps each record to a row of
 * model name, resolution and a tick when it is primary, then passes the grid to
 * TestResultUtil.DrawTextTable.
 */
using System.Collections.Generic;
using System.Linq;

namespace QUADARIO.SystemTest.Core.Fxt
{
    public class FxtIndividualScreenSetResult
    {
        public List<FxtIndividualScreenResolutionRecord> ScreenSet
        {
            get;
            private set;
        }

        public FxtIndividualScreenSetResult()
        {
            this.ScreenSet = new List<FxtIndividualScreenResolutionRecord>();
        }

        public string GetTableFormatDesc() 
        {

            // An empty set returns an empty string instead of a table with only a header.
            if (this.ScreenSet.Count == 0)
            {
                return "";
            }

            string[] colNames = new string[] { "Model Name", "Screen Resolution", "Primary Screen" };
            string[,] data = new string[this.ScreenSet.Count, 3];
            for (int i = 0; i < this.ScreenSet.Count; i++)
            {
                FxtIndividualScreenResolutionRecord rec = this.ScreenSet[i];
                data[i, 0] = rec.ModelName;
                data[i, 1] = rec.ScreenResolution;
                data[i, 2] = TestResultUtil.DrawTick(rec.IsPrimary);
            }

            return TestResultUtil.DrawTextTable(colNames, data);
        }
    }
}
