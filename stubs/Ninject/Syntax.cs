// Stand-in for Ninject written for this project: the fluent binding syntax the code calls.
using System;
using System.Collections.Generic;
using Ninject.Activation;
using Ninject.Parameters;

namespace Ninject.Syntax
{
    public interface IResolutionRoot
    {
        T Get<T>(params IParameter[] parameters);
        object Get(Type service, params IParameter[] parameters);
    }

    public interface IBindingRoot
    {
        IBindingToSyntax<T> Bind<T>();
        IBindingToSyntax<T1, T2> Bind<T1, T2>();
        IBindingToSyntax<T1, T2, T3> Bind<T1, T2, T3>();
        IBindingToSyntax<T1, T2, T3, T4> Bind<T1, T2, T3, T4>();
        IBindingToSyntax<object> Bind(params Type[] services);
        IBindingToSyntax<T> Rebind<T>();
        IBindingToSyntax<T1, T2> Rebind<T1, T2>();
        IBindingToSyntax<object> Rebind(params Type[] services);
        void Unbind(Type service);
    }

    public interface IBindingToSyntax<T1>
    {
        IBindingWhenInNamedWithOrOnSyntax<T1> ToSelf();
        IBindingWhenInNamedWithOrOnSyntax<TImplementation> To<TImplementation>() where TImplementation : T1;
        IBindingWhenInNamedWithOrOnSyntax<object> To(Type implementation);
        IBindingWhenInNamedWithOrOnSyntax<TImplementation> ToConstant<TImplementation>(TImplementation value) where TImplementation : T1;
        IBindingWhenInNamedWithOrOnSyntax<T1> ToMethod(Func<IContext, T1> method);
        IBindingWhenInNamedWithOrOnSyntax<TImplementation> ToMethod<TImplementation>(Func<IContext, TImplementation> method) where TImplementation : T1;
    }

    public interface IBindingToSyntax<T1, T2>
    {
        IBindingWhenInNamedWithOrOnSyntax<TImplementation> To<TImplementation>() where TImplementation : T1, T2;
        IBindingWhenInNamedWithOrOnSyntax<object> To(Type implementation);
        IBindingWhenInNamedWithOrOnSyntax<TImplementation> ToConstant<TImplementation>(TImplementation value) where TImplementation : T1, T2;
        IBindingWhenInNamedWithOrOnSyntax<TImplementation> ToMethod<TImplementation>(Func<IContext, TImplementation> method) where TImplementation : T1, T2;
    }

    public interface IBindingToSyntax<T1, T2, T3>
    {
        IBindingWhenInNamedWithOrOnSyntax<TImplementation> To<TImplementation>() where TImplementation : T1, T2, T3;
        IBindingWhenInNamedWithOrOnSyntax<object> To(Type implementation);
        IBindingWhenInNamedWithOrOnSyntax<TImplementation> ToConstant<TImplementation>(TImplementation value) where TImplementation : T1, T2, T3;
        IBindingWhenInNamedWithOrOnSyntax<TImplementation> ToMethod<TImplementation>(Func<IContext, TImplementation> method) where TImplementation : T1, T2, T3;
    }

    public interface IBindingToSyntax<T1, T2, T3, T4>
    {
        IBindingWhenInNamedWithOrOnSyntax<TImplementation> To<TImplementation>() where TImplementation : T1, T2, T3, T4;
        IBindingWhenInNamedWithOrOnSyntax<object> To(Type implementation);
        IBindingWhenInNamedWithOrOnSyntax<TImplementation> ToConstant<TImplementation>(TImplementation value) where TImplementation : T1, T2, T3, T4;
        IBindingWhenInNamedWithOrOnSyntax<TImplementation> ToMethod<TImplementation>(Func<IContext, TImplementation> method) where TImplementation : T1, T2, T3, T4;
    }

    /// <summary>
    /// Only the scope, an injected-into condition and constructor arguments can be set. Ninject's
    /// Named, When, OnActivation and WithPropertyValue have no counterpart in this stub.
    /// </summary>
    public interface IBindingWhenInNamedWithOrOnSyntax<T>
    {
        IBindingWhenInNamedWithOrOnSyntax<T> InSingletonScope();
        IBindingWhenInNamedWithOrOnSyntax<T> InTransientScope();
        IBindingWhenInNamedWithOrOnSyntax<T> WhenInjectedInto<TParent>();
        IBindingWhenInNamedWithOrOnSyntax<T> WithConstructorArgument(string name, object value);
    }

    /// <summary>What one Bind call configures; shared by the bindings of every service it names.</summary>
    internal class BindingConfiguration
    {
        public Func<Context, object> Provider;
        public bool Singleton;
        public bool OpenGeneric;
        public Func<IRequest, bool> Condition;
        public readonly List<IParameter> Parameters = new List<IParameter>();
        public readonly Dictionary<Type, object> Instances = new Dictionary<Type, object>();
    }

    internal class Binding
    {
        public Binding(Type service, BindingConfiguration configuration) { Service = service; Configuration = configuration; }
        public Type Service { get; }
        public BindingConfiguration Configuration { get; }
    }

