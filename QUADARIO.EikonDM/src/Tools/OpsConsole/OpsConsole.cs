using System;

namespace QUADARIO.EikonDM.Tools.OpsConsole
{
    /// <summary>
    /// Provides a singleton that tracks the time of the last OPS check.
    /// </summary>
    internal class OpsConsole
    {
        /// <summary>
        /// The Eikon remote setting to store last check time.
        /// </summary>
        private const string lastCheckSetting = "{Temporary}APP.OPSCONSOLE.LASTAPPLIBCHECK";

        /// <summary>
        /// The <see cref="RemoteKobraProvider"/> instance.
        /// </summary>
        private readonly RemoteKobraProvider _remoteProvider;

        /// <summary>
        /// Contains the static instance of the <see cref="OpsConsole"/>.
        /// </summary>
        private static OpsConsole instance;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpsConsole"/> class.
        /// </summary>
        private OpsConsole()
        {
            _remoteProvider = new RemoteKobraProvider();
        }

        /// <summary>
        /// Ensures the singleton instance of the <see cref="OpsConsole"/> is initialized.
        /// </summary>
        private static void Initialize()
        {
            // Lazy and not thread-safe; concurrent first calls can build two instances.
            if (instance == null)
            {
                instance = new OpsConsole();
            }
        }

        /// <summary>
        /// Checks if its the time to do OPS update.
        /// </summary>
        /// <returns>a value indicating if its the time to do OPS update.</returns>
        internal static bool IsTheTimeForUpdate()
        {
            Initialize();
            return instance.IsUpdateTimeMet();
        }

        /// <summary>
        /// Updats last update setting with current time.
        /// </summary>
        internal static void UpdateLastCheckWithNow()
        {
            Initialize();
            DateTime now = DateTime.UtcNow;
            // Saved as local-culture text of a UTC time; IsUpdateTimeMet parses it back with the
            // same culture.
            instance.SetRemoteSetting(lastCheckSetting, now.ToString());
        }

        /// <summary>
        /// The main function to check if its the time to do OPS update.
        /// </summary>
        /// <returns>a value indicating if its the time to do OPS update.</returns>
        private bool IsUpdateTimeMet()
        {
            // An empty value also covers a terminal that cannot be reached, since the provider
            // returns "" then.
            string lastcheck = GetRemoteSetting(lastCheckSetting);

            // If its null of empty or whitespace, we can update.
            if (string.IsNullOrWhiteSpace(lastcheck))
            {
                return true;
            }

            // Check if its more than 1 day, we can update.
            try
            {
                DateTime lastCheckTime = DateTime.Parse(lastcheck);
                DateTime utcNow = DateTime.UtcNow;
                // Parse gives Unspecified kind, which is compared to UtcNow as is. For example, a
                // check 25 hours ago gives 1.04 days, which is due.
                TimeSpan deltaTime = utcNow - lastCheckTime;
                return deltaTime.TotalDays > 1;
            }
            catch (Exception)
            {
                // An unparsable stored time counts as due, so a bad value never blocks updates.
                return true;
            }
        }

        /// <summary>
        /// Sets remtote setting value.
        /// </summary>
        /// <param name="name">The setting name to set.</param>
        /// <param name="value">The setting value to set.</param>
        protected virtual void SetRemoteSetting(string name, string value)
        {
            _remoteProvider.SetProperty(name, value);
        }

        /// <summary>
        /// Gets revoted setting valye.
        /// </summary>
        /// <param name="name">The setting name to get.</param>
        /// <returns>Ther remote setting value.</returns>
        protected virtual string GetRemoteSetting(string name)
        {
            return _remoteProvider.GetProperty(name);
        }
    }
}
