namespace QUADARIO.SystemTest.Core
{
    /// <summary>
    /// The report header values, from the running system test and its host.
    /// </summary>
    public class DocumentDataProvider : IDocumentDataProvider
    {
        /// <summary>
        /// "" for a name it does not know or a value the host does not have.
        /// </summary>
        public string GetData(string name)
        {
            var proxy = SystemTestProxy.Instance;
            var product = proxy.EikonDMInfo == null ? null : proxy.EikonDMInfo.Product;
            switch (name)
            {
                case DocumentDataNames.SystemTestVersion:
                    return proxy.Version;
                case DocumentDataNames.ProductName:
                    return product == null ? string.Empty : product.Name ?? string.Empty;
                case DocumentDataNames.ProductVersion:
                    return product == null ? string.Empty : product.Version ?? string.Empty;
                case DocumentDataNames.DataCenter:
                    return proxy.DataCenter;
                case DocumentDataNames.RunningMode:
                    // A running mode given on the command line overrides the auto/manual one.
                    return SystemTestProxy.GetCommandLineArgument("_runningMode", string.Empty);
                default:
                    return string.Empty;
            }
        }
    }
}
