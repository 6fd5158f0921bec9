/*
 * Describes six kinds of related records (private customers, business customers, advisors,
 * products, invoices and tasks) for the add-in. Each subclass supplies a fixed Path beginning with
 * ":id", a table of field descriptors, and the id, display name and kind it passes to the shared
 * base. The shared base reads each field value: a placeholder field becomes an image keyed by the
 * type's name, an id is prefixed with that name, and any other field is looked up by the library
 * base, with failures returned as null. All six types report SupportsShow as false.
 */
using System;
using IXRIRIX.Common.CrmAddin;
using Newtonsoft.Json.Linq;

namespace CrmAddin.FasterForward
{
  namespace Api
  {

    abstract class FasterForwardRelatedDataType : CrmRelatedRecordType
    {
      /// <summary>
      /// Each subclass overrides only the getter, so a value assigned through this setter is not
      /// what Path returns on those types.
      /// </summary>
      public virtual String Path { get; set; }
      protected FasterForwardRelatedDataType(FasterForwardAddin addin, String id, String name, RelatedDataKind relationKind) : base((ICrmAddin)addin, id, name, relationKind)
      {

      }
      /// <summary>
      /// Chooses by the descriptor's well-known role rather than its JSON key, so the Placeholder
      /// and Id branches run before or instead of the plain base lookup.
      /// </summary>
      public override Object GetFieldValue(CrmRelatedRecordFieldDescriptor descriptor, JObject json)
      {

        if (descriptor.WellKnownName == RelatedFieldWellKnownName.Placeholder)
        {
          // The image key is Name with its spaces removed; if Name is "Private Customers", the key
          // is "PrivateCustomers".
          return FasterForwardAddin.GetImage(Name.Replace(" ", ""));
        }
        else if (descriptor.WellKnownName == RelatedFieldWellKnownName.Id)
        {
          // Prefixes the raw id with the type's Name; if Name is "Invoices" and the id is 17, the
          // result is "Invoices/17". Exceptions from the base lookup are not caught on this
          // branch.
          return String.Format("{0}/{1}", Name, base.GetFieldValue(descriptor, json));
        }
        else
        {
          // Any exception from the base lookup of an ordinary field is turned into a null value.
          try { return base.GetFieldValue(descriptor, json); }
          catch { return null; }
        }
      }
    }

    class FasterForwardPrivateCustomersRecordType : FasterForwardRelatedDataType
    {
      public override String Path { get { return ":id/klanten/particulier"; } }

      public override Boolean SupportsShow
      {
        get
        {
          return false;
        }
      }

      /// <summary>
      /// Each descriptor holds a role, a display label and a JSON key. The Placeholder entry's key
      /// is never read, because GetFieldValue handles that role without a JSON lookup.
      /// </summary>
      protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = new CrmRelatedRecordFieldDescriptor[]
      {
        new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
        new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Placeholder, "Placeholder", "Placeholder"),
        new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Name, "Display Name", "displayname"),
        new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Kind, "File Role", "dossierrol")
      };

      /// <summary>
      /// Registers the id "particulier" under the Klant kind, the same kind the business customer,
      /// advisor, product and invoice types use.
      /// </summary>
      internal FasterForwardPrivateCustomersRecordType(FasterForwardAddin addin) : base(addin, "particulier", "Private Customers", RelatedDataKind.Klant)
      {
      }
    }

    /// <summary>
    /// Has the same field table and Klant kind as the private customer type; only the id, display
    /// name and Path differ.
    /// </summary>
    class FasterForwardBusinessCustomersRecordType : FasterForwardRelatedDataType
    {
      public override String Path { get { return ":id/klanten/zakelijk"; } }

      public override Boolean SupportsShow
      {
        get
        {
          return false;
        }
      }

      protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = new CrmRelatedRecordFieldDescriptor[]
      {
        new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
        new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Placeholder, "Placeholder", "Placeholder"),
        new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Name, "Display Name", "displayname"),
        new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Kind, "File Role", "dossierrol")
      };

      internal FasterForwardBusinessCustomersRecordType(FasterForwardAddin addin) : base(addin, "zakelijk", "Business Customers", RelatedDataKind.Klant)
      {
      }
    }
    class FasterForwardAdvisorsRecordType : FasterForwardRelatedDataType
    {
      public override String Path { get { return ":id/adviseurs"; } }


      public override Boolean SupportsShow
      {
        get
        {
          return false;
        }
      }

      /// <summary>
      /// Has no Kind entry, unlike the customer tables, so advisor rows carry only an id, a
      /// placeholder and a name.
      /// </summary>
      protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = new CrmRelatedRecordFieldDescriptor[]
      {
        new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
        new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Placeholder, "Placeholder", "Placeholder"),
        new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Name, "Display Name", "displayname"),
      };

      internal FasterForwardAdvisorsRecordType(FasterForwardAddin addin) : base(addin, "adviseurs", "Advisors", RelatedDataKind.Klant)
      {
      }
    }

    class FasterForwardProductsRecordType : FasterForwardRelatedDataType
    {
      public override String Path { get { return ":id/producten"; } }


      public override Boolean SupportsShow
      {
        get
        {
          return false;
        }
      }

      /// <summary>
      /// Two descriptors share the Kind role, one read from "status" and one from "kind", and the
      /// start date key "start date" contains a space.
      /// </summary>
      protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = new CrmRelatedRecordFieldDescriptor[]
      {
        new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
        new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Placeholder, "Placeholder", "Placeholder"),
        new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Name, "Product Name", "company"),
        new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Description", "description"),
        new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Kind, "Status", "status"),
        new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Kind, "Kind", "kind"),  new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Date, "Start Date", "start date"),
      };

      internal FasterForwardProductsRecordType(FasterForwardAddin addin) : base(addin, "producten", "Products", RelatedDataKind.Klant)
      {
      }
    }

    class FasterForwardInvoicesRecordType : FasterForwardRelatedDataType
    {
      public override String Path { get { return ":id/facturen"; } }


      public override Boolean SupportsShow
      {
        get
        {
          return false;
        }
      }

      /// <summary>
      /// The name and kind roles read the Dutch-named keys "omschrijving" and "factuurstatus", and
      /// the date role reads "factuurdatum".
      /// </summary>
      protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = new CrmRelatedRecordFieldDescriptor[]
      {
        new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
        new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Placeholder, "Placeholder", "Placeholder"),
        new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Name, "Invoice Description", "omschrijving"),
        new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Kind, "Invoice Status", "factuurstatus"),
        new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Date, "Invoice Date", "factuurdatum"),
      };

      internal FasterForwardInvoicesRecordType(FasterForwardAddin addin) : base(addin, "facturen", "Invoices", RelatedDataKind.Klant)
      {
      }
    }
    class FasterForwardTasksRecordType : FasterForwardRelatedDataType
    {
      public override String Path { get { return ":id/taken"; } }


      public override Boolean SupportsShow
      {
        get
        {
          return false;
        }
      }

      protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = new CrmRelatedRecordFieldDescriptor[]
      {
        new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
        new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Placeholder, "Placeholder", "Placeholder"),
        new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Name, "Task Name", "naam"),
        new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Description", "omschrijving"),
        new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Kind, "Status", "status"),
        new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Date, "Start Date", "startdatum")
      };

      /// <summary>
      /// The only type here registered under RelatedDataKind.Taak instead of Klant.
      /// </summary>
      internal FasterForwardTasksRecordType(FasterForwardAddin addin) : base(addin, "taken", "Tasks", RelatedDataKind.Taak)
      {
      }
    }
  }
}
