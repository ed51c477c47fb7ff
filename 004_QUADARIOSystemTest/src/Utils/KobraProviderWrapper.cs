namespace QUADARIO.SystemTest.Utils
{
    /// <summary>
    /// Instance access to the configuration store's properties.
    /// </summary>
    public class KobraProviderWrapper
    {
        public string GetProperty(string name)
        {
            return Kobra.GetKobraConfigPropertyValue(name);
        }
    }
}
