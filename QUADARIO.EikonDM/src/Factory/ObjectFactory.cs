/*
 * Creates objects of one fixed, non-null type by reflection.
 */
using System;
using System.Reflection;

namespace QUADARIO.EikonDM.Factory
{
    internal class ObjectFactory : IObjectFactory
    {
        internal ObjectFactory(Type impltype)
        {
            if (impltype == null)
            {
                throw new ArgumentNullException("impltype");
            }

            ClassType = impltype;
        }

        public Type ClassType{get; private set; }

        public object CreateInstance(object[] args)
        {
            var flags = BindingFlags.CreateInstance|BindingFlags.Instance|BindingFlags.Public|BindingFlags.NonPublic;
            // Public and non-public constructors are eligible; Activator picks the one matching
            // args, and a null or empty array selects the parameterless one.
            return Activator.CreateInstance(ClassType, flags, null, args, null);
        }
    }
}
