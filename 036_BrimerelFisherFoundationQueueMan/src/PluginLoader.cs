/*
 * Loads an assembly from a path, creates an instance of the named type and resolves a method by
 * name, which Invoke later calls on that instance; Initiate must succeed before Invoke.
 */
using System;
using System.Reflection;

namespace BrimerelFisher.Foundation.QueueManager
{
    class PluginLoader : MarshalByRefObject
    {
		#region Member variables

		private MethodInfo _methodInfo;
		private Object _dynamicObject;

		#endregion

		#region Public implementation

		/// <summary>
		/// Returning null gives this remotable object an unlimited lease, so its proxy does not
		/// expire between calls.
		/// </summary>
		public override Object InitializeLifetimeService()
		{
			return null;
		}

		public bool Initiate(string assemblyPath, string typeName, string methodName)
		{
			bool ret = false;

			Assembly assembly = Assembly.LoadFrom(assemblyPath);
			// Throws when the type is absent rather than returning null; the name match is
			// case-sensitive.
			Type type = assembly.GetType(typeName, true, false);
			_dynamicObject = Activator.CreateInstance(type);

			_methodInfo = type.GetMethod((methodName));
			if (null == _methodInfo)
			{
				// Reported as not loaded, so GetPluginAdapter gives null and the plug-in is skipped.
				return ret;
			}

			ret = true;

			return ret;
		}

		public object Invoke(object[] parameters)
		{
			// Null parameters skip the call and yield null.
			return (null == parameters)? null : _methodInfo.Invoke(_dynamicObject, parameters); 
		}

		#endregion
    }
}
