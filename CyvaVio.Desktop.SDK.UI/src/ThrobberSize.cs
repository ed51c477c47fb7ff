namespace CyvaVio.Desktop.SDK.UI
{
    /// <summary>
    /// The size of a <see cref="Throbber"/>: Small shows the small squares, any other value the
    /// large circles.
    /// </summary>
    public enum ThrobberSize
    {
        Small,
        MEDIUM
    }
}
