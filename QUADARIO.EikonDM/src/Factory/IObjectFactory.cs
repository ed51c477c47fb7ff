/*
 * Creates objects of ClassType from an argument array, returned as object for the caller to cast.
 */
using System;

namespace QUADARIO.EikonDM.Factory
{
    public interface IObjectFactory
    {
        Type ClassType { get; }
        Object CreateInstance(Object[] args);
    }
}
