/*
 * Describes one product: whether it is active, its paths, identity strings, version parts, and
 * mode and service settings kept as strings. All setters are internal, so outside this assembly it
 * is read-only.
 */
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.Tools;

namespace QUADARIO.EikonDM.Controller.Info
{
    internal class ProductInfo : IProductInfo
    {
        /// <summary>
        /// Leaves every property at its default, false for IsActive and null for the rest, until
        /// internal code assigns them.
        /// </summary>
        public ProductInfo()
        {
        }

        public bool IsActive
        {
            get; internal set;
        }

        public EikonPath Paths
        {
            get; internal set;
        }

        public string Name
        {
            get; internal set;
        }

        public string Id
        {
            get; internal set;
        }

        public string Uuid
        {
            get; internal set;
        }

        public string InstallType
        {
            get; internal set;
        }

        public string InstallName
        {
            get; internal set;
        }

        /// <summary>
        /// Version is stored apart from Major, Minor, Revision and BuildNumber; nothing here keeps
        /// them consistent.
        /// </summary>
        public string Version
        {
            get; internal set;
        }

        public string Major
        {
            get; internal set;
        }

        public string Minor
        {
            get; internal set;
        }

        public string Revision
        {
            get; internal set;
        }

        public string BuildNumber
        {
            get; internal set;
        }

        public string CitrixMode
        {
            get; internal set;
        }

        public string UpdateService
        {
            get; internal set;
        }

        public string PublicApi
        {
            get; internal set;
        }
    }
}
