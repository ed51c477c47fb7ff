// Stand-in for the platform bootstrap library (CPBootstrap) that starts the platform's library
// agent and proxy agent for a tool running outside the terminal. The context computes the folder
// the platform binaries are in (the folder of the running program); the bootstrap starts the
// agents found there.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace CPBootstrap
{
    public class BootstrapContext
    {
        public string BinFolder { get; private set; }

        public void ComputeBasicSettingsValues()
        {
            BinFolder = AppDomain.CurrentDomain.BaseDirectory;
        }
    }

    public class Bootstrap
    {
        private readonly List<Process> _started = new List<Process>();

        public BootstrapContext Context { get; set; }

        public void Initialize()
        {
            if (Context == null)
            {
                throw new InvalidOperationException("Bootstrap context is not set.");
            }
            if (Context.BinFolder == null)
            {
                Context.ComputeBasicSettingsValues();
            }
        }

        /// <summary>Nothing to prepare here: the configuration provider stand-in is file-backed.</summary>
        public void InitializeProviders()
        {
        }

        public void StartEikonLibAgent()
        {
            Start("EikonLibAgent.exe");
        }

        public void StartProxyAgent()
        {
            Start("ProxyAgent.exe");
        }

        /// <summary>Releases the process handles; the agents keep running.</summary>
        public void Terminate()
        {
            _started.ForEach(p => p.Dispose());
            _started.Clear();
        }

        private void Start(string exe)
        {
            string path = Path.Combine(Context.BinFolder, exe);
            if (File.Exists(path))
            {
                _started.Add(Process.Start(new ProcessStartInfo(path) { UseShellExecute = false }));
            }
        }
    }
}
