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
    ///  Provides a way to register the Insertlink add-in to Active setup
    /// </summary>
    public class RegisterInsertlinkCommand : ICommand
    {
        #region Implementation of ICommand

        public string GetName()
        {
            return "Register Insertlink Active Setup";
        }

        public string GetHelp()
        {
            return "_execute=REGISTERINSERTLINK _silentMode=1";
        }

        public string GetExample()
        {
            return "This is to register the Insertlink add-in for new users";
        }

        public string ExportToXML()
        {
            return string.Empty;
        }

        public int Exec(IEikonDM theEikonDM)
        {
            return 0;
        }

        public void Initialize(IEikonDM theEikonDM)
        {
        }

        /// <summary>Executes the specified the eikon dm.</summary>
        /// <param name="theEikonDM">The eikon dm.</param>
        /// <param name="theUIObject">The UI object.</param>
        /// <returns></returns>
        public int Execute(IEikonDM theEikonDM, UI.IUIObject theUIObject)
        {
            using (var bloc = new BlocLog("RegisterInsertlinkCommand.Execute"))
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

                    // The Insertlink add-on's registration files sit in its own folder of the setup
                    // cache; without it installed there is nothing to register.
                    var insertlink = mainProduct.AddOnComponents == null ? null : mainProduct.AddOnComponents.FirstOrDefault(component => component.StringId.StartsWith("INSL"));
                    if (insertlink == null)
                    {
                        logger.Trace("Cannot find the Insertlink add-on installed on the machine.");
                        return -2;
                    }

                    // The registry view follows the product's Excel target; only "x64",
                    // case-insensitive, selects 64-bit.
                    var is64Bit = String.Compare(mainProduct.EikonXml.ExcelTarget, "x64", StringComparison.OrdinalIgnoreCase) == 0;
                    var regSearchPath = path.Combine(mainProduct.EikonXml.SetupCacheFolder, insertlink.StringId, "Registration");
                    // Only the first match under the Registration folder of the setup cache is
                    // used.
                    var regFilePath = file.SearchFileByPattern(regSearchPath, "Insertlink_Registration_ActiveSetup_full.reg", false).FirstOrDefault();
                    if (regFilePath == null)
                    {
                        logger.Trace("Cannot find {0} from {1}.", "Insertlink_Registration_ActiveSetup_full.reg", regSearchPath);
                        return -2;
                    }
                    var regFileArguments = regTool.PrepareRegFileArguments(mainProduct.EikonXml.SetupCacheFolder, mainProduct.EikonXml.InstallFolder, "INSL", "", "");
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
