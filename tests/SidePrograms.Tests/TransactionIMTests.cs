using System;
using System.Security.Cryptography;
using Altatec.TransactionIM.Client.Common;
using Altatec.TransactionIM.Client.Common.Cryptography;
using Altatec.TransactionIM.Client.Common.Requests;
using Altatec.TransactionIM.Client.Common.Responses;
using Altatec.TransactionIM.Server;
using Xunit;

namespace SidePrograms.Tests
{
    // Altatec.TransactionIM.Client.Common's client side of TransactionIM (key exchange, 3DES requests) against the server stand-in (stubs/TransactionIM),
    // as the README example does it.
    public class TransactionIMTests
    {
        // Subscribes with a 3DES key sent under the server's RSA key, then swaps the patient: the state comes back encrypted.
        [Fact]
        public void SubscribesAndSwapsThePatient()
        {
            var server = new TransactionIMServer();
            var key = (TransactionIMKeyResponse)server.Process(new TransactionIMKeyRequest());
            var tdes = new byte[SymmetricCipher.SymmetricKeyLength];
            RandomNumberGenerator.Create().GetBytes(tdes);
            var sub = (TransactionIMResponse)server.Process(new TransactionIMSubscriptionRequest
            {
                EncryptedSymmetricKey = AsymmetricCipher.EncryptUsingRsa(tdes, key.PublicKey),
                EncryptedData = SymmetricCipher.EncryptUsingTripleDes<DecryptedRequest>(new SubscriptionRequest { ApplicationIdentifier = "TalraDex", UserLogOnDetails = new UserLogOnDetails { UserLogOnName = "alice" } }, tdes)
            });
            Assert.Equal("alice", SymmetricCipher.DecryptUsingTripleDes<SubscriptionDetails>(sub.EncryptedData, tdes).UserDetails.DisplayName);

            var swap = server.Process(new TransactionIMProcessRequest(MessageType.SwapPatient)
            {
                SubscriberIdentifier = sub.SubscriberIdentifier,
                EncryptedData = SymmetricCipher.EncryptUsingTripleDes<DecryptedRequest>(new SwapPatientRequest { PatientIdentifier = new PatientIdentifier { PatientIdentifierToken = "9434765919", PatientIdentificationType = PatientIdentificationType.NhsNumber } }, tdes)
            });
            Assert.Equal((int)TransactionIMEvent.Success, swap.EventCode);
            var state = SymmetricCipher.DecryptUsingTripleDes<SystemState>(((TransactionIMResponse)swap).EncryptedData, tdes);
            Assert.Equal("9434765919", Assert.Single(state.PatientIdentifiers).PatientIdentifierToken);
        }

        // Harmless mistake: a symmetric key of the wrong size is refused before anything is sent.
        [Fact]
        public void AKeyOfTheWrongSizeIsRefused()
        {
            var error = Assert.Throws<ArgumentException>(() => SymmetricCipher.EncryptUsingTripleDes<DecryptedRequest>(new SwapModuleRequest { ModuleName = "Consultation" }, new byte[16]));
            Assert.Equal("Symmetric key must be of size 24", error.Message);
        }
    }
}
