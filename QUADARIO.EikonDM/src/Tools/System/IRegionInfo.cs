namespace QUADARIO.EikonDM.Tools.System
{
    #region IRegionInfo interface
    /// <summary>
    /// Abstraction layer for RegionInfo class
    /// </summary>
    interface IRegionInfo
    {
        /// <summary>
        /// Get current machine region name
        /// </summary>
        string GetCurrentRegionName();
    }
    #endregion
}
