using System;

namespace IXRIRIX.Common.CrmAddin
{
    /// <summary>
    /// Identifies an add-in class: a loaded .NET type, a legacy (V3) add-in run out of process, or
    /// one known only by name that is not installed (unrecognized).
    /// </summary>
    public class CrmAddinType
    {
        private readonly Type _type;

        public CrmAddinType(Type type)
        {
            _type = type;
            TypeFullName = type.FullName;
            AssemblyLocation = type.Assembly.Location;
        }

        public CrmAddinType(string typeFullName, string assemblyLocation, bool isLegacy)
        {
            TypeFullName = typeFullName;
            AssemblyLocation = assemblyLocation;
            IsLegacy = isLegacy;
        }

        // Key of the add-in kind in configuration blobs and licence lists.
        public string AddinTypeId => TypeFullName;
        public string TypeFullName { get; }
        public string AssemblyLocation { get; }
        public bool IsLegacy { get; }
        public bool IsUnrecognized => _type == null && !IsLegacy;
        public bool IsCloudContacts => _type?.Name == "CloudContactsAddin";

        public Type GetRealType() => _type;

        public override bool Equals(object obj) => obj is CrmAddinType t && t.AddinTypeId == AddinTypeId && t.IsLegacy == IsLegacy;
        public override int GetHashCode() => AddinTypeId?.GetHashCode() ?? 0;
        public override string ToString() => IsLegacy ? $"Legacy:{TypeFullName}" : TypeFullName;
    }
}
