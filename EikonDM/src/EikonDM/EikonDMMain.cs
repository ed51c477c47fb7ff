/*
 * Holds a lazily created single instance whose Start builds a fresh starter on every call and
 * returns its result, which startup uses as the exit code.
 */
using QUADARIO.EikonDMEXE;
using QUADARIO.EikonDM.Utils;
using QUADARIO.EikonDM.Utilities;


namespace QUADARIO.EikonDM
{
    class EikonDMMain
    {
        static EikonDMMain _instance = null;

        public static EikonDMMain Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new EikonDMMain();
                }
                return _instance;
            }
        }
        public int Start()
        {
            EikonDMStarter eikonDMMStarter = new EikonDMStarter();
            return eikonDMMStarter.Start();
        }
    }
}
