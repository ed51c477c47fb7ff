namespace QUADARIO.SystemTest.Core
{
    /// <summary>
    /// A test case that provides its own text for the clipboard.
    /// </summary>
    public interface ICustomizableClipboardTestCase
    {
        /// <summary>
        /// Returns the text to copy to the clipboard for this test case.
        /// </summary>
        string GetClipboard();
    }
}
