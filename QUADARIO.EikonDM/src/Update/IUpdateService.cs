/*
 * Manages an update service: presence and log-on privilege checks, install, image path and display
 * text updates, messages and stop. Results come back as int or Boolean.
 */
using System;

namespace QUADARIO.EikonDM.Update
{
    interface IUpdateService
    {
        bool IsEikonUpdateServiceLogOnHasPrivilege();
        bool IsInstalled();
        int Install();
        String Path { set; }
        Boolean UpdateImagePath(string imagePath);
        Boolean UpdateDisplayNameAndDescription();
        int ExecuteMessage(string message, bool addEnvironmentVariable = true);
        int StopService();
        
    }
}
