/*
 * Maps each module the client may be authorised for to a fixed string in its Description
 * attribute, which EnumHelper.GetDescription and GetEnumValuesWithDescription read back. The
 * strings, not the member names, are the values used outside the enum, so they must match
 * character for character. Their style is mixed: some are snake_case and some are camelCase.
 */
using System.ComponentModel;

namespace Altatec.TransactionIM.Client.Common
{
    /// <summary>
    /// No member sets an explicit value, so each member's number is its position counting from 0.
    /// Inserting or reordering members shifts every later number wherever the numeric value, rather
    /// than the name or description, is stored.
    /// </summary>
    public enum AuthorisedModule
    {
        [Description("carerecord_summary")]
        CareRecordSummary,

        [Description("carerecord_consultation")]
        CareRecordConsultation,

        [Description("carerecord_medication")]
        CareRecordMedication,

        [Description("carerecord_problem")]
        CareRecordProblem,

        [Description("carerecord_investigation")]
        CareRecordInvestigation,

        [Description("carerecord_codehistory")]
        CareRecordCodeHistory,

        [Description("carerecord_diary")]
        CareRecordDiary,

        [Description("carerecord_attachment")]
        CareRecordAttachment,


        [Description("carerecord_referral")]
        CareRecordReferral,


        [Description("registration")]
        Registration,

        [Description("workload_workflowmanager")]
        WorkloadWorkflowManager,


        [Description("appointment_book")]
        AppointmentBook,

        [Description("appointment_week_templates")]
        AppointmentWeekTemplates,

        [Description("appointment_planner")]
        AppointmentPlanner,

        [Description("appointment_closures")]
        AppointmentClosures,

        [Description("appointment_searches")]
        AppointmentSearches,


        [Description("search_manager")]
        SearchManager,

        [Description("enquiry_manager")]
        EnquiryManger,


        /// <summary>
        /// The description shares no text with the member name, so any conversion between the two
        /// must go through the attribute.
        /// </summary>
        [Description("fp34d")]
        VaccineReportModule,

        [Description("configOrgManager")]
        ConfigOrgManager,

        [Description("templateManager")]
        TemplateManager,

        [Description("formularyManager")]
        FormularyManager,

        [Description("configLocalCodeMapping")]
        ConfigLocalCodeMapping,

        [Description("auditModule")]
        AuditModule,

        [Description("scanning")]
        Scanning,

        [Description("carers")]
        Carers,

        [Description("patientArchive")]
        PatientArchive,

        [Description("emasManager")]
        EmasManager,

        [Description("nonPatientDataTransfer")]
        NonPatientDataTransfer,

        [Description("recallSchedules")]
        RecallSchedules
    }
}
