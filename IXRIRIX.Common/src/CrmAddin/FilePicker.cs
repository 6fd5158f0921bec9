using System;

namespace IXRIRIX.Common.CrmAddin
{
    /// <summary>
    /// A path box with a browse button; Value is the chosen path.
    /// </summary>
    public class FilePicker : BaseControl
    {
        // "name|pattern;pattern" pairs separated by '|', e.g. "Access files|*.mdb;*.accdb".
        public string Filter { get; set; }
        public Environment.SpecialFolder InitialDirectory { get; set; } = Environment.SpecialFolder.MyDocuments;
    }
}
