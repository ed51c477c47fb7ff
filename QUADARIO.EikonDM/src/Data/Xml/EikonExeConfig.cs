/*
 * A serializable type that declares no members.
 */
using System;

namespace QUADARIO.EikonDM.Data.Xml
{
    [Serializable]
    public class EikonExeConfig
    {
    }
}
