/*
 * Keeps a registry that maps interface types to object factories, plus a cache of singleton
 * instances stored under the interface they were requested as. The two register methods install
 * either a type-based or a delegate-based factory for an interface. Each successful registration
 * clears the cached singletons for that interface, so later lookups rebuild from the new factory.
 * CreateInstance builds a fresh object on every call. GetInstance first reuses a cached singleton,
 * either for the same interface or for another registered interface whose implementation class
 * also implements the requested one, and otherwise creates a new instance and caches it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QUADARIO.EikonDM.Factory
{
    /// <summary>
    /// 对象提供类
    /// </summary>
    public class ObjectProvider
    {
        /// <summary>
        /// 由类型对象依次保存接口类型，单实例对象
        /// </summary>
        private static readonly List<ObjectTag> Singletons = new List<ObjectTag>();
        /// <summary>
        /// 由类型对象依次保存类型，对象生成工厂
        /// </summary>
        private static readonly Dictionary<Type, IObjectFactory> Implmaps = new Dictionary<Type, IObjectFactory>();
        /// <summary>
        /// 获取与接口类型对应的单实例
        /// </summary>
        /// <typeparam name="T">接口类型</typeparam>
        /// <param name="args">对应接口类型构建单实例的参数</param>
        /// <returns>与接口类型对应的单实例</returns>
        public static T GetInstance<T>(params object[] args) where T : class
        {
            Type interfacetype = typeof(T);
            // Only interface types are served; any other type argument yields null without
            // touching either collection.
            if (!interfacetype.IsInterface || Singletons == null || Implmaps == null)
                return null;
            // Invalid tags are purged first, which guarantees that tag.Interface is non-null for
            // the IsEquivalentTo lookups that follow.
            Singletons.RemoveAll(tag => tag.Interface == null ||
                                    tag.Object == null ||
                                    !tag.Interface.IsInterface ||
                                    !tag.Interface.IsInstanceOfType(tag.Object));
            // ObjectTag is a struct, so when nothing matches, FirstOrDefault returns a default tag
            // whose Object is null instead of throwing.
            object @object = Singletons.FirstOrDefault(tag => tag.Interface.IsEquivalentTo(interfacetype)).Object;
            if (@object != null)
                return (T)@object;
            // Collects the other interface keys whose factory ClassType also implements T.
            // Example: IB is registered with class C, which implements both IA and IB. Once
            // GetInstance<IB>() has cached a C, GetInstance<IA>() with no IA tag finds IB here and
            // reuses that C, even if IA itself has no mapping.
            var isolatedtypes = Implmaps.Where(pair => pair.Key != null &&
                                                       pair.Value != null &&
                                                       !interfacetype.IsEquivalentTo(pair.Key) &&
                                                       interfacetype.IsAssignableFrom(pair.Value.ClassType)).Select(pair => pair.Key);
            foreach (Type isolatedtype in isolatedtypes)
            {
                @object = Singletons.FirstOrDefault(tag => tag.Interface.IsEquivalentTo(isolatedtype)).Object;
                if (@object != null)
                    break;
            }
            T instance;
            if (@object != null)
            {
                instance = (T)@object;
            }
            else
            {
                instance = CreateInstance<T>(args);
            }
            // A reused or newly created instance is recorded under T, so the next call returns at
            // the early exit. A null result is not cached, so a failed creation is tried again on
            // the next call.
            if (instance != null)
            {
                ObjectTag tag = new ObjectTag { Interface = interfacetype, Object = instance };
                Singletons.Add(tag);
            }
            return instance;
        }
        /// <summary>
        /// 使用对象工厂创建对象
        /// </summary>
        /// <typeparam name="T">接口类型</typeparam>
        /// <param name="args">对应接口类型构建单实例的参数</param>
        /// <returns>与接口类型对应的对象</returns>
        public static T CreateInstance<T>(params object[] args)
        {
            Type acquiringtype = typeof(T);
            // Entries with a null factory are dropped before the search.
            Type[] disabledtypes = Implmaps.Where(pair => pair.Key == null || pair.Value == null).Select(pair => pair.Key).ToArray();
            foreach (Type impltype in disabledtypes)
                Implmaps.Remove(impltype);
            // Matched by an IsEquivalentTo scan instead of a key lookup; a missing mapping gives a
            // default pair whose Value is null.
            IObjectFactory factory = Implmaps.FirstOrDefault(pair => pair.Key.IsEquivalentTo(acquiringtype)).Value;
            if (factory == null)
                return default(T);
            T instance;
            try
            {
                instance = (T)factory.CreateInstance(args);
            }
            catch(Exception exception)
            {
                instance = default(T);
            }
            return instance;
        }
        /// <summary>
        /// 导入接口类型与实现类型的映射
        /// </summary>
        /// <typeparam name="T">接口类型</typeparam>
        /// <param name="impltype">实现类型</param>
        /// <param name="replace">类型映射时是否替换现有映射</param>
        /// <returns>是否导入成功</returns>
        public static bool RegisterImplType<T>(Type impltype, bool replace = false) where T : class
        {
            Type interfacetype = typeof(T);
            // A null impltype with replace set to true unregisters T. Its cached singletons are
            // dropped, and the result says whether a mapping was actually removed.
            if (impltype == null)
            {
                if (replace)
                {
                    Singletons.RemoveAll(tag => tag.Interface != null && tag.Interface.IsEquivalentTo(interfacetype));
                    return Implmaps.Remove(interfacetype);
                }
                else
                    return false;
            }
            // Interfaces and types that do not implement T are rejected without changing any
            // state.
            if (!(impltype.IsClass || impltype.IsValueType) || !interfacetype.IsAssignableFrom(impltype))
                return false;
            IObjectFactory factory = Implmaps.FirstOrDefault(pair => pair.Key.IsEquivalentTo(interfacetype)).Value;
            // An existing mapping is kept unless replace is true.
            if (factory != null && !replace)
                return false;
            ObjectFactory newfactory = new ObjectFactory(impltype);
            // Both branches evict T's cached singletons, so GetInstance<T> cannot return an object
            // from the old factory. Tags stored under other interfaces stay in place.
            if (factory != null)
            {
                Singletons.RemoveAll(tag => tag.Interface != null && tag.Interface.IsEquivalentTo(interfacetype));
                Implmaps[interfacetype] = newfactory;
            }
            else
            {
                Singletons.RemoveAll(tag => tag.Interface != null && tag.Interface.IsEquivalentTo(interfacetype));
                Implmaps.Add(interfacetype, newfactory);
            }
            return true;
        }
        /// <summary>
        /// 导入接口类型与实现对象工厂方法的映射
        /// </summary>
        /// <typeparam name="T">接口类型</typeparam>
        /// <param name="factory">实现对象工厂方法</param>
        /// <param name="classtype">创建对象的类型</param>
        /// <param name="replace">类型映射时是否替换现有映射</param>
        /// <returns>是否导入成功</returns>
        public static bool RegisterFactoryFunc<T>(Func<object[], object> factory, Type classtype, bool replace = false) where T : class
        {
            Type interfacetype = typeof(T);
            // Follows the same unregistration rule as RegisterImplType. Unlike that method,
            // classtype is not checked against T here.
            if (factory == null || classtype == null)
            {
                if (replace)
                {
                    Singletons.RemoveAll(tag => tag.Interface != null && tag.Interface.IsEquivalentTo(interfacetype));
                    return Implmaps.Remove(interfacetype);
                }
                else
                    return false;
            }
            IObjectFactory prevfactory = Implmaps.FirstOrDefault(pair => pair.Key.IsEquivalentTo(interfacetype)).Value;
            if (prevfactory != null && !replace)
                return false;
            DelegateFactory newfactory = new DelegateFactory(factory, classtype);
            if (prevfactory != null)
            {
                Singletons.RemoveAll(tag => tag.Interface != null && tag.Interface.IsEquivalentTo(interfacetype));
                Implmaps[interfacetype] = newfactory;
            }
            else
            {
                Singletons.RemoveAll(tag => tag.Interface != null && tag.Interface.IsEquivalentTo(interfacetype));
                Implmaps.Add(interfacetype, newfactory);
            }
            return true;
        }

        /// <summary>
        /// Pairs the interface an instance was requested as with that instance; it is built only by
        /// the object initializer in GetInstance.
        /// </summary>
        internal struct ObjectTag
        {
            internal Type Interface;
            internal object Object;
        }
    }
}
