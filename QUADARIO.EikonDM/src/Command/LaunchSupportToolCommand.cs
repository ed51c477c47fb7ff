/*
 * Launcher command named SUPPORTTOOL whose Run passes the command-line arguments to the launcher's
 * own Run method, which is bound at runtime through dynamic dispatch.
 */
using System;
using System.Reflection;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.System;

namespace QUADARIO.EikonDM.Command
{
    public class LaunchSupportToolCommand : LaunchCommandBase
    {
        private const string EikonSuppportToolArgumentContext = "-context";

        public override string GetName()
        {
            return "SUPPORTTOOL";
        }

        public override string GetHelp()
        {
            return "Launch Eikon Support Tool UI which manage uploading crash dump to EST server";
        }

        public override string GetExample()
        {
            return @"_execute=""SUPPORTTOOL"" _path=""%AppData%\CyvaVio\Eikon User\Cache\LibraryCache\Apps\CYVAVIO.EIKON.SUPPORTTOOL\X.X.X.X\EikonSupportTool.exe"" _launcher=""Namespace.Subnamespace.Classname"" -context=""Dump_desc_date_time.ini""";
        }

        public override string ExportToXML()
        {
            return String.Empty;
        }

        /// <summary>
        /// Any exception is logged and yields -2, including the binder error raised when the
        /// launcher has no Run method that accepts these arguments and returns a value convertible
        /// to int.
        /// </summary>
        protected override int Run(object launcher)
        {
            int ret = -2;
            try
            {
                var arguments = ObjectProvider.GetInstance<IEnvironment>().GetArguments();
             
                ret = ((dynamic)launcher).Run(arguments);
            }
            catch (Exception e)
            {
                LogManager.GetLogger("").Error("{0} ( ) -> runner.Run () throws exception [{1}]", MethodBase.GetCurrentMethod().Name, e.Message);
            }
            return ret;
        }
    }
}
