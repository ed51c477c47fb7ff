using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using QUADARIO.SystemTest;
using QUADARIO.SystemTest.External;

namespace EikonDM.Tests.InfoNetwork
{
    /// <summary>
    /// The host the system test runs in (EikonDM's side of IEikonDMInfo), as a proxy since the
    /// tests do not reference WPF: its configuration store is a dictionary, and cpurl://x
    /// addresses resolve to CpUrlBase + x.
    /// </summary>
    internal sealed class TestHost : RealProxy
    {
        public readonly Dictionary<string, string> Settings = new Dictionary<string, string>();

        public TestHost(string cpUrlBase, params string[] commandLine)
            : base(typeof(IEikonDMInfo))
        {
            CpUrlBase = cpUrlBase;
            CommandLine = commandLine;
            SystemTestProxy.Instance.EikonDMInfo = (IEikonDMInfo)GetTransparentProxy();
        }

        public string CpUrlBase { get; set; }

        /// <summary>
        /// The time-series node of the platform's configuration store, as a fresh store file.
        /// </summary>
        public static void SetTimeSeriesServer(string url)
        {
            KobraProviderManager.KobraConfigurationStore.Path = Path.Combine(Path.GetTempPath(), "p007-kobra-" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(KobraProviderManager.KobraConfigurationStore.Path,
                "<Configuration><TIMESERIES><TSI><Server>" + url + "</Server></TSI></TIMESERIES></Configuration>");
        }
        public string[] CommandLine { get; set; }
        public string ProxyServerUrl { get; set; }

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            return new ReturnMessage(Answer(call.MethodName, call.InArgs), null, 0, call.LogicalCallContext, call);
        }

        private object Answer(string member, object[] args)
        {
            string value;
            switch (member)
            {
                case "get_CommandLine": return CommandLine;
                case "get_ProxyServerUrl": return ProxyServerUrl;
                case "get_IsRunningSystemtestStandalone": return true;
                case "GetSettingValue":
                case "GetSettingVersionValue":
                    return Settings.TryGetValue((string)args[args.Length - 1], out value) ? value : string.Empty;
                case "SetSettingValue": return Settings[(string)args[1]] = (string)args[2];
                case "CpUrlToHttpUrl":
                    var cpUrl = (string)args[0];
                    return cpUrl != null && cpUrl.StartsWith("cpurl://") ? CpUrlBase + cpUrl.Substring("cpurl://".Length) : cpUrl;
                default: return member.StartsWith("get_Is") ? (object)false : null;
            }
        }
    }
}
