// Stand-in for Ninject written for this project: the kernel (bindings, scopes, constructor injection).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using Ninject.Activation;
using Ninject.Modules;
using Ninject.Parameters;
using Ninject.Planning.Targets;
using Ninject.Syntax;

namespace Ninject
{
    public class ActivationException : Exception
    {
        public ActivationException(string message) : base(message) { }
    }

    public interface IKernel : IResolutionRoot, IBindingRoot
    {
        void Load(params INinjectModule[] modules);
        void Load(params Assembly[] assemblies);
    }

    public class StandardKernel : IKernel
    {
        private readonly List<Binding> _bindings = new List<Binding>();
        private readonly ConcurrentDictionary<Type, BindingConfiguration> _selfBindings = new ConcurrentDictionary<Type, BindingConfiguration>();

        /// <summary>
        /// Loads only the modules passed in, while Ninject's StandardKernel by default also
        /// searches for and loads extension assemblies when it is created; this stub never does
        /// that.
        /// </summary>
        public StandardKernel(params INinjectModule[] modules)
        {
            Bind<IKernel, IResolutionRoot>().ToConstant(this);
            Load(modules ?? new INinjectModule[0]);
        }

        /// <summary>
        /// A module of the same type can be loaded again here, while Ninject throws
        /// NotSupportedException for a module whose name (by default its type's full name) is
        /// already loaded.
        /// </summary>
        public void Load(params INinjectModule[] modules)
        {
            foreach (var module in modules)
            {
                module.OnLoad(this);
            }
        }

