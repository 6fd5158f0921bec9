/*
 * Shapes for an API error body: a top-level message plus per-field errors naming the resource and
 * the field.
 */
namespace CrmAddin.CapsuleCrm.Api
{
    public class ErrorResponse
    {
        public string Message { get; set; }
        public Error[] Errors { get; set; }
    }

    public class Error
    {
        public string Message { get; set; }
        public string Resource { get; set; }
        public string Field { get; set; }
    }
}
