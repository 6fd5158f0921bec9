/*
 * Base for editable list entries, with flags that mark an item as added or removed.
 */
using System;

namespace IXRIRIX.Common.Device.ProfileSettings
{
    [System.Serializable]
    public abstract class ProfileSettingListItem
    {
        public bool IsAdded { get; set; }
        public bool IsRemoved { get; set; }
    }
}
