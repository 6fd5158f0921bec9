namespace IXRIRIX.Common.CrmAddin {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Core;
    using Newtonsoft.Json;

    public abstract class CrmEntityType
    {
        public abstract string SingularName { get; }
        /// <summary>
        /// Naive plural: "Contact" gives "Contacts", so irregular names must override this.
        /// </summary>
        public virtual string PluralName { get => this.SingularName + "s"; }
        public abstract string ApiResource { get; }
        public virtual bool SupportsCreate => true;
        public virtual bool SupportsShowRecord => true;
        public virtual bool SupportsShowRecordInEditMode => false;

        public virtual bool SupportsCreatePhoneActivity => false;
        public virtual bool SupportsCreatePhoneActivityAndShow => false;
        public virtual bool SupportsCreatePhoneActivityAndEdit => false;


        public virtual AddressBookRecord CreateAbrFromEntity(ICrmAddin addin, CrmEntity entity) {
            // The record type is looked up by ApiResource, so the add-in must have registered an
            // address-book record type under that same id.
            return new AddressBookRecord(addin.FindAddressBookRecordTypeById(this.ApiResource),
                entity.GetId(), entity.GetABFields().ToArray());
        }

        public virtual string Serialize(CrmEntity entity) {
            // Serialization has no type information, so Deserialize restores the result into
            // the entity type returned by CreateEmptyEntity.
            return JsonConvert.SerializeObject(entity);
        }

        public virtual CrmEntity Deserialize(string data) {
            // The data carries no type information, so it is populated into an entity
            // created by CreateEmptyEntity.
            var entity = this.CreateEmptyEntity();
            JsonConvert.PopulateObject(data, entity);
            return entity;
        }

        /// <summary>
        /// Used by interactive searches; unlike ListAsync it has no paging or cancellation.
        /// </summary>
        public abstract Task<IEnumerable<CrmEntity>> SearchAsync(ICrmAddin addin, SearchParameters searchParameters);


        /// <summary>
        /// Return the latest entities if modifiedAfterUtc was specified with the latest date
        ///  or order the entities by creationDate DESC if modifiedAfterUtc is DateTime.Min.
        /// </summary>
        /// <param name="modifiedAfterUtc">Only return entities that were modified after the specific date. To ignore the parameter use  DateTime.MinValue</param>
        /// <param name="start">The index of the first entity that should be returned. 0-based</param>
        /// <param name="count">The number of entities to return (if there are less available then return all)</param>
        public abstract Task<IEnumerable<CrmEntity>> ListAsync(ICrmAddin addin, DateTime modifiedAfterUtc, int start, int count,
            CancellationToken cancellationToken);

        /// <summary>
        /// When withPictures is true, image fields may hold photo tasks that LoadPhotosAsync
        /// resolves.
        /// </summary>
        public abstract Task<CrmEntity> GetAsync(ICrmAddin addin, string id, bool withPictures);
        public abstract CrmEntity CreateEmptyEntity();
        public abstract CrmEntity CreateEntityFromAbr(AddressBookRecord abr);

    }
}
