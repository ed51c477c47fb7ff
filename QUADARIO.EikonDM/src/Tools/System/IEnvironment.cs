using System;
using System.Collections.Generic;
using System.Linq;

namespace QUADARIO.EikonDM.Tools.System
{
    #region IEnvironment interface
    /// <summary>
    /// Abstraction layer for Environment class
    /// </summary>
    interface IEnvironment
    {
        /// <summary>
        /// Get environment variable from given variable name
        /// </summary>
        /// <param name="name">variable name</param>
        /// <returns>value of the variable or empty string of a given variable does not exit</returns>
        string GetEnvironmentVariable(string name);

        /// <summary>
        /// Get Machine environment variable from given variable name
        /// </summary>
        /// <param name="name">variable name</param>
        /// <returns>value of the variable or empty string of a given variable does not exit</returns>
        string GetMachineEnvironmentVariable(string name);

        /// <summary>
        /// Set environment variable for current user
        /// </summary>
        /// <param name="name">name of the variable to set</param>
        /// <param name="value">value of the variable to set</param>
        void SetUserEnvironmentVariable(string name, string value);

        /// <summary>
        /// Set user enviornment variable using win32 registry APIs
        /// </summary>
        /// <param name="name">name of the variable</param>
        /// <param name="value">value of the variable</param>
        /// <returns></returns>
        bool SetUserEnvironmentVariableWithRegistry(string name, string value);

        /// <summary>
        /// Get system enviornment variable using win32 registry APIs
        /// </summary>
        /// <param name="name">name of the variable</param>
        /// <returns></returns>
        bool GetSystemEnvironmentVariableWithRegistry(string name, out string value);

		/// <summary>
		/// Set system environment variable
		/// </summary>
		/// <param name="name">name of the variable to set</param>
		/// <param name="value">value of the variable to set</param>
		void SetSystemEnvironmentVariable(string name, string value);

        /// <summary>
        /// Set system enviornment variable using win32 registry APIs
        /// </summary>
        /// <param name="name">name of the variable</param>
        /// <param name="value">value of the variable</param>
        /// <returns></returns>
        bool SetSystemEnvironmentVariableWithRegistry(string name, string value);
        
        /// <summary>
        /// Get the Common Start Menu folder location 
        /// </summary>
        /// <returns>empty string if fail</returns>
        string GetCommonStartMenu();

        /// <summary>
        /// Get the Start Menu folder for current user
        /// </summary>
        /// <returns>empty string if fail</returns>
        string GetStartMenu();

        /// <summary>
        /// Get the machine name
        /// </summary>
        string MachineName { get; }

        /// <summary>
        /// Get a special system or user folder
        /// </summary>
        /// <param name="specialFolder">folder type e.g. Environment.SpecialFolder.AppData</param>
        /// <returns></returns>
        string GetFolderPath(Environment.SpecialFolder specialFolder);

        /// <summary>
        /// Check the current machine is 64 bit operating system
        /// </summary>
        bool Is64BitOperatingSystem { get; }


        /// <summary>
        /// Get current user name
        /// </summary>
        /// <returns></returns>
        string GetCurrentUserName();

        /// <summary>
        /// Get the command line string.
        /// </summary>
        string CommandLine { get; }

        /// <summary>
        /// Gets a value indicating whether the current process is running in user interactive mode. 
        /// </summary>
        bool UserInteractive { get; }

        /// <summary>
        /// Gets the Command line argument of the current application with the given name
        /// </summary>
        /// <param name="name">name of the argument to check</param>
        /// <returns></returns>
        string GetArgument(string name);

        /// <summary>
        /// Get command line arguments as a dictionary
        /// </summary>
        /// <returns>Argument dictionary</returns>
        global::System.Collections.Generic.IDictionary<string, string> GetArguments();

        /// <summary>
        /// Get environment variable from either user, local machine or process 
        /// </summary>
        /// <param name="name">variable to find</param>
        /// <param name="target">which environment to look for the variable</param>
        /// <returns></returns>
        string GetEnvironmentVariable(string name, EnvironmentVariableTarget target);
    }
    #endregion
}
