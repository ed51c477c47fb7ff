using System;
using System.Linq;
using QUADARIO.EikonDM.Controller;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Tools.Reg;

namespace QUADARIO.EikonDM.Command
{
    /// <summary>
    ///  Provides a way to register Eikon Common Office Add-ins to Active setup
    /// </summary>
    public class RegisterEikonOfficeCommand : ICommand
    {
        #region Implementation of ICommand

        /// <summary>
        ///  Name of command line in XML
        /// </summary>
        /// <returns></returns>
        public string GetName()
        {
            return "Register Eikon Common Office Active Setup";
        }

        /// <summary>
        ///  Print parameter details
        /// </summary>
        /// <returns></returns>
        public string GetHelp()
        {
            return "_execute=REGISTEREIKONOFFICE _silentMode=1";
        }

        /// <summary>
        ///  Print a sample command line that can use to this library
        /// </summary>
        /// <returns></returns>
        public string GetExample()
        {
            return "This is to register Eikon Common Office Add-ins for new users";
        }

        /// <summary>
        ///  Export to XML Information about the current session
        /// </summary>
        /// <returns></returns>
        public string ExportToXML()
        {
            return string.Empty;
        }

        /// <summary>
        ///  Exec
        /// </summary>
        /// <returns></returns>
        public int Exec(IEikonDM theEikonDM)
        {
            //Dummy implement
            return 0;
        }

        /// <summary>
        ///  Init Data
        /// </summary>
        /// <param name="theEikonDM"></param>
        public void Initialize(IEikonDM theEikonDM)
        {
            //Dummy implement
        }

        /// <summary>Executes the specified the eikon dm.</summary>
        /// <param name="theEikonDM">The eikon dm.</param>
        /// <param name="theUIObject">The UI object.</param>
        /// <returns></returns>
        public int Execute(IEikonDM theEikonDM, UI.IUIObject theUIObject)
        {
            using (var bloc = new BlocLog("RegisterEikonOfficeCommand.Execute"))
            {
                var logger = ObjectProvider.GetInstance<ILogger>();
                try
                {
                    var file = ObjectProvider.GetInstance<IFile>();
                    var path = ObjectProvider.GetInstance<IPath>();
                    var regTool = ObjectProvider.GetInstance<IRegistryTool>();

                    var productManager = ObjectProvider.GetInstance<IProductManager>();
                    //eikonDesktopProduct
                    var mainProduct = productManager.GetCurrentProduct();
                    // Without an installed current product there is no setup cache to register
                    // from, so -2 is returned.
                    if (mainProduct == null)
                    {
                        logger.Trace("Cannot find current product installed on the machine.");
                        return -2;
                    }

                    // The registry view follows the product's Excel target; only "x64",
                    // case-insensitive, selects 64-bit.
                    var is64Bit = String.Compare(mainProduct.EikonXml.ExcelTarget, "x64", StringComparison.OrdinalIgnoreCase) == 0;
                    var regSearchPath = path.Combine(mainProduct.EikonXml.SetupCacheFolder, "Registration");
                    // Only the first match under the Registration folder of the setup cache is
                    // used.
                    var regFilePath = file.SearchFileByPattern(regSearchPath, "Eikon_CommonOffice_ActiveSetup_full.reg", false).FirstOrDefault();
                    if (regFilePath == null)
                    {
                        logger.Trace("Cannot find {0} from {1}.", "Eikon_CommonOffice_ActiveSetup_full.reg", regSearchPath);
                        return -2;
                    }
                    // The reg file is filled in with the setup cache and install folders for the
                    // desktop product before import.
                    var regFileArguments = regTool.PrepareRegFileArguments(mainProduct.EikonXml.SetupCacheFolder, mainProduct.EikonXml.InstallFolder, "DESKTOP", "", "");
                    var actionResult = regTool.InstallFromRegFile(regFilePath, is64Bit, false, regFileArguments, null);
                    // Any failure, including an unexpected exception below, maps to -2, so callers
                    // cannot tell causes apart by code.
                    return actionResult ? 0 : -2;
                }
                catch (Exception e)
                {                    
                    logger.Error("Unexpected error : {0}", e.Message);
                    return -2;
                }
            }
        }
        #endregion
    }
}
