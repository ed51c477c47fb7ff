/*
 * Enables or disables a product's public API: IsSupported reads the product's "PublicAPI" feature
 * flag, Install applies a registration file and then prepends the product's bin folder to the
 * system PATH, and Uninstall removes the registration and strips that folder back out of PATH.
 * Both operations find the registration file through GetRegFile, return 0 on success and -2 on any
 * failure, and only change PATH after the registration step has succeeded.
 */
using System;
using System.Linq;
using QUADARIO.EikonDM.Data.Product;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Tools;
using QUADARIO.EikonDM.Tools.Extension;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Tools.System;
using QUADARIO.EikonDM.Data.Xml;

namespace QUADARIO.EikonDM.Controller.PublicAPI
{
    class PublicAPIInstaller
    {
        private Product4X _product = null;

        internal PublicAPIInstaller(Product4X product)
        {
            this._product = product;
        }

        /// <summary>
        /// False when there is no product, no feature list, or no feature named "PublicAPI";
        /// otherwise true only when the feature's value, converted with "false" and "true" as its
        /// two outcomes, equals "true".
        /// </summary>
        internal bool IsSupported
        {
            get
            {
                if ((this._product == null) || (this._product.EikonXml.Features == null))
                {
                    return false;
                }

                //Check whether feature PublicAPI exists
                EikonFeatureNode eikonFeatureNode_PublicAPI = this._product.EikonXml.Features.FirstOrDefault(item => item.Name == "PublicAPI");

                //If there is no PublicAPI feature, not supported
                if (eikonFeatureNode_PublicAPI == null)
                {
                    return false;
                }

                //If PublicAPI feature is true, supported. Otherwise not supported.
                return ((eikonFeatureNode_PublicAPI.Value.GetNotLocalizedBooleanValue("false", "true") == "true") ? true : false);
            }
        }

        internal int Install()
        {
            ILogger ilog = ObjectProvider.GetInstance<ILogger>();

            EikonDMRegFile eikonDMRegFile = this.GetRegFile();
            // The || short-circuits, so a missing registration file returns -2 without calling
            // Install, and a nonzero Install result also returns -2; PATH is left untouched in
            // both cases.
            if ((eikonDMRegFile == null) || (eikonDMRegFile.Install(this._product) != 0))
            {
                return -2;
            }

            //Add the folder "%EIKONDESKTOP_HOME%\Bin" to PATH
            ISystemTool iSystemTool = ObjectProvider.GetInstance<ISystemTool>();

            string path;
            if (iSystemTool.GetSystemEnvironmentVariable("PATH", out path) == false)
            {
                ilog.Error("Cannot read value of PATH from System Environment.");
                return -2;
            }
            // For example, BinFolder "C:\P\Bin" and PATH "C:\Windows" give "C:\P\Bin;C:\Windows".
            // The value is prepended without checking whether it is already present, so each call
            // adds another copy.
            string binFolder = this._product.ProductInfo.Paths.BinFolder + ";";
            path = binFolder + path;

            ilog.Information("The new path value is " + path);
            iSystemTool.SetSystemEnvironmentVariable("PATH", path);
            return 0;
        }

        internal int Uninstall()
        {
            ILogger ilog = ObjectProvider.GetInstance<ILogger>();

            EikonDMRegFile eikonDMRegFile = this.GetRegFile();
            if ((eikonDMRegFile == null) || (eikonDMRegFile.Uninstall(this._product) != 0))
            {
                return -2;
            }

            //Delete the folder "%EIKONDESKTOP_HOME%\Bin" from PATH
            ISystemTool iSystemTool = ObjectProvider.GetInstance<ISystemTool>();

            string path;
            if (iSystemTool.GetSystemEnvironmentVariable("PATH", out path) == false)
            {
                ilog.Error("Cannot read value of PATH from System Environment.");
                return -2;
            }
            string binFolder = this._product.ProductInfo.Paths.BinFolder + ";";
            // Replace removes every occurrence of the folder followed by ";", so
            // "C:\P\Bin;C:\Windows" becomes "C:\Windows".
            path = path.Replace(binFolder, "");

            ilog.Information("The new path value is " + path);
            iSystemTool.SetSystemEnvironmentVariable("PATH", path);
            return 0;
        }

        private EikonDMRegFile GetRegFile()
        {
            ILogger ilog = ObjectProvider.GetInstance<ILogger>();
            // The path resolves to SetupFolder\Registration\Eikon_PublicAPI_Registration_full.reg.
            // A missing file is logged and returns null, which both callers turn into -2.
            string RegFile = ObjectProvider.GetInstance<IPath>().Combine(new string[] {this._product.ProductInfo.Paths.SetupFolder,
                                                                                        "Registration",
                                                                                        "Eikon_PublicAPI_Registration_full.reg"});
            if (!ObjectProvider.GetInstance<IFile>().Exists(RegFile))
            {
                ilog.Error("The registry file cannot be found : " + RegFile);
                return null;
            }

            return new EikonDMRegFile(RegFile);
        }
    }
}
