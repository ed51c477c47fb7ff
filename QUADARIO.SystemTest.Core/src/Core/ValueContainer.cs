/*
 * Process-wide singleton holding a string-to-string dictionary, created on first access with
 * double-checked locking; the volatile field keeps other threads from seeing a half-built
 * instance. Only creation is locked; reads and writes to Container itself are not.
 */
using System;
using System.Collections.Generic;

namespace QUADARIO.SystemTest.Core
{
    public class ValueContainer
    {
        private static volatile ValueContainer instance;
        private static object syncRoot = new Object();

        private Dictionary<string, string> _container;

        public Dictionary<string, string> Container
        {
            get { return _container; }
        }

        private ValueContainer()
        {
            this._container = new Dictionary<string, string>();
        }

        public static ValueContainer Instance
        {
            get
            {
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
