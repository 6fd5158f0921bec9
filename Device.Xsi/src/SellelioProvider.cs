/*
 * Swaps the user's login for SIP credentials returned by an authentication service. The returned
 * password arrives encrypted. Decrypt recovers it in two steps: ConvertHex turns the hex text into
 * characters, which are then Base64-decoded and AES-decrypted with a key derived from a fixed
 * password and salt.
 */
namespace Device.Xsi
{
	using WelneTo;
	using System;
	using System.IO;
	using System.Linq;
	using System.Security.Cryptography;
	using System.Text;
	using System.Threading.Tasks;
	using IXRIRIX.Common;
	using IXRIRIX.Common.Branding;
	using IXRIRIX.Common.Core;
	using IXRIRIX.Common.Logging;
	using IXRIRIX.Common.Utils;

	public class SellelioProvider : ICredentialsProvider
	{
		private const string DecryptPassword = "DECRYPT_PASSWORD_PLACEHOLDER";

		public string Id
		{
			get { return "SellelioProvider"; }
		}

		public async Task<LoginCredentials> ProvideCredentials(LoginCredentials creds, string providerId, bool auto)
		{
			// A new client is made per call and always closed in finally; close errors are ignored
			// by WaitSilent.
			var client = new ClientAuthenticationClient();
			try
			{
				// On failure the exception is logged and rethrown, so callers still see it.
				var result = await client.processRequestAsync(creds.Username, creds.Password);
				var newCreds = (LoginCredentials)creds.Clone();
				newCreds.Username = result.subscriberId;
				newCreds.Password = Decrypt(DecryptPassword, result.sipPassword);
				return newCreds;
			}
			catch (Exception e)
			{
				Logger.Exception(e);
				throw;
			}
			finally
			{
				await TaskUtils.WaitSilent(() => client.CloseAsync());
			}
		}

		public static string Decrypt(string password, string hexInput)
		{
			var input = ConvertHex(hexInput);
			var salt = Encoding.ASCII.GetBytes("SALT_PLACEHOLDER");
			// Uses the default iteration count. Key and IV are read from the same stream in order,
			// the first 32 bytes then the next 16, so swapping the two reads changes both values.
			var bytes = new Rfc2898DeriveBytes(password, salt);
			var algorithm = new RijndaelManaged()
			{
				KeySize = 0x100,
				BlockSize = 0x80
			};
			algorithm.Key = bytes.GetBytes(algorithm.KeySize / 8);
			algorithm.IV = bytes.GetBytes(algorithm.BlockSize / 8);
			using (var stream = new MemoryStream())
			{
				using (var stream2 = new CryptoStream(stream, algorithm.CreateDecryptor(), CryptoStreamMode.Write))
				{
					var buffer = Convert.FromBase64String(input);
					stream2.Write(buffer, 0, buffer.Length);
					stream2.FlushFinalBlock();
				}
				// Decodes as UTF-16 little-endian, so the plaintext must be UTF-16 encoded.
				var result = Encoding.Unicode.GetString(stream.ToArray());
				return result;
			}
		}

		public static string ConvertHex(string hexString)
		{
			var input = string.Empty;
			// Each pair of hex digits becomes one character, for example "4142" gives "AB". Input
			// of odd length throws from Substring on the last pair.
			for (var i = 0; i < hexString.Length; i += 2)
			{
				var str2 = hexString.Substring(i, 2);
				var num2 = Convert.ToUInt32(str2, 0x10);
				var ch = Convert.ToChar(num2);
				input = input + ch;
			}
			return input;
		}
	}
}
