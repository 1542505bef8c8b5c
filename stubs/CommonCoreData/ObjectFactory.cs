// Stand-in for the instrument maker's data library (BrimerelFisher.CommonCore.Data): loading an
// implementation by reflection from an assembly beside the library, and the device writer factory.
// Only the members the suite calls.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using BrimerelFisher.CommonCore.Data.ExceptionClasses;
using BrimerelFisher.CommonCore.Data.Interfaces;

[assembly: InternalsVisibleTo("BrimerelFisher.CommonCore.RawFileReader")]

namespace BrimerelFisher.CommonCore.Data
{
    /// <summary>
    /// Calls a static method of a type in an assembly file beside this library (where it was
    /// loaded from, before any shadow copy); with loadNow the method is looked up when the
    /// factory is made, else at its first call.
    /// </summary>
    public class ObjectFactory<T> where T : class
    {
        private readonly string _typeName;

        private readonly string _assemblyFileName;

        private readonly string _methodName;

        private readonly Type[] _parameterTypes;

        private MethodInfo _method;

        public ObjectFactory(string typeName, string assemblyFileName, string methodName, Type[] parameterTypes, bool loadNow)
        {
            _typeName = typeName;
            _assemblyFileName = assemblyFileName;
            _methodName = methodName;
            _parameterTypes = parameterTypes;
            if (loadNow)
            {
                _method = Find();
            }
        }

        public T SpecifiedMethod(object[] parameters)
        {
            try
            {
                return (T)(_method ?? (_method = Find())).Invoke(null, parameters);
            }
            catch (TargetInvocationException exception)
            {
                ExceptionDispatchInfo.Capture(exception.InnerException).Throw();
                throw;
            }
        }

        private MethodInfo Find()
        {
            string file = Path.Combine(Path.GetDirectoryName(new Uri(typeof(ObjectFactory<T>).Assembly.CodeBase).LocalPath), _assemblyFileName);
            Type type = File.Exists(file) ? Assembly.LoadFrom(file).GetType(_typeName) : null;
            MethodInfo method = type?.GetMethod(_methodName, BindingFlags.Public | BindingFlags.Static, null, _parameterTypes, null);
            if (method == null || !typeof(T).IsAssignableFrom(method.ReturnType))
            {
                throw new ObjectFactoryException(string.Format("{0}.{1} of {2} is not found", _typeName, _methodName, file));
            }
            return method;
        }
    }

    public static class DeviceWriterFactory
    {
        /// <summary>
        /// A writer of a mass spectrometer's data into the raw file, which must exist.
        /// </summary>
        public static IMassSpecDeviceWriter CreateMassSpecWriter(string rawFileName)
        {
            return new MassSpecDeviceWriter(rawFileName);
        }
    }
}

namespace BrimerelFisher.CommonCore.Data.ExceptionClasses
{
    /// <summary>
    /// The implementation an ObjectFactory names cannot be loaded.
    /// </summary>
    public class ObjectFactoryException : Exception
    {
        public ObjectFactoryException(string message)
            : base(message)
        {
        }
    }
}
