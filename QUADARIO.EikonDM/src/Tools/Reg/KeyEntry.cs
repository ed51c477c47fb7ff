using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace QUADARIO.EikonDM.Tools.Reg
{
    /// <summary>
    /// A snapshot of a registry key and its values, with flags marking what should be deleted.
    /// </summary>
    public class KeyEntry
    {
        public KeyEntry()
        {
            Values = new List<ValueEntry>();
        }

        public KeyEntry(KeyEntry entry) : this()
        {
            MarkAsDeleted = entry.MarkAsDeleted;
            FullPath = entry.FullPath;

            // Only the list is copied. ValueEntry is a struct, so the entries are copied, but any
            // reference held in Object is shared.
            Values.AddRange(entry.Values);
        }

        /// <summary>
        /// True if the related registry entry should be deleted, sometime later.
        /// </summary>
        public bool MarkAsDeleted { get; set; }

        /// <summary>
        /// Registry key path
        /// </summary>
        public string FullPath { get; set; }

        /// <summary>
        /// Value stored in the entry
        /// </summary>
        public List<ValueEntry> Values { get; set; }

        /// <summary>
        /// Value in the key entry
        /// </summary>
        public struct ValueEntry
        {
            /// <summary>
            /// Name of the value
            /// </summary>
            public string Name;

            /// <summary>
            /// Object content of the value
            /// </summary>
            public object Object;

            /// <summary>
            /// The type of the value
            /// </summary>
            public RegistryValueKind Kind;

            /// <summary>
            /// True if the related registry value should be deleted.
            /// </summary>
            public bool MarkAsDeleted;
        }
    }
}
