using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using KobraProviderManager;

namespace QUADARIO.EikonDM.Tools
{
    /// <summary>
    /// Provides access to the configuration provider of a running Eikon instance.
    /// </summary>
    internal class RemoteKobraProvider
    {
        /// <summary>
        /// The cached Eikon configuration property provider.
        /// </summary>
        private IKobraPropertyProvider _propertyProvider;

        /// <summary>
        /// Invokes COM API to create binding context object in running object table.
        /// </summary>
        /// <param name="reserved">Reserved</param>
        /// <param name="ppbc">returned object</param>
        /// <returns>Invoking result</returns>
        [DllImport("ole32.dll", EntryPoint = "CreateBindCtx")]
        static extern Int32 CreateBindCtx(uint reserved, out IBindCtx ppbc);

        /// <summary>
        /// Invokes COM API to access running object table to find the FY shared object - Eikon.
        /// </summary>
        /// <param name="reserved">Reserved</param>
        /// <param name="prot">Running object table instance</param>
        [DllImport("ole32.dll", EntryPoint = "GetRunningObjectTable")]
        public static extern void GetRunningObjectTable(int reserved, out IRunningObjectTable prot);

        /// <summary>
        /// Gets running object instance - Eikon.
        /// </summary>
        /// <returns>Eikon instance</returns>
        private static object GetEikonInROT()
        {
            // The HRESULT-free signature leaves rot null on failure, which is checked below.
            IRunningObjectTable rot;
            GetRunningObjectTable(0, out rot);

            if (rot == null)
            {
                return null;
            }

            IEnumMoniker enumMon;
            rot.EnumRunning(out enumMon);
            if (enumMon == null)
            {
                return null;
            }

            enumMon.Reset();
            // A zero pointer tells Next not to report the fetched count; its return of 0 (S_OK)
            // means one moniker was fetched.
            IntPtr pNumFetched;
            pNumFetched = IntPtr.Zero;
            IMoniker[] monikers = new IMoniker[1];
            object instance = null;
            while (enumMon.Next(1, monikers, pNumFetched) == 0)
            {
                IBindCtx bindCtx;
                // A new bind context is made for each moniker only to read its display name.
                CreateBindCtx(0, out bindCtx);

                if (bindCtx != null)
                {
                    String displayName;
                    monikers[0].GetDisplayName(bindCtx, null, out displayName);

                    // Only these two registered names are accepted; the first one found with a
                    // live object wins.
                    if (displayName == "CyvaVioEikon.Eikon" ||
                        displayName == "CyvaVioEikon.TRUserServiceHostV4")
                    {
                        object rotObject;
                        rot.GetObject(monikers[0], out rotObject);

                        if (rotObject != null)
                        {
                            instance = rotObject;
                            break;
                        }
                    }
                }
            }

            return instance;
        }

        /// <summary>
        /// The Eikon configuration provider to read/write properties.
        /// </summary>
        private void initializeProvider()
        {
            // The provider is cached after the first success, while a failed lookup is retried on
            // the next call.
            if (_propertyProvider != null)
            {
                return;
            }

            var instance = GetEikonInROT();

            if (instance == null)
            {
                return;
            }

            var kobraProviderManager = instance as IKobraProviderManager;

            if (kobraProviderManager == null)
            {
                return;
            }

            // get provider
            _propertyProvider = kobraProviderManager.FindProvider("Configuration") as IKobraPropertyProvider;
        }

        /// <summary>
        /// Gets the property value.
        /// </summary>
        /// <param name="name">the property name to get</param>
        /// <returns>property value</returns>
        internal virtual string GetProperty(string name)
        {
            try
            {
                initializeProvider();

                // No running terminal means an empty value, which OpsConsole reads as due.
                if (_propertyProvider == null)
                {
                    return string.Empty;
                }

                string propertyValue = _propertyProvider.GetPropertyValue(name);

                return propertyValue;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Sets the property.
        /// </summary>
        /// <param name="name">the property name to set</param>
        /// <param name="value">the property value to set</param>
        internal virtual void SetProperty(string name, string value)
        {
            try
            {
                initializeProvider();

                if (_propertyProvider == null)
                {
                    return;
                }

                _propertyProvider.SetPropertyValue(name, value);
            }
            catch (Exception) { }
        }
    }
}
