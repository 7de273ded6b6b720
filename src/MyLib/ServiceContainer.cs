/*
 * Holds one process-wide pair of Castle Windsor containers. The parent is built from the XML in
 * the "castle" configuration section; if that fails, the error is logged and an empty container is
 * used. An empty child, attached to the parent, takes components registered in code through
 * AddComponent. Lookups by type or key try the parent first and then the child, and GetAll merges
 * the results of both. Instance builds the pair lazily under a lock, and ClearInstance drops the
 * cached instance so the next Instance call builds a new one.
 */
using System;
using System.Collections.Generic;
using Castle.Core.Resource;
using Castle.Windsor.Configuration.Interpreters;
using Castle.Windsor;
using Castle.Core;
using Castle.MicroKernel.Registration;

namespace MyLib 
{
    /// <summary>
    /// 容器服务
    /// </summary>
    public class ServiceContainer
    {
        private static ServiceContainer _inst = null;
        /// <summary>
        /// Public lock object that guards the creation of the singleton.
        /// </summary>
        public static object obj = new object();

        private IWindsorContainer _container = null;
        private IWindsorContainer _childContainer = null;

        public static ServiceContainer Instance()
        {
            // The lock makes concurrent first callers share one instance instead of each building
            // a container pair.
            lock (obj)
            {
                if (_inst == null)
                    _inst = new ServiceContainer();
                return _inst;
            }
        }

        /// <summary>
        /// 清除内存中已加载的_inst
        /// </summary>
        public static void ClearInstance()
        {
            // Only the cached reference is dropped; containers already handed out stay usable and
            // are not disposed here.
            _inst = null;
        }

        internal ServiceContainer()
        {
            try
            {

                string configSection = ConfigurationManager.GetSection("castle");
                XmlStringConfigResource r = new XmlStringConfigResource(configSection);
               
                // Any failure here, whether reading the section, parsing the XML or setting up
                // components, leads to the catch block, which uses an empty parent.
                _container = new WindsorContainer(new XmlInterpreter(r));
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
                _container = new WindsorContainer();
            }
            _childContainer = new WindsorContainer();
            // Attaching the child lets components registered in the child take their dependencies
            // from the parent.
            _container.AddChildContainer(_childContainer);
        }

        /// <summary>
        /// 添加子容器的部件
        /// </summary>
        /// <param name="key"></param>
        /// <param name="serviceType"></param>
        /// <param name="classType"></param>
        public void AddComponent(string key, Type serviceType, Type classType)
        {
            //容器中没有用户自己设置的service
            if (_childContainer != null)
            {
                // A key that either container already holds is not added again. Configured
                // components win, and a duplicate key is ignored without any error. The child's
                // kernel also looks in its parent, and no instance is made to find out.
                if (!_childContainer.Kernel.HasComponent(key))
                {
                    // The component is registered under key for serviceType with Windsor's default
                    // lifestyle, which is singleton.
                    _childContainer.Register(Component.For(serviceType).ImplementedBy(classType).Named(key));
                }
            }
        }

        /// <summary>
        /// 组件容器
        /// </summary>
        public IWindsorContainer Container
        {
            get { return _container; }
        }

        /// <summary>
        /// 子容器
        /// </summary>
        public IWindsorContainer ChildContainer
        {
            get { return _childContainer; }
        }

        /// <summary>
        /// 获取服务对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T GetService<T>() where T : class
        {
            // An empty id means resolve by type; a missing service raises AppException with code
            // ELIBA012 rather than returning null.
            T t = GetService<T>("");
            if (t == null)
            {
                throw new AppException("ELIBA012", "Can not found the implementation of the interface {0}.", typeof(T).ToString());
            }
            return t;
        }

        /// <summary>
        /// 获取服务对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T Resolve<T>() where T : class
        {
            // The same lookup as GetService<T>(), but a missing service returns null instead of
            // throwing.
            T t = GetService<T>("");
            return t;
        }

        /// <summary>
        /// 获取服务对象
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public object Resolve(string id)
        {
            object t = null;
            try
            {
                // Windsor throws when the key is unknown. The failure is caught, the child is
                // tried, and any error there is ignored too, so this returns null.
                t= _container.Resolve<object>(id);
            }
            catch
            {
                if (t == null && _childContainer != null)
                {
                    try
                    {
                        t = _childContainer.Resolve<object>(id);
                    }
                    catch
                    {
                    }
                }
            }
            return t;
        }

        /// <summary>
        /// 获取服务对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="id">用于区分实现同一个接口的服务Provider</param>
        /// <returns></returns>
        public T GetService<T>(string id)  where T : class
        {

            T t = default(T);
            if (id == null || id == "")
            {
                // HasComponent is checked first, so a type that is not registered gives null
                // instead of a Windsor exception. When both containers have the type, the parent
                // wins.
                t = _container.Kernel.HasComponent(typeof(T)) ? _container.Resolve<T>() : null;
                if (t == null && _childContainer != null)
                {
                    t = _childContainer.Kernel.HasComponent(typeof(T)) ? _childContainer.Resolve<T>() : null;   
                }
            }
            else
            {
                try
                {
                    // A lookup by key tries the parent first and, if that throws, the child. An
                    // exception from the child propagates to the caller.
                    t = _container.Resolve<T>(id);
                }
                catch
                {
                    if (t == null && _childContainer != null)
                    {
                        t = _childContainer.Resolve<T>(id);
                    }
                    else
                    {
                        throw;
                    }
                }
            }

            return t;
        }

        /// <summary>
        /// 获取服务对象，如果不存在则返回默认值
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="defaultType">找不到服务时使用的默认对象</param>
        /// <returns></returns>
        public T GetService<T>(T defaultType) where T: class 
        {
            // The container is checked first and defaultType is used only when no service is
            // found. ELIBA013 is thrown only when both are null.
            T t = GetService<T>("");
            if (t == null)
            {
                t = defaultType;
            }
            if (t == null)
            {
                throw new AppException("ELIBA013", "Can not found the implementation of the interface {0}.", typeof(T).ToString());
            }
            return t;
        }

        /// <summary>
        /// 获取全部实现指定类型的服务
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T[] GetAll<T>() where T : class
        {
            List<T> all = new List<T>();
            // Parent results come first in the returned array.
            T[] objs = _container.ResolveAll<T>();
            all.AddRange(objs);

            if (_childContainer != null)
            {
                T[] childObjs = _childContainer.ResolveAll<T>();
                foreach (T t in childObjs)
                {
                    // Contains uses Equals, so an instance returned by both containers appears
                    // only once.
                    if (!all.Contains(t))
                        all.Add(t);
                }
            }
            return all.ToArray();
        }

        

        /// <summary>
        /// 释放服务对象
        /// </summary>
        /// <param name="instance"></param>
        public void Release(object instance)
        {
            // The instance is released in both containers, because the caller does not say which
            // one produced it.
            _container.Release(instance);
            if (_childContainer != null)
            {
                _childContainer.Release(instance);
            }
        }
    }
}
