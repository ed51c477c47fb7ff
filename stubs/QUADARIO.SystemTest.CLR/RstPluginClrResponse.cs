// Stand-in for the platform's real-time plug-in bridge (QUADARIO.SystemTest.CLR.dll): the answer of
// a permission upload, as RstPluginCLR builds it.
namespace QUADARIO.SystemTest.CLR
{
    public class RstPluginClrResponse
    {
        private readonly string _result;
        private readonly string _error;

        public RstPluginClrResponse(string result, string error)
        {
            _result = result;
            _error = error;
        }

        public string GetResult()
        {
            return _result;
        }

        public string GetError()
        {
            return _error;
        }
    }
}
