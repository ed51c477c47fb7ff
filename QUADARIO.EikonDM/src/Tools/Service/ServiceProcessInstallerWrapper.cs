/*
 * Wraps a ServiceProcessInstaller, which carries the account a service runs under. Create returns
 * a new wrapper with a fresh installer. Without one, Account reads LocalService, Username and
 * Password read empty, and the setters do nothing. Instance hands out the raw object, which
 * ServiceInstallerWrapper.Parent casts to Installer.
 */
using System.ServiceProcess;

namespace QUADARIO.EikonDM.Tools.Service
{
    internal class ServiceProcessInstallerWrapper : IServiceProcessInstaller
    {
        /// <summary>
        /// The internal instance
        /// </summary>
        private ServiceProcessInstaller _instance;

        /// <summary>
        /// Create method
        /// </summary>
        public IServiceProcessInstaller Create()
        {
            return new ServiceProcessInstallerWrapper()
            {
                _instance = new ServiceProcessInstaller()
            };
        }

        /// <summary>
        /// Gets or sets Account property
        /// </summary>
        public ServiceAccount Account
        {
            get
            {
                if (this._instance != null)
                {
                    return this._instance.Account;
                }

                // LocalService is only a fallback when nothing is wrapped; it is not read from any
                // installer.
                return ServiceAccount.LocalService;
            }

            set
            {
                if (this._instance == null)
                {
                    return;
                }
                
                this._instance.Account = value;
            }
        }

        /// <summary>
        /// Gets or sets Username property
        /// </summary>
        public string Username
        {
            get
            {
                if (this._instance != null)
                {
                    return this._instance.Username;
                }

                return string.Empty;
            }

            set
            {
                if (this._instance == null)
                {
                    return;
                }
                
                // Stored without checks; Username and Password are used by ServiceProcessInstaller
                // when Account is ServiceAccount.User.
                this._instance.Username = value;
            }
        }

        /// <summary>
        /// Gets or sets Password property
        /// </summary>
        public string Password
        {
            get
            {
                if (this._instance != null)
                {
                    return this._instance.Password;
                }

                return string.Empty;
            }

            set
            {
                if (this._instance == null)
                {
                    return;
                }
                
                this._instance.Password = value;
            }
        }

        /// <summary>
        /// Gets or sets Instance property
        /// </summary>
        public ServiceProcessInstaller Instance
        {
            get
            {
                return this._instance;
            }
            
            set
            {
                // Replaces the wrapped object, null included; null switches every member to its
                // fallback behavior.
                this._instance = value;
            }
        }
    }
}
