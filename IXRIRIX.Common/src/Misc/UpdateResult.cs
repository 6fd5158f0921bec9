using System.Collections.Generic;

namespace IXRIRIX.Common.Misc
{
    // The names of the properties an update changed.
    public class UpdateResult
    {
        private readonly HashSet<string> _updated = new HashSet<string>();

        public void Add(string propertyName) => _updated.Add(propertyName);

        public bool Contains(string propertyName) => _updated.Contains(propertyName);

        public bool HasUpdated => _updated.Count > 0;

        public override string ToString() => string.Join(", ", _updated);
    }
}
