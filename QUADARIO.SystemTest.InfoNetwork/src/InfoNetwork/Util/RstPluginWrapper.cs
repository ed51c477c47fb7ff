/*
 * Puts instance interfaces in front of the static RstPluginCLRWrapper calls and the
 * RstPluginClrResponse type, so callers can depend on IRstPluginCLRWrapper and
 * IRstPluginClrResponse instead. RstPluginWrapper forwards each call unchanged.
 * TestPermissionUploader also wraps the returned response in RstPluginClrResponseWrapper, which
 * forwards GetResult and GetError to it.
 */
using QUADARIO.SystemTest.CLR;

namespace QUADARIO.SystemTest.InfoNetwork.Util
{
    internal class RstPluginClrResponseWrapper : IRstPluginClrResponse
    {
        private readonly RstPluginClrResponse rstPluginClrResponse;

        public RstPluginClrResponseWrapper(RstPluginClrResponse rstPluginClrResponse)
        {
            // The wrapper keeps no state of its own beyond this reference, so each getter reads
            // from the held response at the time it is called.
            this.rstPluginClrResponse = rstPluginClrResponse;
        }

        public string GetResult()
        {
            return rstPluginClrResponse.GetResult();
        }

        public string GetError()
        {
            return rstPluginClrResponse.GetError();
        }
    }

    internal class RstPluginWrapper : IRstPluginCLRWrapper
    {
        public string GetDacsService()
        {
            return RstPluginCLRWrapper.GetDacsService();
        }

        public IRstPluginClrResponse TestPermissionUploader(string uploadEntitlements, string dacsUserName, string dacsPosition, string dacsApplicationId,
            string dacsService)
        {
            return new RstPluginClrResponseWrapper(RstPluginCLRWrapper.TestPermissionUploader(uploadEntitlements, dacsUserName, dacsPosition, dacsApplicationId,
                dacsService));
        }
    }

    internal interface IRstPluginCLRWrapper
    {
        string GetDacsService();
        IRstPluginClrResponse TestPermissionUploader(string uploadEntitlements, string dacsUserName,
            string dacsPosition, string dacsApplicationId, string dacsService);
    }

    internal interface IRstPluginClrResponse
    {
        string GetResult();
        string GetError();
    }
}
