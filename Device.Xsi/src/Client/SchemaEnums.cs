namespace Device.Xsi.Client
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    public enum ACDDNISDisplaySetting
    {
        [System.Xml.Serialization.XmlEnumAttribute("DNIS Name")]
        DNISName,
        [System.Xml.Serialization.XmlEnumAttribute("DNIS Number")]
        DNISNumber,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    public enum ACDDNISPrioritySetting
    {
        Default,
        Custom,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    public enum AlternateNumbersRingPatternEnum
    {
        Normal,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    public enum BasicCallType
    {
        Network,
        Group,
        Enterprise,
        Unknown,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    public enum BroadWorksMobilityPhoneToRingSelection
    {
        Fixed,
        Mobile,
        Both,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    public enum CallCategory
    {
        Local,
        National,
        International,
        Private,
        Emergency,
        Other,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    public enum CallLogsCollectionType
    {
        Placed,
        Received,
        Missed,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    public enum CallingPresentationNumberSource
    {
        Configurable,
        User,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    public enum ChannelTerminatedReason
    {
        Expired,
        Unknown,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    public enum CollaborateRoomAttendeeNotification
    {
        [System.Xml.Serialization.XmlEnumAttribute("Play Tone")]
        PlayTone,
        [System.Xml.Serialization.XmlEnumAttribute("No Notification")]
        NoNotification,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    public enum CollaborateRoomType
    {
        [System.Xml.Serialization.XmlEnumAttribute("Instant Room")]
        InstantRoom,
        [System.Xml.Serialization.XmlEnumAttribute("Project Room")]
        ProjectRoom,
        [System.Xml.Serialization.XmlEnumAttribute("My Room")]
        MyRoom,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    public enum ConnectedNumberSource
    {
        Configurable,
        User,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    public enum CriteriaFromDnSelection
    {
        Any,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    public enum EnhancedCallLogsSubscriberType
    {
        User,
        Service,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    public enum EntityType
    {
        User,
        Group,
        Enterprise,
        ServiceProvider,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    public enum ExecutiveCallFilteringMode
    {
        Simple,
        Advanced,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    public enum ExecutiveCallSimpleFilterType
    {
        [System.Xml.Serialization.XmlEnumAttribute("All Calls")]
        AllCalls,
        [System.Xml.Serialization.XmlEnumAttribute("All Internal Calls")]
        AllInternalCalls,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    public enum HookStatus
    {
        OnHook,
        OffHook,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/XspXMLInterface")]
    public enum ItemChoiceType
    {
        authorization,
        credentials,
        ssoCredentials,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    public enum NetworkType
    {
        Network,
        Private,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    public enum OverflowReason
    {
        Size,
        Time,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    public enum PresentationIndicator
    {
        Public,
        Private,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    public enum RecordingStoppedReason
    {
        [System.Xml.Serialization.XmlEnumAttribute("User Request")]
        UserRequest,
        Failure,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    public enum RedirectingPresentationIndicator
    {
        Public,
        Private,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    public enum RoutePointCallFailureReason
    {
        Timeout,
        Failure,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    public enum ServiceInvocationBasicCallType
    {
        Network,
        Group,
        Enterprise,
        Unknown,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    public enum ServiceInvocationDisposition
    {
        Forward,
        Transfer,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    public enum SimultaneousRingSelection
    {
        DonotRingifonaCall,
        RingforallIncomingCalls,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    public enum TreatmentCompletionReason
    {
        Completed,
        Failed,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    public enum EventPackage
    {
        [System.Xml.Serialization.XmlEnumAttribute("Advanced Call")]
        AdvancedCall,
        [System.Xml.Serialization.XmlEnumAttribute("Call Center Queue")]
        CallCenterQueue,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    public enum PersonalAssistantPresence
    {
        None,
        [System.Xml.Serialization.XmlEnumAttribute("Business Trip")]
        BusinessTrip,
        [System.Xml.Serialization.XmlEnumAttribute("Gone for the Day")]
        GonefortheDay,
        Lunch,
        Meeting,
        [System.Xml.Serialization.XmlEnumAttribute("Out Of Office")]
        OutOfOffice,
        [System.Xml.Serialization.XmlEnumAttribute("Temporarily Out")]
        TemporarilyOut,
        Training,
        Unavailable,
        Vacation,
    }
}
