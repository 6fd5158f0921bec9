using System;
using System.Globalization;

namespace IXRIRIX.Common.Localization;

/// <summary>
/// Creates a culture for enum values.
/// </summary>
[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
public class CultureNameAttribute : Attribute
{
    /// <summary>
    /// Defines the name for a culture.
    /// </summary>
    public string Name { get; }
            
    /// <summary>
    /// Multiple attributes may sit on one enum field, each naming one culture; the name is stored
    /// unchecked until GetCultureInfo runs.
    /// </summary>
    public CultureNameAttribute(string name)
    {
        Name = name;
    }
    
    /// <summary>
    /// Returns culture info.
    /// </summary>
    public CultureInfo GetCultureInfo()
    {
        // A new CultureInfo is built per call; an unknown name throws CultureNotFoundException
        // here, not at construction.
        return new CultureInfo(Name);
    }
}
