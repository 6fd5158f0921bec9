/*
 * Holds the help center's default locale and its available locales.
 */
namespace CrmAddin.Zendesk.Api
{
    public class GetLocalesResult
    {
        public string DefaultLocale { get; set; }

        public string[] Locales { get; set; }
    }
}
