/*
 * Pairs a key name with a list of RegistryValue entries that callers assign after construction.
 */
using System;
using System.Collections.Generic;

namespace QUADARIO.SystemTest.AutoFix
{
    public class RegistyKey
    {
        public String Name { get; set;}
        public List<RegistryValue> Values { get; set;}
        
        /// <summary>
        /// Only Name is set here, so Values stays null until a caller assigns a list.
        /// </summary>
        public RegistyKey(String keyname)
        {
            this.Name = keyname;
        }
    }
}
