/*
 * Builds NetSuite SuiteTalk searches for records related to a given entity and turns their result
 * rows into add-in display records. GetRelatedRecordTypes lists the related types on offer, each
 * tagged as an activity or a child. The first string of each type is an id that
 * GetRelatedSearchRecord switches on to build an advanced search. That search sets result columns
 * plus criteria that tie results to the entity according to its runtime kind. GetRelatedRecord
 * maps one result row, chosen by the row's runtime type, to a RelatedDataRecord, reading the same
 * columns the matching search requested. The class keeps no state between calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Graphics;
using CrmAddin.Common;
using CrmAddin.NetSuite.SuiteTalk;

namespace CrmAddin.NetSuite
{
	/// <summary>
	/// Stateless helper; every member is static, and the only link between its methods is the
	/// shared set of type ids and the matching row classes.
	/// </summary>
	static class RelatedData
	{
		#region RelatedData members

		/// <summary>
		/// Builds a new array on each call. The first string of each entry matches a case label in
		/// GetRelatedSearchRecord; an id added here without a matching case there gets a null
		/// search back.
		/// </summary>
		internal static RelatedDataRecordType[] GetRelatedRecordTypes(NetSuiteAddin addin)
		{
			return new[]
			{
				new RelatedDataRecordType(addin, "Message", "Message", RelatedDataKind.Activity),
				new RelatedDataRecordType(addin, "Note", "User Note", RelatedDataKind.Activity),
				new RelatedDataRecordType(addin, "Case", "Case", RelatedDataKind.Activity),
				new RelatedDataRecordType(addin, "Opportunity", "Opportunity", RelatedDataKind.Child),
				new RelatedDataRecordType(addin, "Contact", "Contact", RelatedDataKind.Child),
				new RelatedDataRecordType(addin, "Call", "Call", RelatedDataKind.Activity),
				new RelatedDataRecordType(addin, "Task", "Task", RelatedDataKind.Activity),
				new RelatedDataRecordType(addin, "Event", "Event", RelatedDataKind.Activity),
				new RelatedDataRecordType(addin, "Customer", "Customer", RelatedDataKind.Child)
			};
		}

		/// <summary>
		/// Returns the search for one related type, or null when relatedTypeId matches no case,
		/// including when it is null. Within each search, only the join or field that fits the
		/// entity's runtime type is filled and the others stay null. An entity kind that a search
		/// has no join for therefore gets a search with no join set at all.
		/// </summary>
		internal static SearchRecord GetRelatedSearchRecord(string relatedTypeId, NetSuiteEntity relatedEntity, string internalId)
		{
			// A contact id is read as "company.contact": for "123.456" this yields contact "456"
			// and, on the next line, company "123". Without a dot, IndexOf returns -1,
			// Substring(0) keeps the whole string, and Split also returns the whole string, so
			// both parts equal the full id.
			string contactInternalId = relatedEntity is ContactEntity ? internalId.Substring(internalId.IndexOf('.') + 1) : null;
			string companyInternalId = relatedEntity is ContactEntity ? internalId.Split('.')[0] : null;

			// Each case picks different joins, because each record type supports a different set
			// of entity links.
			switch (relatedTypeId)
			{
				// Messages can be joined through contact, customer, employee, partner or vendor; a
				// contact is matched by the contact half of its composite id only.
				case "Message":
					var messageSearch = new MessageSearchAdvanced
					{
						columns = new MessageSearchRow
						{
							basic = new MessageSearchRowBasic
							{
								messageType = SuiteTalkClient.OneEnumField,
								internalId = SuiteTalkClient.OneSelectField,
								subject = SuiteTalkClient.OneStringField,
								message = SuiteTalkClient.OneStringField,
								messageDate = SuiteTalkClient.OneDateField,
								authorEmail = SuiteTalkClient.OneStringField,
								recipientEmail = SuiteTalkClient.OneStringField,
								isIncoming = SuiteTalkClient.OneBoolField
							}
						},
						criteria = new MessageSearch
						{
							contactJoin = relatedEntity is ContactEntity ? new ContactSearchBasic { internalIdNumber = SuiteTalkClient.StringEqualsLong(contactInternalId) } : null,
							customerJoin = relatedEntity is CustomerEntity ? new CustomerSearchBasic { internalIdNumber = SuiteTalkClient.StringEqualsLong(internalId) } : null,
							employeeJoin = relatedEntity is EmployeeEntity ? new EmployeeSearchBasic { internalIdNumber = SuiteTalkClient.StringEqualsLong(internalId) } : null,
							partnerJoin = relatedEntity is PartnerEntity ? new PartnerSearchBasic { internalIdNumber = SuiteTalkClient.StringEqualsLong(internalId) } : null,
							vendorJoin = relatedEntity is VendorEntity ? new VendorSearchBasic { internalIdNumber = SuiteTalkClient.StringEqualsLong(internalId) } : null
						}
					};
					return messageSearch;
				// Cases are linked only through contact, customer or employee joins.
				case "Case":
					var caseSearch = new SupportCaseSearchAdvanced
					{
						columns = new SupportCaseSearchRow
						{
							basic = new SupportCaseSearchRowBasic
							{
								caseNumber = SuiteTalkClient.OneStringField,
								endDate = SuiteTalkClient.OneDateField,
								inboundEmail = SuiteTalkClient.OneStringField,
								startDate = SuiteTalkClient.OneDateField,
								title = SuiteTalkClient.OneStringField,
								internalId = SuiteTalkClient.OneSelectField
							}
						},
						criteria = new SupportCaseSearch
						{
							contactJoin = relatedEntity is ContactEntity ? new ContactSearchBasic { internalIdNumber = SuiteTalkClient.StringEqualsLong(contactInternalId) } : null,
							customerJoin = relatedEntity is CustomerEntity ? new CustomerSearchBasic { internalIdNumber = SuiteTalkClient.StringEqualsLong(internalId) } : null,
							employeeJoin = relatedEntity is EmployeeEntity ? new EmployeeSearchBasic { internalIdNumber = SuiteTalkClient.StringEqualsLong(internalId) } : null
						}
					};
					return caseSearch;
				case "Note":
					var noteSearch = new NoteSearchAdvanced
					{
						columns = new NoteSearchRow
						{
							basic = new NoteSearchRowBasic
							{
								title = SuiteTalkClient.OneStringField,
								note = SuiteTalkClient.OneStringField,
								internalId = SuiteTalkClient.OneSelectField,
								noteDate = SuiteTalkClient.OneDateField,
								noteType = SuiteTalkClient.OneStringField
							}
						},
						criteria = new NoteSearch
						{
							contactJoin = relatedEntity is ContactEntity ? new ContactSearchBasic { internalIdNumber = SuiteTalkClient.StringEqualsLong(contactInternalId) } : null,
							customerJoin = relatedEntity is CustomerEntity ? new CustomerSearchBasic { internalIdNumber = SuiteTalkClient.StringEqualsLong(internalId) } : null,
							employeeJoin = relatedEntity is EmployeeEntity ? new EmployeeSearchBasic { internalIdNumber = SuiteTalkClient.StringEqualsLong(internalId) } : null,
							partnerJoin = relatedEntity is PartnerEntity ? new PartnerSearchBasic { internalIdNumber = SuiteTalkClient.StringEqualsLong(internalId) } : null,
							vendorJoin = relatedEntity is VendorEntity ? new VendorSearchBasic { internalIdNumber = SuiteTalkClient.StringEqualsLong(internalId) } : null
						}
					};
					return noteSearch;
				// Opportunities are tied to a customer or partner; no contact join is set here.
				case "Opportunity":
					var opportunitySearch = new OpportunitySearchAdvanced
					{
						columns = new OpportunitySearchRow
						{
							basic = new OpportunitySearchRowBasic
							{
								expectedCloseDate = SuiteTalkClient.OneDateField,
								internalId = SuiteTalkClient.OneSelectField,
								memo = SuiteTalkClient.OneStringField,
								title = SuiteTalkClient.OneStringField
							}
						},
						criteria = new OpportunitySearch
						{
							customerJoin = relatedEntity is CustomerEntity ? new CustomerSearchBasic { internalIdNumber = SuiteTalkClient.StringEqualsLong(internalId) } : null,
							partnerJoin = relatedEntity is PartnerEntity ? new PartnerSearchBasic { internalIdNumber = SuiteTalkClient.StringEqualsLong(internalId) } : null
						}
					};
					return opportunitySearch;
				// Finds contacts whose parent is the given customer, partner or vendor, rather
				// than contacts joined by some other link.
				case "Contact":
					var contactSearch = new ContactSearchAdvanced
					{
						columns = new ContactSearchRow
						{
							basic = new ContactSearchRowBasic
							{
								internalId = SuiteTalkClient.OneSelectField,
								firstName = SuiteTalkClient.OneStringField,
								lastName = SuiteTalkClient.OneStringField,
								entityId = SuiteTalkClient.OneStringField,
								company = SuiteTalkClient.OneSelectField,
								comments = SuiteTalkClient.OneStringField
							}
						},
						criteria = new ContactSearch
						{
							parentCustomerJoin = relatedEntity is CustomerEntity ? new CustomerSearchBasic { internalIdNumber = SuiteTalkClient.StringEqualsLong(internalId) } : null,
							parentPartnerJoin = relatedEntity is PartnerEntity ? new PartnerSearchBasic { internalIdNumber = SuiteTalkClient.StringEqualsLong(internalId) } : null,
							parentVendorJoin = relatedEntity is VendorEntity ? new VendorSearchBasic { internalIdNumber = SuiteTalkClient.StringEqualsLong(internalId) } : null
						}
					};
					return contactSearch;
				// For a customer entity, the parent-customer join lists its sub-customers; a
				// contact entity is matched through the contact join using the contact half of its
				// id.
				case "Customer":
					var customerSearch = new CustomerSearchAdvanced
					{
						columns = new CustomerSearchRow
						{
							basic = new CustomerSearchRowBasic
							{
								entityId = SuiteTalkClient.OneStringField,
								companyName = SuiteTalkClient.OneStringField,
								firstName = SuiteTalkClient.OneStringField,
								lastName = SuiteTalkClient.OneStringField,
								internalId = SuiteTalkClient.OneSelectField,
								comments = SuiteTalkClient.OneStringField
							}
						},
						criteria = new CustomerSearch
						{
							parentCustomerJoin = relatedEntity is CustomerEntity ? new CustomerSearchBasic { internalIdNumber = SuiteTalkClient.StringEqualsLong(internalId) } : null,
							contactJoin = relatedEntity is ContactEntity ? new ContactSearchBasic { internalIdNumber = SuiteTalkClient.StringEqualsLong(contactInternalId) } : null,
							partnerJoin = relatedEntity is PartnerEntity ? new PartnerSearchBasic { internalIdNumber = SuiteTalkClient.StringEqualsLong(internalId) } : null,
						}
					};
					return customerSearch;
				// Calls filter on the call's own contact and company fields rather than on joins.
				// The contact field is set only for a contact entity, while the company field is
				// always set, so a contact's calls must match both.
				case "Call":
					var phoneCallSearch = new PhoneCallSearchAdvanced
					{
						columns = new PhoneCallSearchRow
						{
							basic = new PhoneCallSearchRowBasic
							{
								internalId = SuiteTalkClient.OneSelectField,
								startDate = SuiteTalkClient.OneDateField,
								title = SuiteTalkClient.OneStringField,
								message = SuiteTalkClient.OneStringField
							}
						},
						criteria = new PhoneCallSearch
						{
							basic = new PhoneCallSearchBasic
							{
								contact = contactInternalId == null ? null : new SearchMultiSelectField
								{
									@operator = SearchMultiSelectFieldOperator.anyOf,
									operatorSpecified = true,
									searchValue = new[]
									{
										new RecordRef
										{
											internalId = contactInternalId,
											type = RecordType.contact,
											typeSpecified = true
										}
									}
								},
								company = new SearchMultiSelectField
								{
									@operator = SearchMultiSelectFieldOperator.anyOf,
									operatorSpecified = true,
									searchValue = new[]
									{
										new RecordRef
										{
											// For a contact "123.456" this picks "123"; any other
											// entity passes its full id. The record type comes
											// from the entity itself.
											internalId = companyInternalId ?? internalId,
											type = relatedEntity.SuiteTalkType,
											typeSpecified = true
										}
									}
								}
							}
						}
					};
					return phoneCallSearch;
				// Tasks use the same contact and company filter shape as calls, so a change to one
				// is likely needed in the other.
				case "Task":
					var taskSearch = new TaskSearchAdvanced
					{
						columns = new TaskSearchRow
						{
							basic = new TaskSearchRowBasic
							{
								title = SuiteTalkClient.OneStringField,
								message = SuiteTalkClient.OneStringField,
								startDate = SuiteTalkClient.OneDateField,
								internalId = SuiteTalkClient.OneSelectField,
							}
						},
						criteria = new TaskSearch
						{
							basic = new TaskSearchBasic
							{
								contact = contactInternalId == null ? null : new SearchMultiSelectField
								{
									@operator = SearchMultiSelectFieldOperator.anyOf,
									operatorSpecified = true,
									searchValue = new[]
									{
										new RecordRef
										{
											// Filled only when the entity is a contact, because
											// the enclosing field is null otherwise.
											internalId = contactInternalId,
											type = RecordType.contact,
											typeSpecified = true
										}
									}
								},
								company = new SearchMultiSelectField
								{
									@operator = SearchMultiSelectFieldOperator.anyOf,
									operatorSpecified = true,
									searchValue = new[]
									{
										new RecordRef
										{
											internalId = companyInternalId ?? internalId,
											type = relatedEntity.SuiteTalkType,
											typeSpecified = true
										}
									}
								}
							},
						}
					};
					return taskSearch;
				// Events are matched through their attendee list rather than through contact and
				// company fields.
				case "Event":
					var calEventSearch = new CalendarEventSearchAdvanced
					{
						columns = new CalendarEventSearchRow
						{
							basic = new CalendarEventSearchRowBasic
							{
								internalId = SuiteTalkClient.OneSelectField,
								title = SuiteTalkClient.OneStringField,
								message = SuiteTalkClient.OneStringField,
								instanceStart = SuiteTalkClient.OneDateField,
							}
						},
						criteria = new CalendarEventSearch
						{
							basic = new CalendarEventSearchBasic
							{
								attendee = new SearchMultiSelectField
								{
									@operator = SearchMultiSelectFieldOperator.anyOf,
									operatorSpecified = true,
									searchValue = new[]
									{
										new RecordRef
										{
											// For a contact "123.456" the attendee is "456"; other
											// entities use their full id.
											internalId = contactInternalId ?? internalId,
											type = relatedEntity.SuiteTalkType,
											typeSpecified = true
										}
									}
								}
							}
						}
					};
					return calEventSearch;
			}

			// Reached only when no case matched.
			return null;
		}

		/// <summary>
		/// Tests the row against each known row class in turn; the first match fills the fields. A
		/// row of any other type falls through with every value left at its initial state below.
		/// Each column read uses null-conditionals, so a missing column or an empty array gives
		/// null, and a missing date gives DateTime.MinValue.
		/// </summary>
		internal static RelatedDataRecord GetRelatedRecord(RelatedDataRecordType rt, SearchRow row)
		{
			// Stays null for an unmatched row; in the branches it becomes the type prefix plus the
			// internal id.
			string entityStamp = null;
			ImageSet image = null;
			DateTime date = default(DateTime);
			string subject = null;
			string body = null;
			Dictionary<string, object> extraInfo = null;

			// Phone calls
			if (row is PhoneCallSearchRow call)
			{
				// For internal id "789" this gives "Call:789"; a missing id still gives "Call:",
				// because concatenating a null appends nothing.
				entityStamp = "Call:" + call.basic.internalId?.FirstOrDefault()?.searchValue?.internalId;
				image = NetSuiteAddin.GetImage("Call");
				subject = call.basic.title?.FirstOrDefault()?.searchValue;
				body = call.basic.message?.FirstOrDefault()?.searchValue;
				// The nullable date read becomes DateTime.MinValue through GetValueOrDefault when
				// the column is absent.
				date = (call.basic.startDate?.FirstOrDefault()?.searchValue).GetValueOrDefault();
			}

			// Tasks
			else if (row is TaskSearchRow task)
			{
				entityStamp = "Task:" + task.basic.internalId?.FirstOrDefault()?.searchValue?.internalId;
				image = NetSuiteAddin.GetImage("Task");
				subject = task.basic.title?.FirstOrDefault()?.searchValue;
				body = task.basic.message?.FirstOrDefault()?.searchValue;
				date = (task.basic.startDate?.FirstOrDefault()?.searchValue).GetValueOrDefault();
			}

			// Events
			else if (row is CalendarEventSearchRow evt)
			{
				entityStamp = "Event:" + evt.basic.internalId?.FirstOrDefault()?.searchValue?.internalId;
				image = NetSuiteAddin.GetImage("Event");
				subject = evt.basic.title?.FirstOrDefault()?.searchValue;
				body = evt.basic.message?.FirstOrDefault()?.searchValue;
				// The body is passed both as input and as out target, so whatever the helper
				// writes replaces the HTML text.
				HtmlHelper.TryGetTextFromHtml(body, out body);
				date = (evt.basic.instanceStart?.FirstOrDefault()?.searchValue).GetValueOrDefault();
			}

			// Customers
			else if (row is CustomerSearchRow customer)
			{
				// Customers set no date, so theirs stays at default(DateTime).
				entityStamp = "Customer:" + customer.basic.internalId?.FirstOrDefault()?.searchValue?.internalId;
				image = NetSuiteAddin.GetImage("Customer");
				subject = customer.basic.entityId?.FirstOrDefault()?.searchValue;
				// string.Join treats a null part as empty, and Trim removes the spare space: "Ann"
				// with no last name gives "Ann", and two nulls give "".
				string contactName = string.Join(" ",
					customer.basic.firstName?.FirstOrDefault()?.searchValue,
					customer.basic.lastName?.FirstOrDefault()?.searchValue).Trim();
				string customerCompany = customer.basic.companyName?.FirstOrDefault()?.searchValue;
				// Subject starts as entityId, is replaced by a non-blank company name, and then
				// gets the person name appended. Company "Alpha" with name "Ann Bell" gives "Alpha
				// (Ann Bell)"; with no company, the suffix goes after entityId.
				if (!string.IsNullOrWhiteSpace(customerCompany)) subject = customerCompany;
				if (!string.IsNullOrWhiteSpace(contactName))
				{
					if (!string.IsNullOrWhiteSpace(subject)) subject += " (" + contactName + ")";
					else subject = contactName;
				}
				body = customer.basic.comments?.FirstOrDefault()?.searchValue;
			}

			// Contact
			else if (row is ContactSearchRow contact)
			{
				entityStamp = "Contact:" + contact.basic.internalId?.FirstOrDefault()?.searchValue?.internalId;
				image = NetSuiteAddin.GetImage("Contact");
				// Subject falls back from entityId to the person name, and the company is then
				// appended in brackets.
				subject = contact.basic.entityId?.FirstOrDefault()?.searchValue;
				string contactName = string.Join(" ",
					contact.basic.firstName?.FirstOrDefault()?.searchValue,
					contact.basic.lastName?.FirstOrDefault()?.searchValue).Trim();
				// The company column is a select field, so the readable label comes from the
				// referenced record's name, not its id.
				string contactCompany = contact.basic.company?.FirstOrDefault()?.searchValue?.name;
				if (!string.IsNullOrWhiteSpace(contactName)) subject = contactName;
				if (!string.IsNullOrWhiteSpace(contactCompany))
				{
					if (!string.IsNullOrWhiteSpace(subject)) subject += " (" + contactCompany + ")";
					else subject = "Unnamed contact at " + contactCompany;
				}
				body = contact.basic.comments?.FirstOrDefault()?.searchValue;
			}

			// Opportunity
			else if (row is OpportunitySearchRow opp)
			{
				entityStamp = "Opportunity:" + opp.basic.internalId?.FirstOrDefault()?.searchValue?.internalId;
				image = NetSuiteAddin.GetImage("Opportunity");
				date = (opp.basic.expectedCloseDate?.FirstOrDefault()?.searchValue).GetValueOrDefault();
				subject = opp.basic.title?.FirstOrDefault()?.searchValue;
				body = opp.basic.memo?.FirstOrDefault()?.searchValue;
			}

			// Case
			else if (row is SupportCaseSearchRow scase)
			{
				entityStamp = "Case:" + scase.basic.internalId?.FirstOrDefault()?.searchValue?.internalId;
				// The image key "SupportCase" differs from the "Case" type id used in the stamp.
				image = NetSuiteAddin.GetImage("SupportCase");
				date = (scase.basic.startDate?.FirstOrDefault()?.searchValue).GetValueOrDefault();
				subject = scase.basic.title?.FirstOrDefault()?.searchValue;
				// The body shows the case number, while end date and inbound email go into
				// extraInfo, where either value may be null.
				body = scase.basic.caseNumber?.FirstOrDefault()?.searchValue;
				extraInfo = new Dictionary<string, object>
				{
					["End date"] = scase.basic.endDate?.FirstOrDefault()?.searchValue,
					["Inbound email"] = scase.basic.inboundEmail?.FirstOrDefault()?.searchValue
				};
			}

			// Message
			else if (row is MessageSearchRow message)
			{
				entityStamp = "Message:" + message.basic.internalId?.FirstOrDefault()?.searchValue?.internalId;
				image = NetSuiteAddin.GetImage("Message");
				date = (message.basic.messageDate?.FirstOrDefault()?.searchValue).GetValueOrDefault();
				string authorEmail = message.basic.authorEmail?.FirstOrDefault()?.searchValue;
				string recipientEmail = message.basic.recipientEmail?.FirstOrDefault()?.searchValue;
				subject = message.basic.subject?.FirstOrDefault()?.searchValue;
				// A message without a subject gets one built from its type and direction.
				if (string.IsNullOrWhiteSpace(subject))
				{
					// Leading underscores are removed, and the value is then title-cased under the
					// current culture. For a type "_sample" sent outgoing with recipient R, this
					// gives "Sample sent to R".
					subject = message.basic.messageType.FirstOrDefault().searchValue.TrimStart('_');
					subject = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(subject);
					if (subject == "EmailedReport") subject = "Emailed report";
					// A null direction matches neither case, so the subject keeps only the type
					// text.
					switch (message.basic.isIncoming?.FirstOrDefault()?.searchValue)
					{
						case true:
							subject += " received";
							if (!string.IsNullOrEmpty(authorEmail)) subject += " from " + authorEmail;
							break;
						case false:
							subject += " sent";
							if (!string.IsNullOrEmpty(recipientEmail)) subject += " to " + recipientEmail;
							break;
					}
				}
				body = message.basic.message?.FirstOrDefault()?.searchValue;
				// The message text goes through the same HTML-to-text step as event bodies.
				HtmlHelper.TryGetTextFromHtml(body, out body);
				// Author and recipient are kept here even when they were already worked into the
				// subject.
				extraInfo = new Dictionary<string, object>
				{
					["Author"] = authorEmail,
					["Recipient"] = recipientEmail
				};
			}

			// Note
			else if (row is NoteSearchRow note)
			{
				entityStamp = "Note:" + note.basic.internalId?.FirstOrDefault()?.searchValue?.internalId;
				image = NetSuiteAddin.GetImage("Note");
				date = (note.basic.noteDate?.FirstOrDefault()?.searchValue).GetValueOrDefault();
				subject = note.basic.title?.FirstOrDefault()?.searchValue;
				body = note.basic.note?.FirstOrDefault()?.searchValue;
				// The note type is shown only as extra info; the subject and body come from title
				// and note.
				extraInfo = new Dictionary<string, object>
				{
					["Type"] = note.basic.noteType?.FirstOrDefault()?.searchValue
				};
			}

			// A record is returned for every row. For a row type not handled above, it carries
			// only rt, with null text and image and a default date.
			return new RelatedDataRecord(
				rt,
				entityStamp,
				image,
				date,
				subject,
				body,
				extraInfo
			);
		}
		#endregion
	}
}
