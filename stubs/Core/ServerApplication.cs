// Stand-in for the Welririx framework: the server application's component factory.
using System;
using System.IO;
using System.Reflection;

namespace Welririx.Core
{
    public static class ServerApplication
    {
        private static bool s_Loaded;

        public static DateTime GetDateToday()
        {
            return DateTime.Today;
        }

        /// <summary>Finds a class by its full name, or by its name alone, in any loaded assembly.</summary>
        public static Type FindType(string name)
        {
            for (int pass = 0; pass < 2; pass++)
            {
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (assembly.IsDynamic)
                        continue;
                    Type type = assembly.GetType(name, false);
                    if (type != null)
                        return type;
                    if (name.IndexOf('.') < 0)
                    {
                        Type[] types;
                        try { types = assembly.GetTypes(); }
                        catch (ReflectionTypeLoadException) { continue; }
                        foreach (Type t in types)
                            if (t.Name == name && t.Namespace != null && t.Namespace.StartsWith("Welririx"))
                                return t;
                    }
                }
                if (s_Loaded)
                    break;
                s_Loaded = true;
                foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "Welririx*.dll"))
                    Assembly.LoadFrom(file);
            }
            return null;
        }

        public static object NewComponent(string name, object user)
        {
            Type type = FindType(name);
            return type == null ? null : Activator.CreateInstance(type);
        }

        public static T NewComponent<T>()
        {
            Type type = typeof(T);
            if (type.IsInterface && type.Name.StartsWith("I"))
                type = FindType(type.Namespace + "." + type.Name.Substring(1));
            return (T)Activator.CreateInstance(type);
        }
    }
}
