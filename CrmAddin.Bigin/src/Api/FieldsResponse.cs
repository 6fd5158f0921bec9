namespace CrmAddin.Bigin.Api
{
    public class FieldsResponse
    {
        public Field[] Fields { get; set; } = new Field[0];
    }
}
