/*
 * Plain holder of four strings, name, value, operator and condition, with no logic.
 */
namespace CrmAddin.Vantagepoint.Api
{
    class Filter
    {
        internal string Name { get; set; }
        internal string Value { get; set; }
        internal string Operator { get; set; }
        internal string Condition { get; set; }
    }
}
