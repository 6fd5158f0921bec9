namespace IXRIRIX.Common.CrmAddin {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    /// <summary>
    /// The id is kept apart from the address-book fields so a record can carry it even when no
    /// field holds it.
    /// </summary>
    public abstract class CrmEntity
    {
        private string _id;
        public virtual IEnumerable<AddressBookField> GetABFields() => Enumerable.Empty<AddressBookField>();
        public string GetId() {
            return this._id;
        }
        public void SetId(string id) {
            this._id = id;
        }

        /// <summary>
        /// It should be overwritten by a subclass that can load
        /// or refresh photos associated with the entity.
        /// Photo properties may be of Task type and they will
        /// have be to be awaited.
        /// </summary>
        public virtual async Task LoadPhotosAsync() {
            // Only image fields are touched; a field whose value is a pending photo task is
            // replaced by the finished image, so after this call it holds a RawImage instead of a
            // Task.
            foreach (var f in this.GetABFields().Where(f => f.Descriptor.FieldType == FieldType.Image)) {
                if (f.Value is Task<Graphics.RawImage> imageTask) {
                    // ConfigureAwait(false) lets the photo tasks finish off the caller's context;
                    // a task that faults makes this whole call fault and leaves later photos
                    // unresolved.
                    var image = await imageTask.ConfigureAwait(false);
                    f.Value = image;
                }
            }
        }
    }
}
