namespace CyvaVio.Desktop.SDK.UI.Properties
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// A strongly-typed resource class for Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("CyvaVio.Desktop.SDK.UI.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        /// <summary>
        /// Looks up a localized string similar to Close.
        /// </summary>
        internal static string Close
        {
            get { return ResourceManager.GetString("Close", resourceCulture); }
        }
    }
}
