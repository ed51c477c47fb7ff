namespace QUADARIO.EikonDM.Data
{
    public static partial class Constants
    {
        /// <summary>
        /// The setting sources by the name the DBU configuration uses (see SettingSourceName).
        /// </summary>
        public static class Store
        {
            public const string Machine = SettingSourceName.Machine;
            public const string LocalOverride = SettingSourceName.LocalOverride;
        }

        /// <summary>
        /// The DACS parameter names by the name the DBU configuration uses (see ParamName).
        /// </summary>
        public static class Parameter
        {
            public const string DACS_PERMISSIONPROXY_PORT = ParamName.DACS_PERMISSIONPROXY_PORT;
            public const string DACS_PERMISSIONSERVICE_PORT = ParamName.DACS_PERMISSIONSERVICE_PORT;
            public const string DACS_USERNAME = ParamName.DACS_USERNAME;
            public const string DACS_POSITION = ParamName.DACS_POSITION;
            public const string DACS_SITEID = ParamName.DACS_SITEID;
            public const string DACS_SERVERS = ParamName.DACS_SERVERS;
            public const string DACS_USERV = ParamName.DACS_USERV;
            public const string DACS_SERVICE = ParamName.DACS_SERVICE;
            public const string DACS_NETWORK = ParamName.DACS_NETWORK;
            public const string DACS_DAEMON = ParamName.DACS_DAEMON;
            public const string DACS_AUTO_SNKD = ParamName.DACS_AUTO_SNKD;
            public const string DACS_AUTO_TIMEOUT = ParamName.DACS_AUTO_TIMEOUT;
            public const string DACS_FORCE_LOWERCASE = ParamName.DACS_FORCE_LOWERCASE;
        }
    }
}
