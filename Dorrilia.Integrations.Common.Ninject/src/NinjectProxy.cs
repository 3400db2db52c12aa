/*
 * Wraps a Ninject kernel behind the IDependencyInjectionProxy abstraction. Registration actions
 * call the Bind or Rebind overloads, which open a binding for one to five service types.
 * HandleBindingParameters then completes that binding according to the BindingParameters kind: a
 * constant instance, a singleton, a factory method, or a type with one named constructor argument.
 */
using System;

using Dorrilia.Integrations.Common.Interfaces;

using Ninject;
using Ninject.Activation;
using Ninject.Modules;
using Ninject.Syntax;

namespace Dorrilia.Integrations.Common.Ninject
{
    public class NinjectProxy : IDependencyInjectionProxy
    {
        /// <summary>
        /// Holds every binding made through this proxy. It is created once in the constructor and
        /// never replaced.
        /// </summary>
        private readonly IKernel _kernel;

        /// <summary>
        /// Any modules given are handed to StandardKernel, which loads them while it is being
        /// built, before any binding made through this proxy.
        /// </summary>
        public NinjectProxy(INinjectModule[] modules = null)
        {
            _kernel = new StandardKernel(modules);
        }

        /// <summary>
        /// Each action runs in the order GetRegistrations yields it and receives this proxy, so the
        /// action's own Bind and Rebind calls land in the same kernel.
        /// </summary>
        public void AddModuleRegistrations(IDependencyInjectionModule module)
        {
            foreach (Action<IDependencyInjectionProxy> registration in module.GetRegistrations())
            {
                registration(this);
            }
        }

        /// <summary>
        /// Rebind first removes existing bindings for TInterface. Bind adds alongside them, and two
        /// bindings for one service make a single-instance resolve ambiguous.
        /// </summary>
        public void Rebind<TInterface, TImplementation>(BindingParameters parameters)
            where TImplementation : TInterface
        {
            // The non-generic Type overload returns IBindingToSyntax<object>, so no cast is
            // needed here.
            HandleBindingParameters<TImplementation>(_kernel.Rebind(typeof(TInterface)), parameters);
        }

        public void Bind<TInterface, TImplementation>(BindingParameters parameters)
            where TImplementation : TInterface
        {
            HandleBindingParameters<TImplementation>(_kernel.Bind(typeof(TInterface)), parameters);
        }

        /// <summary>
        /// All listed interfaces share one binding, so with Singleton every interface resolves to
        /// the same object.
        /// </summary>
        public void Bind<TInterface1, TInterface2, TImplementation>(BindingParameters parameters)
            where TImplementation : TInterface1, TInterface2
        {
            HandleBindingParameters<TImplementation>(_kernel.Bind(typeof(TInterface1), typeof(TInterface2)), parameters);
        }

        public void Bind<TInterface1, TInterface2, TInterface3, TImplementation>(BindingParameters parameters)
            where TImplementation : TInterface1, TInterface2, TInterface3
        {
            HandleBindingParameters<TImplementation>(_kernel.Bind(typeof(TInterface1), typeof(TInterface2), typeof(TInterface3)), parameters);
        }

        public void Bind<TInterface1, TInterface2, TInterface3, TInterface4, TImplementation>(BindingParameters parameters)
            where TImplementation : TInterface1, TInterface2, TInterface3, TInterface4
        {
            HandleBindingParameters<TImplementation>(_kernel.Bind(typeof(TInterface1), typeof(TInterface2), typeof(TInterface3), typeof(TInterface4)), parameters);
        }

        public void Bind<TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TImplementation>(
            BindingParameters parameters)
            where TImplementation : TInterface1, TInterface2, TInterface3, TInterface4, TInterface5
        {
            HandleBindingParameters<TImplementation>(_kernel.Bind(typeof(TInterface1), typeof(TInterface2), typeof(TInterface3), typeof(TInterface4),
                                                                  typeof(TInterface5)),
                                                     parameters);
        }

        private void HandleBindingParameters<TImplementation>(IBindingToSyntax<object> bindingSyntax, BindingParameters parameters)
        {
            if (bindingSyntax == null)
            {
                throw new ArgumentNullException(nameof(bindingSyntax));
            }

            switch (parameters.Type)
            {
                // Every resolution returns this exact object. A null Value fails the type test and
                // throws.
                case BindingType.InstanceBound:
                    object instance = parameters.Value;
                    if (instance is TImplementation impl)
                    {
                        bindingSyntax.ToConstant(impl);
                    }
                    else
                    {
                        throw new ArgumentException("parameter value must be of implementing type");
                    }

                    break;

                // One instance is created lazily on first resolution and reused after that.
                case BindingType.Singleton:
                    bindingSyntax.To<TImplementation>().InSingletonScope();
                    break;

                // The delegate runs on each resolution. A Func<IContext, TInterface> fails this
                // test unless TInterface is TImplementation, because the delegate must return the
                // implementation type.
                case BindingType.MethodBound:
                    if (parameters.Value is Func<IContext, TImplementation> getInstanceMethod)
                    {
                        bindingSyntax.ToMethod(getInstanceMethod);
                    }
                    else
                    {
                        throw new ArgumentException("parameter value must be of type to return implementation");
                    }

                    break;

                // Only one named argument is supported, and the binding stays transient.
                // Tuple.Create("name", version) infers Tuple<string, Version>, which is not
                // Tuple<string, object>, so it throws. The value must be typed as object.
                case BindingType.Inject:
                    if (parameters.Value is Tuple<string, object> constructorArgument)
                    {
                        bindingSyntax.To<TImplementation>()
                                     .WithConstructorArgument(constructorArgument.Item1, constructorArgument.Item2);
                    }
                    else
                    {
                        throw new ArgumentException("parameter value must be of type Tuple<string, object>");
                    }

                    break;
                // Reached only for a BindingType value that has no case above.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
