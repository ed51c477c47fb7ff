namespace QUADARIO.SystemTest.Utils
{
    /// <summary>
    /// The configuration store's instance access (EikonWrapper) under the name and call the
    /// network tests use.
    /// </summary>
    public class KobraProviderWrapper : EikonWrapper
    {
        public string GetProperty(string name)
        {
            return GetKobraConfigPropertyValue(name);
        }
    }
}
