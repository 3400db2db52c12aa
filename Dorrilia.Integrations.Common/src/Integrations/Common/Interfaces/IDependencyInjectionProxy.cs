/*
 * Defines a binding API that hides which container is used: modules hand over registration
 * actions, and the proxy binds one implementation to between one and five interfaces, with a
 * BindingParameters argument per call.
 */
namespace Dorrilia.Integrations.Common.Interfaces
{
    public enum BindingType
    {
        Constant,
        Singleton,
        ToMethod,
        Factory,
        WithConstructorParameter,
        /// <summary>
        /// These aliases share values with earlier members, so InstanceBound equals Constant and a
        /// switch cannot list both as separate cases.
        /// </summary>
        InstanceBound = Constant,
        MethodBound = ToMethod,
        Inject = WithConstructorParameter
    }
    
    public interface IDependencyInjectionProxy
    {
        void AddModuleRegistrations(IDependencyInjectionModule module);

        /// <summary>
        /// Unlike the Bind overloads, Rebind takes exactly one interface.
        /// </summary>
        void Rebind<TInterface, TImplementation>(BindingParameters parameters)
            where TImplementation : TInterface;
        
        void Bind<TInterface, TImplementation>(BindingParameters parameters)
            where TImplementation : TInterface;

        void Bind<TInterface1, TInterface2, TImplementation>(BindingParameters parameters) 
            where TImplementation : TInterface1, TInterface2;

        void Bind<TInterface1, TInterface2, TInterface3, TImplementation>(
            BindingParameters parameters)
            where TImplementation : TInterface1, TInterface2, TInterface3;

        void Bind<TInterface1, TInterface2, TInterface3, TInterface4, TImplementation>(
            BindingParameters parameters)
            where TImplementation : TInterface1, TInterface2, TInterface3, TInterface4;

        void Bind<TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TImplementation>(
            BindingParameters parameters)
            where TImplementation : TInterface1, TInterface2, TInterface3, TInterface4, TInterface5;
    }
}
