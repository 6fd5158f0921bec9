/*
 * Record type for logged calls, built from the pop URL that showing opens.
 */
namespace CrmAddin.SurveyBooker
{
    using IXRIRIX.Common.CrmAddin;

    public class SurveyBookerCallHistoryRecord : AddinRecord
    {
        public SurveyBookerCallHistoryRecord(SurveyBookerAddin addin, string popUrl)
            : base(addin, popUrl)
        {
        }
    }
}
