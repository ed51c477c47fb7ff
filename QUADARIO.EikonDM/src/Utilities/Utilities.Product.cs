using System.Collections.Generic;

namespace QUADARIO.EikonDM.Utilities
{
    public static partial class FileUtilities
    {
        /// <summary>
        /// Whether the installed product's files still match the hashes its setup cache keeps.
        /// </summary>
        public static bool ValidateCheckSum()
        {
            IEikonDM eikonDM = EikonDM.Instance;
            return ValidateCheckSum(eikonDM.CurrentInstallFolder, eikonDM.SetupCacheFolder, new List<string>(eikonDM.CurrentAddonDatabase.Keys));
        }

    }

    public partial class Utilities : IFileUtilities
    {
        public bool ValidateCheckSum()
        {
            return FileUtilities.ValidateCheckSum();
        }
    }
}
