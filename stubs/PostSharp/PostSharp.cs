// Stand-in for PostSharp, a build-time aspect weaver that is not rebuilt here.
// It holds only the base types and members that LORRILIA's aspects name. Nothing weaves
// them into the code, so an aspect's OnInvoke / OnEntry / OnExit never runs by itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace PostSharp.Aspects
{
    public class Arguments : IEnumerable<object>
    {
        private readonly object[] values;

        public Arguments(params object[] values)
        {
            this.values = values ?? new object[0];
        }

        public int Count { get { return values.Length; } }

        public object this[int index]
        {
            get { return values[index]; }
            set { values[index] = value; }
        }

        public IEnumerator<object> GetEnumerator()
        {
            return ((IEnumerable<object>)values).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return values.GetEnumerator();
        }
    }

    public class MethodInterceptionArgs
    {
        public Arguments Arguments { get; set; }
        public object ReturnValue { get; set; }

        public void Proceed()
        {
        }
    }

    public class MethodExecutionArgs
    {
        public Arguments Arguments { get; set; }
        public object ReturnValue { get; set; }
        public MethodBase Method { get; set; }
        public Exception Exception { get; set; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public abstract class MethodInterceptionAspect : Attribute
    {
        public virtual void OnInvoke(MethodInterceptionArgs args)
        {
            args.Proceed();
        }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public abstract class OnMethodBoundaryAspect : Attribute
    {
        public virtual void OnEntry(MethodExecutionArgs args) { }
        public virtual void OnExit(MethodExecutionArgs args) { }
        public virtual void OnException(MethodExecutionArgs args) { }
    }
}

namespace PostSharp.Serialization
{
    public interface IArgumentsWriter
    {
        void SetValue(string name, object value, string scope);
    }

    public interface IArgumentsReader
    {
        T GetValue<T>(string name, string scope);
    }

    public sealed class PortableFormatterConstructorContext
    {
    }

    public abstract class ReferenceTypeSerializer
    {
        public abstract object CreateInstance(Type type, IArgumentsReader constructorArguments);
        public abstract void SerializeObject(object obj, IArgumentsWriter constructorArguments, IArgumentsWriter initializationArguments);
        public abstract void DeserializeFields(object obj, IArgumentsReader initializationArguments);
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public sealed class SerializerAttribute : Attribute
    {
        public SerializerAttribute(Type serializerType)
        {
        }
    }
}
