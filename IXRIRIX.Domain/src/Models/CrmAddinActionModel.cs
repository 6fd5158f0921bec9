/*
 * Represents one action a CRM add-in offers: for the add-in as a whole, for an address book
 * record, for a related data record, or as a synthetic multiple action that stands for the add-in
 * itself. Static factories pick a private constructor. The record-based ones delegate to the
 * general constructor with the record's unique id and then keep a link to the record. Each
 * instance gets a UniqueId built from the action id and its parent's identity, and the add-in and
 * record links are excluded from JSON.
 */
using Newtonsoft.Json;
using System;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Misc;

namespace IXRIRIX.Domain.Models
{
  [Serializable]
  public class CrmAddinActionModel
  {
    public const string MultipleId = "#MultipleAction";

    [JsonIgnore]
    public CrmAddinModel Addin { get; private set; }

    [JsonIgnore]
    public CrmAddressBookRecordModel Record { get; private set; }

    [JsonIgnore]
    public CrmAddressBookRelatedDataRecordModel RelatedRecord { get; private set; }

    public string UniqueId { get; private set; }

    public string ActionId { get; private set; }

    public bool IsMultiple => this.ActionId == MultipleId;

    public string Email { get; private set; }

    public PhoneNumberModel Number { get; private set; }

    /// <summary>
    /// ImageSet is not serialized, so on a JSON-deserialized instance this is always true.
    /// </summary>
    public bool UseDefaultImage => this.ImageSet == null;

    [JsonIgnore]
    public ImageSet ImageSet { get; private set; }
    public RawImage Icon { get; set; }

    public string DisplayText { get; private set; }

    public AddinActionKind SpecialKind { get; private set; }

    public string Url { get; private set; }

    public static CrmAddinActionModel FromOtherAction(CrmAddinModel addin, AddinAction action)
    {
      // For add-in level actions the parent id holds only the add-in id; the general constructor
      // then adds ActionId again on top of this serialized object.
      var guid = UniqueIdObj.Create().Add("ActionId", action.Action).Add("AddinId", addin.AddinId).Serialize();
      return new CrmAddinActionModel(addin, action, guid);
    }

    public static CrmAddinActionModel FromRelatedAddinAction(CrmAddressBookRelatedDataRecordModel rrecord, AddinAction action)
    {
      return new CrmAddinActionModel(rrecord, action);
    }

    public static CrmAddinActionModel FromAddinAction(CrmAddressBookRecordModel record, AddinAction action)
    {
      return new CrmAddinActionModel(record, action);
    }

    public static CrmAddinActionModel CreateMultipleAction(CrmAddinModel addin, PhoneNumber number,string email, ImageSet imageSet)
    {
      return new CrmAddinActionModel(addin, number, email,imageSet);
    }

    [JsonConstructor]
    private CrmAddinActionModel()
    {
    }

    [VerboseDescription]
    public override string ToString()
    {
      return $"{this.ActionId}, {this.Addin.Name} (addin id: {this.Addin.AddinId}, record id: {this.Record?.RecordId}, related record id: {this.RelatedRecord?.Id}) (kind: {this.SpecialKind})";
    }

    /// <summary>
    /// The multiple action takes its display text from the add-in name, and its kind is always
    /// Default. Phone number and email enter the unique id only when given, so multiple actions
    /// with different targets get distinct ids.
    /// </summary>
    private CrmAddinActionModel(CrmAddinModel addin, PhoneNumber number = null, string email=null, ImageSet imageSet = null)
    {
      this.Addin = addin;
      this.DisplayText = addin.Name;
      this.ImageSet = imageSet;
      if(number!=null)
        this.Number = new PhoneNumberModel(number);
      this.Email = email;
      this.ActionId = MultipleId;
      var b = UniqueIdObj.Create().Add("ActionId", MultipleId).Add("AddinId", addin.AddinId);
      if (this.Number != null)
        b.Add("PhoneNumber",this.Number.SerializeToJson(Formatting.None));
      if (this.Email != null)
        b.Add("Email", this.Email);
      this.UniqueId = b.Serialize();
      this.SpecialKind = AddinActionKind.Default;
    }

    private CrmAddinActionModel(CrmAddinModel addin, AddinAction action, string uniqueId)
    {
      this.UniqueId = UniqueIdObj.Create().Add("ActionId", action.Action).AddSerializedUniqueObject(uniqueId).Serialize();
      this.Addin = addin;
      this.ActionId = action.Action;
      this.DisplayText = action.DisplayText;
      this.ImageSet = action.ImageSet;
      this.SpecialKind = action.SpecialKind;
      this.Url = action.Url;
    }

    /// <summary>
    /// Record-bound actions use the record's UniqueId as parent, so the same action on two records
    /// yields different ids.
    /// </summary>
    private CrmAddinActionModel(CrmAddressBookRecordModel recordModel, AddinAction action)
      : this(recordModel.Addin, action, recordModel.UniqueId)
    {
      this.Record = recordModel;
    }

    private CrmAddinActionModel(CrmAddressBookRelatedDataRecordModel rrecordModel, AddinAction action)
      : this(rrecordModel.Addin, action, rrecordModel.UniqueId)
    {
      this.RelatedRecord = rrecordModel;
    }
  }
}
