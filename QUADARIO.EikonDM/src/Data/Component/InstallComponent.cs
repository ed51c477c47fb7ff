using QUADARIO.EikonDM.Data.Product;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Tools.IO;
using System;

namespace QUADARIO.EikonDM.Data.Component
{
    /// <summary>
    ///     Represents an install component, such as EikonDI, Excel.
    /// </summary>
    public abstract class InstallComponent
    {
        protected readonly IPath PathTool;

        /// <summary>
        ///     Initializes a new instance of the <see cref="InstallComponent" /> class.
        /// </summary>
        /// <param name="setupPath">The setup path.</param>
        protected InstallComponent(string setupPath)
        {
            // Blank paths are rejected before the path tool is asked, so Exist never sees null or
            // whitespace.
            if (string.IsNullOrWhiteSpace(setupPath))
                throw new ArgumentException("setupPath cannot be null or blank string.");
            // The path tool comes from the object provider, so tests can substitute a file system
            // where the setup path exists.
            PathTool = ObjectProvider.GetInstance<IPath>();
            if(PathTool.Exist(setupPath) == false)
                throw new ArgumentException("setupPath is not exists.");
            // CachePath is set only here, so every instance holds a path that existed at
            // construction.
            CachePath = setupPath;
        }

        /// <summary>
        ///     Gets the product.
        /// </summary>
        /// <value>
        ///     The product.
        /// </value>
        public Product.Product Product { get; internal set; }

        /// <summary>
        ///     Gets the cache path.
        /// </summary>
        /// <value>
        ///     The cache path.
        /// </value>
        public string CachePath { get; private set; }

        /// <summary>
        ///     Gets the id.
        /// </summary>
        /// <value>
        ///     The id.
        /// </value>
        /// <remarks>
        ///     Do not use RTTI Extension (GetHashCode)
        /// </remarks>
        public string Id { get; protected set; }

        /// <summary>
        ///     Gets the string identifier.
        /// </summary>
        /// <value>
        ///     String identifier.
        /// </value>
        /// <remarks>
        ///     Do not use RTTI Extension (Name + Version + BuildNumber)
        /// </remarks>
        public string StringId { get; protected set; }

        /// <summary>
        ///     Gets the name.
        /// </summary>
        /// <value>
        ///     The name.
        /// </value>
        public string Name { get; protected set; }

        /// <summary>
        ///     Gets the type.
        /// </summary>
        /// <value>
        ///     The type.
        /// </value>
        public string Type { get; protected set; }

        /// <summary>
        ///     Gets the version.
        /// </summary>
        /// <value>
        ///     The version.
        /// </value>
        public string Version { get; protected set; }

        /// <summary>
        ///     Gets the build number.
        /// </summary>
        /// <value>
        ///     The build number.
        /// </value>
        public string BuildNumber { get; protected set; }

        /// <summary>
        ///     Gets the bitness.
        /// </summary>
        /// <value>
        ///     The bitness.
        /// </value>
        public virtual string Bitness { get; protected set; }

        /// <summary>
        ///     Gets the name of the component friendly version.
        /// </summary>
        /// <value>
        ///     The name of the component friendly version.
        /// </value>
        public string FriendlyVersionName { get; protected set; }

        /// <summary>
        ///     Installs this instance.
        /// </summary>
        /// <returns>Install or not.</returns>
        public abstract bool Install();

        /// <summary>
        ///     Uninstalls this instance.
        /// </summary>
        /// <returns>Uninstall or not.</returns>
        public abstract bool Uninstall();
    }
}
