/*
 * Declares attributes that tie a class, property, parameter or method to a branding key. All
 * derive from BaseBrandableAttribute, which holds the key plus a settable Ordinal and Modifier.
 * The class-level variants allow several per class and add the name of the property to brand, and
 * BrandableFieldAttribute also carries a list of component names.
 */
using System;
using System.Runtime.CompilerServices;

namespace IXRIRIX.Common.Branding
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BrandableFieldAttribute : BaseBrandableAttribute
    {
        public string[] Fields { get; }

        public string PropertyName { get; }

        /// <summary>
        /// When called with no component names, params makes Fields an empty array rather than
        /// null.
        /// </summary>
        public BrandableFieldAttribute(string propertyName, string branding, params string[] componentNames)
            : base(branding)
        {
            Fields = componentNames;
            PropertyName = propertyName;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BrandablePropertyAttribute : BaseBrandableAttribute
    {
        public string PropertyName { get; }

        public BrandablePropertyAttribute(string propertyName, string brandingKey)
            : base(brandingKey)
        {
            PropertyName = propertyName;
        }
    }

    public abstract class BaseBrandableAttribute : Attribute
    {
        protected BaseBrandableAttribute(string brandingKey)
        {
            BrandingKey = brandingKey;
        }

        public string BrandingKey { get;  }

        public int Ordinal { get; set; }

        /// <summary>
        /// Specifies a modification behaviour to be used for subsequent <see cref="IBranding"/> items.
        /// </summary>
        public BrandingModifiers Modifier { get; set; }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Property)]
    public class BrandableAttribute : BaseBrandableAttribute
    {
        // Without a key the member's own name is the key.
        public BrandableAttribute([CallerMemberName] string branding = null)
            : base(branding)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class BrandableMethodAttribute: BrandableAttribute
    {
        /// <summary>
        /// Passes null explicitly, so CallerMemberName does not fill in the method name and
        /// BrandingKey stays null.
        /// </summary>
        public BrandableMethodAttribute()
            : base(null)
        {
        }
    }
}
