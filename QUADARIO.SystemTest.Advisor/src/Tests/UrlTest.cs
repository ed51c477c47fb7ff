using System;
using System.Linq;
using System.Net;
using QUADARIO.SystemTest.Advisor.Utils;

namespace QUADARIO.SystemTest.Advisor.Tests
{
    /// <summary>
    /// Requests a URL through the configured API; an HTTP status below 400, or one listed in the
    /// allowed error codes, passes.
    /// </summary>
    public class UrlTest : Test
    {
        private string _url;
        private string _userAgent;
        private string _allowedErrorCodes;
        private API _api;

        public void Init(TestInfo testInfo)
        {
            base.Init(testInfo);
            UrlInfo urlInfo = testInfo as UrlInfo;
            if (urlInfo != null)
            {
                // The factory reuses one UrlInfo for every entry, so its values are copied here.
                _url = urlInfo.Url;
                _userAgent = urlInfo.UserAgent;
                _allowedErrorCodes = urlInfo.AllowedErrorCodes;
                _api = urlInfo.Api;
                Tooltip = urlInfo.Url;
            }
        }

        protected override void GetValue()
        {
            Status = TestStatus.Running;
            if (_api == API.DotNet)
            {
                RawValue = GetStatusCode();
            }
            else
            {
                // WinINet and Chromium requests are made by the native plug-in, which reads these
                // variables and answers the status code as $value.
                SetVariable("url", _url);
                SetVariable("useragent", _userAgent);
                PluginDrEikon.RunTest(_api.ToString(), this);
            }

            if (IsAllowed(RawValue))
            {
                Description = Messages.Messages.NavigatePassed;
                Status = TestStatus.Pass;
            }
            else
            {
                Description = string.Format(Messages.Messages.NavigateFailed_0_1, _url, RawValue);
                Status = FailedStatus;
            }
        }

        private string GetStatusCode()
        {
            var request = (HttpWebRequest)WebRequest.Create(_url);
            request.UserAgent = _userAgent;
            try
            {
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    return ((int)response.StatusCode).ToString();
                }
            }
            catch (WebException e)
            {
                // Without an HTTP answer (name or connection failure) the failure kind is kept.
                var response = e.Response as HttpWebResponse;
                return response != null ? ((int)response.StatusCode).ToString() : e.Status.ToString();
            }
        }

        private bool IsAllowed(string statusCode)
        {
            int code;
            if (int.TryParse(statusCode, out code) && code < 400)
            {
                return true;
            }
            return !string.IsNullOrEmpty(_allowedErrorCodes) && _allowedErrorCodes.Split(',').Select(c => c.Trim()).Contains(statusCode);
        }
    }
}
