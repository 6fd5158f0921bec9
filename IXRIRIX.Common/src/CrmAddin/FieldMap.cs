using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;

namespace IXRIRIX.Common.CrmAddin
{
    /// <summary>
    /// Maps the columns of a database table (or list) to record fields. The host's "Guess" button
    /// raises GuessMappings so the add-in can fill the mappings itself.
    /// </summary>
    public class FieldMap : BaseControl
    {
        [Serializable]
        public class Mapping
        {
            public string ColumnName { get; set; }
            // The field's display name.
            public string DescriptorName { get; set; }
            // The well-known field name with spaces ("Company Name"), or "Id".
            public string DescriptorTypeName { get; set; }
            public bool Custom { get; set; }

            // One unmapped entry per well-known field.
            public static Mapping[] BuiltInMappings => Enum.GetNames(typeof(FieldWellKnownName))
                .Where(n => n != nameof(FieldWellKnownName.Custom))
                .Select(n => Regex.Replace(n, "([a-z])([A-Z])", "$1 $2"))
                .Select(n => new Mapping { DescriptorName = n, DescriptorTypeName = n })
                .ToArray();
        }

        public FieldMap(IEnumerable<Mapping> mappings, IEnumerable<string> databaseColumns)
        {
            // Copies, so the page's edits never change the given (often shared static) mappings.
            foreach (var m in mappings ?? Enumerable.Empty<Mapping>())
                Mappings.Add(new Mapping { ColumnName = m.ColumnName, DescriptorName = m.DescriptorName, DescriptorTypeName = m.DescriptorTypeName, Custom = m.Custom });
            foreach (var c in databaseColumns ?? Enumerable.Empty<string>())
                DatabaseColumns.Add(c);
        }

        public BindingList<Mapping> Mappings { get; } = new BindingList<Mapping>();

        public BindingList<string> DatabaseColumns { get; } = new BindingList<string>();

        public event EventHandler GuessMappings;

        public void OnGuess(object sender, System.EventArgs e) => GuessMappings?.Invoke(this, e);
    }
}
