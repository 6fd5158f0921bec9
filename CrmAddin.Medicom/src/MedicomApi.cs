/*
 * Posts one JSON record per call to the configured endpoint over a client-certificate HTTP
 * request. PostConnected builds the payload from settings and call data, normalising both phone
 * numbers with the owner's international access code. PostData attaches the certificate from disk
 * on every post. If the file is missing it sends nothing, and it returns the response body, or the
 * error body on a WebException.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using IXRIRIX.Common.Logging;
using Newtonsoft.Json;
using System.Security.Cryptography.X509Certificates;
using IXRIRIX.Domain.Models;


namespace CrmAddin.Medicom
{
    internal class MedicomApi
    {
        private readonly MedicomSettings _settings;
        private readonly string _medicomCertPassword;
        private readonly string _medicomCertfile;
        private readonly string _intlAccessCode;

        public MedicomApi(MedicomSettings settings, string medicomCertPassword, string medicomCertfile, string intlAccessCode)
        {
            _settings = settings;
            _medicomCertfile = medicomCertfile;
            _medicomCertPassword = medicomCertPassword;
            _intlAccessCode = intlAccessCode;
        }

        /// <summary>
        /// Prefers the E164 form over the dial string. Example with access code "00": "0044123"
        /// becomes "+44123", while "044123" is returned as is.
        /// </summary>
        private string GetFormattedTel(ContactModel contact)
        {
            string result = contact?.E164 ?? contact?.DialString;
            if (!(string.IsNullOrEmpty(result)) && !string.IsNullOrEmpty(_intlAccessCode))
            {
                if (result.StartsWith(_intlAccessCode))
                    result = "+" + result.Substring(_intlAccessCode.Length);
            }
            return result;
        }

        /// <summary>
        /// The string returned by PostData is not used, so a failed post leaves only log entries.
        /// </summary>
        public void PostConnected(MergedCallModel call)
        {
            Logger.Debug("PostConnected");

            // Serialized with the anonymous type's property names as the JSON field names. Data is
            // always sent empty.
            var payload = new
            {
                ApiKey = _settings.ApiKey,
                UcId = call.Id,
                UserId = _settings.UserId,
                CallStartTime = call.StartTimeUtc.ToString(),
                CallerNumber = GetFormattedTel(call.CallerContact),
                CalledNumber = GetFormattedTel(call.CalledContact),
                Data = ""
            };

            // Plain string concatenation: an EndpointURL ending in '/' yields '//incoming'.
            string myUrl = _settings.EndpointURL + "/incoming";
            PostData(myUrl, JsonConvert.SerializeObject(payload));
        }

        /// <summary>
        /// Only WebException is caught. Any other exception, such as one from opening the
        /// certificate, propagates to PostConnected's caller.
        /// </summary>
        private string PostData(string Url, string PostString)
        {
            try
            {
                var webReq = WebRequest.Create(Url) as HttpWebRequest;
                webReq.Method = "POST";
                webReq.Accept = "*/*";
                webReq.KeepAlive = false;
                Logger.Debug("Certificate Path = " + _medicomCertfile);
                // The file is opened on every post, so a certificate replaced on disk is used
                // without rebuilding this class.
                if (File.Exists(_medicomCertfile))
                {
                    var myCert = new X509Certificate2(_medicomCertfile, _medicomCertPassword);
                    webReq.ClientCertificates.Add(myCert);
                    Logger.Debug("Found certificate ok " + _medicomCertfile);

                    DateTime expiryDate = DateTime.Parse(myCert.GetExpirationDateString());
                    // An expired certificate is only logged. The request is still sent with it.
                    if (expiryDate < DateTime.UtcNow)
                    {
                        Logger.Error("Certificate has expired!");
                    }

                }
                else
                {
                    Logger.Error("Failed to find certificate: " + _medicomCertfile);
                    return "";
                }

                Logger.Debug("Certificate Path = " + _medicomCertfile);

                Logger.Debug("PostData Url: " + Url);
                // ContentLength is set from the encoded byte count, which must match the bytes
                // written below.
                var postBytes = Encoding.ASCII.GetBytes(PostString);
                webReq.ContentType = "application/json";
                webReq.ContentLength = postBytes.Length;

                using (Stream postStream = webReq.GetRequestStream())
                {
                    postStream.Write(postBytes, 0, postBytes.Length);
                }

                string result = "";
                // GetResponse throws WebException for error statuses, which sends control to the
                // catch block with the error response.
                using (var resp = (System.Net.HttpWebResponse)webReq.GetResponse())
                {
                    using (Stream resstream = resp.GetResponseStream())
                    {
                        using (StreamReader sr = new StreamReader(resstream))
                        {
                            result = sr.ReadToEnd();
                        }
                    }
                }

                Logger.Debug($"PostData Result: {result}");
                return result;
            }
            catch (WebException ex)
            {
                Logger.Error("PostData Exception " + ex.ToString());
                string result = "";
                // Failures without any response, such as a refused connection, return an empty
                // string.
                if (ex.Response != null)
                {
                    using (WebResponse response = ex.Response)
                    {
                        using (Stream dataRs = response.GetResponseStream())
                        {
                            using (StreamReader reader = new StreamReader(dataRs))
                            {
                                result = (string)reader.ReadToEnd();
                            }
                        }
                    }
                }
                Logger.Error("PostData Responce " + result);
                return result;
            }           
        }
    }
}
