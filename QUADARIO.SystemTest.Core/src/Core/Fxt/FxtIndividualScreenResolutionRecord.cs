/*
 * Holds one screen's model name, resolution text and whether it is the primary screen.
 * FxtIndividualScreenSetResult turns a list of these into a three-column text table with a tick
 * for the primary one.
 */
namespace QUADARIO.SystemTest.Core.Fxt
{
    public class FxtIndividualScreenResolutionRecord
    {
        public string ModelName
        {
            get;
            set;
        }
        public string ScreenResolution
        {
            get;
            set;
        }

        public bool IsPrimary
        {
            get;
            set;
        }

        public FxtIndividualScreenResolutionRecord(string modelName, string screenResolution, bool isPrimary)
        {
            this.ModelName = modelName;
            this.ScreenResolution = screenResolution;
            this.IsPrimary = isPrimary;
        }
    }
}
