/*
 * Test subclass carrying a list of video adapter details for display.
 */
using System.Collections.Generic;
using QUADARIO.SystemTest.Core;

namespace QUADARIO.SystemTest.Core.Fxt
{
    public class FxtVideoAdapterTestTemplate : Test
    {
        public List<VideoAdapterDetails> FxtVideoAdapterDisplayTable { get; set; }
    }
}
