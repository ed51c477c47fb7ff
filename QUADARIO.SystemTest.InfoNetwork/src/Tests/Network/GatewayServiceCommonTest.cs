using System.IO;
using System.Net;
using System.Text;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.Tests.Network
{
    /// <summary>
    /// The steps of a WhoAmI call to the platform gateway: the gateway address comes from the
    /// configuration (a cpurl is translated to http first), the request is an XML post.
    /// </summary>
    internal static class GatewayServiceCommonTest
    {
        private const string WhoAmIRequest = "<WhoAmI_Request_1 />";

        /// <summary>
        /// Returns null when the gateway address is not configured or cannot be translated.
        /// </summary>
        public static string GetGatewayRequestUrl()
        {
            var url = Kobra.GetKobraConfigPropertyValue("RDE_SSO_BASE_URL");
            if (string.IsNullOrEmpty(url))
            {
                Logger.Error("[Gateway Service] Cannot get the gateway url from the configuration");
                return null;
            }
            if (url.StartsWith("cpurl://", System.StringComparison.OrdinalIgnoreCase))
            {
                url = Kobra.CpUrlToHttpUrl(url);
            }
            return string.IsNullOrEmpty(url) ? null : url;
        }

        public static HttpWebRequest CreateGatewayWebRequest(string url)
        {
            var request = Internet.CreateWebRequest(url) as HttpWebRequest;
            if (request == null)
            {
                return null;
            }
            request.Method = "POST";
            request.ContentType = "text/xml; charset=utf-8";
            request.Timeout = 5000;
            return request;
        }

        public static void SendRequestToGateway(HttpWebRequest request)
        {
            var body = Encoding.UTF8.GetBytes(WhoAmIRequest);
            request.ContentLength = body.Length;
            using (var stream = request.GetRequestStream())
            {
                stream.Write(body, 0, body.Length);
            }
        }

        public static string ReadResultFromGateway(HttpWebRequest request, out HttpStatusCode httpStatusCode)
        {
            using (var response = (HttpWebResponse)request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                httpStatusCode = response.StatusCode;
                return reader.ReadToEnd();
            }
        }
    }
}
