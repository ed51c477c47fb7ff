using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using QUADARIO.SystemTest;
using QUADARIO.SystemTest.External;

namespace EikonDM.Tests.Part004
{
    /// <summary>
    /// The host the system test runs in (EikonDM's side of IEikonDMInfo): a temp log folder, a
    /// command line and a configuration store given by the test. A proxy answers for the host, as
    /// the tests do not reference WPF (IEikonDMInfo names a Window).
    /// </summary>
    internal sealed class TestHost : RealProxy, ILogger, IDisposable
    {
        public readonly Dictionary<string, string> Settings = new Dictionary<string, string>();
        private readonly string[] _commandLine;

        public TestHost(params string[] commandLine)
            : base(typeof(IEikonDMInfo))
        {
            LogPath = Path.Combine(Path.GetTempPath(), "p004-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(LogPath);
            _commandLine = commandLine;
            SystemTestProxy.Instance.EikonDMInfo = (IEikonDMInfo)GetTransparentProxy();
            SystemTestProxy.Instance.Logger = this;
        }

        public string LogPath { get; private set; }

        public void Dispose()
        {
            Directory.Delete(LogPath, true);
        }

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
                case "get_LogPath": return LogPath;
                case "get_CommandLine": return _commandLine;
                case "get_ExePath": return Path.Combine(LogPath, "EikonDM.exe");
                case "get_CurrentInstallFolder": return Path.Combine(LogPath, "Install");
                case "GetSettingValue":
                case "GetSettingVersionValue":
                    return Settings.TryGetValue((string)args[args.Length - 1], out value) ? value : string.Empty;
                case "SetSettingValue": return Settings[(string)args[1]] = (string)args[2];
                case "CpUrlToHttpUrl": return args[0];
                case "FlushSource": return null;
                case "get_Product":
                case "get_ExistingProduct":
                case "get_TargetProduct":
                    return new Product();
                default: return member.StartsWith("get_Is") ? (object)false : null;
            }
        }

        private sealed class Product : IProductInfo
        {
            public bool IsEmpty { get { return false; } }
            public string Name { get { return "Desktop"; } }
            public ProductType Type { get { return ProductType.Desktop; } }
            public string Version { get { return "4.1.0"; } }
            public ExcelTarget ExcelTarget { get { return ExcelTarget.x64; } }
        }

        public void Error(string format, params object[] args) { }
        public void Warning(string format, params object[] args) { }
        public void Information(string format, params object[] args) { }
        public void Trace(string format, params object[] args) { }
        public void Enter(string stackEntry) { }
        public void Leave() { }
    }
}
