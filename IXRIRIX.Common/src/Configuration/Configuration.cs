/*
 * Fills configuration objects from an IConfiguration source by reflection. Load returns the source
 * itself when it already has the requested type; otherwise it creates a fresh instance and hands
 * it to LoadInto. LoadInto collects properties marked with ConfigurationPropertyAttribute, asks
 * the source for each one by property name, and converts the string with the property type's
 * TypeConverter. The abstract Configuration base answers GetValue by reading its own property of
 * that name as a string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using IXRIRIX.Common.Extensions;

namespace IXRIRIX.Common.Configuration
{
    public abstract class Configuration: IConfiguration
    {
        public virtual string GetValue(string name)
        {
            return this.GetPropertyValueAs<string>(name);
        }
    }

    public static class ConfigurationLoader
    {
        private class PropertyWithAttribute
        {
            public PropertyWithAttribute(PropertyInfo propertyInfo, ConfigurationPropertyAttribute cfgAttribute)
            {
                Property = propertyInfo;
                CfgAttribute = cfgAttribute;
            }
            public PropertyInfo Property { get; }
            public ConfigurationPropertyAttribute CfgAttribute { get; }
        }

        public static T Load<T>(IConfiguration cfg)
        {
            if (cfg is T result)
            {
                return result;
            }
            T obj = Activator.CreateInstance<T>();
            LoadInto(obj, cfg);
            return obj;
        }

        public static void LoadInto(object dst, IConfiguration cfg)
        {
            var props = new List<PropertyWithAttribute>();
            dst.WalkProperties((o, i, prop) =>
            {
                var a = prop.GetCustomAttribute<ConfigurationPropertyAttribute>();
                if (a != null)
                {
                    props.Add(new PropertyWithAttribute(prop, a));
                }
            });
            foreach (var prop in props)
            {
                string valueString = cfg.GetValue(prop.Property.Name);
                // Null and empty values both count as missing.
                bool isNull = String.IsNullOrEmpty(valueString);
                if (prop.CfgAttribute.Required && isNull)
                {
                    throw new InvalidOperationException($"Required field {prop.Property.Name} missing!");
                }
                else if (!isNull || prop.CfgAttribute.Required || prop.CfgAttribute.DefaultValue != null)
                {
                    var converter = TypeDescriptor.GetConverter(prop.Property.PropertyType);
                    var value = isNull ? prop.CfgAttribute.DefaultValue : converter.ConvertFromString(valueString);
                    prop.Property.SetValue(dst, value);
                }
            }
        }

    }
    [AttributeUsage(AttributeTargets.Property)]
    public class ConfigurationPropertyAttribute : Attribute
    {
        public ConfigurationPropertyAttribute(Object defaultValue = null)
        {
            DefaultValue = defaultValue;
        }
        public Object DefaultValue { get; }
        public bool Required { get; set; }
    }
}
