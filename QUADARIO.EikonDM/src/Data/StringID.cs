/*
 * Splits an identifier at its first digit into Prefix and Version and keeps the raw text in Data.
 * For example, ABC123 gives ABC and 123. Text with no digit leaves both parts null, and null input
 * is caught and gives two empty strings.
 */
using System;

namespace QUADARIO.EikonDM.Data
{
    internal class StringID
    {
        public StringID(string stringID)
        {
            SplitData(stringID);
            Data = stringID;
        }

        private void SplitData(string stringID)
        {
            try
            {
                var index = stringID.IndexOfAny("0123456789".ToCharArray());

                if (index < 0)
                {
                    return;
                }

                Prefix = stringID.Substring(0, index);
                Version = stringID.Substring(index);
            }
            catch(Exception)
            {
                Prefix = string.Empty;
                Version = string.Empty;
            }
        }

        public string Prefix { get; private set; }

        public string Version { get; private set; }

        public string Data { get; private set; }
    }
}
