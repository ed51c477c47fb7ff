/*
 * Wraps a ServiceInstaller for use through IServiceInstaller. Create returns a new wrapper holding
 * a fresh ServiceInstaller. A wrapper made without Create holds none; its getters then return
 * empty values or Boot, and its setters, Install and Uninstall do nothing. Parent and Context take
 * other wrappers and pass their inner objects to the ServiceInstaller, so those wrappers must hold
 * real instances. Context is defined twice: the explicit IServiceInstaller.Context used through
 * the interface, and a set-only public Context used through the class.
 */
using System.Collections.Specialized;
using System.ServiceProcess;
using System.Configuration.Install;
using System.Collections;

namespace QUADARIO.EikonDM.Tools.Service
{
    internal class ServiceInstallerWrapper : IServiceInstaller
    {
        /// <summary>
        /// The internal instance
        /// </summary>
        private ServiceInstaller _instance;

        /// <summary>
        /// Create method
        /// </summary>
        public IServiceInstaller Create()
        {
            return new ServiceInstallerWrapper()
            {
                _instance = new ServiceInstaller()
            };
        }

        /// <summary>
        /// Gets or sets DisplayName property
        /// </summary>
        public string DisplayName
        {
            get
            {
                if (this._instance != null)
                {
                    return this._instance.DisplayName;
                }

                return string.Empty;
            }

            set
            {
                if (this._instance != null)
                {
                    this._instance.DisplayName = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets Description property
        /// </summary>
        public string Description
        {
            get
            {
                if (this._instance != null)
                {
                    return this._instance.Description;
                }

                return string.Empty;
            }
            
            set
            {
                if (this._instance != null)
                {
                    this._instance.Description = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets ServiceName property
        /// </summary>
        public string ServiceName
        {
            get
            {
                if (this._instance != null)
                {
                    return this._instance.ServiceName;
                }

                return string.Empty;
            }

            set
            {
                if (this._instance != null)
                {
                    this._instance.ServiceName = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets StartType property
        /// </summary>
        public ServiceStartMode StartType
        {
            get
            {
                if (this._instance != null)
                {
                    return this._instance.StartType;
                }

                // Boot is only a fallback when nothing is wrapped; it is not read from any
                // setting.
                return ServiceStartMode.Boot;
            }

            set
            {
                if (this._instance != null)
                {
                    this._instance.StartType = value;
                }
            }
        }

        /// <summary>
        /// Install method
        /// </summary>
        public void Install(ListDictionary stateSaver)
        {
            if (this._instance == null)
            {
                return;
            }
            
            // stateSaver is passed on unchanged. ServiceInstaller.Install looks for a
            // ServiceProcessInstaller through Parent, so Parent should be set before this call.
            this._instance.Install(stateSaver);
        }

        /// <summary>
        /// Gets or sets Parent property
        /// </summary>
        public IServiceProcessInstaller Parent
        {
            set
            {
                if (this._instance != null)
                {
                    // value.Instance is cast to Installer, which ServiceProcessInstaller derives
                    // from; a null value throws here.
                    this._instance.Parent = (Installer)value.Instance;
                }
            }
        }

        /// <summary>
        /// Gets or sets Context property
        /// </summary>
        IInstallContext IServiceInstaller.Context
        {
            get
            {
                if (_instance == null)
                {
                    return null;
                }
                
                // Each read builds a new wrapper around the inner Context, so two reads return
                // different wrappers sharing one InstallContext.
                InstallContextWrapper context = new InstallContextWrapper() 
                {
                    Instance = _instance.Context,
                };

                return context;
            }

            set
            {
                if (this._instance != null)
                {
                    // Only the inner InstallContext is stored; the wrapper passed in is not kept.
                    this._instance.Context = value.Instance;
                }
            }
        }

        /// <summary>
        /// Uninstall method
        /// </summary>
        public void Uninstall(IDictionary savedState)
        {
            if (this._instance == null)
            {
                return;
            }
            
            // Mirrors Install: savedState goes straight to the inner ServiceInstaller.
            this._instance.Uninstall(savedState);
        }

        /// <summary>
        /// Reached only through the class type; calls through IServiceInstaller use the explicit
        /// Context above, which does the same on set.
        /// </summary>
        public IInstallContext Context
        {
            set
            {
                if (this._instance != null)
                {
                    this._instance.Context = value.Instance;
                }
            }
        }
    }
}
