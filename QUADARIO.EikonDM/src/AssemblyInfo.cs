namespace QUADARIO.EikonDM
{
    /// <summary>
    /// File name and assembly name of an assembly listed in EikonDMAssemblyConfiguration.xml.
    /// </summary>
    public class AssemblyInfo
    {
        public string Filename { get; set; }
        public string Name { get; set; }
    }
}
