// Stand-in for COM activation by ProgID (Type.GetTypeFromProgID over the Windows class registry),
// which Mono does not provide: the class of a ProgID is the public managed class marked
// [ProgId("<ProgID>")] in an assembly already loaded or in the program's folder.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace ComActivation
{
    public static class ProgIds
    {
        private const int CO_E_CLASSSTRING = unchecked((int)0x800401F3);

        /// <summary>
        /// The class registered under the ProgID (compared without case, as COM does); null or,
        /// with throwOnError, a COMException when there is none.
        /// </summary>
        public static Type GetTypeFromProgID(string progId, bool throwOnError)
        {
            Type type = null;
            if (!string.IsNullOrEmpty(progId))
            {
                type = AppDomain.CurrentDomain.GetAssemblies().Select(assembly => Find(assembly, progId)).FirstOrDefault(found => found != null)
                       ?? Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory)
                           .Where(file => file.EndsWith(".dll", StringComparison.OrdinalIgnoreCase) || file.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
                           .Select(file => Find(Load(file), progId)).FirstOrDefault(found => found != null);
            }
            if (type == null && throwOnError)
            {
                throw new COMException("Invalid class string: " + progId, CO_E_CLASSSTRING);
            }
            return type;
        }

        private static Assembly Load(string file)
        {
            try
            {
                return Assembly.Load(AssemblyName.GetAssemblyName(file));
            }
            catch (Exception)
            {
                // Not an assembly, or one that does not load here.
                return null;
            }
        }

        private static Type Find(Assembly assembly, string progId)
        {
            try
            {
                return assembly?.GetExportedTypes().FirstOrDefault(type =>
                    string.Equals((Attribute.GetCustomAttribute(type, typeof(ProgIdAttribute), false) as ProgIdAttribute)?.Value, progId, StringComparison.OrdinalIgnoreCase));
            }
            catch (Exception)
            {
                // Dynamic assemblies and assemblies whose types cannot all be loaded.
                return null;
            }
        }
    }
}
