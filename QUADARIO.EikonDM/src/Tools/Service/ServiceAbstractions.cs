/*
 * Declares installer abstractions for a Windows service: one for the service entry and one for the
 * process account it runs under. Each has a Create factory that returns a new instance of its own
 * interface. A service installer is linked to its process installer through the write-only Parent
 * property.
 */
using System;
using System.Collections.Generic;
using System.ServiceProcess;
using System.Collections;
using System.Configuration.Install;
using System.Collections.Specialized;

namespace QUADARIO.EikonDM.Tools.Service
{
	internal interface IServiceInstaller
	{

        IServiceInstaller Create();
        string DisplayName { get; set; }
        string Description { get; set; }
        string ServiceName { get; set; }
        ServiceStartMode StartType { get; set; }
        /// <summary>
        /// Install takes a ListDictionary of saved state, while Uninstall accepts any IDictionary.
        /// </summary>
        void Install(ListDictionary stateSaver);
        IServiceProcessInstaller Parent { set; }
        IInstallContext Context { get; set; }
        void Uninstall(global::System.Collections.IDictionary savedState);
    }

	internal interface IServiceProcessInstaller
	{

        IServiceProcessInstaller Create();
        ServiceAccount Account { get; set; }
        String Username { get; set; }
        String Password { get; set; }
        /// <summary>
        /// Exposes the framework ServiceProcessInstaller itself, for places that need the concrete
        /// framework type rather than this interface.
        /// </summary>
        ServiceProcessInstaller Instance { get; set; }
    }
}
