namespace QUADARIO.EikonDM.Utilities
{
    /// <summary>
    /// What a shortcut file holds: its path, target, arguments, working folder and icon.
    /// </summary>
    public class LinkInformation
    {
        public string Path { get; set; }
        public string Target { get; set; }
        public string Argument { get; set; }
        public string WorkingDirectory { get; set; }
        public string IconPath { get; set; }
        public string IconFile { get; set; }
        public string IconIndex { get; set; }
    }
}
