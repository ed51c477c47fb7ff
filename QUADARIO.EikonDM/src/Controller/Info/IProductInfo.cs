/*
 * Read-only view of one installed product: an active flag, install paths, identifiers, install
 * type, version parts and service settings.
 */
using QUADARIO.EikonDM.Data;

namespace QUADARIO.EikonDM.Controller.Info
{
    public interface IProductInfo
    {
        bool IsActive { get; }
        EikonPath Paths { get; }
        string Name { get; }
        string Id { get; }
        string Uuid { get; }
        string InstallType { get; }
        string InstallName { get; }
        /// <summary>
        /// Version and its parts are strings, so ordering them needs numeric parsing; compared as
        /// strings, "10" sorts before "9".
        /// </summary>
        string Version { get; }
        string Major { get; }
        string Minor { get; }
        string BuildNumber { get; }
        string Revision { get; }
        string CitrixMode { get; }
        string UpdateService { get; }
        string PublicApi { get; }
    }
}
