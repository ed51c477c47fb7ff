using System;
using System.Linq;

namespace QUADARIO.EikonDM.Tools.System
{
    #region IFileVersionInfo interface
    /// <summary>
    /// Abstraction layer for FileVersionInfo class
    /// </summary>
    interface IFileVersionInfo
    {
        /// <summary>
        /// Get File Version Information from a given file name
        /// </summary>
        /// <param name="fileName">name of the file</param>
        /// <returns>File Version Information</returns>
        IFileVersionInfo GetVersionInfo(string fileName);


		/// <summary>
		/// Gets the file description of the process
		/// </summary>
		string FileDescription { get; }

		/// <summary>
		/// Gets File name original
		/// </summary>
		string OriginalFilename { get; }

        /// <summary>
        /// Gets file version string
        /// </summary>
        string FileVersion { get; }
    }
    #endregion
}
