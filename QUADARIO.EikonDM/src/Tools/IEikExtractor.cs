/*
 * Extracts one source file into a target folder and reports success as a bool.
 */
using QUADARIO.EikonDM.Data;

namespace QUADARIO.EikonDM.Tools
{   
    internal interface IEikExtractor
    {
        bool Extract(string sourceFile, string targetFolder);
    }
}
