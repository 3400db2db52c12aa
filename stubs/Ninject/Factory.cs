// Stand-in for Ninject.Extensions.Factory written for this project: ToFactory() builds interface factories
// on Castle DynamicProxy; each factory method resolves its return type, its arguments passed as
// constructor arguments of the same names.
using System.Linq;
using Castle.DynamicProxy;
using Ninject.Parameters;
using Ninject.Syntax;

namespace Ninject.Extensions.Factory
{
    public static class BindingToSyntaxExtensions
    {
        private static readonly ProxyGenerator Generator = new ProxyGenerator();

        public static IBindingWhenInNamedWithOrOnSyntax<TInterface> ToFactory<TInterface>(this IBindingToSyntax<TInterface> syntax)
            where TInterface : class
        {
            return syntax.ToMethod(context => (TInterface)Generator.CreateInterfaceProxyWithoutTarget(typeof(TInterface), new FactoryInterceptor(context.Kernel)));
        }

        private class FactoryInterceptor : IInterceptor
        {
            private readonly IKernel _kernel;

            public FactoryInterceptor(IKernel kernel) { _kernel = kernel; }

            public void Intercept(IInvocation invocation)
            {
                var method = invocation.Method;
                if (method.ReturnType == typeof(void))
                {
                    return;
                }
                var arguments = method.GetParameters().Select((p, i) => (IParameter)new ConstructorArgument(p.Name, invocation.Arguments[i])).ToArray();
                invocation.ReturnValue = _kernel.Get(method.ReturnType, arguments);
            }
        }
    }
}

namespace Ninject.Extensions.Logging
{
    // Stand-in for Ninject.Extensions.Logging: the code only names the namespace.
    internal static class LoggingExtensionNamespace { }
}
