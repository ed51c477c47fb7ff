/*
 * Service-controller contract that creates controllers by name and machine, lists services,
 * starts, stops and waits for a status, and exposes the service handle.
 */
using System;
using System.ServiceProcess;
using System.Runtime.InteropServices;

namespace QUADARIO.EikonDM.Tools.Service
{
    interface IServiceController
    {
        IServiceController Create(string servicename);
        IServiceController Create(string name, string machineName);
        string ServiceName { get; set; }
        void Stop();
        void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout);
        ServiceControllerStatus Status { get; }
        void Start();
        IServiceController[] GetServices();
        /// <summary>
        /// A SafeHandle, the type that QueryServiceObjectSecurity and SetServiceObjectSecurity in
        /// INativeMethods take.
        /// </summary>
        SafeHandle ServiceHandle { get; }
    }
}
