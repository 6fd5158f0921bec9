namespace IXRIRIX.Common.Consts
{
    // Keys of the user configuration items; branding may preset any of them.
    public static class ConfigurationItems
    {
        public const string AppBarMode = "ConfigurationItems.AppBarMode";
        public const string AutoNumberMatchingMode = "ConfigurationItems.AutoNumberMatchingMode";
        public const string AutoNumberPresentationEnabled = "ConfigurationItems.AutoNumberPresentationEnabled";
        public const string AutomaticOffhookDialingEnabled = "ConfigurationItems.AutomaticOffhookDialingEnabled";
        public const string DefaultAutoNumberId = "ConfigurationItems.DefaultAutoNumberId";
        public const string PermanentContactsAddinTypeId = "ConfigurationItems.PermanentContactsAddinTypeId";
        public const string PreferEditAction = "ConfigurationItems.PreferEditAction";
        public const string PreferredDeviceId = "ConfigurationItems.PreferredDeviceId";
        public const string PreferredDialingEndpointId = "ConfigurationItems.PreferredDialingEndpointId";
        public const string PreviewWindowAlwaysOnTop = "ConfigurationItems.PreviewWindowAlwaysOnTop";
        public const string PreviewWindowTtl = "ConfigurationItems.PreviewWindowTtl";
        public const string ShowPreviewForCallNotifications = "ConfigurationItems.ShowPreviewForCallNotifications";
        public const string ShowPreviewForMessageNotifications = "ConfigurationItems.ShowPreviewForMessageNotifications";
        public const string ShowPreviewForMissedCalls = "ConfigurationItems.ShowPreviewForMissedCalls";
        public const string TeamsIntegrationEnabled = "ConfigurationItems.TeamsIntegrationEnabled";
        public const string ToolBarAlwaysOnTop = "ConfigurationItems.ToolBarAlwaysOnTop";
        public const string UseAutomaticNumberCorrection = "ConfigurationItems.UseAutomaticNumberCorrection";
        public const string WebexIntegrationEnabled = "ConfigurationItems.WebexIntegrationEnabled";
    }
}
