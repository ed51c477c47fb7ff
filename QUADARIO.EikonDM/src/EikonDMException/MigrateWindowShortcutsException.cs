/*
 * Message-only InstallationException subtype for the shortcut-migration failure case.
 */
namespace QUADARIO.EikonDM.EikonDMException
{
    class MigrateWindowShortcutsException : InstallationException
    {
        public MigrateWindowShortcutsException(string errorMessage) : base(errorMessage) { }
    }
}
