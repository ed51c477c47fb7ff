/*
 * Adapts a delegate to IObjectFactory: CreateInstance forwards the argument array to it, returning
 * null if none was given, while ClassType reports the supplied type.
 */
using System;

namespace QUADARIO.EikonDM.Factory
{
    internal class DelegateFactory : IObjectFactory
    {
        public Type ClassType { get; private set; }

        private readonly Func<object[], object> _factorydel;
        internal DelegateFactory(Func<object[], object> factorydel, Type impltype)
        {
            _factorydel = factorydel;
            ClassType = impltype;
        }

        public object CreateInstance(object[] args)
        {
            return _factorydel == null ? null : _factorydel(args);
        }
    }
 }
