/*
 * One call takes any TransactionIMBaseRequest subclass and returns some TransactionIMBaseResponse
 * subclass.
 */
using Altatec.TransactionIM.Client.Common.Requests;
using Altatec.TransactionIM.Client.Common.Responses;


namespace Altatec.TransactionIM.Client.Common.Interfaces
{
    public interface ITransactionIMClientService
    {
        TransactionIMBaseResponse Process(TransactionIMBaseRequest request);
    }
}
