namespace CrmAddin.Zendesk.Sell.Auth
{
}
