/*
 * Contract for looking up a document data value by its string name.
 */
namespace QUADARIO.SystemTest.Core
{
    public interface IDocumentDataProvider
    {
        string GetData(string name);
    }
}
