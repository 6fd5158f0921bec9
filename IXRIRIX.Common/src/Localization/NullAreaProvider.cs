/*
 * An area provider with no data behind it: every override throws NotImplementedException. It can
 * fill a BaseAreaProvider slot, but none of its lookups may be called.
 */
using System;

namespace IXRIRIX.Common.Localization;

public sealed class NullAreaProvider : BaseAreaProvider
{
    /// <inheritdoc />
    public override PhoneNumber CreateNumber(string tel, Area formattingArea)
    {
        throw new NotImplementedException();
    }

    /// <inheritdoc />
    public override Area FindAreaById(int id)
    {
        throw new NotImplementedException();
    }

    /// <inheritdoc />
    public override Area FindAreaByCountryId(int id)
    {
        throw new NotImplementedException();
    }

    /// <inheritdoc />
    public override Country[] GetCountries()
    {
        throw new NotImplementedException();
    }

    /// <inheritdoc />
    public override Country FindCountryById(int id)
    {
        throw new NotImplementedException();
    }
}
