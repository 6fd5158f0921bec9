using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using IXRIRIX.Common;
using IXRIRIX.Common.Device.ProfileSettings;

namespace IXRIRIX.Domain.Models
{
    // Wraps a profile setting and exposes its attributed properties for editing; edits are written straight into the setting.
    public class ProfileSettingModel
    {
        public abstract class ProfileSettingPropertyModel
        {
            protected ProfileSettingPropertyModel(object owner, PropertyInfo propertyInfo, ProfileSettingPropertyAttribute attribute)
            {
                Owner = owner;
                PropertyInfo = propertyInfo;
                Description = attribute.Description;
                Ordinal = attribute.Ordinal;
            }

            public object Owner { get; }
            public PropertyInfo PropertyInfo { get; }
            public string Description { get; }
            public int Ordinal { get; }
        }

        public class SimpleProfileSettingPropertyModel : ProfileSettingPropertyModel
        {
            public SimpleProfileSettingPropertyModel(object owner, PropertyInfo pi, SimpleProfileSettingPropertyAttribute a) : base(owner, pi, a)
            {
                EditorType = a.EditorType;
                EditorBehaviour = a.EditorBehaviour;
                IsRequired = a.IsRequired;
                ChoiceDataSource = a.ChoiceDataSource;
                MinIntValue = a.MinIntValue;
                MaxIntValue = a.MaxIntValue;
            }

            public ProfileSettingPropertyEditorType EditorType { get; }
            public ProfileSettingPropertyEditorBehaviour EditorBehaviour { get; }
            public bool IsRequired { get; }
            public string ChoiceDataSource { get; }
            public int MinIntValue { get; }
            public int MaxIntValue { get; }

            public object Value
            {
                get => PropertyInfo.GetValue(Owner);
                set => PropertyInfo.SetValue(Owner, value == null || PropertyInfo.PropertyType.IsInstanceOfType(value) ? value : ConvertTo(value, PropertyInfo.PropertyType));
            }

            private static object ConvertTo(object value, Type type)
            {
                var t = Nullable.GetUnderlyingType(type) ?? type;
                return t.IsEnum ? Enum.Parse(t, value.ToString()) : Convert.ChangeType(value, t);
            }
        }

        public class ComplexProfileSettingPropertyModel : ProfileSettingPropertyModel
        {
            public ComplexProfileSettingPropertyModel(object owner, PropertyInfo pi, ComplexProfileSettingPropertyAttribute a) : base(owner, pi, a)
            {
                FormatString = a.FormatString;
                var value = pi.GetValue(owner);
                if (value == null)
                {
                    value = Activator.CreateInstance(pi.PropertyType);
                    pi.SetValue(owner, value);
                }
                Properties = CreateProperties(value);
            }

            public string FormatString { get; }
            public ProfileSettingPropertyModel[] Properties { get; }
        }

        public class ListProfileSettingPropertyModel : ProfileSettingPropertyModel
        {
            public class ListItem
            {
                public ListItem(ProfileSettingListItem item)
                {
                    Item = item;
                    ItemArray = CreateProperties(item);
                }

                public ProfileSettingListItem Item { get; }
                public ProfileSettingPropertyModel[] ItemArray { get; }
            }

            private ListItem[] _items;

            public ListProfileSettingPropertyModel(object owner, PropertyInfo pi, ListProfileSettingPropertyAttribute a) : base(owner, pi, a)
            {
                FormatString = a.FormatString;
                AddString = a.AddString;
                ItemType = pi.PropertyType.IsArray ? pi.PropertyType.GetElementType() : pi.PropertyType.GetGenericArguments().First();
                _items = ((IEnumerable)pi.GetValue(owner))?.Cast<ProfileSettingListItem>().Select(s => new ListItem(s)).ToArray() ?? new ListItem[0];
            }

            public string FormatString { get; }
            public string AddString { get; }
            public Type ItemType { get; }

            public ListItem[] Items
            {
                get => _items;
                set
                {
                    _items = value;
                    var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(ItemType));
                    foreach (var i in value) list.Add(i.Item);
                    if (PropertyInfo.PropertyType.IsArray)
                    {
                        var arr = Array.CreateInstance(ItemType, list.Count);
                        list.CopyTo(arr, 0);
                        PropertyInfo.SetValue(Owner, arr);
                    }
                    else
                    {
                        PropertyInfo.SetValue(Owner, list);
                    }
                }
            }

            public ListItem CreateItem()
            {
                var item = (ProfileSettingListItem)Activator.CreateInstance(ItemType);
                item.IsAdded = true;
                return new ListItem(item);
            }
        }

        public static ProfileSettingModel FromSetting(IProfileSetting setting)
        {
            return setting == null ? null : new ProfileSettingModel(setting);
        }

        private ProfileSettingModel(IProfileSetting setting)
        {
            Setting = setting;
            var d = setting.GetType().GetCustomAttribute<ProfileSettingDescriptionAttribute>();
            Category = d?.Category;
            Description = d?.Description ?? setting.GetType().Name;
            Properties = CreateProperties(setting);
        }

        public IProfileSetting Setting { get; }
        public string Category { get; }
        public string Description { get; }
        public ProfileSettingPropertyModel[] Properties { get; }

        private static ProfileSettingPropertyModel[] CreateProperties(object owner)
        {
            var result = new List<ProfileSettingPropertyModel>();
            foreach (var pi in owner.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                switch (pi.GetCustomAttribute<ProfileSettingPropertyAttribute>(true))
                {
                    case SimpleProfileSettingPropertyAttribute s:
                        result.Add(new SimpleProfileSettingPropertyModel(owner, pi, s));
                        break;
                    case ComplexProfileSettingPropertyAttribute c:
                        result.Add(new ComplexProfileSettingPropertyModel(owner, pi, c));
                        break;
                    case ListProfileSettingPropertyAttribute l:
                        result.Add(new ListProfileSettingPropertyModel(owner, pi, l));
                        break;
                }
            }
            return result.OrderBy(o => o.Ordinal).ToArray();
        }
    }
}
