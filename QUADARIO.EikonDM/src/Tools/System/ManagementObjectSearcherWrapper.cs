/*
 * Wraps a WMI ManagementObjectSearcher built from a query, an optional scope and an optional
 * enumeration timeout, and reads one property from the results as a single comma-joined string.
 * GetProperty runs the query again on each call and matches property names ignoring case. Any
 * exception while querying is logged, and an empty string is returned. Dispose releases the
 * searcher once.
 */
namespace QUADARIO.EikonDM.Tools.System
{
    using global::System;
    using global::System.Management;
    using QUADARIO.EikonDM;

    /// <summary>
    /// Instance class for ManagementObjectSearcher
    /// This class is to support instance creation mechanism that can support unit testing
    /// </summary>
    internal class ManagementObjectSearcherWrapper : IManagementObjectSearcher, IDisposable
    {
        private readonly ManagementObjectSearcher _managementObject;
        private bool _disposed = false;
        
        #region Constructors
        public ManagementObjectSearcherWrapper(string scope, string query)
        {
            _managementObject = new ManagementObjectSearcher(scope, query);
        }

        public ManagementObjectSearcherWrapper(string query)
        {
            _managementObject = new ManagementObjectSearcher(query);
        }

        public ManagementObjectSearcherWrapper(string scope, string query, int miliseconds)
        {
            EnumerationOptions _opt = new EnumerationOptions();
            // The millisecond count becomes the enumeration timeout; 5000 gives a five-second
            // TimeSpan.
            _opt.Timeout = new TimeSpan(0, 0, 0, 0, miliseconds);
            
            _managementObject = new ManagementObjectSearcher(scope,query,_opt);
        }
        #endregion
        public string GetProperty(string property)
        {
            // The logger is fetched outside the try block, so a failure here is not caught below.
            Log.ILogger logger = Factory.ObjectProvider.GetInstance<Log.ILogger>();
            try
            {
                string proprtyValue = string.Empty;
                foreach (ManagementBaseObject relatedManagementObject in _managementObject.Get())
                {
                    foreach (PropertyData propertydata in relatedManagementObject.Properties)
                    {
                        if (string.Compare(property, propertydata.Name, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            // Each match appends its value and a comma; a null value adds only the
                            // comma. Results "A" and "B" build "A,B,".
                            proprtyValue += propertydata.Value + @",";
                        }
                    }
                }
                // Drops the trailing comma, so "A,B," becomes "A,B"; with no matches the empty
                // string is returned as is.
                return proprtyValue.Length > 0 ? proprtyValue.Substring(0, proprtyValue.Length - 1) : proprtyValue;
            }
            catch (Exception e)
            {
                // Only the message is traced, so callers get the same empty string as when nothing
                // matched.
                logger.Trace(e.Message);
            }
            return string.Empty;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls return here, so the searcher is disposed only once.
            if(_disposed) return;
            if (disposing)
            {             
                _managementObject.Dispose();
            }
            _disposed = true;
        } 
    }
}
