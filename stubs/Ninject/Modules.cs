// Stand-in for Ninject written for this project: modules that add bindings to a kernel.
using System;
using Ninject.Syntax;

namespace Ninject.Modules
{
    public interface INinjectModule
    {
        void OnLoad(IKernel kernel);
    }

    public abstract class NinjectModule : INinjectModule
    {
        public IKernel Kernel { get; private set; }

        /// <summary>
        /// Unlike Ninject's NinjectModule, the module keeps no list of the bindings it adds and has
        /// no Unload.
        /// </summary>
        public void OnLoad(IKernel kernel)
        {
            Kernel = kernel;
            Load();
        }

        public abstract void Load();

        public IBindingToSyntax<T> Bind<T>() => Kernel.Bind<T>();
        public IBindingToSyntax<T1, T2> Bind<T1, T2>() => Kernel.Bind<T1, T2>();
        public IBindingToSyntax<T1, T2, T3> Bind<T1, T2, T3>() => Kernel.Bind<T1, T2, T3>();
        public IBindingToSyntax<T1, T2, T3, T4> Bind<T1, T2, T3, T4>() => Kernel.Bind<T1, T2, T3, T4>();
        public IBindingToSyntax<object> Bind(params Type[] services) => Kernel.Bind(services);
        public IBindingToSyntax<T> Rebind<T>() => Kernel.Rebind<T>();
        public IBindingToSyntax<T1, T2> Rebind<T1, T2>() => Kernel.Rebind<T1, T2>();
        public IBindingToSyntax<object> Rebind(params Type[] services) => Kernel.Rebind(services);
    }
}
