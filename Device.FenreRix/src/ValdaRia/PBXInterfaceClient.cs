using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.ServiceModel;
using System.Threading.Tasks;

namespace ValdaRia
{
    [GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [DebuggerStepThrough]
    public class PBXInterfaceClient : ClientBase<PBXInterface>, PBXInterface
    {
        public enum EndpointConfiguration
        {
            PBXPort
        }

        public PBXInterfaceClient()
            : base(GetDefaultBinding(), GetDefaultEndpointAddress())
        {
            Endpoint.Name = EndpointConfiguration.PBXPort.ToString();
        }

        public PBXInterfaceClient(PBXInterfaceClient.EndpointConfiguration endpointConfiguration)
            : base(GetBindingForEndpoint(endpointConfiguration), GetEndpointAddress(endpointConfiguration))
        {
            Endpoint.Name = endpointConfiguration.ToString();
        }

        public PBXInterfaceClient(PBXInterfaceClient.EndpointConfiguration endpointConfiguration, string remoteAddress)
            : base(GetBindingForEndpoint(endpointConfiguration), new EndpointAddress(remoteAddress))
        {
            Endpoint.Name = endpointConfiguration.ToString();
        }

        public PBXInterfaceClient(PBXInterfaceClient.EndpointConfiguration endpointConfiguration, EndpointAddress remoteAddress)
            : base(GetBindingForEndpoint(endpointConfiguration), remoteAddress)
        {
            Endpoint.Name = endpointConfiguration.ToString();
        }

        public PBXInterfaceClient(System.ServiceModel.Channels.Binding binding, EndpointAddress remoteAddress)
            : base(binding, remoteAddress)
        {
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Task<ValdaRia.UpdateLicenseResponse> ValdaRia.PBXInterface.UpdateLicenseAsync(ValdaRia.UpdateLicenseRequest request)
        {
            return base.Channel.UpdateLicenseAsync(request);
        }
        
        public Task<ValdaRia.UpdateLicenseResponse> UpdateLicenseAsync(ValdaRia.userCredentials userCredentials, ValdaRia.UpdateLicense UpdateLicense)
        {
            ValdaRia.UpdateLicenseRequest inValue = new ValdaRia.UpdateLicenseRequest();
            inValue.userCredentials = userCredentials;
            inValue.UpdateLicense = UpdateLicense;
            return ((ValdaRia.PBXInterface)(this)).UpdateLicenseAsync(inValue);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Task<ValdaRia.GetRegionsResponse1> ValdaRia.PBXInterface.GetRegionsAsync(ValdaRia.GetRegionsRequest request)
        {
            return base.Channel.GetRegionsAsync(request);
        }
        
        public Task<ValdaRia.GetRegionsResponse1> GetRegionsAsync(ValdaRia.userCredentials userCredentials, ValdaRia.GetRegions GetRegions)
        {
            ValdaRia.GetRegionsRequest inValue = new ValdaRia.GetRegionsRequest();
            inValue.userCredentials = userCredentials;
            inValue.GetRegions = GetRegions;
            return ((ValdaRia.PBXInterface)(this)).GetRegionsAsync(inValue);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Task<ValdaRia.GetTimezoneResponse1> ValdaRia.PBXInterface.GetTimezoneAsync(ValdaRia.GetTimezoneRequest request)
        {
            return base.Channel.GetTimezoneAsync(request);
        }
        
        public Task<ValdaRia.GetTimezoneResponse1> GetTimezoneAsync(ValdaRia.userCredentials userCredentials, ValdaRia.GetTimezone GetTimezone)
        {
            ValdaRia.GetTimezoneRequest inValue = new ValdaRia.GetTimezoneRequest();
            inValue.userCredentials = userCredentials;
            inValue.GetTimezone = GetTimezone;
            return ((ValdaRia.PBXInterface)(this)).GetTimezoneAsync(inValue);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Task<ValdaRia.EnrollResponse1> ValdaRia.PBXInterface.EnrollAsync(ValdaRia.EnrollRequest request)
        {
            return base.Channel.EnrollAsync(request);
        }
        
        public Task<ValdaRia.EnrollResponse1> EnrollAsync(ValdaRia.userCredentials userCredentials, ValdaRia.Enroll Enroll)
        {
            ValdaRia.EnrollRequest inValue = new ValdaRia.EnrollRequest();
            inValue.userCredentials = userCredentials;
            inValue.Enroll = Enroll;
            return ((ValdaRia.PBXInterface)(this)).EnrollAsync(inValue);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Task<ValdaRia.WithdrawResponse1> ValdaRia.PBXInterface.WithdrawAsync(ValdaRia.WithdrawRequest request)
        {
            return base.Channel.WithdrawAsync(request);
        }
        
        public Task<ValdaRia.WithdrawResponse1> WithdrawAsync(ValdaRia.userCredentials userCredentials, ValdaRia.Withdraw Withdraw)
        {
            ValdaRia.WithdrawRequest inValue = new ValdaRia.WithdrawRequest();
            inValue.userCredentials = userCredentials;
            inValue.Withdraw = Withdraw;
            return ((ValdaRia.PBXInterface)(this)).WithdrawAsync(inValue);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Task<ValdaRia.EditCustomAlertResponse1> ValdaRia.PBXInterface.EditCustomAlertAsync(ValdaRia.EditCustomAlertRequest request)
        {
            return base.Channel.EditCustomAlertAsync(request);
        }
        
        public Task<ValdaRia.EditCustomAlertResponse1> EditCustomAlertAsync(ValdaRia.userCredentials userCredentials, ValdaRia.EditCustomAlert EditCustomAlert)
        {
            ValdaRia.EditCustomAlertRequest inValue = new ValdaRia.EditCustomAlertRequest();
            inValue.userCredentials = userCredentials;
            inValue.EditCustomAlert = EditCustomAlert;
            return ((ValdaRia.PBXInterface)(this)).EditCustomAlertAsync(inValue);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Task<ValdaRia.EditCustomButtonResponse1> ValdaRia.PBXInterface.EditCustomButtonAsync(ValdaRia.EditCustomButtonRequest request)
        {
            return base.Channel.EditCustomButtonAsync(request);
        }
        
        public Task<ValdaRia.EditCustomButtonResponse1> EditCustomButtonAsync(ValdaRia.userCredentials userCredentials, ValdaRia.EditCustomButton EditCustomButton)
        {
            ValdaRia.EditCustomButtonRequest inValue = new ValdaRia.EditCustomButtonRequest();
            inValue.userCredentials = userCredentials;
            inValue.EditCustomButton = EditCustomButton;
            return ((ValdaRia.PBXInterface)(this)).EditCustomButtonAsync(inValue);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Task<ValdaRia.AddCustomButtonResponse1> ValdaRia.PBXInterface.AddCustomButtonAsync(ValdaRia.AddCustomButtonRequest request)
        {
            return base.Channel.AddCustomButtonAsync(request);
        }
        
        public Task<ValdaRia.AddCustomButtonResponse1> AddCustomButtonAsync(ValdaRia.userCredentials userCredentials, ValdaRia.AddCustomButton AddCustomButton)
        {
            ValdaRia.AddCustomButtonRequest inValue = new ValdaRia.AddCustomButtonRequest();
            inValue.userCredentials = userCredentials;
            inValue.AddCustomButton = AddCustomButton;
            return ((ValdaRia.PBXInterface)(this)).AddCustomButtonAsync(inValue);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Task<ValdaRia.AddCustomAlertResponse1> ValdaRia.PBXInterface.AddCustomAlertAsync(ValdaRia.AddCustomAlertRequest request)
        {
            return base.Channel.AddCustomAlertAsync(request);
        }
        
        public Task<ValdaRia.AddCustomAlertResponse1> AddCustomAlertAsync(ValdaRia.userCredentials userCredentials, ValdaRia.AddCustomAlert AddCustomAlert)
        {
            ValdaRia.AddCustomAlertRequest inValue = new ValdaRia.AddCustomAlertRequest();
            inValue.userCredentials = userCredentials;
            inValue.AddCustomAlert = AddCustomAlert;
            return ((ValdaRia.PBXInterface)(this)).AddCustomAlertAsync(inValue);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Task<ValdaRia.GetCustomAlertsResponse1> ValdaRia.PBXInterface.GetCustomAlertsAsync(ValdaRia.GetCustomAlertsRequest request)
        {
            return base.Channel.GetCustomAlertsAsync(request);
        }
        
        public Task<ValdaRia.GetCustomAlertsResponse1> GetCustomAlertsAsync(ValdaRia.userCredentials userCredentials, ValdaRia.GetCustomAlerts GetCustomAlerts)
        {
            ValdaRia.GetCustomAlertsRequest inValue = new ValdaRia.GetCustomAlertsRequest();
            inValue.userCredentials = userCredentials;
            inValue.GetCustomAlerts = GetCustomAlerts;
            return ((ValdaRia.PBXInterface)(this)).GetCustomAlertsAsync(inValue);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Task<ValdaRia.DelCustomAlertResponse> ValdaRia.PBXInterface.DelCustomAlertAsync(ValdaRia.DelCustomAlertRequest request)
        {
            return base.Channel.DelCustomAlertAsync(request);
        }
        
        public Task<ValdaRia.DelCustomAlertResponse> DelCustomAlertAsync(ValdaRia.userCredentials userCredentials, string[] DelCustomAlert)
        {
            ValdaRia.DelCustomAlertRequest inValue = new ValdaRia.DelCustomAlertRequest();
            inValue.userCredentials = userCredentials;
            inValue.DelCustomAlert = DelCustomAlert;
            return ((ValdaRia.PBXInterface)(this)).DelCustomAlertAsync(inValue);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Task<ValdaRia.SetCustomAlertStatusResponse1> ValdaRia.PBXInterface.SetCustomAlertStatusAsync(ValdaRia.SetCustomAlertStatusRequest request)
        {
            return base.Channel.SetCustomAlertStatusAsync(request);
        }
        
        public Task<ValdaRia.SetCustomAlertStatusResponse1> SetCustomAlertStatusAsync(ValdaRia.userCredentials userCredentials, ValdaRia.SetCustomAlertStatus SetCustomAlertStatus)
        {
            ValdaRia.SetCustomAlertStatusRequest inValue = new ValdaRia.SetCustomAlertStatusRequest();
            inValue.userCredentials = userCredentials;
            inValue.SetCustomAlertStatus = SetCustomAlertStatus;
            return ((ValdaRia.PBXInterface)(this)).SetCustomAlertStatusAsync(inValue);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Task<ValdaRia.GetCustomButtonsResponse1> ValdaRia.PBXInterface.GetCustomButtonsAsync(ValdaRia.GetCustomButtonsRequest request)
        {
            return base.Channel.GetCustomButtonsAsync(request);
        }
        
        public Task<ValdaRia.GetCustomButtonsResponse1> GetCustomButtonsAsync(ValdaRia.userCredentials userCredentials, ValdaRia.GetCustomButtons GetCustomButtons)
        {
            ValdaRia.GetCustomButtonsRequest inValue = new ValdaRia.GetCustomButtonsRequest();
            inValue.userCredentials = userCredentials;
            inValue.GetCustomButtons = GetCustomButtons;
            return ((ValdaRia.PBXInterface)(this)).GetCustomButtonsAsync(inValue);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Task<ValdaRia.DelCustomButtonResponse> ValdaRia.PBXInterface.DelCustomButtonAsync(ValdaRia.DelCustomButtonRequest request)
        {
            return base.Channel.DelCustomButtonAsync(request);
        }
        
        public Task<ValdaRia.DelCustomButtonResponse> DelCustomButtonAsync(ValdaRia.userCredentials userCredentials, string[] DelCustomButton)
        {
            ValdaRia.DelCustomButtonRequest inValue = new ValdaRia.DelCustomButtonRequest();
            inValue.userCredentials = userCredentials;
            inValue.DelCustomButton = DelCustomButton;
            return ((ValdaRia.PBXInterface)(this)).DelCustomButtonAsync(inValue);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Task<ValdaRia.SetCustomButtonStatusResponse1> ValdaRia.PBXInterface.SetCustomButtonStatusAsync(ValdaRia.SetCustomButtonStatusRequest request)
        {
            return base.Channel.SetCustomButtonStatusAsync(request);
        }
        
        public Task<ValdaRia.SetCustomButtonStatusResponse1> SetCustomButtonStatusAsync(ValdaRia.userCredentials userCredentials, ValdaRia.SetCustomButtonStatus SetCustomButtonStatus)
        {
            ValdaRia.SetCustomButtonStatusRequest inValue = new ValdaRia.SetCustomButtonStatusRequest();
            inValue.userCredentials = userCredentials;
            inValue.SetCustomButtonStatus = SetCustomButtonStatus;
            return ((ValdaRia.PBXInterface)(this)).SetCustomButtonStatusAsync(inValue);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Task<ValdaRia.AddTimeIntervalBlockResponse> ValdaRia.PBXInterface.AddTimeIntervalBlockAsync(ValdaRia.AddTimeIntervalBlockRequest request)
        {
            return base.Channel.AddTimeIntervalBlockAsync(request);
        }
        
        public Task<ValdaRia.AddTimeIntervalBlockResponse> AddTimeIntervalBlockAsync(ValdaRia.userCredentials userCredentials, ValdaRia.AddTimeIntervalBlock AddTimeIntervalBlock)
        {
            ValdaRia.AddTimeIntervalBlockRequest inValue = new ValdaRia.AddTimeIntervalBlockRequest();
            inValue.userCredentials = userCredentials;
            inValue.AddTimeIntervalBlock = AddTimeIntervalBlock;
            return ((ValdaRia.PBXInterface)(this)).AddTimeIntervalBlockAsync(inValue);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Task<ValdaRia.EditTimeIntervalBlockResponse> ValdaRia.PBXInterface.EditTimeIntervalBlockAsync(ValdaRia.EditTimeIntervalBlockRequest request)
        {
            return base.Channel.EditTimeIntervalBlockAsync(request);
        }
        
        public Task<ValdaRia.EditTimeIntervalBlockResponse> EditTimeIntervalBlockAsync(ValdaRia.userCredentials userCredentials, ValdaRia.EditTimeIntervalBlock EditTimeIntervalBlock)
        {
            ValdaRia.EditTimeIntervalBlockRequest inValue = new ValdaRia.EditTimeIntervalBlockRequest();
            inValue.userCredentials = userCredentials;
            inValue.EditTimeIntervalBlock = EditTimeIntervalBlock;
            return ((ValdaRia.PBXInterface)(this)).EditTimeIntervalBlockAsync(inValue);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Task<ValdaRia.GetTimeIntervalBlocksResponse1> ValdaRia.PBXInterface.GetTimeIntervalBlocksAsync(ValdaRia.GetTimeIntervalBlocksRequest request)
        {
            return base.Channel.GetTimeIntervalBlocksAsync(request);
        }
        
        public Task<ValdaRia.GetTimeIntervalBlocksResponse1> GetTimeIntervalBlocksAsync(ValdaRia.userCredentials userCredentials, ValdaRia.GetTimeIntervalBlocks GetTimeIntervalBlocks)
        {
            ValdaRia.GetTimeIntervalBlocksRequest inValue = new ValdaRia.GetTimeIntervalBlocksRequest();
            inValue.userCredentials = userCredentials;
            inValue.GetTimeIntervalBlocks = GetTimeIntervalBlocks;
            return ((ValdaRia.PBXInterface)(this)).GetTimeIntervalBlocksAsync(inValue);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Task<ValdaRia.DelTimeIntervalBlockResponse> ValdaRia.PBXInterface.DelTimeIntervalBlockAsync(ValdaRia.DelTimeIntervalBlockRequest request)
        {
            return base.Channel.DelTimeIntervalBlockAsync(request);
        }
        
        public Task<ValdaRia.DelTimeIntervalBlockResponse> DelTimeIntervalBlockAsync(ValdaRia.userCredentials userCredentials, string[] DelTimeIntervalBlock)
        {
            ValdaRia.DelTimeIntervalBlockRequest inValue = new ValdaRia.DelTimeIntervalBlockRequest();
            inValue.userCredentials = userCredentials;
            inValue.DelTimeIntervalBlock = DelTimeIntervalBlock;
            return ((ValdaRia.PBXInterface)(this)).DelTimeIntervalBlockAsync(inValue);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Task<ValdaRia.GetTimeIntervalsResponse1> ValdaRia.PBXInterface.GetTimeIntervalsAsync(ValdaRia.GetTimeIntervalsRequest request)
        {
            return base.Channel.GetTimeIntervalsAsync(request);
        }
        
        public Task<ValdaRia.GetTimeIntervalsResponse1> GetTimeIntervalsAsync(ValdaRia.userCredentials userCredentials, ValdaRia.GetTimeIntervals GetTimeIntervals)
        {
            ValdaRia.GetTimeIntervalsRequest inValue = new ValdaRia.GetTimeIntervalsRequest();
            inValue.userCredentials = userCredentials;
            inValue.GetTimeIntervals = GetTimeIntervals;
            return ((ValdaRia.PBXInterface)(this)).GetTimeIntervalsAsync(inValue);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Task<ValdaRia.DelTimeIntervalResponse> ValdaRia.PBXInterface.DelTimeIntervalAsync(ValdaRia.DelTimeIntervalRequest request)
        {
            return base.Channel.DelTimeIntervalAsync(request);
        }
        
        public Task<ValdaRia.DelTimeIntervalResponse> DelTimeIntervalAsync(ValdaRia.userCredentials userCredentials, ValdaRia.DelTimeInterval DelTimeInterval)
        {
            ValdaRia.DelTimeIntervalRequest inValue = new ValdaRia.DelTimeIntervalRequest();
            inValue.userCredentials = userCredentials;
            inValue.DelTimeInterval = DelTimeInterval;
            return ((ValdaRia.PBXInterface)(this)).DelTimeIntervalAsync(inValue);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Task<ValdaRia.GetOwnedSoundsResponse> ValdaRia.PBXInterface.GetOwnedSoundsAsync(ValdaRia.GetOwnedSoundsRequest request)
        {
            return base.Channel.GetOwnedSoundsAsync(request);
        }
        
        public Task<ValdaRia.GetOwnedSoundsResponse> GetOwnedSoundsAsync(ValdaRia.userCredentials userCredentials, ValdaRia.GetOwnedSounds GetOwnedSounds)
        {
            ValdaRia.GetOwnedSoundsRequest inValue = new ValdaRia.GetOwnedSoundsRequest();
            inValue.userCredentials = userCredentials;
            inValue.GetOwnedSounds = GetOwnedSounds;
            return ((ValdaRia.PBXInterface)(this)).GetOwnedSoundsAsync(inValue);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Task<ValdaRia.GetSharedSoundsResponse> ValdaRia.PBXInterface.GetSharedSoundsAsync(ValdaRia.GetSharedSoundsRequest request)
        {
            return base.Channel.GetSharedSoundsAsync(request);
        }
        
        public Task<ValdaRia.GetSharedSoundsResponse> GetSharedSoundsAsync(ValdaRia.userCredentials userCredentials, ValdaRia.GetSharedSounds GetSharedSounds)
        {
            ValdaRia.GetSharedSoundsRequest inValue = new ValdaRia.GetSharedSoundsRequest();
            inValue.userCredentials = userCredentials;
            inValue.GetSharedSounds = GetSharedSounds;
            return ((ValdaRia.PBXInterface)(this)).GetSharedSoundsAsync(inValue);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Task<ValdaRia.GetFileLanguagesResponse1> ValdaRia.PBXInterface.GetFileLanguagesAsync(ValdaRia.GetFileLanguagesRequest request)
        {
            return base.Channel.GetFileLanguagesAsync(request);
        }
        
        public Task<ValdaRia.GetFileLanguagesResponse1> GetFileLanguagesAsync(ValdaRia.userCredentials userCredentials, ValdaRia.GetFileLanguages GetFileLanguages)
        {
            ValdaRia.GetFileLanguagesRequest inValue = new ValdaRia.GetFileLanguagesRequest();
            inValue.userCredentials = userCredentials;
            inValue.GetFileLanguages = GetFileLanguages;
            return ((ValdaRia.PBXInterface)(this)).GetFileLanguagesAsync(inValue);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Task<ValdaRia.GetFoldersResponse1> ValdaRia.PBXInterface.GetFoldersAsync(ValdaRia.GetFoldersRequest request)
        {
            return base.Channel.GetFoldersAsync(request);
        }
        
        public Task<ValdaRia.GetFoldersResponse1> GetFoldersAsync(ValdaRia.userCredentials userCredentials, ValdaRia.GetFolders GetFolders)
        {
            ValdaRia.GetFoldersRequest inValue = new ValdaRia.GetFoldersRequest();
            inValue.userCredentials = userCredentials;
            inValue.GetFolders = GetFolders;
            return ((ValdaRia.PBXInterface)(this)).GetFoldersAsync(inValue);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Task<ValdaRia.AddTimeIntervalResponse> ValdaRia.PBXInterface.AddTimeIntervalAsync(ValdaRia.AddTimeIntervalRequest request)
        {
            return base.Channel.AddTimeIntervalAsync(request);
        }
        
        public Task<ValdaRia.AddTimeIntervalResponse> AddTimeIntervalAsync(ValdaRia.userCredentials userCredentials, ValdaRia.AddTimeInterval AddTimeInterval)
        {
            ValdaRia.AddTimeIntervalRequest inValue = new ValdaRia.AddTimeIntervalRequest();
            inValue.userCredentials = userCredentials;
            inValue.AddTimeInterval = AddTimeInterval;
            return ((ValdaRia.PBXInterface)(this)).AddTimeIntervalAsync(inValue);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Task<ValdaRia.EditTimeIntervalResponse> ValdaRia.PBXInterface.EditTimeIntervalAsync(ValdaRia.EditTimeIntervalRequest request)
        {
            return base.Channel.EditTimeIntervalAsync(request);
        }
        
        public Task<ValdaRia.EditTimeIntervalResponse> EditTimeIntervalAsync(ValdaRia.userCredentials userCredentials, ValdaRia.EditTimeInterval EditTimeInterval)
        {
            ValdaRia.EditTimeIntervalRequest inValue = new ValdaRia.EditTimeIntervalRequest();
            inValue.userCredentials = userCredentials;
            inValue.EditTimeInterval = EditTimeInterval;
            return ((ValdaRia.PBXInterface)(this)).EditTimeIntervalAsync(inValue);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Task<ValdaRia.GetSchemaVersionsResponse> ValdaRia.PBXInterface.GetSchemaVersionsAsync(ValdaRia.GetSchemaVersionsRequest request)
        {
            return base.Channel.GetSchemaVersionsAsync(request);
        }
        
        public Task<ValdaRia.GetSchemaVersionsResponse> GetSchemaVersionsAsync(ValdaRia.userCredentials userCredentials, string GetSchemaVersions)
        {
            ValdaRia.GetSchemaVersionsRequest inValue = new ValdaRia.GetSchemaVersionsRequest();
            inValue.userCredentials = userCredentials;
            inValue.GetSchemaVersions = GetSchemaVersions;
            return ((ValdaRia.PBXInterface)(this)).GetSchemaVersionsAsync(inValue);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Task<ValdaRia.GetInterfaceLangResponse1> ValdaRia.PBXInterface.GetInterfaceLangAsync(ValdaRia.GetInterfaceLangRequest request)
        {
            return base.Channel.GetInterfaceLangAsync(request);
        }
        
        public Task<ValdaRia.GetInterfaceLangResponse1> GetInterfaceLangAsync(ValdaRia.userCredentials userCredentials, string GetInterfaceLang)
        {
            ValdaRia.GetInterfaceLangRequest inValue = new ValdaRia.GetInterfaceLangRequest();
            inValue.userCredentials = userCredentials;
            inValue.GetInterfaceLang = GetInterfaceLang;
            return ((ValdaRia.PBXInterface)(this)).GetInterfaceLangAsync(inValue);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Task<ValdaRia.GetPhoneLangResponse1> ValdaRia.PBXInterface.GetPhoneLangAsync(ValdaRia.GetPhoneLangRequest request)
        {
            return base.Channel.GetPhoneLangAsync(request);
        }
        
        public Task<ValdaRia.GetPhoneLangResponse1> GetPhoneLangAsync(ValdaRia.userCredentials userCredentials, string GetPhoneLang)
        {
            ValdaRia.GetPhoneLangRequest inValue = new ValdaRia.GetPhoneLangRequest();
            inValue.userCredentials = userCredentials;
            inValue.GetPhoneLang = GetPhoneLang;
            return ((ValdaRia.PBXInterface)(this)).GetPhoneLangAsync(inValue);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Task<ValdaRia.GetTemplatesResponse1> ValdaRia.PBXInterface.GetTemplatesAsync(ValdaRia.GetTemplatesRequest request)
        {
            return base.Channel.GetTemplatesAsync(request);
        }
        
        public Task<ValdaRia.GetTemplatesResponse1> GetTemplatesAsync(ValdaRia.userCredentials userCredentials, ValdaRia.GetTemplates GetTemplates)
        {
            ValdaRia.GetTemplatesRequest inValue = new ValdaRia.GetTemplatesRequest();
            inValue.userCredentials = userCredentials;
            inValue.GetTemplates = GetTemplates;
            return ((ValdaRia.PBXInterface)(this)).GetTemplatesAsync(inValue);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Task<ValdaRia.PingResponse1> ValdaRia.PBXInterface.PingAsync(ValdaRia.PingRequest request)
        {
            return base.Channel.PingAsync(request);
        }
        
        public Task<ValdaRia.PingResponse1> PingAsync(ValdaRia.userCredentials userCredentials, string Ping)
        {
            ValdaRia.PingRequest inValue = new ValdaRia.PingRequest();
            inValue.userCredentials = userCredentials;
            inValue.Ping = Ping;
            return ((ValdaRia.PBXInterface)(this)).PingAsync(inValue);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Task<ValdaRia.UpgradeVoipNowResponse1> ValdaRia.PBXInterface.UpgradeVoipNowAsync(ValdaRia.UpgradeVoipNowRequest request)
        {
            return base.Channel.UpgradeVoipNowAsync(request);
        }
        
        public Task<ValdaRia.UpgradeVoipNowResponse1> UpgradeVoipNowAsync(ValdaRia.userCredentials userCredentials, string UpgradeVoipNow)
        {
            ValdaRia.UpgradeVoipNowRequest inValue = new ValdaRia.UpgradeVoipNowRequest();
            inValue.userCredentials = userCredentials;
            inValue.UpgradeVoipNow = UpgradeVoipNow;
            return ((ValdaRia.PBXInterface)(this)).UpgradeVoipNowAsync(inValue);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Task<ValdaRia.UpgradeHistoryResponse1> ValdaRia.PBXInterface.UpgradeHistoryAsync(ValdaRia.UpgradeHistoryRequest request)
        {
            return base.Channel.UpgradeHistoryAsync(request);
        }
        
        public Task<ValdaRia.UpgradeHistoryResponse1> UpgradeHistoryAsync(ValdaRia.userCredentials userCredentials, string UpgradeHistory)
        {
            ValdaRia.UpgradeHistoryRequest inValue = new ValdaRia.UpgradeHistoryRequest();
            inValue.userCredentials = userCredentials;
            inValue.UpgradeHistory = UpgradeHistory;
            return ((ValdaRia.PBXInterface)(this)).UpgradeHistoryAsync(inValue);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Task<ValdaRia.GetDevicesResponse1> ValdaRia.PBXInterface.GetDevicesAsync(ValdaRia.GetDevicesRequest request)
        {
            return base.Channel.GetDevicesAsync(request);
        }
        
        public Task<ValdaRia.GetDevicesResponse1> GetDevicesAsync(ValdaRia.userCredentials userCredentials, ValdaRia.GetDevices GetDevices)
        {
            ValdaRia.GetDevicesRequest inValue = new ValdaRia.GetDevicesRequest();
            inValue.userCredentials = userCredentials;
            inValue.GetDevices = GetDevices;
            return ((ValdaRia.PBXInterface)(this)).GetDevicesAsync(inValue);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Task<ValdaRia.GetDeviceDetailsResponse1> ValdaRia.PBXInterface.GetDeviceDetailsAsync(ValdaRia.GetDeviceDetailsRequest request)
        {
            return base.Channel.GetDeviceDetailsAsync(request);
        }
        
        public Task<ValdaRia.GetDeviceDetailsResponse1> GetDeviceDetailsAsync(ValdaRia.userCredentials userCredentials, ValdaRia.GetDeviceDetails GetDeviceDetails)
        {
            ValdaRia.GetDeviceDetailsRequest inValue = new ValdaRia.GetDeviceDetailsRequest();
            inValue.userCredentials = userCredentials;
            inValue.GetDeviceDetails = GetDeviceDetails;
            return ((ValdaRia.PBXInterface)(this)).GetDeviceDetailsAsync(inValue);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Task<ValdaRia.AddDeviceResponse1> ValdaRia.PBXInterface.AddDeviceAsync(ValdaRia.AddDeviceRequest request)
        {
            return base.Channel.AddDeviceAsync(request);
        }
        
        public Task<ValdaRia.AddDeviceResponse1> AddDeviceAsync(ValdaRia.userCredentials userCredentials, ValdaRia.AddDevice AddDevice)
        {
            ValdaRia.AddDeviceRequest inValue = new ValdaRia.AddDeviceRequest();
            inValue.userCredentials = userCredentials;
            inValue.AddDevice = AddDevice;
            return ((ValdaRia.PBXInterface)(this)).AddDeviceAsync(inValue);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Task<ValdaRia.EditDeviceResponse1> ValdaRia.PBXInterface.EditDeviceAsync(ValdaRia.EditDeviceRequest request)
        {
            return base.Channel.EditDeviceAsync(request);
        }
        
        public Task<ValdaRia.EditDeviceResponse1> EditDeviceAsync(ValdaRia.userCredentials userCredentials, ValdaRia.EditDevice EditDevice)
        {
            ValdaRia.EditDeviceRequest inValue = new ValdaRia.EditDeviceRequest();
            inValue.userCredentials = userCredentials;
            inValue.EditDevice = EditDevice;
            return ((ValdaRia.PBXInterface)(this)).EditDeviceAsync(inValue);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Task<ValdaRia.GetEquipmentListResponse> ValdaRia.PBXInterface.GetEquipmentListAsync(ValdaRia.GetEquipmentListRequest request)
        {
            return base.Channel.GetEquipmentListAsync(request);
        }
        
        public Task<ValdaRia.GetEquipmentListResponse> GetEquipmentListAsync(ValdaRia.userCredentials userCredentials, string GetEquipmentList)
        {
            ValdaRia.GetEquipmentListRequest inValue = new ValdaRia.GetEquipmentListRequest();
            inValue.userCredentials = userCredentials;
            inValue.GetEquipmentList = GetEquipmentList;
            return ((ValdaRia.PBXInterface)(this)).GetEquipmentListAsync(inValue);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Task<ValdaRia.DelDeviceResponse> ValdaRia.PBXInterface.DelDeviceAsync(ValdaRia.DelDeviceRequest request)
        {
            return base.Channel.DelDeviceAsync(request);
        }
        
        public Task<ValdaRia.DelDeviceResponse> DelDeviceAsync(ValdaRia.userCredentials userCredentials, string[] DelDevice)
        {
            ValdaRia.DelDeviceRequest inValue = new ValdaRia.DelDeviceRequest();
            inValue.userCredentials = userCredentials;
            inValue.DelDevice = DelDevice;
            return ((ValdaRia.PBXInterface)(this)).DelDeviceAsync(inValue);
        }
        
        public virtual Task OpenAsync()
        {
            return Task.Factory.FromAsync(((ICommunicationObject)(this)).BeginOpen(null, null), new Action<IAsyncResult>(((ICommunicationObject)this).EndOpen));
        }
        
        public virtual Task CloseAsync() {
            return Task.Factory.FromAsync(((ICommunicationObject)(this)).BeginClose(null, null), new Action<IAsyncResult>(((ICommunicationObject)this).EndClose));
        }
        
        private static System.ServiceModel.Channels.Binding GetBindingForEndpoint(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.PBXPort)) {
                System.ServiceModel.BasicHttpBinding result = new System.ServiceModel.BasicHttpBinding();
                result.MaxBufferSize = int.MaxValue;
                result.ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max;
                result.MaxReceivedMessageSize = int.MaxValue;
                result.AllowCookies = true;
                result.Security.Mode = System.ServiceModel.BasicHttpSecurityMode.Transport;
                return result;
            }
            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }
        
        private static EndpointAddress GetEndpointAddress(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.PBXPort)) {
                return new EndpointAddress("https://203.0.113.10/soap2/pbx_agent.php");
            }
            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }
        
        private static System.ServiceModel.Channels.Binding GetDefaultBinding() {
            return GetBindingForEndpoint(EndpointConfiguration.PBXPort);
        }
        
        private static EndpointAddress GetDefaultEndpointAddress() {
            return GetEndpointAddress(EndpointConfiguration.PBXPort);
        }
    }
}
