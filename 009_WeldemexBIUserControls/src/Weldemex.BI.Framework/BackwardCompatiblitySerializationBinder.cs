/*
 * Resolves type and assembly names during binary deserialization. BindToType joins the two names
 * and hands them to Type.GetType with a custom assembly resolver and type resolver. The assembly
 * resolver clears the version and public key token so any loadable version matches, and rewrites
 * DevExpress assembly names to a 20.2 suffix. Both resolvers log failures before rethrowing.
 */
using Weldemex.BI.Framework;
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace Weldemex.BI.UserControls
{
    public sealed class DeserializationBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type typeToDeserialize = null;

            if (assemblyName.Contains("DevExpress") || typeName.Contains("DevExpress"))
            {
            }
            // Types with this name are bound to object instead of their own type.
            if (typeName.Contains("Weldemex.BI.Adhoc.CustomMeasureFormat"))
                return typeof(object);
            typeToDeserialize = Type.GetType(String.Format("{0}, {1}", typeName, assemblyName),
               AssemblyResolver,
               typeResolver);

            return typeToDeserialize;
        }

        private Type typeResolver(Assembly assembly, string typeName, bool ignoreCase)
        {
            try
            {
                return assembly.GetType(typeName, false, ignoreCase);
            }
            catch (Exception ex)
            {
                Log.Error(ex, typeName + " " + assembly.FullName);
                throw ex;
            }
        }

        private static Assembly AssemblyResolver(AssemblyName assemblyName)
        {
            try
            {
                if (assemblyName.Name.StartsWith("DevExpress"))
                {
                    // Replaces the last four characters of the name, so a name ending in 19.1 ends
                    // in 20.2 instead.
                    assemblyName.Name = assemblyName.Name.Remove(assemblyName.Name.Length - 4) + "20.2";
                }

                assemblyName.Version = null;
                assemblyName.SetPublicKeyToken(null);

                return Assembly.Load(assemblyName);
            }
            catch (Exception ex)
            {
                Log.Error(ex, assemblyName.Name);
                throw ex;
            }
        }
    }
}
