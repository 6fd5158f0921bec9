// Stand-in for UCClient's dbResult: <dbResult><Result/><ErrorCode/><Description/>...data...</dbResult>.
namespace UCClient
{
    public class dbResult : dbPacket
    {
        public dbResult(string result) : base("dbResult")
        {
            set_Value("Result", null, result);
        }

        public dbResult(string result, dbPacket data) : this(result)
        {
            if (data != null)
                Append(data);
        }

        public dbResult(string result, string errorCode, string description) : this(result)
        {
            set_Value("ErrorCode", null, errorCode);
            set_Value("Description", null, description);
        }
    }
}
