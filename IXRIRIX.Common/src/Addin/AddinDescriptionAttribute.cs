/*
 * Class-only attribute carrying an add-in id, required by the constructor, plus an optional
 * description and author that can be set.
 */
using System;

namespace IXRIRIX.Common.Addin {
    [AttributeUsage(AttributeTargets.Class)]
    public class AddinDescriptionAttribute : Attribute {
        public string Id { get; }
        public AddinDescriptionAttribute(string id) {
            Id = id;
        }

        public string Description { get; set; }
        public string Author { get; set; }
    }
}
