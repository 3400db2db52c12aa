// Stand-in for Ninject written for this project: activation context, request, target and parameters.
using System;
using System.Collections.Generic;
using System.Reflection;
using Ninject.Parameters;
using Ninject.Planning.Targets;

namespace Ninject.Activation
{
    public interface IRequest
    {
        Type Service { get; }
        ITarget Target { get; }
        IRequest ParentRequest { get; }
        ICollection<IParameter> Parameters { get; }
    }

    public interface IContext
    {
        IKernel Kernel { get; }
        IRequest Request { get; }
        ICollection<IParameter> Parameters { get; }
    }

    internal class Request : IRequest
    {
        public Request(Type service, ITarget target, IRequest parent, ICollection<IParameter> parameters)
        {
            Service = service; Target = target; ParentRequest = parent; Parameters = parameters;
        }
        public Type Service { get; }
        public ITarget Target { get; }
        public IRequest ParentRequest { get; }
        public ICollection<IParameter> Parameters { get; }
        internal object Binding { get; set; }
    }

    internal class Context : IContext
    {
        public Context(IKernel kernel, IRequest request, ICollection<IParameter> parameters)
        {
            Kernel = kernel; Request = request; Parameters = parameters;
        }
        public IKernel Kernel { get; }
        public IRequest Request { get; }
        public ICollection<IParameter> Parameters { get; }
    }
}

namespace Ninject.Planning.Targets
{
    public interface ITarget
    {
        string Name { get; }
        Type Type { get; }
        MemberInfo Member { get; }
    }

    internal class ParameterTarget : ITarget
    {
        public ParameterTarget(ParameterInfo parameter) { Parameter = parameter; }
        public ParameterInfo Parameter { get; }
        public string Name => Parameter.Name;
        public Type Type => Parameter.ParameterType;
        public MemberInfo Member => Parameter.Member;
    }
}

namespace Ninject.Parameters
{
    using Ninject.Activation;

    public interface IParameter
    {
        string Name { get; }
        object GetValue(IContext context, ITarget target);
    }

    public class ConstructorArgument : IParameter
    {
        private readonly object _value;
        public ConstructorArgument(string name, object value) { Name = name; _value = value; }
        public string Name { get; }
        /// <summary>
        /// Gives the stored value for any context and target. Unlike Ninject's ConstructorArgument,
        /// no constructor here takes a callback that works out the value for each request.
        /// </summary>
        public object GetValue(IContext context, ITarget target) => _value;
    }
}
