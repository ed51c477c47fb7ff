/*
 * Test subclass carrying a list of per-screen resolution records for display.
 */
using System.Collections.Generic;

namespace QUADARIO.SystemTest.Core.Fxt
{
    public class FxtIndividualScreenResolutionTestTemplate : Test
    {
        public List<FxtIndividualScreenResolutionRecord> FxtIndividualScreenSetResolutionTable { get; set; }
    }
}
