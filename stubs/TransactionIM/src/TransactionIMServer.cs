// Stand-in for the clinical system's TransactionIM server: hands out its RSA public key, takes subscriptions (a 3DES key
// sent under that key) and swaps the session's patient or module on encrypted requests, answering with the system state.
using System;
using System.Collections.Generic;
using System.Linq;
using Altatec.TransactionIM.Client.Common;
using Altatec.TransactionIM.Client.Common.Cryptography;
using Altatec.TransactionIM.Client.Common.Interfaces;
using Altatec.TransactionIM.Client.Common.Requests;
using Altatec.TransactionIM.Client.Common.Responses;

namespace Altatec.TransactionIM.Server
{
    public class TransactionIMServer : ITransactionIMClientService
    {
        private readonly Dictionary<Guid, byte[]> _subscriberKeys = new Dictionary<Guid, byte[]>();
        private readonly SystemState _state = new SystemState { ActiveModule = "Home", PatientIdentifiers = new List<PatientIdentifier>() };

        public TransactionIMBaseResponse Process(TransactionIMBaseRequest request)
        {
            try
            {
                switch (request)
                {
                    case TransactionIMKeyRequest _:
                        return TransactionIMKeyResponse.GetSuccessResponse(AsymmetricCipher.PublicKey, request.InteractionId);
                    case TransactionIMSubscriptionRequest subscribe:
                        return Subscribe(subscribe);
                    case TransactionIMProcessRequest process:
                        return Handle(process);
                    default:
                        return TransactionIMErrorResponse.GetErrorResponse(TransactionIMEvent.InvalidRequestType, request.InteractionId);
                }
            }
            catch (System.Security.Cryptography.CryptographicException)
            {
                return TransactionIMErrorResponse.GetErrorResponse(TransactionIMEvent.InvalidEncryptedRequest, request.InteractionId);
            }
        }

        private TransactionIMBaseResponse Subscribe(TransactionIMSubscriptionRequest request)
        {
            byte[] key;
            try
            {
                key = AsymmetricCipher.DecryptUsingRsa(request.EncryptedSymmetricKey);
            }
            catch (System.Security.Cryptography.CryptographicException)
            {
                return TransactionIMErrorResponse.GetErrorResponse(TransactionIMEvent.InvalidEncryptedSymmetricKey, request.InteractionId);
            }
            if (key.Length != SymmetricCipher.SymmetricKeyLength)
                return TransactionIMErrorResponse.GetErrorResponse(TransactionIMEvent.InvalidSymmetricKey, request.InteractionId);
            var subscription = SymmetricCipher.DecryptUsingTripleDes<DecryptedRequest>(request.EncryptedData, key) as SubscriptionRequest;
            if (string.IsNullOrWhiteSpace(subscription?.ApplicationIdentifier))
                return TransactionIMErrorResponse.GetErrorResponse(TransactionIMEvent.InvalidApplicationIdentifier, request.InteractionId);
            var logOn = subscription.UserLogOnDetails;
            if (logOn == null || !logOn.HasUserLogOnName && !logOn.HasSmartcardToken)
                return TransactionIMErrorResponse.GetErrorResponse(TransactionIMEvent.InvalidUserDetails, request.InteractionId);

            var subscriber = Guid.NewGuid();
            _subscriberKeys[subscriber] = key;
            var details = new SubscriptionDetails { UserDetails = new UserDetails { DisplayName = logOn.UserLogOnName, UserLogOnDetails = logOn }, SystemState = _state };
            foreach (SubscriptionItem item in Enum.GetValues(typeof(SubscriptionItem)))
                details.SubscriptionItems.Add(item);
            return TransactionIMResponse.GetSuccessResponse(subscriber, SymmetricCipher.EncryptUsingTripleDes(details, key), MessageType.Subscribe, request.InteractionId);
        }

        private TransactionIMBaseResponse Handle(TransactionIMProcessRequest request)
        {
            if (!_subscriberKeys.TryGetValue(request.SubscriberIdentifier, out var key))
                return TransactionIMErrorResponse.GetErrorResponse(TransactionIMEvent.InvalidSubscriberIdentifier, request.InteractionId);
            var decrypted = SymmetricCipher.DecryptUsingTripleDes<DecryptedRequest>(request.EncryptedData, key);
            switch (decrypted)
            {
                case SwapPatientRequest swap when request.MessageType == MessageType.SwapPatient:
                    if (string.IsNullOrWhiteSpace(swap.PatientIdentifier?.PatientIdentifierToken))
                        return TransactionIMErrorResponse.GetErrorResponse(TransactionIMEvent.InvalidPatientIdentifier, request.InteractionId);
                    if (_state.PatientIdentifiers.Any(p => p.PatientIdentifierToken == swap.PatientIdentifier.PatientIdentifierToken))
                        return TransactionIMErrorResponse.GetErrorResponse(TransactionIMEvent.PatientAlreadySelected, request.InteractionId);
                    _state.PatientIdentifiers = new List<PatientIdentifier> { swap.PatientIdentifier };
                    break;
                case SwapModuleRequest module when request.MessageType == MessageType.SwapModule:
                    if (string.IsNullOrWhiteSpace(module.ModuleName))
                        return TransactionIMErrorResponse.GetErrorResponse(TransactionIMEvent.InvalidModule, request.InteractionId);
                    if (module.ModuleName == _state.ActiveModule)
                        return TransactionIMErrorResponse.GetErrorResponse(TransactionIMEvent.ModuleAlreadySelected, request.InteractionId);
                    _state.ActiveModule = module.ModuleName;
                    break;
                case UnsubscribeRequest _ when request.MessageType == MessageType.Unsubscribe:
                    _subscriberKeys.Remove(request.SubscriberIdentifier);
                    break;
                default:
                    return TransactionIMErrorResponse.GetErrorResponse(TransactionIMEvent.InvalidProcessRequestType, request.InteractionId);
            }
            return TransactionIMResponse.GetSuccessResponse(request.SubscriberIdentifier, SymmetricCipher.EncryptUsingTripleDes(_state, key), request.MessageType, request.InteractionId);
        }
    }
}
