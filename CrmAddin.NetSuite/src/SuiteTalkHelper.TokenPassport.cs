using System;
using System.Security.Cryptography;
using System.Text;
using IXRIRIX.Common.Misc;

namespace CrmAddin.NetSuite
{
    /// <summary>
    /// Helper to create a Suitetalk Token Passport Header
    /// </summary>
	/// <remarks>Implements IDisposable because we are storing a keyed hash</remarks>
    internal class TokenPassportHelper: IDisposable
    {
		private readonly string _hashBase;
		private readonly HMACSHA256 _hasher;
		private readonly string _account;
		private readonly string _token;
		private readonly string _consumerKey;
		private readonly object _lock = new object();

		internal TokenPassportHelper(string account, string consumerKey, string consumerSecret, string token, string tokenSecret)
        {
			_account = account;
			_consumerKey = consumerKey;
			_token = token;
			// The key joins both secrets with "&" and is fixed per instance, so only the nonce and
			// timestamp vary between passports.
			_hasher = new HMACSHA256((Encoding.UTF8.GetBytes(consumerSecret + "&" + tokenSecret)));
			// This is the signed text's prefix, completed on each call as
			// account&consumerKey&token&nonce&timestamp.
			_hashBase = account + "&" + consumerKey + "&" + token + "&";
		}

		/// <summary>
		/// Returns a TokenPassport for communication with NetSuite via SuiteTalk
		/// </summary>
		/// <returns>TokenPassport, guarateed to work only for a few seconds</returns>
		internal SuiteTalk.TokenPassport GetPassport()
        {
			// The lock also serialises use of the shared hasher, which must not compute hashes
			// concurrently.
			lock(_lock)//uniqueness of nonce is BY FAR our biggest problem here
			{
				var nonce = AlwaysRandom.RandomNumericString(6);
				// This value is in Unix seconds; the same value is both sent and signed.
				var ts = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                return new SuiteTalk.TokenPassport
				{
					nonce = nonce,
					timestamp = ts,
                    signature = new SuiteTalk.TokenPassportSignature
                    {
						algorithm = "HMAC-SHA256",
                        Value = Convert.ToBase64String(_hasher.ComputeHash(Encoding.UTF8.GetBytes($"{_hashBase}{nonce}&{ts}")))
					},
					account = _account,
					token = _token,
					consumerKey = _consumerKey
				};
			}
		}

		#region IDisposable Support
		private bool disposedValue = false; // To detect redundant calls

		protected virtual void Dispose(bool disposing)
		{
			if (!disposedValue)
			{
				if (disposing)
				{
					// The hasher holds the key derived from both secrets and is released only on
					// an explicit Dispose.
					_hasher.Dispose();

				}

				disposedValue = true;
			}
		}

		// This code added to correctly implement the disposable pattern.
		public void Dispose()
		{
			// Do not change this code. Put cleanup code in Dispose(bool disposing) above.
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion
	}
}
