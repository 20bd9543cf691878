// Stand-in for System.Runtime.InteropServices.Marshal, compiled into the add-in.
// There is no COM here: the host's objects are managed, so releasing them is a no-op,
// and GetActiveObject finds the running stand-in registered under a ProgId.
using System.Collections.Generic;

namespace System.Runtime.InteropServices
{
    internal static class Marshal
    {
        static readonly Dictionary<string, object> running = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public static int ReleaseComObject(object o) => 0;

        public static int FinalReleaseComObject(object o) => 0;

        public static object GetActiveObject(string progID)
        {
            lock (running)
            {
                if (running.TryGetValue(progID, out object found)) return found;
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try { types = assembly.GetTypes(); } catch (Reflection.ReflectionTypeLoadException e) { types = e.Types; }
                    foreach (var type in types)
                    {
                        if (type == null || type.IsAbstract || type.IsInterface) continue;
                        var progId = (ProgIdAttribute)Attribute.GetCustomAttribute(type, typeof(ProgIdAttribute));
                        if (progId != null && string.Equals(progId.Value, progID, StringComparison.OrdinalIgnoreCase))
                            return running[progID] = Activator.CreateInstance(type);
                    }
                }
            }
            throw new COMException("Operation unavailable", unchecked((int)0x800401E3));
        }
    }
}
