/*
 * Reads an AssemblyInfo for the assembly file found at the given path.
 */
namespace QUADARIO.EikonDM.Utilities
{
    internal interface IAssemblyValidator
    {
        AssemblyInfo GetTargetAssemblyInfo(string path);
    }
}
