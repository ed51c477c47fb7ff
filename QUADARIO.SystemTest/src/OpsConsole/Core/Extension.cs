/*
 * Adds an extension that reports whether no two test cases share a Name; an empty sequence counts
 * as unique.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUADARIO.SystemTest.OpsConsole.Interface;

namespace QUADARIO.SystemTest.OpsConsole.Core
{
    public static class Extension
    {
        public static bool IsUniqueName(this IEnumerable<ITestCase> list)
        {
            return list.GroupBy(x => x.Name).All(x => x.Count() == 1);
        }
    }
}
