namespace QUADARIO.EikonDM.Tools.IO
{
    /// <summary>
    /// This interface servers as an encapsulation of RtPatch.exe
    /// </summary>
    public interface IDiffTool
    {
        /// <summary>
        /// Applies a diff patch to a source folder.
        /// </summary>
        /// <param name="baseFolder">Base folder to patch</param>
        /// <param name="rtpatchFile">Patch file (.rtpatch) to apply</param>
        /// <returns>returns true if successful. Otherwise, returns false</returns>
        bool RtPatch(string baseFolder, string rtpatchFile);

        /// <summary>
        /// Tells whether long paths can be passed to the patch tool.
        /// </summary>
        bool RTPatchSupportLongPath();
    }   
}