    internal class BindingConfigurationSyntax<T> : IBindingWhenInNamedWithOrOnSyntax<T>
    {
        private readonly BindingConfiguration _configuration;
        public BindingConfigurationSyntax(BindingConfiguration configuration) { _configuration = configuration; }
        public IBindingWhenInNamedWithOrOnSyntax<T> InSingletonScope() { _configuration.Singleton = true; return this; }
        public IBindingWhenInNamedWithOrOnSyntax<T> InTransientScope() { _configuration.Singleton = false; return this; }
        public IBindingWhenInNamedWithOrOnSyntax<T> WhenInjectedInto<TParent>()
        {
            _configuration.Condition = request => request.Target != null && typeof(TParent).IsAssignableFrom(request.Target.Member.DeclaringType);
            return this;
        }
        public IBindingWhenInNamedWithOrOnSyntax<T> WithConstructorArgument(string name, object value)
        {
            _configuration.Parameters.Add(new ConstructorArgument(name, value));
            return this;
        }
    }

    internal class BindingBuilder
    {
        private readonly StandardKernel _kernel;
        private readonly BindingConfiguration _configuration;
        private readonly Type _firstService;

        protected BindingBuilder(StandardKernel kernel, BindingConfiguration configuration, Type firstService)
        {
            _kernel = kernel; _configuration = configuration; _firstService = firstService;
        }

        protected IBindingWhenInNamedWithOrOnSyntax<TResult> ToType<TResult>(Type implementation)
        {
            _configuration.Provider = context => _kernel.Construct(
                implementation.IsGenericTypeDefinition && context.Request.Service.IsGenericType
                    ? implementation.MakeGenericType(context.Request.Service.GetGenericArguments())
                    : implementation,
                context);
            return new BindingConfigurationSyntax<TResult>(_configuration);
        }

        protected IBindingWhenInNamedWithOrOnSyntax<TResult> ToProvider<TResult>(Func<Context, object> provider)
        {
            _configuration.Provider = provider;
            return new BindingConfigurationSyntax<TResult>(_configuration);
        }

        public IBindingWhenInNamedWithOrOnSyntax<object> To(Type implementation) => ToType<object>(implementation);
        protected IBindingWhenInNamedWithOrOnSyntax<T> Self<T>() => ToType<T>(_firstService);
        protected IBindingWhenInNamedWithOrOnSyntax<TI> UseType<TI>() => ToType<TI>(typeof(TI));
        protected IBindingWhenInNamedWithOrOnSyntax<TI> UseConstant<TI>(TI value) => ToProvider<TI>(context => value);
        protected IBindingWhenInNamedWithOrOnSyntax<TI> UseMethod<TI>(Func<IContext, TI> method) => ToProvider<TI>(context => method(context));
    }

    internal class BindingBuilder<T1, T2, T3, T4> : BindingBuilder,
        IBindingToSyntax<T1>, IBindingToSyntax<T1, T2>, IBindingToSyntax<T1, T2, T3>, IBindingToSyntax<T1, T2, T3, T4>
    {
        public BindingBuilder(StandardKernel kernel, BindingConfiguration configuration, Type firstService)
            : base(kernel, configuration, firstService) { }

        public IBindingWhenInNamedWithOrOnSyntax<T1> ToSelf() => Self<T1>();
        public IBindingWhenInNamedWithOrOnSyntax<T1> ToMethod(Func<IContext, T1> method) => UseMethod(method);
        IBindingWhenInNamedWithOrOnSyntax<TI> IBindingToSyntax<T1>.To<TI>() => UseType<TI>();
        IBindingWhenInNamedWithOrOnSyntax<TI> IBindingToSyntax<T1>.ToConstant<TI>(TI value) => UseConstant(value);
        IBindingWhenInNamedWithOrOnSyntax<TI> IBindingToSyntax<T1>.ToMethod<TI>(Func<IContext, TI> method) => UseMethod(method);
        IBindingWhenInNamedWithOrOnSyntax<TI> IBindingToSyntax<T1, T2>.To<TI>() => UseType<TI>();
        IBindingWhenInNamedWithOrOnSyntax<TI> IBindingToSyntax<T1, T2>.ToConstant<TI>(TI value) => UseConstant(value);
        IBindingWhenInNamedWithOrOnSyntax<TI> IBindingToSyntax<T1, T2>.ToMethod<TI>(Func<IContext, TI> method) => UseMethod(method);
        IBindingWhenInNamedWithOrOnSyntax<TI> IBindingToSyntax<T1, T2, T3>.To<TI>() => UseType<TI>();
        IBindingWhenInNamedWithOrOnSyntax<TI> IBindingToSyntax<T1, T2, T3>.ToConstant<TI>(TI value) => UseConstant(value);
        IBindingWhenInNamedWithOrOnSyntax<TI> IBindingToSyntax<T1, T2, T3>.ToMethod<TI>(Func<IContext, TI> method) => UseMethod(method);
        IBindingWhenInNamedWithOrOnSyntax<TI> IBindingToSyntax<T1, T2, T3, T4>.To<TI>() => UseType<TI>();
        IBindingWhenInNamedWithOrOnSyntax<TI> IBindingToSyntax<T1, T2, T3, T4>.ToConstant<TI>(TI value) => UseConstant(value);
        IBindingWhenInNamedWithOrOnSyntax<TI> IBindingToSyntax<T1, T2, T3, T4>.ToMethod<TI>(Func<IContext, TI> method) => UseMethod(method);
    }
}
