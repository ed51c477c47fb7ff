namespace QUADARIO.EikonDM.Tools.System
{
    #region IRuntimeTool Interface
    /// <summary>
    /// IRuntimeTool Interface
    /// </summary>
    public interface IRuntimeTool
    {
        /// <summary>
        /// Releases all references to the specified Runtime Callable Wrapper
        /// </summary>
        /// <param name="o"></param>
        void MarshalFinalReleaseComObject(object o);
    }
    #endregion
}
