/*
 * Builds editable view models for one profile setting and its properties, and writes edits back to
 * the underlying models. A setting wraps its property models in ProfileSettingPropertyViewModel
 * instances ordered by Ordinal, and recomputes an On/Off Summary whenever any of them changes.
 * Each property view model takes one of three shapes from its model: a simple value edited through
 * EditValue, a complex value made of nested properties shown through a format string, or a list of
 * rows that carry added and removed flags. Edits mark a property dirty. Commit pushes values back
 * to the models, and FinalizeLists drops rows flagged as removed and clears the flags on the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Communication;
using IXRIRIX.Common.Diagnostics;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.Presentation.GridView;
using IXRIRIX.Common.Printing;
using IXRIRIX.Domain.Models;
using IXRIRIX.Presentation.Extensions;

namespace IXRIRIX.Presentation.ViewModels
{
    public class ProfileSettingViewModel : TranslatableViewModel, ViewModelWithLifecycle.IOwner
    {
        private string _summary;
        private string _category;
        private string _translatedCategory;
        private string _description;
        private string _translatedDescription;

        public ProfileSettingModel Setting { get; }

        public ProfileSettingViewModel(ProfileSettingModel callSetting)
        {
            Setting = callSetting;

            Description = callSetting.Description;
            Category = callSetting.Category;

            // Each property view model is activated with this setting as owner before sorting, and
            // InnerDeactivate later deactivates them with the same owner.
            Properties = new ObservableCollectionEx<ProfileSettingPropertyViewModel>(
                callSetting.Properties.Select(s => new ProfileSettingPropertyViewModel(s).ActivateInline(this)).OrderBy(o => o.Ordinal)
            );

            // A change to any property item refreshes Summary, not only a change to the Enabled
            // property.
            Properties.ItemPropertyChanged += (sender, args) => UpdateSummary();

            UpdateSummary();
        }

        protected override void InnerDeactivate()
        {
            base.InnerDeactivate();
            Properties.ForEach(f => f.Deactivate(this));
        }


        public ObservableCollectionEx<ProfileSettingPropertyViewModel> Properties { get; } 

        private void UpdateSummary()
        {
            // Summary is driven by a property named Enabled, matched case-insensitively; when
            // there is none, Summary keeps its previous value, which is null for a fresh setting.
            var enabledProperty = Properties.FirstOrDefault(f => f.Name.Equals("Enabled", StringComparison.OrdinalIgnoreCase));
            // A null EditValue converts to false and gives "Off", while a value Convert.ToBoolean
            // cannot read, such as the string "yes", makes it throw.
            if (enabledProperty != null)
                Summary = Convert.ToBoolean(enabledProperty.EditValue) ? "On" : "Off";
        }

        private string _translatedSummary;

        public string TranslatedSummary
        {
            get => _translatedSummary;
            set => SetField(ref _translatedSummary, value);
        }

        [Translatable(nameof(TranslatedSummary))]
        public string Summary
        {
            get => _summary;
            private set => SetField(ref _summary, value);
        }

        [Translatable(nameof(TranslatedCategory))]
        public string Category
        {
            get => _category;
            private set => SetField(ref _category, value);
        }

        public string TranslatedCategory
        {
            get => _translatedCategory;
            private set => SetField(ref _translatedCategory, value);
        }

        [Translatable(nameof(TranslatedDescription))]
        public string Description
        {
            get => _description;
            private set => SetField(ref _description, value);
        }

        public string TranslatedDescription
        {
            get => _translatedDescription;
            private set => SetField(ref _translatedDescription, value);
        }

        /// <summary>
        /// Lets each property drop rows flagged as removed from its list and from its model;
        /// properties that are not lists do nothing.
        /// </summary>
        public void FinalizeLists()
        {
            foreach (var property in Properties)
            {
                property.FinalizeLists();
            }
        }

        /// <summary>
        /// Saves properties in display order; a required simple property with an empty value throws
        /// UserFriendlyException, so properties before it are already saved and those after it are
        /// not.
        /// </summary>
        public void Commit()
        {
            foreach (var property in Properties)
            {
                property.Save();
            }
        }

        /// <summary>
        /// One row of a list property: it wraps the row's field view models, mirrors the model
        /// item's added and removed flags, and rebuilds a display string whenever any field
        /// changes.
        /// </summary>
        public class ListItemViewModel : TranslatableViewModel, ViewModelWithLifecycle.IOwner
        {
            private readonly Dictionary<String, ProfileSettingPropertyViewModel> _index;
            private bool _isRemoved;
            private bool _isAdded;

            public ProfileSettingModel.ListProfileSettingPropertyModel.ListItem ListItem { get; }

            public string FormatString { get; }

            public ListItemViewModel(ProfileSettingModel.ListProfileSettingPropertyModel.ListItem listItem,
                string formatString)
            {
                ItemArray = listItem.ItemArray
                    .Select(z => new ProfileSettingPropertyViewModel(z).ActivateInline(this))
                    .ToArray();
                ListItem = listItem;
                FormatString = formatString;

                IsAdded = ListItem.Item.IsAdded;
                IsRemoved = ListItem.Item.IsRemoved;

                // Keyed by field name so format placeholders can be resolved; two fields with the
                // same name would make ToDictionary throw.
                _index = ItemArray.ToDictionary(d => d.Name);
                // watch for changes
                foreach (var arrayItem in ItemArray)
                {
                    arrayItem.PropertyChanged += (sender, args) => UpdateStringRepresentation();
                }

                UpdateStringRepresentation();
            }

            protected override void InnerDeactivate()
            {
                base.InnerDeactivate();
                ItemArray.ForEach(f => f.Deactivate(this));
            }

            public bool IsAdded
            {
                get => _isAdded;
                set => SetField(ref _isAdded, value);
            }

            public bool IsRemoved
            {
                get => _isRemoved;
                set => SetField(ref _isRemoved, value);
            }

            private string _stringRepresentation = string.Empty;

            public string StringRepresentation
            {
                get => _stringRepresentation;
                private set => SetField(ref _stringRepresentation, value);
            }

            public override string ToString()
            {
                return _stringRepresentation;
            }

            public ProfileSettingPropertyViewModel[] ItemArray { get; }

            private void UpdateStringRepresentation()
            {
                // Without a format string the field values are joined with a pipe, and null values
                // give empty parts: fields holding 5, null and "x" give "5||x".
                if (String.IsNullOrEmpty(FormatString))
                {
                    StringRepresentation = String.Join("|", ItemArray.Select(s => s.EditValue?.ToString()));
                    return;
                }

                // The format string is parsed again on every update, and each placeholder name is
                // looked up in _index, so a name with no matching field throws
                // KeyNotFoundException.
                var formatted = FormattedString.Parse(FormatString);
                StringRepresentation = formatted.ToStringWithProvider(
                    s => _index[s].EditValue,
                    s => (TranslatedString)s
                );
            }

            /// <summary>
            /// Copies the flags to the underlying item before saving each field, so the model holds
            /// the row's current added and removed state.
            /// </summary>
            public void Save()
            {
                ListItem.Item.IsAdded = IsAdded;
                ListItem.Item.IsRemoved = IsRemoved;
                foreach (var viewModel in ItemArray)
                {
                    viewModel.Save();
                }
            }
        }

        /// <summary>
        /// One selectable option: Description is the shown text, and Tag carries the value written
        /// into EditValue when the option is chosen.
        /// </summary>
        public class ChoiceViewModel : TranslatableViewModel
        {
            public ChoiceViewModel(string description, object value)
            {
                Description = description;
                Tag = value;
                // Description is set only here, so translating once at construction fills
                // TranslatedDescription for good.
                Translate();
            }

            [Translatable(nameof(TranslatedDescription))]
            public string Description { get; }

            private string _translatedDescription;

            public string TranslatedDescription
            {
                get => _translatedDescription;
                set => SetField(ref _translatedDescription, value);
            }

            public override string ToString()
            {
                return Description;
            }
        }

        /// <summary>
        /// Edits one property of a setting. The model's type fixes its shape in the constructor as
        /// simple, complex or list; members that belong to the other shapes keep their defaults.
        /// </summary>
        public class ProfileSettingPropertyViewModel : TranslatableViewModel, ViewModelWithLifecycle.IOwner
        {
            private string _complexStringRepresentation;
            private ChoiceViewModel _choice;
            private object _editValue;
            private string _description;
            private string _translatedDescription;

            public ProfileSettingModel.ProfileSettingPropertyModel Model { get; }

            private readonly Dictionary<String, ProfileSettingPropertyViewModel> _complexIndex;

            public ProfileSettingPropertyViewModel(ProfileSettingModel.ProfileSettingPropertyModel model)
            {
                Name = model.PropertyInfo.Name;
                Type = model.PropertyInfo.PropertyType;
                Model = model;

                Description = model.Description;

                if (model is ProfileSettingModel.SimpleProfileSettingPropertyModel simple)
                {
                    IsSimple = true;
                    EditorType = simple.EditorType;
                    EditorBehaviour = simple.EditorBehaviour;
                    IsRequired = simple.IsRequired;

                    // EditValue and OriginalValue start from the same model value, and
                    // OriginalValue never changes afterwards.
                    EditValue = simple.Value;
                    OriginalValue = simple.Value;

                    ChoiceDataSource = simple.ChoiceDataSource;

                    MaxIntValue = simple.MaxIntValue;
                    MinIntValue = simple.MinIntValue;

                }
                else if (model is ProfileSettingModel.ComplexProfileSettingPropertyModel complex)
                {
                    IsComplex = true;
                    EditorType = ProfileSettingPropertyEditorType.Custom;

                    ComplexFormatString = complex.FormatString;

                    ComplexProperties = new ObservableCollectionEx<ProfileSettingPropertyViewModel>(complex.Properties.Select(s =>
                        new ProfileSettingPropertyViewModel(s).ActivateInline(this)));

                    // A change in any nested property refreshes the combined text and marks this
                    // property dirty, so the nested edit counts as an edit of the parent.
                    ComplexProperties.ItemPropertyChanged += (sender, args) =>
                    {
                        UpdateComplexStringRepresentation();
                        SetDirty();
                    };

                    _complexIndex = ComplexProperties.ToDictionary(d => d.Name);

                    UpdateComplexStringRepresentation();
                }
                else if (model is ProfileSettingModel.ListProfileSettingPropertyModel list)
                {
                    IsList = true;
                    EditorType = ProfileSettingPropertyEditorType.Custom;
                    ListAddString = list.AddString;
                    ListItems =
                        new ObservableCollectionEx<ListItemViewModel>(list.Items.Select(s =>
                            new ListItemViewModel(s, list.FormatString)));

                    // Adding or removing rows marks the property dirty.
                    ListItems.CollectionChanged += (sender, args) => SetDirty();

                }

                // Runs after EditValue is set so that the matching choice can be found.
                PopulateChoiceSource();

                // Setting EditValue and the choice above may already have called SetDirty;
                // resetting here makes a freshly built property start clean.
                ResetDirty();

                Translate();
            }

            protected override void InnerDeactivate()
            {
                base.InnerDeactivate();
                // At most one of ListItems and ComplexProperties is set, depending on the shape;
                // the other is null.
                ListItems.ToEnumerableWithNullCheck().ForEach(f => f.Deactivate(this));
                ComplexProperties.ToEnumerableWithNullCheck().ForEach(f => f.Deactivate(this));
            }

            public object ChoiceDataSource { get; }

            // int only shit
            public int? MaxIntValue { get; }
            public int? MinIntValue { get; }

            public bool IsRequired { get; }
            private string _translatedListAddString;

            public string TranslatedListAddString
            {
                get => _translatedListAddString;
                set => SetField(ref _translatedListAddString, value);
            }

            [Translatable(nameof(TranslatedListAddString))]
            public string ListAddString { get; }

            private void UpdateComplexStringRepresentation()
            {
                // With no format string the text is left as it was, which is null for a new
                // property.
                if (String.IsNullOrEmpty(ComplexFormatString)) return;

                // Each placeholder is resolved by name through _complexIndex to the nested
                // property's EditValue text; a name with no nested property throws
                // KeyNotFoundException.
                ComplexStringRepresentation = ComplexFormatString.FormatWithCallback(s => _complexIndex[s].EditValue?.ToString());
            }

            public string Name { get; }
            public Type Type { get; }

            // LIST
            public bool IsList { get; }
            public ObservableCollectionEx<ListItemViewModel> ListItems { get; }

            /// <summary>
            /// Builds a row from a fresh model item but does not add it to ListItems; the row
            /// appears there only once the caller adds it.
            /// </summary>
            public ListItemViewModel CreateListItem()
            {
                if (Model is ProfileSettingModel.ListProfileSettingPropertyModel list)
                    return new ListItemViewModel(list.CreateItem(), list.FormatString);
                throw new InvalidOperationException("Not a list!");
            }
            // LIST end


            // COMPLEX
            public bool IsComplex { get; }
            // ReSharper disable once MemberHidesStaticFromOuterClass
            public ObservableCollectionEx<ProfileSettingPropertyViewModel> ComplexProperties { get; }

            public string ComplexFormatString { get; }

            public string ComplexStringRepresentation
            {
                get => _complexStringRepresentation;
                private set => SetField(ref _complexStringRepresentation, value);
            }
            // COMPLEX end

            //SIMPLE
            public bool IsSimple { get; }
            public ProfileSettingPropertyEditorType EditorType { get; }
            public ProfileSettingPropertyEditorBehaviour EditorBehaviour { get; }
            public ChoiceViewModel[] ChoiceSource { get; private set; }

            public int ChoiceIndex
            {
                // Returns -1 when ChoiceSource is null, which is the case for every editor other
                // than Choice.
                get => ChoiceSource?.IndexOf(Choice) ?? -1;
                // Precondition: ChoiceSource is set and value is a valid index into it.
                set => Choice = ChoiceSource[value];
            }

            public ChoiceViewModel Choice
            {
                get => _choice;
                set
                {
                    // Selecting a different choice copies its Tag into EditValue, which in turn
                    // marks the property dirty.
                    if (SetField(ref _choice, value))
                        EditValue = value.Tag;
                }
            }

            public object OriginalValue { get; }

            public object EditValue
            {
                get => _editValue;
                set
                {
                    // Only a change reported by SetField marks the property dirty.
                    if (SetField(ref _editValue, value))
                        SetDirty();
                }
            }
            // simple end

            public int Ordinal => Model.Ordinal;

            [Translatable(nameof(TranslatedDescription))]
            public string Description
            {
                get => _description;
                private set => SetField(ref _description, value);
            }

            public string TranslatedDescription
            {
                get => _translatedDescription;
                private set => SetField(ref _translatedDescription, value);
            }


            /// <summary>
            /// Writes the edit back by shape: a simple value is validated and then stored, a
            /// complex property saves each nested property, and a list property rebuilds the
            /// model's Items array.
            /// </summary>
            public void Save()
            {
                if (Model is ProfileSettingModel.SimpleProfileSettingPropertyModel simple)
                {
                    Validate(EditValue);
                    simple.Value = EditValue;
                }
                else if (Model is ProfileSettingModel.ComplexProfileSettingPropertyModel complex)
                {
                    foreach (var viewModel in ComplexProperties)
                    {
                        viewModel.Save();
                    }
                }
                else if (Model is ProfileSettingModel.ListProfileSettingPropertyModel list)
                {
                    var items = new List<ProfileSettingModel.ListProfileSettingPropertyModel.ListItem>();

                    // Only rows that were both added and removed are dropped, while every other
                    // row is saved and kept with its flags, including removed rows that already
                    // existed. Rows (added, not removed), (not added, removed) and (added,
                    // removed) keep the first two.
                    foreach (var viewModel in ListItems.Where(w => !w.IsAdded || !w.IsRemoved))
                    {
                        viewModel.Save();
                        items.Add(viewModel.ListItem);
                    }

                    list.Items = items.ToArray();
                }
            }

            /// <summary>
            /// Only simple required properties are checked, and Convert.ToString turns null into an
            /// empty string, so a null EditValue counts as missing.
            /// </summary>
            private void Validate(object editValue)
            {
                if (!IsSimple) return;
                var value = Convert.ToString(editValue);
                if (IsRequired)
                {
                    if (value.IsNullOrEmpty())
                        throw new UserFriendlyException($"{(TranslatedString)"Required value"}: {Description}");
                }
            }

            private void PopulateChoiceSource()
            {
                if (EditorType != ProfileSettingPropertyEditorType.Choice)
                {
                    return;
                }

                var source = ChoiceDataSource;
                Type enumType = null;
                if (source is Type type && type.IsEnum)
                {
                    enumType = type;
                }
                else
                {
                    // Choice editors accept only an enum type as data source; anything else throws
                    // while the property view model is being built.
                    throw new InvalidOperationException("Not an enum!");
                }

                // One choice per enum value, with the value's description as its text.
                ChoiceSource = Enum.GetValues(enumType).Cast<Enum>().Select(v => new ChoiceViewModel(v.GetDescription(), v).ActivateInline(this)).ToArray();
                // Selects the choice whose enum value equals the current EditValue; with no match
                // Choice stays null.
                Choice = ChoiceSource.FirstOrDefault(f => f.Tag.Equals(EditValue));
            }

            public void FinalizeLists()
            {
                if (Model is ProfileSettingModel.ListProfileSettingPropertyModel list)
                {
                    var output = new List<ProfileSettingModel.ListProfileSettingPropertyModel.ListItem>();
                    // Iterates over a copy because rows are removed from ListItems inside the
                    // loop, which would break enumeration of the live collection.
                    var input = ListItems.ToList();

                    foreach (var listItem in input)
                    {
                        // Removed rows leave the view, and the rest become plain existing rows
                        // with both flags cleared in the view model and in the model item.
                        if (listItem.IsRemoved)
                        {
                            ListItems.Remove(listItem);
                        }
                        else
                        {
                            listItem.IsAdded = false;
                            listItem.IsRemoved = false;
                            listItem.ListItem.Item.IsAdded = false;
                            listItem.ListItem.Item.IsRemoved = false;
                            output.Add(listItem.ListItem);
                        }
                    }

                    // The model's Items then hold only the kept rows, in their current order.
                    list.Items = output.ToArray();
                }
            }
        }
    }

}
