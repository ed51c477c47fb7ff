/*
 * Holds one lazily created, process-wide string-to-string dictionary behind a double-checked lock.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;

namespace QUADARIO.SystemTest
{
    /// <summary>
    /// Singleton to hold possible results and test names
    /// </summary>
    internal class ValueContainer
    {
        private static volatile ValueContainer instance;
        private static object syncRoot = new Object();
        private Dictionary<string, string> _container;
        public  Dictionary<string, string> Container
        {
            get { return _container; }
        }

        private ValueContainer()
        {
            _container = new Dictionary<string, string>();
        }

        public static ValueContainer Instance
        {

            get
            {
              // The outer check skips locking once the instance exists; the inner check stops two
              // threads that both saw null from each creating one, and volatile makes the stored
              // instance visible to other threads.
              if (instance == null)
              {
                lock (syncRoot)
                {
                  if (instance == null)
                      instance = new ValueContainer();
                }
              }

              return instance;
           }
       }
    }
}