        public void Load(params Assembly[] assemblies)
        {
            Load(assemblies.SelectMany(a => { try { return a.GetExportedTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                           .Where(t => { try { return typeof(INinjectModule).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null; } catch (TypeLoadException) { return false; } })
                           .Select(t => (INinjectModule)Activator.CreateInstance(t)).ToArray());
        }

        public IBindingToSyntax<T> Bind<T>() => Add<T, T, T, T>(typeof(T));
        public IBindingToSyntax<T1, T2> Bind<T1, T2>() => Add<T1, T2, T2, T2>(typeof(T1), typeof(T2));
        public IBindingToSyntax<T1, T2, T3> Bind<T1, T2, T3>() => Add<T1, T2, T3, T3>(typeof(T1), typeof(T2), typeof(T3));
        public IBindingToSyntax<T1, T2, T3, T4> Bind<T1, T2, T3, T4>() => Add<T1, T2, T3, T4>(typeof(T1), typeof(T2), typeof(T3), typeof(T4));
        public IBindingToSyntax<object> Bind(params Type[] services) => Add<object, object, object, object>(services);

        public IBindingToSyntax<T> Rebind<T>() { Unbind(typeof(T)); return Bind<T>(); }
        public IBindingToSyntax<T1, T2> Rebind<T1, T2>() { Unbind(typeof(T1)); Unbind(typeof(T2)); return Bind<T1, T2>(); }

        public IBindingToSyntax<object> Rebind(params Type[] services)
        {
            foreach (var service in services)
            {
                Unbind(service);
            }
            return Bind(services);
        }

        public void Unbind(Type service)
        {
            lock (_bindings)
            {
                _bindings.RemoveAll(b => b.Service == service);
            }
        }

        private BindingBuilder<T1, T2, T3, T4> Add<T1, T2, T3, T4>(params Type[] services)
        {
            var configuration = new BindingConfiguration { OpenGeneric = services.Any(s => s.IsGenericTypeDefinition) };
            lock (_bindings)
            {
                _bindings.AddRange(services.Select(s => new Binding(s, configuration)));
            }
            return new BindingBuilder<T1, T2, T3, T4>(this, configuration, services[0]);
        }

        public T Get<T>(params IParameter[] parameters) => (T)Get(typeof(T), parameters);

        public object Get(Type service, params IParameter[] parameters)
        {
            return Resolve(new Request(service, null, null, (parameters ?? new IParameter[0]).ToList()), false, out _);
        }

        private object Resolve(Request request, bool optional, out bool resolved)
        {
            resolved = true;
            var service = request.Service;
            var configuration = Select(request, true);
            if (configuration == null)
            {
                // Only argument-less Func<T> is built here. A Func that takes arguments finds no
                // binding and, being a delegate, is not self-bindable, so it throws, while
                // Ninject.Extensions.Factory supports Func with arguments.
                var generic = service.IsGenericType ? service.GetGenericTypeDefinition() : null;
                if (generic == typeof(Func<>) || generic == typeof(Lazy<>))
                {
                    // Ninject.Extensions.Factory: Func<T> and Lazy<T> resolve T through the kernel when called.
                    return GetType().GetMethod(generic == typeof(Func<>) ? nameof(MakeFunc) : nameof(MakeLazy), BindingFlags.NonPublic | BindingFlags.Instance)
                                    .MakeGenericMethod(service.GetGenericArguments()).Invoke(this, null);
                }
                if (!IsSelfBindable(service))
                {
                    if (optional)
                    {
                        resolved = false;
                        return null;
                    }
                    throw Error(request, "No matching bindings are available, and the type is not self-bindable.");
                }
                configuration = _selfBindings.GetOrAdd(service, type => new BindingConfiguration { Provider = context => Construct(type, context) });
            }

            request.Binding = configuration;
            for (var parent = request.ParentRequest as Request; parent != null; parent = parent.ParentRequest as Request)
            {
                if (parent.Binding == configuration && parent.Service == service)
                {
                    throw Error(request, "A cyclical dependency was detected between the constructors of two services.");
                }
            }

            var context = new Context(this, request, request.Parameters.Concat(configuration.Parameters).ToList());
            if (!configuration.Singleton)
            {
                return configuration.Provider(context);
            }
            // A singleton instance stays in its binding's configuration for as long as the kernel
            // lives. This kernel has no Dispose, so unlike Ninject's it never disposes those
            // instances.
            lock (configuration)
            {
                var key = configuration.OpenGeneric ? service : typeof(void);
                if (!configuration.Instances.TryGetValue(key, out var instance))
                {
                    configuration.Instances[key] = instance = configuration.Provider(context);
                }
                return instance;
            }
        }

        private Func<T> MakeFunc<T>() => () => Get<T>();

        private Lazy<T> MakeLazy<T>() => new Lazy<T>(() => Get<T>());

        /// <summary>Matching bindings whose condition holds; conditional and closed ones win over plain and open generic ones.</summary>
        private BindingConfiguration Select(IRequest request, bool throwIfAmbiguous)
        {
            var service = request.Service;
            var open = service.IsGenericType ? service.GetGenericTypeDefinition() : null;
            List<Binding> matches;
            lock (_bindings)
            {
                matches = _bindings.Where(b => b.Service == service || b.Service == open).ToList();
            }
            Func<Binding, int> rank = b => (b.Configuration.Condition != null ? 2 : 0) + (b.Service == service ? 1 : 0);
            var satisfied = matches.Where(b => b.Configuration.Condition == null || b.Configuration.Condition(request))
                                   .OrderByDescending(rank).ToList();
            if (satisfied.Count > 1 && rank(satisfied[0]) == rank(satisfied[1]) && throwIfAmbiguous)
            {
                throw Error(request, "More than one matching bindings are available.");
            }
            return satisfied.FirstOrDefault()?.Configuration;
        }

        private static bool IsSelfBindable(Type type)
        {
            return type.IsClass && !type.IsAbstract && !type.ContainsGenericParameters && type != typeof(string)
                   && !typeof(Delegate).IsAssignableFrom(type) && !type.IsArray && type.GetConstructors().Length > 0;
        }

        private bool CanResolve(ParameterInfo parameter, Context context)
        {
            var type = parameter.ParameterType;
            return context.Parameters.OfType<ConstructorArgument>().Any(a => a.Name == parameter.Name)
                   || Select(new Request(type, new ParameterTarget(parameter), context.Request, new List<IParameter>()), false) != null
                   || IsSelfBindable(type)
                   || (type.IsGenericType && (type.GetGenericTypeDefinition() == typeof(Func<>) || type.GetGenericTypeDefinition() == typeof(Lazy<>)));
        }

        /// <summary>Builds the type with the public constructor that has the most resolvable parameters.</summary>
        internal object Construct(Type type, Context context)
        {
            var constructors = type.IsAbstract || type.ContainsGenericParameters ? new ConstructorInfo[0] : type.GetConstructors();
            if (constructors.Length == 0)
            {
                throw Error(context.Request, $"{Format(type)} has no public constructor that can be called.");
            }
            ConstructorInfo best = null;
            var bestScore = -1;
            // Constructors are scored only by how many of their parameters can be resolved. The
            // [Inject] attribute, which makes Ninject choose that constructor first, is ignored,
            // and no properties or methods are injected afterwards.
            foreach (var constructor in constructors)
            {
                var parameters = constructor.GetParameters();
                var resolvable = parameters.Count(p => CanResolve(p, context));
                if (parameters.All(p => p.HasDefaultValue || CanResolve(p, context))
                    && (resolvable > bestScore || (resolvable == bestScore && parameters.Length > best.GetParameters().Length)))
                {
                    best = constructor;
                    bestScore = resolvable;
                }
            }
            // With no satisfiable constructor, resolving the largest one reports the parameter that fails.
            best = best ?? constructors.OrderByDescending(c => c.GetParameters().Length).First();
            var arguments = best.GetParameters().Select(p => ResolveParameter(p, context)).ToArray();
            try
            {
                return best.Invoke(arguments);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        private object ResolveParameter(ParameterInfo parameter, Context context)
        {
            var target = new ParameterTarget(parameter);
            var argument = context.Parameters.OfType<ConstructorArgument>().FirstOrDefault(a => a.Name == parameter.Name);
            if (argument != null)
            {
                return argument.GetValue(context, target);
            }
            var value = Resolve(new Request(parameter.ParameterType, target, context.Request, new List<IParameter>()), parameter.HasDefaultValue, out var resolved);
            return resolved ? value : parameter.DefaultValue;
        }

        private static ActivationException Error(IRequest request, string reason)
        {
            // The message holds the reason and the activation path but not the numbered
            // suggestions that Ninject adds.
            var message = new StringBuilder($"Error activating {Format(request.Service)}{Environment.NewLine}{reason}{Environment.NewLine}Activation path:");
            var depth = 0;
            for (var r = request; r != null; r = r.ParentRequest)
            {
                depth++;
            }
            for (var r = request; r != null; r = r.ParentRequest, depth--)
            {
                message.Append(Environment.NewLine).Append($"  {depth}) ").Append(r.Target == null
                    ? $"Request for {Format(r.Service)}"
                    : $"Injection of dependency {Format(r.Service)} into parameter {r.Target.Name} of constructor of type {Format(r.Target.Member.DeclaringType)}");
            }
            return new ActivationException(message.ToString());
        }

        internal static string Format(Type type)
        {
            var tick = type.Name.IndexOf('`');
            return !type.IsGenericType || tick < 0
                ? type.Name
                : type.Name.Substring(0, tick) + "{" + string.Join(", ", type.GetGenericArguments().Select(Format)) + "}";
        }
    }
}
