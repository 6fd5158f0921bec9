namespace Device.Xsi.Client
{
	using System.Xml.Serialization;

	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://schema.broadsoft.com/xsi")]
	public enum ACDCallDispositionCodeLevel {
		
		Enterprise,
		
		Group,
		
		Queue,
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://schema.broadsoft.com/xsi")]
	public enum ACDExternalReportingMode {
		
		Enhanced,
		
		Off,
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://schema.broadsoft.com/xsi")]
	public enum ACDPriorityType {
		
		[System.Xml.Serialization.XmlEnumAttribute("0-Highest")]
		Item0Highest,
		
		[System.Xml.Serialization.XmlEnumAttribute("1-High")]
		Item1High,
		
		[System.Xml.Serialization.XmlEnumAttribute("2-Medium")]
		Item2Medium,
		
		[System.Xml.Serialization.XmlEnumAttribute("3-Low")]
		Item3Low,
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://schema.broadsoft.com/xsi")]
	public enum ACDRouting {
		
		[System.Xml.Serialization.XmlEnumAttribute("Priority Based")]
		PriorityBased,
		
		[System.Xml.Serialization.XmlEnumAttribute("Skill Based")]
		SkillBased,
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://schema.broadsoft.com/xsi")]
	public enum ACDType {
		
		Basic,
		
		Standard,
		
		Premium,
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://schema.broadsoft.com/xsi")]
	public enum AccessDeviceLevel {
		
		System,
		
		[System.Xml.Serialization.XmlEnumAttribute("Service Provider")]
		ServiceProvider,
		
		Group,
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://schema.broadsoft.com/xsi")]
	public enum AgentACDAutomaticState {
		
		Available,
		
		Unavailable,
		
		[System.Xml.Serialization.XmlEnumAttribute("Wrap-Up")]
		WrapUp,
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://schema.broadsoft.com/xsi")]
	public enum AgentEscalation {
		
		Normal,
		
		Emergency,
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://schema.broadsoft.com/xsi")]
	public enum AgentState {
		
		[System.Xml.Serialization.XmlEnumAttribute("Sign-In")]
		SignIn,
		
		Available,
		
		Unavailable,
		
		[System.Xml.Serialization.XmlEnumAttribute("Wrap-Up")]
		WrapUp,
		
		[System.Xml.Serialization.XmlEnumAttribute("Sign-Out")]
		SignOut,
	}
}
