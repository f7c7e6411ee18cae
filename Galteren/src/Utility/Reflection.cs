using System;
using System.ComponentModel;
using System.Reflection;
using Newtonsoft.Json;

namespace Galteren.Utility
{
    internal static class Reflection
    {
        /// <summary>
        /// Gives each writable public property its [DefaultValue]; other strings get "", and a
        /// null property of a class type with a public parameterless constructor gets a new
        /// instance. Values are written without reading the property first, since getters such as
        /// Address.Addr2 throw on a new object. [JsonIgnore] properties are left alone: on Visit
        /// they are the signature stores backed by files.
        /// </summary>
        public static void SetDefaultValues(object obj)
        {
            foreach (PropertyInfo property in obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.GetSetMethod() == null || property.GetIndexParameters().Length > 0
                    || property.IsDefined(typeof(JsonIgnoreAttribute), true))
                    continue;

                Type type = property.PropertyType;
                DefaultValueAttribute defaultValue = property.GetCustomAttribute<DefaultValueAttribute>();
                if (defaultValue != null)
                    property.SetValue(obj, defaultValue.Value);
                else if (type == typeof(string))
                    property.SetValue(obj, "");
                else if (type.IsClass && type.GetConstructor(Type.EmptyTypes) != null && property.GetValue(obj) == null)
                    property.SetValue(obj, Activator.CreateInstance(type));
            }
        }
    }
}
