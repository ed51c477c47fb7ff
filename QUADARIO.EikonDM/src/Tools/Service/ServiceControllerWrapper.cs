/*
 * Wraps a ServiceController so that service control goes through IServiceController. The wrapped
 * controller comes from a service name, an existing controller, or Create with a name and machine
 * name. The parameterless constructor leaves it null. While it is null, every member except
 * GetServices does nothing or returns an empty value instead of throwing. Exceptions from the
 * wrapped Start, Stop and WaitForStatus are not caught.
 */
using System;
using System.ServiceProcess;
using System.Runtime.InteropServices;

namespace QUADARIO.EikonDM.Tools.Service
{
    internal class ServiceControllerWrapper : IServiceController
    {
        /// <summary>
        /// The internal instance
        /// </summary>
        public ServiceController _instance;

        public ServiceControllerWrapper()
        {
        }

        public ServiceControllerWrapper(ServiceController service)
        {
            this._instance = service;
        }

        public ServiceControllerWrapper(string name)
        {
            this._instance = new ServiceController(name);
        }

        /// <summary>
        /// Create method
        /// </summary>
        public IServiceController Create(string name)
        {
            // Returns a new wrapper; the wrapper it is called on is left unchanged.
            return new ServiceControllerWrapper(name);
        }

        /// <summary>
        /// Create method
        /// </summary>
        public IServiceController Create(string name, string machineName)
        {
            return new ServiceControllerWrapper()
            {
                _instance = new ServiceController(name, machineName)
            };
        }

        /// <summary>
        /// Gets or sets ServiceName property
        /// </summary>
        public string ServiceName 
        {
            get
            {
                if (this._instance == null)
                {
                    return string.Empty;
                }

                return this._instance.ServiceName;
            }

            set
            {
                // Without a wrapped controller the new name is dropped silently.
                if (this._instance != null)
                {
                    this._instance.ServiceName = value;
                }
            }
        }

        /// <summary>
        /// Stop method
        /// </summary>
        public void Stop()
        {
            if (this._instance == null)
            {
                return;
            }
            
            this._instance.Stop();
        }

        /// <summary>
        /// WaitForStatus method
        /// </summary>
        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
        {
            if (this._instance == null)
            {
                return;
            }
            
            // Blocks up to timeout. On expiry ServiceController throws
            // System.ServiceProcess.TimeoutException, which reaches the caller.
            this._instance.WaitForStatus(desiredStatus, timeout);
        }

        /// <summary>
        /// Gets Status property
        /// </summary>
        public ServiceControllerStatus Status
        {
            get
            {
                if (this._instance != null)
                {
                    return this._instance.Status;
                }

                // default(ServiceControllerStatus) is 0, which matches none of the named statuses,
                // so a missing controller is not reported as Stopped.
                return default(ServiceControllerStatus);
            }
        }

        /// <summary>
        /// Start method
        /// </summary>
        public void Start()
        {
            if (this._instance == null)
            {
                return;
            }
            
            this._instance.Start();
        }

        /// <summary>
        /// GetServices method
        /// </summary>
        public IServiceController[] GetServices()
        {
            try
            {
                // Lists local services regardless of the wrapped controller, so this also works on
                // a wrapper built with the parameterless constructor.
                var services = ServiceController.GetServices();
                int count = services.Length;

                // An empty service list and any exception both give null, never an empty array.
                if (count == 0)
                {
                    return null;
                }

                var result = new IServiceController[count];
                for (int i = 0; i < count; i++)
                {
                    // Each service gets its own wrapper sharing the ServiceController returned by
                    // GetServices.
                    result[i] = new ServiceControllerWrapper(services[i]);
                }

                return result;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Gets ServiceHandle property
        /// </summary>
        public SafeHandle ServiceHandle
        {
            get
            {
                if (this._instance != null)
                {
                    return this._instance.ServiceHandle;
                }

                return null;
            }
        }
    }
}
