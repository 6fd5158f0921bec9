/*
 * Exception with a message and optional settable Title and Url; TranslatedMessage and
 * TranslatedTitle pass Message or Title through the TranslatedString conversions on each read.
 */
using System;
using IXRIRIX.Common.Localization;

namespace IXRIRIX.Common.Exceptions
{
    public class UserFriendlyException: Exception
    {
        public string Title { get; set; }
        public string Url { get; set; }

        public UserFriendlyException(string text) : base(text)
        {
        }

        public UserFriendlyException(string text, Exception innerException) : base(text, innerException)
        {
        }

        public string TranslatedMessage => (string)(TranslatedString)Message;
        public string TranslatedTitle => (string)(TranslatedString)Title;
    }
}
