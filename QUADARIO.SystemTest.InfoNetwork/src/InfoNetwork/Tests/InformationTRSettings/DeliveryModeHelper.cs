using System;

namespace QUADARIO.SystemTest.InfoNetwork.Tests.InformationTRSettings
{
    /// <summary>
    /// Parses the delivery mode string, whose managing party is the text before the first '-'.
    /// </summary>
    internal static class DeliveryModeHelper
    {
        /// <summary>
        /// Checks that product delivery does not manage by Minerex Calleria. 
        /// Customer or Elektron Hosting delivery are includes to this mode
        /// </summary>
        /// <param name="deliveryMode">Product delivery mode from Kobra</param>
        /// <returns>The status of suitable delivery mode</returns>
        internal static bool IsNotManagedByCyvaVioMode(string deliveryMode)
        {
            // Callers catch these exceptions and report a fallback text instead.
            if (String.IsNullOrWhiteSpace(deliveryMode))
            {
                throw new Exception("Develiery mode is empty.");
            }

            var deliveryModeSplit = deliveryMode.Split(new[] { '-' });

            // A value with no '-' is rejected, so "Customer Managed" alone throws rather than
            // matching.
            if (deliveryModeSplit.Length == 1)
            {
                throw new Exception("Develiery mode is incorrect");
            }

            string managingParty = deliveryModeSplit[0].Trim();

            // Prefix match, ignoring case, on the trimmed first segment; e.g. "Customer Managed -
            // X" returns true.
            return managingParty.StartsWith("Customer Managed", StringComparison.OrdinalIgnoreCase) ||
                managingParty.StartsWith("Elektron Hosting", StringComparison.OrdinalIgnoreCase);
        }
    }
}
