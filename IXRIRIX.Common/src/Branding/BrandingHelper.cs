/*
 * Applies branding values to an object by reflection in two passes. First, attributes on the
 * object's type are taken in Ordinal order. Each one either sets a property on the object held in
 * each named field, or sets a named property on the object itself, and keys the branding lacks are
 * skipped. Second, every instance member carrying such an attribute, again in Ordinal order, goes
 * to ApplyBrandingTo, which assigns properties and invokes methods with one converted value per
 * parameter. All values pass through ConvertValue, where the BestImage modifier picks a single
 * image from an ImageSet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;

namespace IXRIRIX.Common.Branding
{
    public static class BrandingHelper
    {
        /// <summary>
        /// Falls back to BrandingValueConverter.Current when no converter is given; obj must not be
        /// null, since its runtime type drives every lookup.
        /// </summary>
        public static void ApplyBranding(object obj, IBranding branding, IBrandingValueConverter brandingValueConverter = null)
        {
            if (brandingValueConverter == null)
                brandingValueConverter = BrandingValueConverter.Current;

            var type = obj.GetType();

            #region first: normal fields and properties assignments

            // Type-level attributes are sorted by Ordinal, so one with Ordinal 1 is applied before
            // one with Ordinal 2; ties keep their reflection order because OrderBy is stable.
            var attributes = type.GetCustomAttributes<BaseBrandableAttribute>().ToEnumerableWithNullCheck().OrderBy(o => o.Ordinal);

            foreach (var attribute in attributes)
            {
                // A key absent from the branding leaves the target untouched instead of failing,
                // unlike method parameters in ApplyBrandingTo.
                if (!branding.TryGet(attribute.BrandingKey, out var resValue))
                    continue;

                if (attribute is BrandableFieldAttribute fieldAttr)
                {
                    // Each listed field is read from obj and the property is set on the object the
                    // field holds, not on obj itself; that property is looked up on the held
                    // object's runtime type, so the field must hold a non-null value here.
                    foreach (var fieldName in fieldAttr.Fields.ToEnumerableWithNullCheck())
                    {
                        var fieldInfo = type.GetField(fieldName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).ThrowIfNull($"Field {fieldName} not found!");
                        var fieldValue = fieldInfo.GetValue(obj);
                        var propertyInfo = fieldValue.GetType().GetProperty(fieldAttr.PropertyName).ThrowIfNull($"Property {fieldAttr.PropertyName} not found!");

                        var propertyValue = ConvertValue(branding, brandingValueConverter, attribute, propertyInfo.PropertyType);
                        propertyInfo.SetValue(fieldValue, propertyValue);

                    }
                }
                else if (attribute is BrandablePropertyAttribute propAttributte)
                {
                    // Unlike the field case, the converted value is assigned directly to a
                    // property of obj.
                    var propertyInfo = type.GetProperty(propAttributte.PropertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy).ThrowIfNull($"Property {propAttributte.PropertyName} not found!");
                    var propertyValue = ConvertValue(branding, brandingValueConverter, propAttributte, propertyInfo.PropertyType);
                    propertyInfo.SetValue(obj, propertyValue);
                }
                else
                {
                    // Only the field and property attribute kinds are valid at type level; any
                    // other BaseBrandableAttribute subclass there is rejected.
                    throw new InvalidOperationException($"Unknown branding attribute: {attribute}");
                }
            }

            #endregion

            #region second: members assignments

            // The second pass runs after the first, so a member-level value overwrites any
            // type-level assignment to the same property; members without a BaseBrandableAttribute
            // are filtered out.
            var members = type.GetMembers(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy).Select(s => new
            {
                Member = s,
                Attribute = s.GetCustomAttribute<BaseBrandableAttribute>()
            }).Where(w => w.Attribute != null).OrderBy(o => o.Attribute.Ordinal);

            foreach (var item in members.ToArray())
                ApplyBrandingTo(obj, item.Member, item.Attribute, branding, brandingValueConverter);

            #endregion
        }

        /// <summary>
        /// لیست زیر پشتیبالی می شود: <see cref="MethodInfo"/> و <see cref="PropertyInfo"/>
        /// </summary>
        private static void ApplyBrandingTo(object dst, MemberInfo m, BaseBrandableAttribute attribute, IBranding branding, IBrandingValueConverter brandingValueConverter)
        {
            // Only properties and methods are handled; other member kinds carrying the attribute,
            // such as fields, are passed over without effect.
            if (m is PropertyInfo propInfo)
            {
                // An empty BrandingKey on a property skips it; unlike the type-level pass,
                // presence in the branding isn't checked before converting.
                if (string.IsNullOrEmpty(attribute.BrandingKey))
                    return;
                var propertyValue = ConvertValue(branding, brandingValueConverter, attribute, propInfo.PropertyType);
                propInfo.SetValue(dst, propertyValue);
            }
            else if (m is MethodInfo mi)
            {
                // A method attribute acts as a call: every parameter must carry BrandableAttribute
                // and its key must exist in the branding, otherwise InvalidOperationException is
                // thrown before the method runs; values are collected in parameter order and
                // passed to a single Invoke.
                var parameters = mi.GetParameters().Select(s => new
                {
                    Parameter = s,
                    Attr = s.GetCustomAttribute<BrandableAttribute>()
                });

                var paramValues = new List<object>();

                foreach (var item in parameters)
                {
                    if (item.Attr == null)
                    {
                        throw new InvalidOperationException("All parameters of this method must have BrandableAttribute");
                    }

                    if (!branding.TryGet(item.Attr.BrandingKey, out var resValue))
                    {
                        throw new InvalidOperationException($"{item.Attr.BrandingKey} is missing from branding");
                    }

                    var value = ConvertValue(branding, brandingValueConverter, item.Attr, item.Parameter.ParameterType);
                    paramValues.Add(value);
                }

                mi.Invoke(dst, paramValues.ToArray());
            }
        }

        /// <summary>
        /// The BestImage modifier ignores the target type: the key is converted to an ImageSet and
        /// the image suited to the platform density is returned; every other modifier converts
        /// straight to the target type.
        /// </summary>
        private static object ConvertValue(IBranding b, IBrandingValueConverter c, BaseBrandableAttribute attr, Type propertyType)
        {
            switch (attr.Modifier)
            {
                case BrandingModifiers.BestImage:
                    var imgSet = (ImageSet)c.ConvertValue(b, attr.BrandingKey, typeof(ImageSet));
                    return imgSet.GetBestToPlatformDensityImage();
                default:
                    return c.ConvertValue(b, attr.BrandingKey, propertyType);
            }
        }
    }
}
