using System;
using System.Collections.Generic;

namespace IXRIRIX.Common.Preferences
{
    public interface IPreferences
    {
        event EventHandler<StringSetEventArgs> StringSet;

        void Flush();

        IEnumerable<PreferencesKey> EnumerateKeys();

        string GetString(PreferencesKey key);

        // A null value removes the key.
        void SetString(PreferencesKey key, string value);
    }
}
